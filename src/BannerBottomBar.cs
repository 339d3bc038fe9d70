/*
 * Keeps a bottom banner bar on screen and swallows presses on it. Start moves the bar vertically
 * to a point 15% up from the bottom of the GUI view, then registers for GUI touches. OnTouch marks
 * each press that hits SmallCollider as used, so touch handlers that skip used touches ignore taps
 * on the banner.
 */
using UnityEngine;
using System.Collections.Generic;

public class BannerBottomBar : MonoBehaviour {
	private MTouch touch;
	public Collider SmallCollider;
	// Use this for initialization
	void Start () {

		// Right screen edge at 15% of the height; only the y of the projected point is used later.
		Vector2 mousePosition = new Vector2( (float)Screen.width, (Screen.height * 0.15f));


		Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
		Vector3 camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
		Plane plane = new Plane(forward, camPos + forward * 0.3f);

		Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(mousePosition);
		float dist = 0;
		plane.Raycast(ray, out dist);

		transform.position = new Vector3(transform.position.x, ray.GetPoint(dist).y, transform.position.z);
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}
	
	public void OnTouch(List<MTouch> touches)
	{
		if (touch == null)
		{
			// Only a press hitting SmallCollider, cast from the GUI camera, is taken.
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
			if (touch != null)
			{
				touch.Used = true;  //이게 버튼을 눌렀을 때 그 밑에 깔려 다른 터치 이벤트(배포한 박스입장에서는 버블 instantdistroy 이벤트 등)와 겹치는 경우를 방지하는 것이었음
				// Released in the same call, so each press is consumed once and nothing is tracked
				// afterward.
				touch = null; 
			}
		}
	}
	
	public void OnRelease()
	{
	}
	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;

        if (SmallCollider.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f))
        {
            return true;
		}
		return false;
	}
}
