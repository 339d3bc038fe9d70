/*
 * Button that opens a recipe panel and handles the panel's close button, both through GUI-layer
 * touches; the Android back key is routed to the same open path. Start also places the button
 * along the top edge of the screen, three quarters of the way across. The open path plays a press
 * animation before showing the panel, and a separate tray flag fades the sprite in or out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Runtime;

public class RecipeUI : MonoBehaviour {
	protected MTouch touch;
	protected MTouch touchRecipe;
	private Renderer sprite;
	private bool isVisible = false;
	private Animation animation;
	private Collider col;
	private GiguJojulja curTool;
	private bool isInJubang = false;
	public Animation anim;
	private float moveY = 0.2f;
	float tgScale = 0;
	public SpriteRenderer spriteRen;
	public GameObject recipeUI;
	public Collider recipeUIBtnCol;
	private bool isTrayOn = true;
	// Use this for initialization
	public void Start () 
	{
		animation = GetComponentInChildren<Animation>();
		isVisible = false;
		col = GetComponentInChildren<Collider>();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed += OnRelease;
		// Screen point at 75% of the width and the full height, e.g. (1440,1080) on 1920x1080. Its
		// ray is cut with a plane 0.3 units in front of the GUI camera, and only x and z of the
		// hit are used.
		Vector2 resolution = new Vector2(Screen.width - (Screen.width * 0.25f),Screen.height);
		Vector3 camPlaneNomal = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPlanePos = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane camPlane = new Plane(camPlaneNomal, camPlanePos+ camPlaneNomal * 0.3f);
        Ray camRay = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(resolution);
        float rayDistance;
		camPlane.Raycast(camRay, out rayDistance);
		transform.position = new Vector3(camRay.GetPoint(rayDistance).x, transform.position.y, camRay.GetPoint(rayDistance).z);
	}

	void OnDestroy()
	{
		// Each singleton is checked for existence before unsubscribing from it.
		if(Singleton<AlvafenJojulja>.Instance != null)
		{
			Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed -= OnRelease;
		}
		if(Singleton<TouchSystem>.Instance != null)
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	public event BackButtonHandler OnToolLoaded;

	public void OnTouch (List< MTouch> touches) 
	{
		// Touches are ignored unless NangJangJojulja reports closed.
		if (!Singleton<NangJangJojulja>.Instance.IsClosed) { return; }
		if (touch == null) {
			// Each press is handled at once and touch is cleared again, so no touch is held until
			// release; one call can both open and close.
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if (touch != null) {
				Singleton<SoriJojulja>.Instance.StopAllEffects();
				if (TouchFilter(touch)) {
					OnRelease();
				}
				touch = null;
			}
			touch = TouchSystem.FilterTouch(MTouchState.Press, RecipeUIBtnTouchFilter);
			if (touch != null) {
				Singleton<SoriJojulja>.Instance.StopAllEffects();
				if (RecipeUIBtnTouchFilter(touch)) {
					recipeUI.gameObject.SetActive(false);
					Singleton<GuiJojulja>.Instance.isReceipeOpen = false;
				}
				touch = null;
			}
		}
	}

	public void Update()
	{
		// tgScale is used as alpha: it eases toward 1 when the tray flag is on and toward 0 when
		// off, moving by dt×10 each frame.
		tgScale = Mathf.Lerp(tgScale,isTrayOn? 1 : 0,Time.deltaTime * 10);
		spriteRen.color = new Color(1,1,1,tgScale);
	}

	public void ChangeButton()
	{
		if(isTrayOn)
		{
			buttonOff();
		}else
		{
			buttonOn();
		}
	}

	public void buttonOn()
	{
		isTrayOn = true;
	}
	
	public void buttonOff()
	{
		isTrayOn = false;
	}

	public void OnRelease ()
	{
		// Back presses arrive here too, so an inactive object ignores them.
		if(!gameObject.activeSelf)
		{
			return;
		}
		// Opening only proceeds when JuingongViewJojulja exists.
		if(Singleton<JuingongViewJojulja>.Instance != null)
		{
			StartCoroutine(ClickBtn());
			Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton);
		}
	}

	protected bool TouchFilter (MTouch touch) 
	{
		RaycastHit hit;
		return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
	}
	protected bool RecipeUIBtnTouchFilter (MTouch touch) 
	{
		RaycastHit hit;
		return recipeUIBtnCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
	}
	private IEnumerator ClickBtn()
	{
		anim.Play("buttonAnimNormal");
		yield return new WaitForSeconds (anim.GetClip("buttonAnimNormal").length);
		recipeUI.gameObject.SetActive(true);
		Singleton<GuiJojulja>.Instance.isReceipeOpen = true;
		// Narrow screens, such as 4:3 (aspect 1.33), shift the panel to local x -2.73.
		if(Singleton<SunbanCamera>.Instance.getCam().aspect < 1.5)
		{
			recipeUI.transform.localPosition = new Vector3(-2.73f, recipeUI.transform.localPosition.y, recipeUI.transform.localPosition.z);
		}
		anim.Play("buttonAnimIdle");
		yield return new WaitForSeconds (anim.GetClip("buttonAnimIdle").length);
		yield return null;
	}
 
	public delegate	void BackButtonHandler();
}
