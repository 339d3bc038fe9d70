/*
 * Toggles the glazing camera between two positions when its collider is pressed, and eases a tray
 * sideways toward an on or off position every frame. Start records the tray's rest position,
 * places the button near the top-left of the GUI camera view and registers for GUI touches.
 */
using UnityEngine;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

public class GlazingToolButton : MonoBehaviour {

	protected MTouch touch;
	bool isVisible = false;

	Animation animation;

	public Collider col;

	public Transform trayOn;
	public Transform trayOff;
	public Transform trayP;

	private Vector3 orgP;
	private Vector3 downP;
	private Vector3 targetP;

	private float moveY = 0.2f;
	private bool isTrayOn = true;
	// Use this for initialization
	void Start () {
		animation = GetComponentInChildren<Animation>();
		isVisible = false;
		isTrayOn = false;
		orgP = trayP.localPosition;
		downP = orgP + new Vector3(-0.8f,0f,0f);
		targetP = orgP;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
		// The point at 12% of screen width on the top edge (e.g. 120 px of 1000) is projected onto
		// a plane 0.3 units in front of the GUI camera; only its x and z are used, so the button
		// keeps its own height.
		Vector2 screenPos = new Vector2(0+Screen.width*0.12f, Screen.height);
		Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane nPlane = new Plane(forward, camPos+forward*0.3f);
		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(screenPos);
		float dist;
		nPlane.Raycast(ray, out dist);
		this.transform.position = new Vector3(ray.GetPoint(dist).x, this.transform.position.y, ray.GetPoint(dist).z);
	}

	public void OnTouch(List<MTouch> touches) {
		if (touch == null) {
			// The touch is cleared in this same call, so each press on col toggles once and
			// releases are never tracked.
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
			if (touch != null) {
				Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1.0f, -1.0f);
				if (TouchFilter(touch)) {
					OnRelease();
				}
				touch = null;
			}
		}
	}
	public void OnRelease() {
		if(Singleton<GlazingController>.Instance.isCamPosA) {
			Singleton<GlazingController>.Instance.SetCamPosAOff();
			trayP.transform.GetComponent<Animation>().Play("buttonAnimGlazing");
		} else {
			Singleton<GlazingController>.Instance.SetCamPosAOn();
			trayP.transform.GetComponent<Animation>().Play("buttonAnimGlazing");
		}
	}
	public void Update() {
		Vector3 trayTargetP = trayP.localPosition;
		// Each frame closes a deltaTime*10 share of the gap, about a sixth at 60 fps; while on,
		// the tray rests 0.8 local units left of its start.
		trayTargetP.x = Mathf.Lerp(trayTargetP.x, isTrayOn?downP.x:orgP.x, Time.deltaTime*10f);
		trayP.localPosition = trayTargetP;
	}
	/// <summary>
	/// Reads isTrayOn as it stands, so call it after trayOnF or trayOffF to show the new state.
	/// </summary>
	public void ChangeButton () {
		if (isTrayOn == true) {
			trayOff.gameObject.SetActive(true);
			trayOn.gameObject.SetActive(false);
		} else {
			trayOff.gameObject.SetActive(false);
			trayOn.gameObject.SetActive(true);
		}
	}
	public void trayOnF() {
		isTrayOn = true;
	}
	public void trayOffF() {
		isTrayOn = false;
	}
	protected bool TouchFilter( MTouch touch) {
		RaycastHit hit = new RaycastHit();
		return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
	}
	public void Show() {
		if (isVisible && Singleton<SunbanJojulja>.Instance.IsClosed) {
			return;
		}
		isVisible = true;
	}

	public void Hide() {
		if (isVisible == false && !Singleton<SunbanJojulja>.Instance.IsClosed) {
			return;
		}
		isVisible = false;
	}
	public bool IsVisible() {
		return isVisible;
	}

}
