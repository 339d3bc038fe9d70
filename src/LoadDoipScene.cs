/*
 * Runs a fade loop into the "Doip" scene. Start fades from white to clear; once clear it waits 2 s
 * and fades to white, and the white event loads the scene.
 */
using UnityEngine;
using System.Collections;

public class LoadDoipScene : MonoBehaviour 
{
    public FadingJojulja FadingJojulja;

	void Start () 
    {
        // Both handlers must be attached before the first fade starts, or its completion event
        // would be missed.
        FadingJojulja.FadedToWhite += Load;
        FadingJojulja.FadedToClear += LoadScene;
        FadeToClear();
    }

    public void Load()
    {
        Application.LoadLevel("Doip");
    }

    public void FadeToClear()
    {
        FadingJojulja.FadeToClearFromWhite();
    }

    public void FadeToWhite()
    {
        FadingJojulja.FadeToWhite();
    }

    public void LoadScene()
    {
        StartCoroutine(LoadSceneCo());
    }

    IEnumerator LoadSceneCo()
    {
        yield return new WaitForSeconds(2f);
        FadeToWhite();
        yield return null;
    }
}
