/*
 * Base for touch buttons that act on release. A press whose SunbanCamera ray hits this object's
 * collider is claimed, and on release OnRelease runs only if the touch still hits the collider, so
 * dragging off cancels the tap. Subclasses override OnRelease, and LockTouch makes OnTouch ignore
 * every touch list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIButton : MonoBehaviour
{
	protected MTouch touch;
	protected Collider col;
    protected bool LockTouch;
    public bool AllowDragOut;
    protected Vector3 orgTouchPos;

	void Start()
	{
		col = GetComponent<Collider>();
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
	}
	
	private void OnDestroy()
	{
        if(Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
	
	public void OnTouch(List<MTouch> touches)
	{
        if(LockTouch == true)
            return;
        
		if( touch == null )
		{
			touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
            
			if( touch == null ) return;

			touch.Used = true;
            orgTouchPos = touch.ScreenPositionAtDepthOnPlane(0);
		}
		else
		{	
            if(touch.State == MTouchState.Release)
			{
				if( TouchFilter(touch) )
				{
					OnRelease();
				}
                // The touch is dropped on every release, whether or not it hit, which frees the
                // button for the next press.
                touch = null;
			}
        }
	}

	protected virtual void OnRelease(){
    }

	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;

		return col.Raycast( touch.ToRay(Singleton<SunbanCamera>.Instance.getCam()) , out hit, 1000 );
	}
}
