/*
 * Drives a machine whose two push buttons step a rail across six positions and whose drag area
 * spins the piece at the current position. OnTouch is registered in Start; it claims presses and
 * sets flags and targets. Update eases the button heights, the rail and the spin toward those
 * targets every frame. curIdx ties the parts together: the buttons change it, and SetRotGeo
 * re-picks rotateCenter from the rail child at that index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PippingMachineController : Singleton<PippingMachineController> {
	MTouch touch;
	public Collider ButtonCollider;

	public bool isButtonPshd;
	float buttonTargetZ;
	public Transform button;

	MTouch touchB;
	public Collider ButtonColliderB;

	public bool isButtonPshdB;
	float buttonTargetZB;
	public Transform buttonB;

	/// <summary>
	/// Pressed and rest heights are taken from button A only and reused for button B.
	/// </summary>
	float pshdPosY;
	float origPosY;

	public Transform SlotA;
	public Transform SlotB;
	public Transform SlotC;
	public Transform SlotD;
	public Transform SlotE;
	public Transform SlotF;

	public GameObject railGeo;
	float curRailPosX;
	float targetRailPosX;

	/// <summary>
	/// Rail position index, kept between 0 and 5 by RailMoveUp and RailMoveDown.
	/// </summary>
	int curIdx;

	public GameObject pippingObject;
	public PipperController pipperController;

	MTouch rotateTouch;
	public Collider rotCollider;

	bool isRotaing = false;
	/// <summary>
	/// Screen distance the rotation touch moved during the last Hold frame; under 0.05 the spin
	/// target is zero.
	/// </summary>
	float touchDeltaDist;

	/// <summary>
	/// Eased spin amount, applied each frame as degrees around Y, so it acts as a speed rather than
	/// an angle.
	/// </summary>
	float rotateVal = 0;
	public GameObject rotateCenter;
	// Use this for initialization
	void Start () {
		Singleton<BottomSunbanJojulja>.Instance.SetItems(1);

		isButtonPshd = isButtonPshdB = false;
		origPosY = button.localPosition.y;
		pshdPosY = origPosY - 0.005f;
		curRailPosX = targetRailPosX = railGeo.transform.localPosition.x;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
		curIdx = 0;
		SetRotGeo();
		// A value of -1 skips the food spawn.
		if(Singleton<GiguLoader>.Instance.autoFoodImport != -1)
		{
			Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
			StartCoroutine(SpawnFoodCo());
		}
	}

	IEnumerator SpawnFoodCo()
	{
		// Waits to frame end after SpawnTrayFood, then calls ReleaseTouch(false) on each table
		// food item's drag.
		yield return new WaitForEndOfFrame();
		if(Singleton<EumsikJojulja>.Instance.tableFood.Count >0)
		{
			foreach (var curInst in Singleton<EumsikJojulja>.Instance.tableFood)
			{
				curInst.Object.drag.ReleaseTouch(false);
			}
		}
	}
	
	void OnDestroy() 
	{
		if(Singleton<TouchSystem>.Instance != null)
		{
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}

	void OnTouch (List<MTouch> touches)
	{
		if (touch == null) {
			// Picks a newly pressed touch whose ray hits the button collider within 1000 units, or
			// null if there is none.
			touch = TouchSystem.FilterTouch(touches, MTouchState.Press, delegate(MTouch MTouch) {
				RaycastHit hit;
				return ButtonCollider.Raycast(MTouch.ToRay(), out hit, 1000);
			});
            if (touch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.DeepFryerButtonClick);

                isButtonPshd = true;
				RailMoveUp();
			}
		} else {
			// While button A's touch is held, this return also skips the button B and rotation
			// checks for that call.
			if (touch.State != MTouchState.Release) {
				return;
			}
			isButtonPshd = false;
			touch = null;
		}

		if (touchB == null) {
			touchB = TouchSystem.FilterTouch(touches, MTouchState.Press, delegate(MTouch MTouch) {
				RaycastHit hit;
				return ButtonColliderB.Raycast(MTouch.ToRay(), out hit, 1000);
			});
            if (touchB != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.DeepFryerButtonClick);
                isButtonPshdB = true;
				RailMoveDown();
			}
		} else {
			// Likewise, a held button B touch skips the rotation check.
			if (touchB.State != MTouchState.Release) {
				return;
			}
			isButtonPshdB = false;
			touchB = null;
		}

		if(rotateTouch == null)
		{
			rotateTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, delegate(MTouch MTouch) {
				RaycastHit hit;
				return rotCollider.Raycast(MTouch.ToRay(), out hit, 1000);
			});

			
		}else
		{
			if (rotateTouch.State == MTouchState.Release)
			{
				isRotaing = false;
				rotateTouch = null;
			}
		}
	}

	void RailMoveUp()
	{
		if(curIdx + 1 < 6)
		{
			curIdx++;
			// The target is 0.15 units per index, e.g. index 3 gives 0.45; Update writes it to the
			// rail's local z.
			targetRailPosX = 0.15f * curIdx;
			SetRotGeo();
		}
	}

	void RailMoveDown()
	{
		if (curIdx - 1 > -1)
		{
			curIdx--;
			targetRailPosX = 0.15f * curIdx;
			SetRotGeo();
		}
	}
	void SetRotGeo()
	{
		// Needs the rail to have a child at curIdx with at least one child of its own.
		rotateCenter = railGeo.transform.GetChild(curIdx).GetChild(0).gameObject;
	}
	void Update () 
	{
		Vector3 tempBtnPos = button.localPosition;
		buttonTargetZ = isButtonPshd ? pshdPosY : origPosY;
		tempBtnPos.y = Mathf.Lerp(tempBtnPos.y, buttonTargetZ, Time.deltaTime * 30);
		button.localPosition = tempBtnPos;

		Vector3 tempBtnPosB = buttonB.localPosition;
		buttonTargetZB = isButtonPshdB ? pshdPosY : origPosY;
		tempBtnPosB.y = Mathf.Lerp(tempBtnPosB.y, buttonTargetZB, Time.deltaTime * 30);
		buttonB.localPosition = tempBtnPosB;

		curRailPosX = Mathf.Lerp(curRailPosX, targetRailPosX, Time.deltaTime * 5);
		railGeo.transform.localPosition = new Vector3(railGeo.transform.localPosition.x, railGeo.transform.localPosition.y, curRailPosX);

		// Default spin is +3, reversed to -3 while the drag is judged to go the other way round
		// the center.
		float tgRotVal = isRotaing == false ? 3 : -3;
		if(rotateTouch == null|| touchDeltaDist < 0.05f|| pipperController.isOn)
		{
			tgRotVal = 0;
		}

		if(rotateCenter != null)
		{
			rotateVal = Mathf.Lerp(rotateVal, tgRotVal, Time.deltaTime * 2);
			rotateCenter.transform.parent.Rotate(new Vector3(0, rotateVal, 0));
		}

		if(rotateTouch == null)
		{
			return;
		}
		if(rotateTouch.State == MTouchState.Hold) 
		{
			Vector2 screenPos = (Vector2)Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(rotateCenter.transform.position);
			touchDeltaDist = (rotateTouch.Position - prePos).magnitude;
			Vector2 cur2DDir = rotateTouch.Position - prePos;
			Vector2 dirA = cur2DDir.normalized;
			Vector2 dirB = (rotateTouch.Position - screenPos).normalized;
			// crossP is the radial direction from the center to the touch, turned a quarter turn.
			// With the touch right of the center, dirB is (1,0) and crossP is (0,-1,0): dragging
			// up gives dot -1, so isRotaing becomes true and the target is -3; dragging down gives
			// dot 1 and the target stays +3.
			Vector3 crossP = Vector3.Cross(dirB,new Vector3(0,0,1));

			float resultCross = Vector3.Dot(dirA,crossP);
			if(resultCross < -0.8f)
			{
				isRotaing = true;
			}else
			{
				isRotaing = false;
			}
					
			prePos = rotateTouch.Position;
		}
	}
    /// <summary>
    /// Rotation touch position from the previous Hold frame.
    /// </summary>
    Vector2 prePos;
    public GameObject pipperBodyGeo;
    public GameObject pipperTopGeo;

}
