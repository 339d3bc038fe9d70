/*
 * Turns the character's eyes and neck toward a held touch. OnTouch latches one held touch, marks
 * it Used and clears it on release. LateUpdate runs after Update each frame. It ramps touchTimer
 * up once the touch has been held longer than 0.1 s and lets it decay otherwise, and it uses
 * touchTimer to blend the neck and eye rotations toward a point taken from the touch. Disable and
 * Enable gate whether new touches are captured.
 */
using UnityEngine;
using System.Collections.Generic;

public class JuingongNoonJojulja : Singleton<JuingongNoonJojulja>
{

	MTouch touch;
	public Transform RightEye;
	public Transform LeftEye;
	public Transform NeckBone;
	public Transform HeadBone;
	public AnimationCurve EyeLookCurve;

	Quaternion lr;
	Quaternion rr;
	Quaternion nr;
	Quaternion hr;

	float touchTimer;
	Vector3 lookTarget;
	Vector3 neckTarget;

	bool isActive;

	public bool ReverseBending;
	public Vector3 MouthCenter;
	JuingongJojulja cc;

	public float ExtraRotation = 0f;

	Quaternion li;
	Quaternion ri;
	Quaternion ni;
	Quaternion hi;


	EumsikMulchae lookFood;
	float lookAtFoodTimer;
	Transform lookTransform;
	float lookAtTransformTime;

	bool lookFoodOverRide = false;

	float touchTime = 0;
	float lookBackDelay = 1f;

	public float DepthToCamera;

	// Use this for initialization
	void Start ()
	{
		isActive = true;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);
		li = Quaternion.Euler(0, -90, 0);
		ri = Quaternion.Euler(180, 0, 0) * Quaternion.Euler(0, -90, 0);
		// ni is a fixed correction rotation that LateUpdate multiplies onto the neck's look
		// rotation.
		ni = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 0, 90)  * Quaternion.Euler(0, -90, 0);
		hi = Quaternion.Euler(90, 0, 0) * Quaternion.Euler(0, 0, 90)  * Quaternion.Euler(0, -90, 0);

	}

	public void OnTouch(List<MTouch> touches)
	{
		if(isActive == false)
			return;
		if (touch == null)
		{
			// touchTime is stamped on every attempt while nothing is latched, so once a touch is
			// latched it holds the latch time, and LateUpdate's 0.1 s delay counts from then.
			touch = TouchSystem.FilterTouch(touches, MTouchState.Hold, true);
			touchTime = Time.time;
			if (touch == null)
				return;
			touch.Used =true;
		}
		else
		{
			// While a touch is latched, every other touch is ignored until that touch reports
			// Release.
			if(touch.State != MTouchState.Release) 
				return;
			touch = null;
		}
	}
	
	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance == null)
			return;
		Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	// Update is called once per frame
	void LateUpdate()
	{
		// eyeOn follows EyeLookCurve over touchTimer normalised to 0.5 s. neckOn ramps linearly
		// between touchTimer 0.2 and 0.32; for example, touchTimer 0.26 gives (0.06 / 0.12) = 0.5.
		var eyeOn = EyeLookCurve.Evaluate(Mathf.Clamp01(touchTimer / 0.5f));
		var neckOn = Mathf.Clamp01( (touchTimer - 0.2f) / 0.12f );
		var neckOff = 1 - neckOn;

		// Adds an ExtraRotation yaw on top of whatever rotation the head already has this frame.
		HeadBone.rotation = Quaternion.Euler(0, ExtraRotation, 0) * HeadBone.rotation;

		if (touch != null && (Time.time - touchTime > 0.1f)) {
			// While the touch is held, touchTimer is capped at 0.5. After release it decays at 0.8
			// per second, so dropping from 0.5 to 0 takes 0.625 s.
			touchTimer = Mathf.Clamp (touchTimer + Time.deltaTime, 0, 0.5f);

			var tp = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera, Singleton<GameCamera>.Instance.getCam());
            // Mirrors the target on y and z and stretches it by 1.5 before the bones aim at it.
            tp.y = tp.y * -1.5f;
            tp.z = tp.z * -1.5f;

            // The eyes smooth toward the target four times faster than the neck (20 versus 5 per
            // second).
            neckTarget = Vector3.Lerp (neckTarget, tp, Time.deltaTime*5);
			lookTarget = Vector3.Lerp (lookTarget, tp, Time.deltaTime*20);
			
			lr = Quaternion.Slerp (lr, Quaternion.LookRotation (lookTarget - LeftEye.position, Vector3.up), Time.deltaTime * 6);
			rr = Quaternion.Slerp (rr, Quaternion.LookRotation (lookTarget - RightEye.position, Vector3.up), Time.deltaTime * 6);
			
			Debug.DrawRay (RightEye.position, (RightEye.position - lookTarget));
			
			if (ReverseBending) {

			} else
			{
				nr = Quaternion.Slerp (nr, Quaternion.LookRotation (NeckBone.position - neckTarget, Vector3.up) * ni, Time.deltaTime * 6);
                // The neck step is capped at 10 degrees per frame and scaled by eyeOn, so it
                // starts at zero when touchTimer is zero.
                var newNr = Quaternion.RotateTowards(NeckBone.rotation, nr, Mathf.Min(10, 10) * eyeOn);
                NeckBone.rotation = newNr;
			}
			
		}  
		else {
			touchTimer = Mathf.Clamp (touchTimer - Time.deltaTime * 0.8f, 0, 1.1f);
			if (eyeOn >= 0.001f) {
				// After release, the neck keeps easing toward the last stored nr, and nr is
				// written back so the next frame continues from the applied rotation.
				var newNr = Quaternion.RotateTowards(NeckBone.rotation, nr, Mathf.Min(10, 10) * eyeOn);
				NeckBone.rotation = newNr;
				nr = newNr;
			}
		}

		if (eyeOn >= 0.001f) {
			// The eye steps are capped at 12 degrees and scaled by neckOn, so the eyes hold still
			// until touchTimer passes 0.2.
			var newLr = Quaternion.RotateTowards(LeftEye.rotation, lr, Mathf.Min(12,12) * neckOn);
			LeftEye.rotation = newLr;
			lr = newLr;
            var newRr = Quaternion.RotateTowards(RightEye.rotation, rr, Mathf.Min(12, 12) * neckOn);
			RightEye.rotation = newRr;
			rr = newRr;
		}
		
    }

	internal void LookAtFood(EumsikMulchae fgo, float time = 2f, bool overRide = false)
	{
		if(isActive == false)
			return;
		lookFoodOverRide = overRide;
		lookFood = fgo;
		lookAtFoodTimer = time;
	}

	public void Disable()
	{
		isActive = false;
		// Dropping the latched touch sends LateUpdate into its decay branch, which lets the bones
		// ease back.
		touch = null;
	}

	public void Enable()
	{
		isActive = true;
	}
}
