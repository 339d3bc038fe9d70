/*
 * Runs a press button that toggles a liquid stream into a cup. OnTouch is registered at TOOL
 * priority in Start and removed in OnDestroy. It claims a pressed touch that
 * TouchSystem.FilterTouch matches against ButtonTouchFilter, a raycast onto ButtonCollider. Each
 * claimed press flips isOn and either starts filling after 0.2 s or stops at once. Update eases
 * the button's local z toward buttonTargetZ every frame and, while the state is Filling, fades the
 * alpha of the CupWater singleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class JungsugiJojulja : Singleton<JungsugiJojulja> {

	public Collider ButtonCollider;
	public Transform Button;
	MTouch touch;
	public JungLiquidStream liquidStream;
	public State state = State.Default;

	public enum State { Default, Filling };

	public CupWater cW;

	public JewsergiCup jewsergiCup;

	private float buttonTargetZ = 0.008470011f;
	private bool isOn;
	public Color waterColor;

	private void Start() {
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
	}

	private void OnDestroy() {
		if (Singleton<TouchSystem>.Instance != null) {
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	private void OnTouch(List<MTouch> touches) {

		if (touch == null) {
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter);
			if (touch != null) {

				// isOn starts false, so the first press stops filling and sets isOn. The next
				// press starts filling only if jewsergiCup.isInJewSergi is false; otherwise it
				// stops again.
				if (isOn && !jewsergiCup.isInJewSergi) {
					StartFilling ();
					buttonTargetZ = 0.00758f;
					isOn = false;
				} else {
					StopFilling ();
					buttonTargetZ = 0.00847f;
					isOn = true;
				}	
			}
		} else if (touch.State == MTouchState.Release) {
			buttonTargetZ = 0.00847f;
			touch = null;
		} 
	}

	private bool ButtonTouchFilter(MTouch MTouch) { //터치중인 터치 선별기
		RaycastHit h;
		return ButtonCollider.Raycast(MTouch.ToRay(), out h, 1000);
	}

	private void Update() {
		if (touch != null) {
			// Holds the button at the pressed depth for as long as a touch is claimed, overriding
			// the value set on press.
			buttonTargetZ = 0.00758f;
		}
		switch (state) {
		case State.Default:
			break;
		case State.Filling:
			Color waterColor = Singleton<CupWater>.Instance.GetColor();
			// Alpha shrinks by a tenth per frame while it is above 0.4, for example 0.5 → 0.45 →
			// 0.405 → 0.3645, and then stops.
			if (waterColor.a > 0.4) {
				waterColor.a *= 0.9f;
				Singleton<CupWater>.Instance.UpdateColor(waterColor);
			}
			break;
		}

		Vector3 pos = Button.localPosition;
		// t = deltaTime × 30 is about 0.5 at 60 fps, so the button covers about half its remaining
		// distance each frame.
		pos.z = Mathf.Lerp(pos.z, buttonTargetZ, Time.deltaTime * 30);
		Button.localPosition = pos;
	}

	void OnFillingFinished() {
		state = State.Default;
		liquidStream.endStream ();
		cW.StopFilling ();
	}

	void OnFilling() {
		state = State.Filling;
		liquidStream.startStream ();

		cW.StartFilling ();
	}

	public void StartFilling() {
		StartCoroutine ("StartFillingCo");
	}

	public void StopFilling() {
		OnFillingFinished ();
	}

	private IEnumerator StartFillingCo() {
		yield return new WaitForSeconds(0.2f);
		OnFilling ();
		yield return null;
	}
}
