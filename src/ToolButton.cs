/*
 * Makes a kitchen object act as both a button and a drop target for one tool. Once the Jubang
 * scene is current, OnTouch is registered at GUI priority, and it is removed again when a tool
 * loads. A press on the collider loads ToolScene through GiguLoader. Releasing a dragged
 * JubangPlate on it plays the plate's clip and then loads the tool with that plate's index, unless
 * the plate is empty or holds food barred by a limit flag. While a plate is held, Update tints the
 * material when the plate would be refused and plays the tool's hover animation while the touch
 * stays over the collider.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ToolButton : MonoBehaviour
{
	/// <summary>
	/// Set while a touch is over the collider. A Hold keeps it set so Update can drive the hover
	/// animation, and it is cleared after a press or after a release that carries a plate.
	/// </summary>
	MTouch touch = null;
	Collider col;
	public string ToolScene;
	private Vector3 originalScale;
	private float time = 0;
	public Animation IconAnimation;
    ShelfController shelfController;
	bool animationActive;
	float d;
	private float currentLerpValue = 2f;

	float startTime;
	Vector3 newPos;
	Camera gameCamera;
	Camera shelfCamera;

	Vector3 originalPosition;

	public float XLerpOffset;
	public float YLerpOffset;

    public bool isDeco;
    public JubangGiguAni jbGiguAni;
    public FadingJojulja FadingJojulja;

    public bool isReleaseTouchOpen = false;
    /// <summary>
    /// True while jbGiguAni plays its active animation. Every path back to idle clears it, so
    /// PlayAnimation and its sound start only once per hover.
    /// </summary>
    bool isAniPlaying = false;

    /// <summary>
    /// Each flag bars one kind of food from this tool. OnTouch refuses a released plate holding
    /// such food, and Update highlights it while it is held.
    /// </summary>
    public bool limitChocoFood;
    public bool limitCanFood;
    public bool limitCan;
    public bool limitChocoTul;
    public bool limitDecoFood;
    public bool limitMixedFood;

    /// <summary>
    /// Tinted every frame in Update; its _Color at Start is taken as the base color.
    /// </summary>
    public Material mat;

    public SoriHyogwa releaseSound;

    public Color targetColor;
    public Color originColor;
    public Color curColor;

    /// <summary>
    /// The list from the most recent OnTouch call, which Update reads each frame to choose the
    /// tint.
    /// </summary>
    public List<MTouch> curTouches;

    public bool debug = false;

	// Use this for initialization
	void Start()
	{
        // All three colors start equal, so the material stays unchanged until a refusable plate is
        // held.
        curColor = mat.GetColor("_Color");
        targetColor = curColor;
        originColor = curColor;

		col = GetComponent<Collider>();
		// OnJubangLoaded runs both on scene load and when a tool is destroyed, so the button
		// registers again each time the kitchen scene returns. The tool-loaded event removes the
		// delegate.
		Singleton<SceneLoader>.Instance.OnSceneLoaded += OnJubangLoaded;
        Singleton<GiguLoader>.Instance.OnToolDestroyed += OnJubangLoaded;
        Singleton<GiguLoader>.Instance.OnToolLoaded += OnMoveToAnotherScene;
	}

    private void OnJubangLoaded()
    {
        if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Jubang)
        {
            Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
        }
    }

    public void OnTouch(List<MTouch> touches)
    {
        curTouches = touches;

        // curTouches is stored before this check, so the tint keeps updating even while touches
        // are ignored because a GiguJojulja instance exists or the shop is open.
        if (Singleton<GiguJojulja>.Instance != null || Singleton<GuiJojulja>.Instance.isShopOpen)
        {
            return;
        }

        foreach (MTouch t in touches)
        {
            RaycastHit hit;

            // Only touches whose ray hits this collider within 1000 units are handled.
            if (col.Raycast(t.ToRay(), out hit, 1000f))
            {
                touch = t;

                if (t.State == MTouchState.Release)
                {
                    // A release only counts if the touch carries a JubangPlate in UserData.
                    // Otherwise the method returns, leaving touch set to the released touch.
                    JubangPlate droppedJplate = t.UserData as JubangPlate;
                    if (droppedJplate == null)
                    {
                        return;
                    }

                    // A plate is refused if it is empty, if its first liquid is mixed while
                    // limitMixedFood is set, or if any solid food matches a set limit flag. Every
                    // refusal returns the animation to idle and clears touch. Example: one can
                    // food with limitCanFood true returns here, before ReleaseJplate runs.
                    if (droppedJplate.JpFoods.Count == 0 && droppedJplate.JpLiquidFoods.Count == 0)
                    {
                        if (isAniPlaying)
                        {
                            jbGiguAni.PlayIdleAnimation();
                            isAniPlaying = false;
                        }

                        touch = null;
                        return;
                    }
                    else if (droppedJplate.JpLiquidFoods.Count != 0 && droppedJplate.JpLiquidFoods[0].Instance.isMixed && limitMixedFood)
                    {
                        if (isAniPlaying)
                        {
                            jbGiguAni.PlayIdleAnimation();
                            isAniPlaying = false;
                        }

                        touch = null;
                        return;
                    }
                    else if (droppedJplate.JpFoods.Count != 0)
                    {
                        // The first barred food found ends the scan. Only the first liquid food is
                        // tested for mixing.
                        for (int i = 0; i < droppedJplate.JpFoods.Count; i++)
                        {
                            if (droppedJplate.JpFoods[i].Instance.OriginBlueprint.isChocoTul && limitChocoTul)
                            {
                                if (isAniPlaying)
                                {
                                    jbGiguAni.PlayIdleAnimation();
                                    isAniPlaying = false;
                                }

                                touch = null;
                                return;
                            }
                            else if (droppedJplate.JpFoods[i].Instance.OriginBlueprint.isCanFood && limitCanFood)
                            {
                                if (isAniPlaying)
                                {
                                    jbGiguAni.PlayIdleAnimation();
                                    isAniPlaying = false;
                                }

                                touch = null;
                                return;
                            }
                            else if (droppedJplate.JpFoods[i].Instance.OriginBlueprint.isCan && limitCan)
                            {
                                if (isAniPlaying)
                                {
                                    jbGiguAni.PlayIdleAnimation();
                                    isAniPlaying = false;
                                }

                                touch = null;
                                return;
                            }
                            else if (droppedJplate.JpFoods[i].Instance.isChocolateFood && limitChocoFood)
                            {
                                if (isAniPlaying)
                                {
                                    jbGiguAni.PlayIdleAnimation();
                                    isAniPlaying = false;
                                }

                                touch = null;
                                return;
                            }
                            else if (droppedJplate.JpFoods[i].Instance.isDecoFood && limitDecoFood)
                            {
                                if (isAniPlaying)
                                {
                                    jbGiguAni.PlayIdleAnimation();
                                    isAniPlaying = false;
                                }

                                touch = null;
                                return;
                            }
                        }
                    }

                    // An accepted plate is handed to ReleaseJplate, which animates it and then
                    // loads the tool with the plate's index.
                    StartCoroutine(ReleaseJplate(droppedJplate));
                    touch = null;
                }

                if (t.State == MTouchState.Press)
                {
                    // A press loads the tool straight away with the default autoFoodInit of -1.
                    StartCoroutine(LoadToolAnimation());
                    touch = null;
                }
            }
        }
        
        if (touch == null)
        {
            return;
        }
    }

	// Update is called once per frame
	void Update()
	{
        // The tint test mirrors OnTouch's refusal rules but counts matches instead of returning.
        // Any count above zero moves the target to giguTargetColor. A held plate that would be
        // accepted leaves the target as it was.
        if (curTouches != null)
        {
            foreach (MTouch t in curTouches)
            {
                if (t.State == MTouchState.Hold)
                {
                    JubangPlate droppedJplate = t.UserData as JubangPlate;

                    if (droppedJplate != null)
                    {
                        int matchCount = 0;

                        if (droppedJplate.JpFoods.Count == 0 && droppedJplate.JpLiquidFoods.Count == 0)
                        {
                            matchCount += 1;
                        }

                        if (droppedJplate.JpLiquidFoods.Count > 0 && droppedJplate.JpLiquidFoods[0].Instance.isMixed && limitMixedFood)
                        {
                            matchCount += 1;
                        }

                        if (droppedJplate.JpFoods.Count != 0)
                        {
                            for (int i = 0; i < droppedJplate.JpFoods.Count; i++)
                            {
                                if (droppedJplate.JpFoods[i].Instance.OriginBlueprint.isChocoTul && limitChocoTul)
                                {
                                    matchCount += 1;
                                }

                                if (droppedJplate.JpFoods[i].Instance.OriginBlueprint.isCanFood && limitCanFood)
                                {
                                    matchCount += 1;
                                }
                                if (droppedJplate.JpFoods[i].Instance.OriginBlueprint.isCan && limitCan)
                                {
                                    matchCount += 1;
                                }
                                if (droppedJplate.JpFoods[i].Instance.isChocolateFood && limitChocoFood)
                                {
                                    matchCount += 1;
                                }
                                if (droppedJplate.JpFoods[i].Instance.isDecoFood && limitDecoFood)
                                {
                                    matchCount += 1;
                                }
                            }
                        }

                        if (matchCount > 0)
                        {
                            targetColor = Singleton<JubangViewRootController>.Instance.giguTargetColor;
                            debug = true;
                        }
                    }
                }
                else
                {
                    // A touch that is not in the Hold state resets the target to the base color.
                    // With several touches, the last one in the list decides.
                    targetColor = originColor;
                    debug = false;
                }
            }

            // The color eases by deltaTime*5 each frame. At 60 fps that closes about 8% of the
            // remaining gap per frame.
            curColor = Color.Lerp(curColor, targetColor, Time.deltaTime * 5f);
            mat.SetColor("_Color", curColor);
        }

        // The hover animation follows only the touch kept by OnTouch and pauses while the shop is
        // open.
        if (touch == null)
        {
            return;
        }

        if (Singleton<GuiJojulja>.Instance.isShopOpen)
        {
            return;
        }

        if (touch.State == MTouchState.Hold)
        {
            RaycastHit hit;

            // Moving a held touch onto the collider starts the sound and active animation once,
            // and moving it off returns to idle. isAniPlaying stops either from repeating every
            // frame.
            if (col.Raycast(touch.ToRay(), out hit, 1000f))
            {
                if (!isAniPlaying)
                {
                    Singleton<SoriJojulja>.Instance.PlayEffect(releaseSound, 0.6f);
                    jbGiguAni.PlayAnimation();
                    isAniPlaying = true;
                }
            }
            else
            {
                if (isAniPlaying)
                {
                    jbGiguAni.PlayIdleAnimation();
                    isAniPlaying = false;
                }
            }
        }
    }

    /// <summary>
    /// Runs when a tool loads, so the kitchen button stops reacting while the tool is up.
    /// </summary>
    void OnMoveToAnotherScene()
    {
        Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }

    /// <summary>
    /// Uses the same 1000-unit collider raycast as OnTouch, for callers that filter touches.
    /// </summary>
    public bool TouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return col.Raycast(touch.ToRay(), out hit, 1000f);
    }

    /// <summary>
    /// Flags the plate's drag as animating, then plays the cup or plate clip and waits for its
    /// length minus 0.5 s, so the tool starts loading just before the clip ends. With a 1.5 s clip,
    /// the load starts at 1.0 s. After the tool animation's length it returns to idle and clears
    /// isAnimIng.
    /// </summary>
    IEnumerator ReleaseJplate(JubangPlate jplate)
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.PlateOnGigu, 0.2f);

        jplate.GetComponent<JubangPlateDrag>().isAnimIng = true;
        Animation anim = jplate.GetComponent<Animation>();
        if (jplate.GetComponent<JubangPlateDrag>().isCup == false)
        {
            anim.Play("jubangplate");
            yield return new WaitForSeconds(anim.GetClip("jubangplate").length - 0.5f);
        }
        else
        {
            anim.Play("jubangcup");
            yield return new WaitForSeconds(anim.GetClip("jubangcup").length - 0.5f);
        }

        int plateIdx = jplate.transform.GetComponent<JubangPlateDrag>().jplateIdx;
        StartCoroutine(LoadToolAnimation(plateIdx));

        yield return new WaitForSeconds(jbGiguAni.GetAniLen());

        if (isAniPlaying)
        {
            jbGiguAni.PlayIdleAnimation();
            isAniPlaying = false;
        }

        jplate.GetComponent<JubangPlateDrag>().isAnimIng = false;

        yield return null;
    }

    /// <summary>
    /// Clears the table hint and asks GiguLoader to load ToolScene. A press passes -1 and a
    /// released plate passes its jplateIdx.
    /// </summary>
    IEnumerator LoadToolAnimation(int autoFoodInit = -1)
    {
        Singleton<JubangTableController>.Instance.InitHint();
        Singleton<GiguLoader>.Instance.Load(ToolScene, autoFoodInit);
        yield return null;
    }
}
