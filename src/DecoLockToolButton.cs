/*
 * A collider button that, in the Jubang scene, shows the shop UI and plays a sound when touched.
 * Start hooks scene and tool events. Whenever a scene loads or a tool is destroyed and the current
 * scene is Jubang, OnTouch is registered at GUI priority, and loading a tool removes it. OnTouch
 * ignores all input while a GiguJojulja instance exists. A Press on the collider starts
 * ReleaseJplate, and so does a Release that carries a JubangPlate as its user data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DecoLockToolButton : MonoBehaviour {
	private MTouch touch;
	private Collider col;
	public string ToolScene;
	private Vector3 originalScale;
	private float time;
	public Animation IconAnimation;
	private ShelfController shelfController;
	private bool animationActive = false;
	private float d;
	private float currentLerpValue = 2;
	private float startTime;
	private Vector3 newPos;
	private Camera gameCamera;
	private Camera shelfCamera;
	private Vector3 originalPosition;
	public float XLerpOffset;
	public float YLerpOffset;
	public bool isDoma;
    public JubangGiguAni jbGiguAni;
    public FadingJojulja FadingJojulja;
    public bool isReleaseTouchOpen;
    bool isAniPlaying;
    public bool limitLiquid;
    public SoriHyogwa releaseSound;

	// Use this for initialization
	void Start () {
        // The collider is cached here because OnTouch and TouchFilter raycast against it for every
        // touch.
        col = GetComponent<Collider>();

		Singleton<SceneLoader>.Instance.OnSceneLoaded += OnJubangLoaded;
		Singleton<GiguLoader>.Instance.OnToolDestroyed += OnJubangLoaded;
		Singleton<GiguLoader>.Instance.OnToolLoaded += OnMoveToAnotherScene;
    }

    void OnJubangLoaded () {
        if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Jubang) {
            Singleton<TouchSystem>.Instance.AddTouchDelegate( OnTouch, TouchWoosun.GUI );
        }
    }

    public void OnTouch (List<MTouch> touches) {
        if (Singleton<GiguJojulja>.Instance != null) {
            return;
        }

        foreach (var touch in touches) {
            RaycastHit hit;
            if(col.Raycast(touch.ToRay(), out hit, 1000f)) {
                this.touch = touch;

                if (touch.State == MTouchState.Release) {
                        // A Release only counts when it carries a JubangPlate. Otherwise the
                        // return ends handling of all remaining touches in this call.
                        JubangPlate jplate = touch.UserData as JubangPlate;
                        if (jplate == null) {
                            return;
                        }
                        StartCoroutine(ReleaseJplate());
                        this.touch = null;
                  }
                if (touch.State == MTouchState.Press) {
                    StartCoroutine(ReleaseJplate());
                    this.touch = null;
                }
            }
        }
        if (this.touch == null) {
            return;
        }
    }

	//도구 씬 넘어갈 때 실행
	private void OnMoveToAnotherScene() {
		Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	public bool TouchFilter(MTouch touch) {
		RaycastHit hit;
		return col.Raycast(touch.ToRay(), out hit, 1000f);
	}

	/// <summary>
	/// Shows the shop UI, plays the PlateOnGigu effect at 0.2, and then finishes after one frame.
	/// </summary>
	IEnumerator ReleaseJplate () {
        Singleton<GuiJojulja>.Instance.ShowShopUI();
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.PlateOnGigu, 0.2f);

        yield return null;
    }
}
