/*
 * Drives a title screen: it hooks touch handlers onto the start button and the promotion panels,
 * fades in on start, shows a promotion panel after a delay, and on a start tap plays an intro
 * animation, fades to white and loads the "DaeGi" scene. The flags OnProssPromo and
 * OnProssPromoList record whether the single promotion panel and the promotion list are open, and
 * OnTouchStartButton ignores taps while either is set. Start runs InitializeScene before
 * SwitchDelayedClear, which then chains into OnPromoDelayed. Update quits on the back key.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class Scene__SeonTak : MonoBehaviour
{
    [SerializeField]
	private GameObject startButton;

    public GameObject playButton;

    public GameObject crossPromotion;
    public GameObject crossPromotionIcon;
    public GameObject crossPromotionList;
    public GameObject rateUsIcon;

    public FadingJojulja FadingJojulja;

    /// <summary>
    /// Starts true, so the start button does nothing until the player closes the promotion panel
    /// with its exit button; nothing in this class sets it back to true.
    /// </summary>
    private bool OnProssPromo = true;
    private bool OnProssPromoList;

    public Transform Table;
    public Transform TableAdd;
    public Transform TableAddObj;

    private Material TableAddMtl;

	private float trayTime;

    public AudioSource audiosource;

    void Start()
	{
		InitializeScene();

        StartCoroutine(SwitchDelayedClear());
    }

    public void InitializeScene()
    {
        // Handlers are added with += and never removed here, so a second call to InitializeScene
        // would make each touch run its handler twice.
        startButton.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchStartButton;

        crossPromotion.transform.GetChild(0).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionExitButton;
        crossPromotion.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotion;
        rateUsIcon.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchRateUsPromotion;

        crossPromotionIcon.GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionList;
        // The list layout is fixed by index: child 0 is its exit button and child 1 holds the
        // seven buttons A to G in child order, so reordering children in the scene changes which
        // listing each opens, and fewer than seven makes GetChild fail.
        crossPromotionList.transform.GetChild(0).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListExitButton;
        crossPromotionList.transform.GetChild(1).GetChild(0).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonA;
        crossPromotionList.transform.GetChild(1).GetChild(1).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonB;
        crossPromotionList.transform.GetChild(1).GetChild(2).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonC;
        crossPromotionList.transform.GetChild(1).GetChild(3).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonD;
        crossPromotionList.transform.GetChild(1).GetChild(4).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonE;
        crossPromotionList.transform.GetChild(1).GetChild(5).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonF;
        crossPromotionList.transform.GetChild(1).GetChild(6).GetComponent<UnityInputDetectorBehaviour>().OnTouch += OnTouchCrossPromotionListButtonG;
	}

    /// <summary>
    /// Opens a store listing through Application.OpenURL; list button D opens the same listing.
    /// </summary>
    private void OnTouchRateUsPromotion(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.Chocolate");
        Debug.Log("donut");
    }

    private void OnTouchCrossPromotion(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.DormevikHospital");
        Debug.Log("donut");
    }

    /// <summary>
    /// Hides the panel and clears OnProssPromo, which is what unlocks the start button.
    /// </summary>
    private void OnTouchCrossPromotionExitButton(UnityInputDetectorTouch touch)   
    {
        Debug.Log("touchPromoExit");
        crossPromotion.gameObject.SetActive(false);
        OnProssPromo = false;
    }

    /// <summary>
    /// Sets OnProssPromoList so that start taps are ignored while the list is showing.
    /// </summary>
    private void OnTouchCrossPromotionList(UnityInputDetectorTouch touch)
    {
        crossPromotionList.gameObject.SetActive(true);
        OnProssPromoList = true;
    }

    /// <summary>
    /// Closing the list re-enables the start button only if the single promotion panel was already
    /// dismissed.
    /// </summary>
    private void OnTouchCrossPromotionListExitButton(UnityInputDetectorTouch touch)
    {
        crossPromotionList.gameObject.SetActive(false);
        OnProssPromoList = false;
    }

    /// <summary>
    /// Buttons A to G each open one store listing and nothing else; none of them closes the list.
    /// </summary>
    private void OnTouchCrossPromotionListButtonA(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.DormevikKitchen"); 
        Debug.Log("kitchenOpen");
    }

    private void OnTouchCrossPromotionListButtonB(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.DormevikBakery");
        Debug.Log("bakeryOpen");
    }

    private void OnTouchCrossPromotionListButtonC(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.DormevikDonut");
        Debug.Log("donutOpen");
    }

    private void OnTouchCrossPromotionListButtonD(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.Chocolate");
        Debug.Log("chocolateOpen");
    }

    private void OnTouchCrossPromotionListButtonE(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.DormevikLollipop");
        Debug.Log("chocolateOpen");
    }

    private void OnTouchCrossPromotionListButtonF(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.DormevikCandy");
        Debug.Log("chocolateOpen");
    }

    private void OnTouchCrossPromotionListButtonG(UnityInputDetectorTouch touch)
    {
        Application.OpenURL("market://details?id=com.Dormevik.DormevikCottonCandy");
        Debug.Log("cottoncandyOpen");
    }



    void Update()
    {
        // trayTime gathers seconds; trayAlpha pulses between 0 and 0.5 and repeats every π/2 ≈
        // 1.57 s, e.g. at trayTime 0.25 it is |sin 0.5| × 0.5 ≈ 0.24.
        trayTime += Time.deltaTime;
        float trayAlpha = Mathf.Abs(Mathf.Sin(trayTime * 2f)) * 0.5f;

		// Quit the game whenever we hit the back button
		if (Input.GetKeyDown(KeyCode.Escape))
			Application.Quit();
	}

	/// <summary>
	/// Returns early while either promotion overlay is active; otherwise it picks the character,
	/// starts the intro-and-load sequence and plays the start sound.
	/// </summary>
	private void OnTouchStartButton(UnityInputDetectorTouch touch)
	{
        if (OnProssPromoList == true) {
            return;
        }

        if (OnProssPromo == true) {
            return;
        }

        // Kept in a static field on JuingongBurugi, so the value outlives the scene load that
        // follows.
        JuingongBurugi.CharacterToLoad = Character.JUDY;
		StartCoroutine(SwitchSceneDelayed());

        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.Start, 1f, 1f);
	}

    public void FadeToBlack()
    {
        FadingJojulja.FadeToBlack();
    }

    public void FadeToWhite()
    {
        FadingJojulja.FadeToWhite();
    }


    /// <summary>
    /// Fades from white to clear while the scene audio starts, then after 0.5 s sets the fader's
    /// SpriteRenderer color to white and schedules the promotion panel.
    /// </summary>
    IEnumerator SwitchDelayedClear()
    {
        FadingJojulja.FadeToClearFromWhite();
        audiosource.Play();
        yield return new WaitForSeconds(0.5f);
        FadingJojulja.GetComponent<SpriteRenderer>().color = Color.white;

        StartCoroutine(OnPromoDelayed());
        yield return null;
    }

    public void LoadNewScene()
    {
        // Uses the legacy Application.LoadLevel with a scene name, so that name must match a scene
        // in the build settings.
        Application.LoadLevel("DaeGi");
    }


	/// <summary>
	/// Waits the full length of the "introPlay" clip, fades to white, waits another 0.5 s, then
	/// loads the next scene and starts a fade back to clear.
	/// </summary>
	IEnumerator SwitchSceneDelayed()
	{
        Animation anim = playButton.GetComponent<Animation>();
        anim.Play("introPlay");
        yield return new WaitForSeconds(anim.GetClip("introPlay").length);

        FadeToWhite();
        yield return new WaitForSeconds(0.5f);
 
		LoadNewScene();
        FadingJojulja.FadeToClearFromWhite();
    }

    /// <summary>
    /// Adds 0.8 s on top of the 0.5 s wait in SwitchDelayedClear, so the panel appears about 1.3 s
    /// after Start.
    /// </summary>
    IEnumerator OnPromoDelayed()
    {
        yield return new WaitForSeconds(0.8f);
        crossPromotion.gameObject.SetActive(true);
    }


}
