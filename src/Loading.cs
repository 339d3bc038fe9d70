/*
 * Shows a loading screen that fades in from white and then loads the "UI" scene asynchronously
 * with activation held back. Once loading is ready it fades to white, and the white event lets the
 * new scene activate.
 */
using UnityEngine;
using System.Collections;

public class Loading : MonoBehaviour 
{
    FadingJojulja fadeScript;
    AsyncOperation async;
    public Animation loadingObjectAnimation;

    void Start()
    {
        fadeScript = GetComponent<FadingJojulja>();
        fadeScript.FadedToClear += StartLoading;
        fadeScript.FadedToWhite += StartNextScene;
        fadeScript.FadeToClearFromWhite();
    }

    /// <summary>
    /// Detaches the handlers so the fade component holds no references to this destroyed object.
    /// </summary>
    void OnDestroy()
    {
        fadeScript.FadedToClear -= StartLoading;
        fadeScript.FadedToWhite -= StartNextScene;
    }

    void StartLoading()
    {
        StartCoroutine(Load());
    }

    IEnumerator Load()
    {
        yield return new WaitForSeconds(1f);
        async = Application.LoadLevelAsync("UI");
        // Holding activation lets the scene finish loading while the fade to white plays.
        async.allowSceneActivation = false;

        // With activation held back, Unity stops progress at 0.9 and isDone stays false, so the
        // loop ends when progress reaches 0.9.
        while (!async.isDone && async.progress < 0.9f)
        {
            yield return null;
        }

        yield return new WaitForSeconds(.5f);
        fadeScript.FadeToWhite();
    }

    void StartNextScene()
    {
        async.allowSceneActivation = true;
    }
}
