/*
 * Catches GUI presses on SmallCollider: a matching touch is marked Used and then forgotten, so
 * nothing is kept between frames.
 */
using UnityEngine;

public class NangjangBottomBar : MonoBehaviour
{
	private MTouch touch;

	public Collider SmallCollider;

	private void Start()
	{
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}

	private void OnDestroy()
	{
		if (Singleton<TouchSystem>.Instance != null)
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}

	public void OnTouch(System.Collections.Generic.List<MTouch> touches)
	{
		if (touch == null)
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
			if (touch != null)
			{
				touch.Used = true;
				touch = null;
			}
		}
	}

	private bool TouchFilter(MTouch newTouch)
	{
		Ray ray = newTouch.ToRay();
		// Any touch not yet released whose ray hits SmallCollider within 1000 units.
		return newTouch.State != MTouchState.Release && SmallCollider.Raycast(ray, out RaycastHit _, 1000f);
	}
}
