/*
 * Makes a plate selectable by tapping. A press that hits the child collider is held, and its
 * release stores this JubangPlate and its sibling index in GuiJojulja as the selected tray plate.
 */
using UnityEngine;

public class JubangPlateButton : MonoBehaviour {
	//------------------------------------------------------------------------------
	// Declare variables
	//------------------------------------------------------------------------------
	protected MTouch touch;
	private Collider col;
	private JubangPlate SunbanJubsi;

	//------------------------------------------------------------------------------
	// Start
	//------------------------------------------------------------------------------
	void Start()
	{
		// The GUI priority is used, unlike the drag components, which use the tray and shelf
		// priorities.
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);

		// GetComponentInChildren also finds a collider on this object itself, so the collider can
		// sit here or on a child.
		col = GetComponentInChildren<Collider>();		// for touch

		SunbanJubsi = GetComponent<JubangPlate>();
	}

	//------------------------------------------------------------------------------
	// OnTouch
	//------------------------------------------------------------------------------
	public void OnTouch(System.Collections.Generic.List<MTouch> touches)
	{
		if( null == touch )
		{
			// When no touch is held, this only looks for a new press and returns, so a press and
			// its release are never handled in the same call.
			touch = TouchSystem.FilterTouch(MTouchState.Press, (TouchSystem.TouchCondition)this.TouchFilter);
			return;
		}

		// The release is not hit-tested again, so lifting the finger outside the plate still
		// selects it.
		if (touch.State == MTouchState.Release)
		{
			touch = null;
			OnRelease();
		}
	}

	//------------------------------------------------------------------------------
	// OnDestroy
	//------------------------------------------------------------------------------
	void OnDestroy()
	{
		if( null != Singleton<TouchSystem>.Instance )
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	//------------------------------------------------------------------------------
	// When release touch, do action. It means pressed.
	//------------------------------------------------------------------------------
	public void OnRelease()
	{
		Singleton<GuiJojulja>.Instance.selectedTrayPlate = (JubangPlate) SunbanJubsi;
		// The plate's position among its parent's children serves as the selected index.
		Singleton<GuiJojulja>.Instance.selectedTrayPlateIdx = transform.GetSiblingIndex();
	}

	//------------------------------------------------------------------------------
	// handle touch filter
	//------------------------------------------------------------------------------
	protected bool TouchFilter(MTouch touch)
	{
		RaycastHit hit;
		// The ray uses GameCamera's camera and reaches up to 1000 units.
		bool ret = col.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000f);

		return ret;
	}
}
