/*
 * Runs the on-screen back button, which leaves the current station and loads the kitchen scene.
 * Start places the button near the top-left of the GUI camera's view, registers OnTouch with the
 * touch system, and hooks OnRelease to the Android back key. Both a tap and the back key lead to
 * OnRelease, which stores the state of the melting and molding stations into the food singleton
 * and then starts ClickBtn. ClickBtn plays the button animation before calling the scene loader.
 * Independently, Update slides the tray transform sideways toward a target that ChangeButton,
 * trayOnF and trayOffF switch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackButton : MonoBehaviour {

	/// <summary>
	/// The touch currently being handled; OnTouch takes a new press only while this is null, and
	/// clears it again in the same call.
	/// </summary>
	protected MTouch touch;
	Renderer sprite;

	private bool isVisible;

	Animation animation;
	Collider col;

	GiguJojulja curTool;

	public Animation anim;

	bool isInJubang;

	/// <summary>
	/// Set once a leave has started, so repeated back presses during the animation do not load the
	/// scene twice; OnEnable clears it.
	/// </summary>
	private bool isLeaving;


	public void Start()
	{
		// Overrides the field's true initializer, so the tray starts at orgP and does not slide
		// out.
		isTrayOn = false;

		orgP = trayP.localPosition;

		// Slid-out tray position: the resting position moved 0.8 units along local x.
		downP = orgP + new Vector3(-0.8f, 0, 0);
		targetP = orgP;

		animation = GetComponentInChildren<Animation>();
		isVisible = false;

		col = GetComponentInChildren<Collider>();

		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed += OnRelease;

		// Screen point at 12% of the width on the top edge; it is projected onto a plane 0.3 units
		// in front of the GUI camera, so the button follows the screen's left side on any
		// resolution.
		Vector2 mousePosition = new Vector2((0 + Screen.width * .12f), Screen.height);

		Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane plane = new Plane(forward, camPos + forward * 0.3f); //왼쪽 버튼 자리 결정

		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(mousePosition);
		float dist = 0;
		plane.Raycast(ray, out dist);

		// Only x and z come from the projected point; the button keeps its own y.
		transform.position = new Vector3(ray.GetPoint(dist).x, transform.position.y, ray.GetPoint(dist).z);

	}


	void OnDestroy()
    {
        // The singleton may already be gone during shutdown, so the handler is only removed while
        // it still exists.
        if (Singleton<AlvafenJojulja>.Instance != null)
        {
            Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed -= OnRelease;
        }
	}

	void OnEnable()
	{
		// Re-arms the button when the object is enabled again after a leave.
		isLeaving = false;
	}


	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			// Takes only a press whose ray hits this button's collider.
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
			if (touch != null)
			{
                Singleton<SoriJojulja>.Instance.StopAllEffects();
				if (TouchFilter(touch)) {

                    // When the tool limits the back button, the press counts only while
                    // isBackAllowed is set; otherwise every press leaves. The Android back key
                    // calls OnRelease directly and skips this check.
                    if (Singleton<GiguJojulja>.Instance.isBackBtnLimit) 
                    {
                        if (Singleton<GiguJojulja>.Instance.isBackAllowed) {
                            OnRelease();
                        }
                    }
                    else 
                    {
                        OnRelease();
                    }
					
				}

                // Cleared straight away, so each press is handled in the frame it starts and
                // nothing is tracked until release.
                touch = null;
			}
		}
	}



	public void OnRelease()
	{
        if (isLeaving)
        {
            return;
        }

        // On the melting station, when the table has liquid food, every table food whose blueprint
        // is a can food is cleared. The loop runs from the end so indices stay valid if clearing
        // removes entries from tableFood.
        if (Singleton<MeltingJojulja>.Instance != null)
        {
            if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0)
            {


                for (int i = Singleton<EumsikJojulja>.Instance.tableFood.Count - 1; i >= 0; i--)
                {
                    if (Singleton<EumsikJojulja>.Instance.tableFood[i].OriginBlueprint.isCanFood)
                    {
                        Singleton<EumsikJojulja>.Instance.ClearFoodInstance(Singleton<EumsikJojulja>.Instance.tableFood[i]);

                    }
                }
            }
        }

        // On the molding station, the six holders A to F are copied into the food singleton, index
        // i for holder A+i: the Tul index of the holder's first child, the SkinnedMeshRenderer
        // material found at child(0)/child(0)/child(1), and a filled flag.
        if (Singleton<MoldingJojulja>.Instance != null)
        {
            MoldingMainTul _curMainTul = Singleton<MoldingJojulja>.Instance.mainTul;

            Debug.Log("tuldataOut!");
            Singleton<EumsikJojulja>.Instance.tulIdx[0] = _curMainTul.holderA.GetChild(0).GetComponent<Tul>().tulIdx;
            Singleton<EumsikJojulja>.Instance.tulIdx[1] = _curMainTul.holderB.GetChild(0).GetComponent<Tul>().tulIdx;
            Singleton<EumsikJojulja>.Instance.tulIdx[2] = _curMainTul.holderC.GetChild(0).GetComponent<Tul>().tulIdx;
            Singleton<EumsikJojulja>.Instance.tulIdx[3] = _curMainTul.holderD.GetChild(0).GetComponent<Tul>().tulIdx;
            Singleton<EumsikJojulja>.Instance.tulIdx[4] = _curMainTul.holderE.GetChild(0).GetComponent<Tul>().tulIdx;
            Singleton<EumsikJojulja>.Instance.tulIdx[5] = _curMainTul.holderF.GetChild(0).GetComponent<Tul>().tulIdx;

            // Six materials are stored, one per holder A to F.
            Singleton<EumsikJojulja>.Instance.tulMat[0] = _curMainTul.holderA.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
            Singleton<EumsikJojulja>.Instance.tulMat[1] = _curMainTul.holderB.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
            Singleton<EumsikJojulja>.Instance.tulMat[2] = _curMainTul.holderC.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
            Singleton<EumsikJojulja>.Instance.tulMat[3] = _curMainTul.holderD.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
            Singleton<EumsikJojulja>.Instance.tulMat[4] = _curMainTul.holderE.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
            Singleton<EumsikJojulja>.Instance.tulMat[5] = _curMainTul.holderF.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
            Debug.Log("dddd  "+ _curMainTul.holderE.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material.color);

            // A holder counts as filled when its first child's first child is active; flags are
            // only set to true here and are never cleared.
            int _tulCnt = 0;
            if (_curMainTul.holderA.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
            {
                Singleton<EumsikJojulja>.Instance.tulFilled[0] = true;
                _tulCnt++;
            }
            if (_curMainTul.holderB.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
            {
                Singleton<EumsikJojulja>.Instance.tulFilled[1] = true;
                _tulCnt++;
            }
            if (_curMainTul.holderC.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
            {
                Singleton<EumsikJojulja>.Instance.tulFilled[2] = true;
                _tulCnt++;
            }
            if (_curMainTul.holderD.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
            {
                Singleton<EumsikJojulja>.Instance.tulFilled[3] = true;
                _tulCnt++;
            }
            if (_curMainTul.holderE.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
            {
                Singleton<EumsikJojulja>.Instance.tulFilled[4] = true;
                _tulCnt++;
            }
            if (_curMainTul.holderF.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
            {
                Singleton<EumsikJojulja>.Instance.tulFilled[5] = true;
                _tulCnt++;
            }


            // If at least one holder is filled, for example 2 of 6, one new blueprint built from
            // tulPrint and marked as a Tul food is added to the table food list.
            if (_tulCnt > 0)
            {
                EumsikGakChae _tulBlueprint = new EumsikGakChae(Singleton<EumsikJojulja>.Instance.tulPrint, 0, true);
                _tulBlueprint.isTulFood = true;
                Singleton<EumsikJojulja>.Instance.tableFood.Add(_tulBlueprint);
                Debug.Log("backButton!!!   "+ _tulBlueprint.isTulFood);

            }
        }


        // isLeaving is set only when the main view singleton exists; without it the data above is
        // copied again on each press, and no scene load starts.
        if (Singleton<JuingongViewJojulja>.Instance != null) { 
        isLeaving = true;
        StartCoroutine(ClickBtn());
            Singleton<SoriJojulja>.Instance.PlayEffect(AlvafenSoriJungsim.Instance.ToolBackButton);
        }

    }


    public void ChangeButton() {

		// Toggles the tray between its slid-out and resting positions.
		if (isTrayOn) {
			trayOffF ();
		} else {
			trayOnF ();
		}
	}

	public void trayOnF()
	{
		isTrayOn = true;
	}
	public void trayOffF()
	{
		isTrayOn = false;
	}


	private bool isTrayOn = true;
	public Transform trayP;
	private Vector3 orgP;
	private Vector3 downP;
	float moveY = 0.2f;
	Vector3 targetP;


	public void Update()
	{
		Vector3 trayPos = trayP.localPosition;
		// Moves x a fraction deltaTime*10 of the remaining distance each frame: at 60 fps about
		// 17%, so the tray eases in and slows near its target. y and z are left as they are.
		trayPos.x = Mathf.Lerp(trayPos.x, isTrayOn ? downP.x : orgP.x, Time.deltaTime * 10f);
		trayP.localPosition = trayPos;
	}

	private BackButtonHandler onToolLoaded;
	public delegate void BackButtonHandler();
	/// <summary>
	/// Explicit accessors that route subscriptions to the private onToolLoaded delegate.
	/// </summary>
	public event BackButtonHandler OnToolLoaded
	{
		add
		{
			onToolLoaded += value;
		}
		remove
		{
			onToolLoaded -= value;
		}
	}


	#region Kijuk

	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		// Hits only this button's own collider, casting the ray from the GUI camera up to 1000
		// units.
		if (col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f))
		{
			return true;
		}
		return false;
	}

	private IEnumerator ClickBtn() {
		anim.Play("buttonAnimNormal");
		// Waits the full press clip before loading "JuBang" with -1, so the press animation is
		// seen before the scene changes.
		yield return new WaitForSeconds(anim.GetClip("buttonAnimNormal").length);
		Singleton<GiguLoader>.Instance.Load("JuBang", -1);

		anim.Play("buttonAnimIdle");
		yield return new WaitForSeconds(anim.GetClip("buttonAnimIdle").length);


		yield return null;
	}

	#endregion
}
