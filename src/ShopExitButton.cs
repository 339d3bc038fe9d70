/*
 * Places a GUI back button near the top right of the screen and closes the shop when the button is
 * pressed or the Android back key fires. Start sets the position, registers OnTouch with the touch
 * system at GUI priority and subscribes OnRelease to the back-key event. OnDestroy removes only
 * the back-key handler. Both paths end in OnRelease, which hides the shop UI through a coroutine
 * and plays the back-button sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShopExitButton : MonoBehaviour {
	protected MTouch touch;
	private Renderer sprite;
	private bool isVisible;
	private Animation animation;
	private Collider col;
	private GiguJojulja curTool;
	private bool isInJubang;
	public Animation anim;

	public delegate void BackButtonHandler();
	public event BackButton.BackButtonHandler OnToolLoaded;

	float moveY = 0.2f;

	// Use this for initialization
	public void Start () {
		animation = GetComponentInChildren<Animation> ();
		isVisible = false;
		col = GetComponentInChildren<Collider> ();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed += OnRelease;
		// Screen point at 90% of the width on the top edge, for example x = 972 on a
		// 1080-pixel-wide screen.
		Vector2 pos = new Vector2(0+Screen.width*0.9f, Screen.height);
		Vector3 camForward = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
		// This plane faces the GUI camera 0.3 units in front of it. Where the ray hits it gives x
		// and z, and the button keeps its own y.
		Plane plane = new Plane(camForward, camPos+camForward*0.3f);
		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(pos);
		float distToPlane;
		plane.Raycast(ray, out distToPlane);
		transform.position = new Vector3 (ray.GetPoint(distToPlane).x, transform.position.y, ray.GetPoint(distToPlane).z);		
	}

	private void OnDestroy() {
		if (Singleton<AlvafenJojulja>.Instance != null) {
			Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed -= OnRelease;
		}
	}

	//Touch System
	public void OnTouch(List<MTouch> touches) {
		if(touch == null) {
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
			if(touch != null) {
				if(TouchFilter(touch)) {
					OnRelease();
				}
				// Cleared right after handling, so each press is acted on in the call that finds
				// it, and the next press is checked fresh.
				touch = null;
			}
		}
	}

	public void OnRelease() {
		if (Singleton<JuingongViewJojulja>.Instance != null) {
			StartCoroutine(ClickBtn ());
			Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1f);
		}
	}

	protected bool TouchFilter(MTouch touch) {
		RaycastHit hit;
		return col.Raycast (touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000.0f);
	}

	private IEnumerator ClickBtn() {
		Singleton<GuiJojulja>.Instance.HideShopUI();
		yield return null;
	}
}
