/*
 * A deep fryer basket that toggles between raised and lowered each time a touch presses its small
 * collider. Start records the placed position as the lowered spot, sets the raised spot 0.07
 * higher, and starts raised. Lowering sets TuigimgiController's button flag, plays its smoke, and
 * calls SetRigid on each active fried food. Raising clears the flag, stops the smoke, and calls
 * FinishRigid on the same foods 0.4 s later. Whenever no touch is held, FixedUpdate eases the
 * basket toward the spot that matches its state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DeepFryerBasket : Singleton<DeepFryerBasket> {
	private MTouch touch;
	public Collider SmallCollider;

	private Transform trans;

	private Vector3 orgPos;
	[HideInInspector]
	public bool StateUp;
	private Vector3 upPos;
	private GameCamera gameCam;
	[HideInInspector]
	public float GroundOffset;
	private Vector3 touchOrgPos;
	private Vector3 grabPos;
	private float tapTimer;
	private float lastEffectPlayed;

	// Use this for initialization
	void Start () {
		
		this.trans = transform;
		this.gameCam = Singleton<GameCamera>.Instance;
		this.orgPos = this.trans.position;
		this.upPos = this.orgPos;
		this.upPos.y += 0.07f;
		this.StateUp = true;
		this.trans.position = this.upPos;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.SHELVES);
	}

	void OnDestroy () {
		if (Singleton<TouchSystem>.Instance != null) {
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void OnTouch (List<MTouch> touches) {
		if (this.touch == null) {
			// Only a non-release touch that hits SmallCollider is taken and marked Used, and it is
			// held until Release, so each touch toggles once.
			this.touch = TouchSystem.FilterTouch(TouchFilter);
			if (this.touch == null) {
				return;
			}

			this.touchOrgPos = this.touch.ScreenPositionAtDepthOnPlane(0f);
			this.touch.Used = true;
			this.grabPos = this.trans.position;
			this.tapTimer = Time.time;
			if (!this.StateUp) {
                Singleton<TuigimgiController>.Instance.isButtonPshd = false;
                Singleton<TuigimgiController>.Instance.Smoke.Stop();

                this.StateUp = true;
                StartCoroutine("FinishRigid");
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TouchDeepFryerBasket, 0.3f, -1f);
            } else {
                this.StateUp = false;

                Singleton<TuigimgiController>.Instance.isButtonPshd = true;
                Singleton<TuigimgiController>.Instance.Smoke.Play();
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TouchDeepFryerBasket, 0.3f, -1f);

                // Only active food that has a TuigimgiEumsik component is made rigid.
                foreach (EumsikGakChae current in Singleton<EumsikJojulja>.Instance.GetActiveFood()) {
                    if( current.Object.GetComponent<TuigimgiEumsik>() != null) {
                        TuigimgiEumsik tuigimgiEumsik = current.Object.GetComponent<TuigimgiEumsik>();
                        tuigimgiEumsik.SetRigid();
                    }
                }
            }
			return;
			
		}
		else {
			if (this.touch.State != MTouchState.Release) {
				return;
			}
			Vector3 a = this.touchOrgPos - this.touch.ScreenPositionAtDepthOnPlane(0f);
			this.touch = null;
		}
	}
	void FixedUpdate () {
		Vector3 position = this.trans.position;
		// While a touch is held the basket does not move, and it starts easing after the release.
		if (this.touch != null) {
			return;
		}
		Vector3 b;
		Vector3 target = this.StateUp ? this.upPos : this.orgPos;
		// The basket closes the gap at rate 10 per second of fixed time.
		b = Vector3.Lerp(position, target, Time.fixedDeltaTime * 10f);
		this.trans.position = b;
	}

	void OnRelease (bool sound) {

	}

	private bool TouchFilter (MTouch newTouch) {
		Ray ray = newTouch.ToRay();
		RaycastHit raycastHit;
		return newTouch.State != MTouchState.Release && this.SmallCollider.Raycast(ray, out raycastHit, 1000f);
	}

	IEnumerator FinishRigid()
	{
		// FinishRigid is called 0.4 s after the basket starts rising.
		yield return new WaitForSeconds(0.4f);
		foreach (EumsikGakChae current in Singleton<EumsikJojulja>.Instance.GetActiveFood()) {
			if( current.Object.GetComponent<TuigimgiEumsik>() != null) {
				TuigimgiEumsik tuigimgiEumsik = current.Object.GetComponent<TuigimgiEumsik>();
				tuigimgiEumsik.FinishRigid();
			}
		}
		yield return null;
	}
}
