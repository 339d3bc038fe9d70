/*
 * Handles the Escape key, which Unity also raises for the Android back button. It saves the last
 * time through DataJaryo, raises OnAndroidBackPressed and, in the Sikdang scene, starts a fade to
 * white. When the fade finishes, SetScene destroys both ad objects, loads Doip and fades back to
 * clear, so the scene swap happens behind a white screen.
 */
using UnityEngine;

public class AlvafenJojulja : Singleton<AlvafenJojulja>
{
    public delegate void BackButtonDelegate();
    public event BackButtonDelegate OnAndroidBackPressed;

    GiguLoader tl;

    [HideInInspector] public bool FridgeHasAutoOpen = false;
    public FadingJojulja FadingJojulja;

    [HideInInspector] public float StoredYOffset = -1;

    public int giguAdCounter = 0;
    public int sceneAdCounter = 0;

    public bool hasPressedBackButton { get; set; }

    void Start()
    {
        tl = Singleton< GiguLoader >.Instance;
        // Subscribed once here, so SetScene runs on every completed fade to white, including fades
        // started through FadeToWhite by other callers.
        FadingJojulja.FadedToWhite += this.SetScene;
    }

    void Update()
    {
        if( !Input.GetKeyDown( KeyCode.Escape ) )
            return;

        Singleton<DataJaryo>.Instance.SaveLastTime();

        if( OnAndroidBackPressed != null )
            OnAndroidBackPressed();

        if( Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang )
            MoveToDoip();
    }

    public void MoveToDoip()
    {
        FadeToWhite();
    }

    void SetScene()
    {
        Destroy(  AdmobJojulja.Instance.gameObject );
        Destroy( AdmobJojuljaBanner.Instance.gameObject );
        Application.LoadLevel( "Doip" );
        FadeToClear();
    }

    public void FadeToClear()
    {
        FadingJojulja.FadeToClearFromWhite();
    }

    public void FadeToWhite()
    {
        FadingJojulja.FadeToWhite();
    }
}
