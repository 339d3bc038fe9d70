/*
 * Switches the shared game camera and scene state between SceneList targets behind a white fade.
 * LoadScene stores the target and fades to white. On FadedToWhite, SetScene requests the fade back
 * to clear, then applies the target's state and camera. FadedToClear then raises OnSceneLoaded.
 * When the ads mode is 0, the fade back goes through FadeToClearAdCo, which may show an ad first.
 */
using System.Collections;
using UnityEngine;

//새로운 scene에서 자체적으로 loader 생성이 가능할 수 있도록. 따로 class파일을 만들어 관리해준다. 
public class SceneLoader : Singleton<SceneLoader> {

    public delegate void SceneLoaderHandler();
    public event SceneLoaderHandler OnSceneLoaded;
    public event SceneLoaderHandler OnSceneFinished;
    public SceneList currentScene; //현재 씬
    SceneList targetScene; //다음 씬

    public Camera jubangCam;
    public Camera sikdangCam;
    public Camera jubangPlateCam;
    public FadingJojulja FadingJojulja;

    int AdCounter;
    
    public enum SceneList {
        Jubang,
        Sikdang,
        Deco
    }


    /// <summary>
    /// Starts in Sikdang and hooks the fade events that drive the two halves of a load.
    /// </summary>
    void Start() {
        currentScene = SceneList.Sikdang;
        FadingJojulja.FadedToWhite += SetScene;
        FadingJojulja.FadedToClear += LoadFinished;

    }

    public void LoadScene(SceneList targetScene) {
        this.targetScene = targetScene;
        FadeToWhite();
    }

    void SetScene() {

        if (LocalDataController.Instance.GetAdsMode() == 0) {
            StartCoroutine(FadeToClearAdCo());

        }
        else {
            FadeToClear();
        }

        // Deco has no case, so loading it only stops effects and updates currentScene.
        switch (targetScene) {
            case SceneList.Jubang:
                Singleton<GiguLoader>.Instance.currentScene = "JuBang";
                Singleton<TrayToolButton>.Instance.trayTime = 0f;
                MoveCamera(Singleton<GameCamera>.Instance.getCam(), jubangCam);
                Singleton<JubangViewRootController>.Instance.Awake();


                // When the tray is closed, the Jubang state is rebuilt, ending in
                // DestroyTableFood; otherwise only SetIdle and SyncTraySpot run.
                if (Singleton<JuingongViewJojulja>.Instance.isTrayClosed) {
                    Singleton<JuingongViewJojulja>.Instance.initSikdang();
                    Singleton<JuingongJojulja>.Instance.SetIdle();
                    Singleton<SunbanJojulja>.Instance.AddTableFood();
                    Singleton<JubangTableController>.Instance.SyncTraySpot();
                    Singleton<EumsikJojulja>.Instance.DestroyTableFood();

                }
                else {
                    Singleton<JuingongJojulja>.Instance.SetIdle();
                    Singleton<JubangTableController>.Instance.SyncTraySpot();

                }

                break;

            case SceneList.Sikdang:
                Singleton<GiguLoader>.Instance.currentScene = "SikDang";


                MoveCamera(Singleton<GameCamera>.Instance.getCam(), sikdangCam);
                break;
        }
        Singleton<SoriJojulja>.Instance.StopAllEffects();
        currentScene = targetScene;
    }

    public void MoveCamera(Camera movingCamera, Camera targetCamera) {

        // Only rotation, field of view and GameCamera.OrgPos come from the target; OrgPos is the
        // CamAdPosition AdPosition when the ads mode is 0, otherwise DefPosition.
        Vector3 AdPosition = targetCamera.transform.GetComponent<CamAdPosition>().AdPosition;
        Vector3 DefPosition = targetCamera.transform.GetComponent<CamAdPosition>().DefPosition;

        Singleton<GameCamera>.Instance.OrgPos = LocalDataController.Instance.GetAdsMode() == 0 ? AdPosition : DefPosition;

        movingCamera.transform.rotation = targetCamera.transform.rotation;
        SetFov(movingCamera, targetCamera);

    }

    public void SetFov(Camera movingCamera, Camera targetCamera) {
        // Screens at least 1.5 times as wide as they are high copy the target's field of view;
        // narrower ones, such as 4:3 at about 1.33, get a fixed 28 in JuBang and 24 elsewhere.
        if (movingCamera.aspect >= 1.7) {
            movingCamera.fieldOfView = targetCamera.fieldOfView;
            
        }
        else if (movingCamera.aspect >= 1.5) {
            movingCamera.fieldOfView = targetCamera.fieldOfView;
        }
        else {
            if(Singleton<GiguLoader>.Instance.currentScene == "JuBang") {
                movingCamera.fieldOfView = 28f;
            }
            else {
                movingCamera.fieldOfView = 24f;
            }

            Debug.Log("4:3");

        }
    }

    public void LoadFinished() {
        if (OnSceneLoaded != null) {
            OnSceneLoaded();
        }
    }


    public void SceneFinished() {

    }

    public void FadeToClear() {

        FadingJojulja.FadeToClearFromWhite();
    }

    public void FadeToWhite() {
        FadingJojulja.FadeToWhite();
    }

    IEnumerator DelayCo() {
        yield return new WaitForSeconds(1.0f);
    }
    /// <summary>
    /// An ad is loaded on every call; if sceneAdCounter starts at 0, three transitions raise it to
    /// 3, and the fourth shows the ad, resets the counter and delays the fade back by 1.5 seconds.
    /// </summary>
    IEnumerator FadeToClearAdCo() {
        AdmobJojulja.Instance.LoadAd();
        if (Singleton<AlvafenJojulja>.Instance.sceneAdCounter == 3) {
            yield return new WaitForSeconds(1f);
            AdmobJojulja.Instance.ShowAd();
            Singleton<AlvafenJojulja>.Instance.sceneAdCounter = 0;
            yield return new WaitForSeconds(0.5f);
        }
        else {
            Singleton<AlvafenJojulja>.Instance.sceneAdCounter += 1;
        }

        FadeToClear();
        yield return null;
    }
}
