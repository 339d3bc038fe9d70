/*
 * Draws a thin guide line from where a press starts to where the finger currently is, on a plane
 * 0.2 units in front of the camera, and clears it on release. OnTouch picks the touch, Update
 * reads its state each frame, and OnTouchRelease resets both.
 */
using System.Collections.Generic;
using UnityEngine;

public class CuttingLine : MonoBehaviour
{

	LineRenderer lineRender;

	private MTouch touch;

	private Vector3 firstTouch = Vector3.zero;

	private Vector3 firstScreenTouch;

	private Vector3 secondTouch = Vector3.zero;

	private Vector3 secondScreenTouch;
	void Start()
	{
		firstTouch = Vector3.zero;
		secondTouch = Vector3.zero;
		lineRender = GetComponent<LineRenderer>();
		lineRender.SetWidth(0.001f, 0.001f);
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch,TouchWoosun.LAST);
	}

	void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void Update()
	{
		if (touch == null) return;
		// firstTouch stays Vector3.zero until a Press is seen, and the Hold branch treats that
		// zero as having no start point.
		if (touch.State == MTouchState.Press)
		{
			firstTouch = touch.ScreenPositionAtDepthOnCameraPlane(0.2f);

			firstScreenTouch = touch.Position;
		}
		if (touch.State == MTouchState.Release)
		{
			secondTouch = touch.ScreenPositionAtDepthOnCameraPlane(0.2f);
			secondScreenTouch = touch.Position;
			OnTouchRelease();
			return;
		}
		if (touch.State != MTouchState.Release && touch.State != MTouchState.Begin)
		{
			if (touch.State != MTouchState.Hold) return;
			if (firstTouch == Vector3.zero) return;
			Vector3 screenPos = touch.ScreenPositionAtDepthOnCameraPlane(0.2f);
			Vector3 first = firstTouch;
			Vector3 dir = screenPos - first;
			lineRender.SetPosition(0, first);
			lineRender.SetPosition(1, first + dir);
		}
		else
		{
			lineRender.SetPosition(0, Vector3.zero);
			lineRender.SetPosition(1, Vector3.zero);
		}
	}


	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			foreach (var t in touches)
			{
				RaycastHit hit;
				// A touch whose ray hits the tray collider within 1000 units ends the scan, so no
				// touches after it are checked in this call.
				if (Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(t.ToRay(), out hit, 1000))
				{
					break;
				}
				if (t.State == MTouchState.Press)
				{
					touch = t;
					break;
				}
				else if (t.State == MTouchState.Release)
				{
					OnTouchRelease();
				}
			}

		}
		else if (touch.State == MTouchState.Release)
		{
			OnTouchRelease();
		}

		return;
	}

	/// <summary>
	/// Drops the touch and collapses both line points to the origin, so nothing shows until the
	/// next press.
	/// </summary>
	public void OnTouchRelease()
	{
		touch = null;
		firstTouch = Vector3.zero;
		secondTouch = Vector3.zero;

		lineRender.SetPosition(0, Vector3.zero);
		lineRender.SetPosition(1, Vector3.zero);
	}
}
