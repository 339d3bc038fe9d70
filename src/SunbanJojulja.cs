/*
 * Runs the slide-out tray shelf that holds a row of plates. It lays out the plates, shows or hides
 * the shelf, lets the player drag foods, liquids, cups, bowls and tools over the tray, and drops
 * each one onto the nearest plate. OnTouch is registered in Start for TouchWoosun.TRAY input; it
 * turns a held touch into foodTouch plus the matching current field or selection list, and on
 * release hands the carried object to a plate. Update eases the shelf toward its open or hidden
 * height, moves the camera with it and makes each carried object follow foodTouch. The Release
 * helpers stop the floating and clear that shared state.
 */
using System.Collections.Generic;
using UnityEngine;

public class SunbanJojulja : Singleton<SunbanJojulja>
{
	/// <summary>
	/// Plates in left-to-right layout order. AddPlate places each one at the width taken by those
	/// already listed, and the nearest-plate and empty-plate searches walk this same order.
	/// </summary>
	private List<SunbanJubsi> plates;

	/// <summary>
	/// Foods currently selected for dragging. More than one means a group drag; exactly one means a
	/// single drag through currentFoodGameObject.
	/// </summary>
	public List<EumsikMulchae> selFgoGrp;

	/// <summary>
	/// Members of selFgoGrp that have started floating during a group drag. Cleared once the group
	/// is dropped or a liquid drag is released.
	/// </summary>
	public List<EumsikMulchae> activeSelFgoGrp;
	public LiquidFoodGameObject selLiquid;
	public LiquidFoodGameObject activeLiquid;

	/// <summary>
	/// Held touch that carries a food from the bottom fifth of the screen while the tray is closed.
	/// It is kept only while it stays held and passes OpenTouchFilter.
	/// </summary>
	MTouch openTouch;
	/// <summary>
	/// The single touch that drags whatever is being carried. Update follows it, and its Release
	/// state in OnTouch drops the carried object onto a plate.
	/// </summary>
	MTouch foodTouch;
	/// <summary>
	/// Touch that pressed on the tray collider. It is kept until released or until LoseScrollTouch
	/// is called, and while set it blocks the tap-outside close in OnTouch.
	/// </summary>
	MTouch scrollTouch;

	public Transform TrayItem43;
	public Transform TrayItem;
	public Transform PlateHolder;
	public Transform ScreenLeftSide;
	public Transform TrayShelf;
	public Transform TrayShelfGeo;
	public Transform TrayStuffHolder;
	public Transform TempSpotHolder;
	public Collider TrayCollider;
	public Collider TrayButtonCollider;

	public GameObject TrayCupPrefab;
	public GameObject PlatePrefab;
	public GameObject TempSpotPrefab;
	public GameObject TrayFoodPrefab;
	public GameObject TrayTulFoodPrefab;
	public GameObject TrayLiquidFoodPrefab;
	public GameObject TrayLiquid;
	public GameObject TrayMixtureMesh;



	public GameObject TrayLiquidFoodgo;

	EumsikMulchae currentFoodGameObject;

	JewsergiCup currentJewsergiCup;
	MixerBowlController currentBowl;
	MoldingMainTul currentMoldingTul;
	Tul currentTul;

	public int TrayLayer;

	/// <summary>
	/// Shelf heights. Start sets trayHiddenY 0.05 above trayOrgY; Update eases toward it when
	/// closed, or toward trayOrgY + 0.015 when open.
	/// </summary>
	float trayOrgY;
	float trayHiddenY;

	public float CondimentWidth;

	float holderTargetX;

	float screenLeftSideX;
	Vector3 orgScrollPos;
	/// <summary>
	/// Right end of the plate row: plateHolderOrgX plus the total plate width. RecomputeTrayLength
	/// keeps it current.
	/// </summary>
	float trayLength;
	float plateHolderOrgX;

	float holderOrgX;
	float orgHolderX;
	float str;

	public float depthLen;

	/// <summary>
	/// Camera offset applied when the shelf is fully out; Update scales it by how far the shelf is
	/// out.
	/// </summary>
	public float camScrollY = 0.05f;

	Vector3 scrollLastPos;

	public float trayMin;
	public float trayMax;

	public bool IsClosed = true;

	/// <summary>
	/// Cap used by SetAvailablePlateForFood: once the plate count reaches it, that method returns
	/// no plate at all.
	/// </summary>
	private int maXimumPlates = 6;

	void Start()
	{
		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY);

		// Created before the AddPlate calls below, which read plates.Count to place each new
		// plate.
		plates = new List<SunbanJubsi>();

		selFgoGrp = new List<EumsikMulchae>();
		activeSelFgoGrp = new List<EumsikMulchae>();

		trayOrgY = TrayShelf.localPosition.y;
		// The shelf starts hidden, 0.05 above its authored height.
		trayHiddenY = trayOrgY + 0.05f;

		Vector3 p = TrayShelf.localPosition;
		p.y = trayHiddenY;
		TrayShelf.localPosition = p;

		trayLength = 20.0f;

		holderOrgX = TrayStuffHolder.localPosition.z;
		plateHolderOrgX = PlateHolder.transform.localPosition.x;
		holderTargetX = holderOrgX + CondimentWidth;

		// Screens with an aspect ratio below 1.5 (for example 4:3, which is 1.33) swap in the
		// alternate tray item and move the plate holder 0.015 back along z.
		if (SunbanCamera.Instance.getCam().aspect < 1.5f)
		{
			TrayItem.gameObject.SetActive(false);
			TrayItem43.gameObject.SetActive(true);
			PlateHolder.transform.localPosition += new Vector3(0, 0, -0.015f);
		}

		// Three plates start on the tray. With 0.045 per plate they sit at x = 0, 0.045 and 0.09
		// inside PlateHolder.
		AddPlate();
		AddPlate();
		AddPlate();
	}

	private void AddPlate()
	{
		GameObject plateGo = Instantiate(PlatePrefab) as GameObject;
		SunbanJubsi p = plateGo.GetComponent<SunbanJubsi>();

		plateGo.transform.parent = PlateHolder;
		// The new plate is placed before it is added, so its x equals the width of the plates
		// already there; a fourth plate would go at 3 × 0.045 = 0.135.
		plateGo.transform.localPosition = new Vector3(TotalSpotsWidth(), 0.0f, 0.0f);

		plates.Add(p);

		RecomputeTrayLength();
	}

	private float TotalSpotsWidth()
	{

		// Spacing per plate, reduced to 0.04 below a 1.5 aspect ratio. Three plates therefore span
		// 0.135 or 0.12.
		float oneWidth = 0.045f;
		if (SunbanCamera.Instance.getCam().aspect < 1.5f)
		{
			oneWidth = 0.04f;
		}

		return (plates.Count * oneWidth);
	}

	private void RecomputeTrayLength()
	{
		// Called after each plate is added, so the length includes the new plate.
		trayLength = plateHolderOrgX + TotalSpotsWidth();
	}
	internal void LoseScrollTouch()
	{
		scrollTouch = null;
	}

	/// <summary>
	/// Returns the plate whose world position is the shortest straight-line distance from p. On
	/// equal distances the earlier plate in the list is kept, and with no plates the result is
	/// null.
	/// </summary>
	SunbanJijum FindClosestPlate(Vector3 p, List<SunbanJijum> ignores = null)
	{
		SunbanJijum best = null;
		float minMag = float.MaxValue;

		foreach (SunbanJijum s in this.plates)
		{
			float d = (p - s.transform.position).magnitude;
			if (d < minMag && (ignores == null || !ignores.Contains(best)))
			{
				best = s;
				minMag = d;
			}
		}

		return best;
	}

	/// <summary>
	/// The food argument does not affect the choice; the result is the nearest plate, whether or
	/// not it already holds something.
	/// </summary>
	public SunbanJijum FindClosestAvailablePlateForFood(EumsikGakChae food, Vector3 point)
	{
		List<SunbanJijum> ignores = new List<SunbanJijum>();
		SunbanJijum best = null;
		best = FindClosestPlate(point, ignores);
		return best;
	}
	public SunbanJijum FindClosestAvailablePlateForLiquid(Vector3 point)
	{
		List<SunbanJijum> ignores = new List<SunbanJijum>();
		SunbanJijum best = null;
		best = FindClosestPlate(point, ignores);
		return best;
	}

	/// <summary>
	/// Returns the first empty plate only while fewer than maXimumPlates plates exist. With three
	/// plates and a cap of six it returns FindEmptySpot's result, which is null when every plate
	/// holds something.
	/// </summary>
	SunbanJijum SetAvailablePlateForFood()
	{

		List<SunbanJijum> ignores = new List<SunbanJijum>();
		SunbanJijum best = null;
		if (plates.Count < maXimumPlates)
		{
			best = FindEmptySpot();

			if (best == null)
			{
				return null;
			}
			return best;
		}

		else
		{
			return best;
		}
	}

	/// <summary>
	/// Returns the first plate in list order with no foods and no liquids, or null when each plate
	/// holds at least one.
	/// </summary>
	public SunbanJijum FindEmptySpot()
	{

		List<SunbanJijum> ignores = new List<SunbanJijum>();
		SunbanJijum best = null;

		foreach (SunbanJijum pos in this.plates)
		{
			if (pos.GetTrayFoods().Count == 0 && pos.GetTrayLiquids().Count == 0)
			{
				best = pos;
				break;
			}
		}
		return best;
	}

	/// <summary>
	/// Counts plates holding at least one food or liquid. With three plates of which one is filled,
	/// it returns 1.
	/// </summary>
	public int GetAvailableSpotCount()
	{
		int spotUsed = 0;
		foreach (SunbanJijum pos in this.plates)
		{
			if (pos.GetTrayFoods().Count != 0 || pos.GetTrayLiquids().Count != 0)
			{
				spotUsed += 1;
			}
		}
		return spotUsed;
	}

	/// <summary>
	/// Stops the single dragged food from floating and forgets it. When nothing is held, it only
	/// clears the field.
	/// </summary>
	void ReleaseFoodTouch()
	{
		if (currentFoodGameObject != null)
		{
			currentFoodGameObject.StopFloat();
		}
		currentFoodGameObject = null;
	}

	/// <summary>
	/// Stops every floating group member but leaves activeSelFgoGrp filled; the drop in OnTouch
	/// clears the list afterwards.
	/// </summary>
	void ReleaseFoodGrpTouch()
	{
		if (activeSelFgoGrp.Count == 0)
		{
			return;
		}
		foreach (EumsikMulchae fgo in activeSelFgoGrp)
		{
			fgo.StopFloat();
		}
	}

	/// <summary>
	/// Empties the group list without stopping its members from floating, then stops and forgets
	/// the active liquid.
	/// </summary>
	void ReleaseLqdTouch()
	{
		activeSelFgoGrp.Clear();
		if (activeLiquid != null)
		{
			activeLiquid.StopFloat();
			activeLiquid = null;
		}

	}
	void ReleaseJewsergiCupTouch()
	{
		if (currentJewsergiCup != null)
		{
			currentJewsergiCup.StopFloat();
		}
		currentJewsergiCup = null;
	}
	void ReleaseBowlTouch()
	{
		if (currentBowl != null)
		{
			currentBowl.StopFloat();
		}
		currentBowl = null;
	}

	void ReleaseMopldingTulTouch()
	{
		if (currentMoldingTul != null)
		{
			currentMoldingTul.StopFloat();
		}
		currentMoldingTul = null;
	}

	void ReleaseTulTouch()
	{
		if (currentTul != null)
		{
			currentTul.StopFloat();
		}
		currentTul = null;
	}

	public void AddTableFood()
	{
		// Each table food goes onto the first empty plate. The loop stops at the first food for
		// which no empty plate is returned.
		foreach (EumsikGakChae fgo in EumsikJojulja.Instance.GetTableFood())
		{
			// Both calls return the same plate, since nothing changes between them.
			if (SetAvailablePlateForFood() != null)
			{
				SetAvailablePlateForFood().AddFood(fgo, 0f, false, false);
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Moves every food and liquid on the plate at index plateNum back into the scene through the
	/// plate's spawn methods, then destroys the tray copies. plateNum must be a valid index into
	/// plates.
	/// </summary>
	public void SpawnTrayFood(int plateNum)
    {
		SunbanJubsi p = plates[plateNum];

		// Walks backwards because DetachFood removes the entry from the list being indexed;
		// counting down keeps the remaining indices valid.
		for (int i = p.GetTrayFoods().Count - 1; i >= 0; i--)
        {
			SunbanEumsik tf = p.GetTrayFoods()[i];
			MTouch t = new MTouch();
			tf.Spot.DetachFood(tf);

			// Food made with a tool respawns from its first child object. Other food takes the
			// can, pack or plain spawn path, chosen from its blueprint in that order.
			if (tf.isTulFood)
            {
				tf.Spot.SpawnTulFoodI(tf, t, tf.transform.GetChild(0).gameObject);
			}
			else
            {
				if (tf.Instance.OriginBlueprint.isCan)
                {
					tf.Spot.SpawnCanFoodI(tf, t);
				}
				else if (tf.Instance.OriginBlueprint.isPack)
                {
					tf.Spot.SpawnPackFoodI(tf, t);
				}
				else
                {
					tf.Spot.SpawnFoodI(tf, t);
				}
				
            }

			Destroy(tf.gameObject);
        }

		// Liquids go through the same detach, respawn and destroy steps, each with its own fresh
		// touch.
		for (int i = p.GetTrayLiquids().Count - 1; i >= 0; i--)
        {
			TrayLiquidFood tf = p.GetTrayLiquids()[i];
			MTouch t = new MTouch();
			tf.Spot.DetachLiquid(tf);

			tf.Spot.SpawnLiquidI(tf, t);
			t = null;
			Destroy(tf.gameObject);
		}
	}

	public void Close()
	{
		IsClosed = true;

	}
	public void Open()
	{
		IsClosed = false;
	}

	internal void ReleaseTouch(MTouch touch)
	{
		if (foodTouch != touch)
		{
			return;
		}
		currentFoodGameObject = null;
		foodTouch = null;
	}

	private void LateUpdate()
	{
		// Render queue counter that starts at EumsikJojulja.MaxRenderQueue each frame. It is
		// passed by reference through the plates in list order, so each plate sees the value left
		// by the one before it.
		int depth = EumsikJojulja.MaxRenderQueue;

		foreach (SunbanJubsi p in this.plates)
		{
			p.Render(ref depth);
		}
	}

	// Update is called once per frame
	void Update()
	{
		Vector3 v = TrayShelf.localPosition;
		// Closes a deltaTime × 10 fraction of the remaining gap per frame, about a sixth at 60
		// frames per second. The open target sits 0.015 above trayOrgY.
		v.y = Mathf.Lerp(v.y, IsClosed == true? trayHiddenY : trayOrgY + 0.015f, Time.deltaTime * 10.0f);
		TrayShelf.localPosition = v;

		// Each carried kind follows the same touch. If the touch leaves the tray collider, the
		// object is released; otherwise it floats to the touch point at the shelf's distance from
		// the game camera, 0.05 closer for foods and liquids and 0.03 closer for cups, bowls and
		// tools.
		if (foodTouch != null)
		{
			if (currentFoodGameObject != null)
			{
				if (!TouchFilter(foodTouch))
				{
					ReleaseFoodTouch();
				}
				else
				{
					Vector3 sourceForTrayShelf = (TrayShelfGeo.position - GameCamera.Instance.transform.position);
					float depth = sourceForTrayShelf.magnitude;
					currentFoodGameObject.FloatTo(foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.05f, SunbanCamera.Instance.getCam()));
				}
			}

			// A group drag moves every selected food, not only the active list, to the same point.
			if (activeSelFgoGrp.Count > 1)
			{
				Vector3 sourceForTrayShelf = (TrayShelfGeo.position - GameCamera.Instance.transform.position);
				float depth = sourceForTrayShelf.magnitude;
				if (!TouchFilter(foodTouch))
				{
					ReleaseFoodGrpTouch();
				}
                else
                {
					foreach (EumsikMulchae fgo in selFgoGrp)
                    {
						fgo.FloatTo(foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.05f, SunbanCamera.Instance.getCam()));
					}
				}
			}
			if (activeLiquid != null)
			{
				Vector3 sourceForTrayShelf = (TrayShelfGeo.position - GameCamera.Instance.transform.position);
				float depth = sourceForTrayShelf.magnitude;
				if (!TouchFilter(foodTouch))
				{
					ReleaseLqdTouch();
				}
				else
				{
					activeLiquid.FloatTo(foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.05f, SunbanCamera.Instance.getCam()));
				}
			}

			if (currentJewsergiCup != null)
			{
				if (!TouchFilter(foodTouch))
				{

					ReleaseJewsergiCupTouch();
				}
				else
				{
					Vector3 sourceForTrayShelf = (TrayShelfGeo.position - GameCamera.Instance.transform.position);
					float depth = sourceForTrayShelf.magnitude;
					currentJewsergiCup.FloatTo(foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam()));

					Vector3 vec = foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam());
				}
			}

			if (currentBowl != null)
			{
				if (!TouchFilter(foodTouch))
				{

					ReleaseBowlTouch();
				}
				else
				{
					Vector3 sourceForTrayShelf = (TrayShelfGeo.position - GameCamera.Instance.transform.position);
					float depth = sourceForTrayShelf.magnitude;
					currentBowl.FloatTo(foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam()));

					Vector3 vec = foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam());
				}
			}

			if (currentMoldingTul != null)
			{
				if (!TouchFilter(foodTouch))
				{
					ReleaseMopldingTulTouch();
				}
                else
                {
					Vector3 sourceForTrayShelf = (TrayShelfGeo.position - GameCamera.Instance.transform.position);
					float depth = sourceForTrayShelf.magnitude;
					currentMoldingTul.FloatTo(foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam()));

					Vector3 vec = foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam());
				}
			}

			if (currentTul != null)
			{
				if (!TouchFilter(foodTouch))
				{

					ReleaseTulTouch();
				}
                else
                {
					float depth = (TrayShelfGeo.position - GameCamera.Instance.transform.position).magnitude;
					currentTul.FloatTo(foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam()));
					Vector3 vec = foodTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.getCam());
				}
			}
		}

		// Open fraction for the camera: 1 at trayOrgY and 0 at trayHiddenY. At the open target
		// 0.015 above trayOrgY it is 1 - 0.015 / 0.05 = 0.7, so with camScrollY 0.05 and a scale
		// of 1 the camera moves by 0.035.
		float amt = 1.0f - Mathf.Abs(v.y - trayOrgY) / Mathf.Abs(trayOrgY - trayHiddenY);
		if (GameCamera.Instance != null)
		{
			// Uses a scale of 1 when GiguJojulja has no instance.
			float scaleAmt = (GiguJojulja.Instance == null ? 1.0f : GiguJojulja.Instance.trayCamDownOffsetScale);
			GameCamera.Instance.MoveY(amt * camScrollY * scaleAmt);
		}

		Vector3 p = TrayStuffHolder.localPosition;
		float target = holderOrgX + CondimentWidth;

		float delta = (screenLeftSideX + (holderOrgX)) - trayLength;
	}

	void OnTouch(List<MTouch> touches)
	{
		// onlyButtonPressed is true when no new press hits the tray button. buttonOutsidePressed
		// is true when some new press misses the tray collider.
		bool onlyButtonPressed = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchButtonFilter, true) == null;
		bool buttonOutsidePressed = !(TouchSystem.FilterTouch(touches, MTouchState.Press, TouchOutsideFilter, true) == null);
		if (onlyButtonPressed) {
			if (buttonOutsidePressed && scrollTouch == null) {
				// Counts raycast hits on draggable objects under all touches. A tap outside the
				// tray on empty space closes an open tray, plays the tray button animation and,
				// when a GlazingController exists, switches the glazing button's tray state off.
				int count = 0;
				foreach (MTouch t in touches) {
					foreach (RaycastHit hit in Physics.RaycastAll(t.ToRay())) {
						if (hit.transform.GetComponent<EumsikMulchae> () != null || hit.transform.GetComponent<JewsergiCup> () != null || hit.transform.GetComponent<MixerBowlController> () != null || hit.transform.GetComponent<MoldingMainTul> () != null || hit.transform.GetComponent<Tul> () != null) {
							count++;
						}
					}
				}
				if (count == 0 && !IsClosed) {
					GuiJojulja.Instance.trayRootButton.GetComponent<TrayButton> ().trayP.transform.GetComponent<Animation> ().Play ("buttonAnim");
					if (GlazingController.Instance != null) {
						GuiJojulja.Instance.glazingButton.GetComponent<GlazingToolButton> ().trayOffF ();
					}
				
					Close ();
				}
			}
		}

		if (IsClosed && openTouch == null)
		{
			// While closed, looks for a held, used touch that carries a food in the bottom fifth
			// of the viewport (y ≤ 0.2).
			openTouch = TouchSystem.FilterTouch(MTouchState.Hold, OpenTouchFilter, true);
		}

		if (openTouch != null)
		{
			if (openTouch.State == MTouchState.Release || OpenTouchFilter(openTouch) == false)
			{
				openTouch = null;
			}
		}

		// Pickup: a held, used touch over the open tray starts a drag. The selection lists and the
		// touch's UserData decide which current field is filled, and each match makes that touch
		// foodTouch.
		if (foodTouch == null && !IsClosed)
		{
			foreach (MTouch t in touches)
			{
				if (TouchFilter(t) && t.State == MTouchState.Hold)
				{
					if (t.Used)
					{
						if (selFgoGrp.Count > 1)
						{
							foreach (EumsikMulchae fgo in selFgoGrp)
							{
								if (!activeSelFgoGrp.Contains(fgo))
								{
									activeSelFgoGrp.Add(fgo);
									fgo.StartFloat(TrayLayer);
								}
							}
							foodTouch = t;
						}

						if (selFgoGrp.Count == 1)
						{
							currentFoodGameObject = selFgoGrp[0];
							currentFoodGameObject.StartFloat(TrayLayer);
							foodTouch = t;
						}

						
						if (selLiquid != null)
						{
							activeLiquid = selLiquid;
							selLiquid.StartFloat(TrayLayer);
							foodTouch = t;
						}

						
						// These locals shadow the fields, so the assignments below go through
						// this.
						JewsergiCup currentJewsergiCup = t.UserData as JewsergiCup;
						if (currentJewsergiCup != null)
						{
							this.currentJewsergiCup = currentJewsergiCup;
							foodTouch = t;
							currentJewsergiCup.StartFloat(TrayLayer);
						}

						MixerBowlController currentBowl = t.UserData as MixerBowlController;
						if (currentBowl != null)
						{
							this.currentBowl = currentBowl;
							foodTouch = t;
							currentBowl.StartFloat(TrayLayer);
						}


						MoldingMainTul currentMoldingTul = t.UserData as MoldingMainTul;
						if (currentMoldingTul != null)
						{
							this.currentMoldingTul = currentMoldingTul;
							foodTouch = t;
							currentMoldingTul.StartFloat(TrayLayer);
						}


						Tul currentTul = t.UserData as Tul;
						if (currentTul != null)
						{
							this.currentTul = currentTul;
							foodTouch = t;
							currentTul.StartFloat(TrayLayer);
						}


					}
				}
			}
		}
		else if (foodTouch != null && foodTouch.State == MTouchState.Release)
		{
			// Drop: each carried object goes to the plate nearest its position. Cups and bowls
			// hand over liquid only when filled, then reset their filling; the molding tool is
			// finished, turned into tool food on the plate, reset and hidden.
			if (selFgoGrp.Count > 1)
			{
				foreach (EumsikMulchae fgo in activeSelFgoGrp)
				{
					SunbanJijum spot = FindClosestAvailablePlateForFood(fgo.Instance, fgo.trans.position);
					spot.AddFood(fgo);
				}
				ReleaseFoodGrpTouch();
				activeSelFgoGrp.Clear();
			}
			if (selFgoGrp.Count == 1)
			{
				SunbanJijum spot = FindClosestAvailablePlateForFood(selFgoGrp[0].Instance, selFgoGrp[0].trans.position);
				spot.AddFood(selFgoGrp[0]);
				ReleaseFoodTouch();
			}
			if (foodTouch.UserData is JewsergiCup)
			{
				JewsergiCup c = foodTouch.UserData as JewsergiCup;
				if (c.cw.IsFilled())
				{
					SunbanJijum planeSpot = FindClosestAvailablePlateForLiquid(c.transform.position);
					planeSpot.AddLiquidFood(c.Instance);
					c.cw.InitFilling();
				}
				ReleaseJewsergiCupTouch();
			}

			if (foodTouch.UserData is MixerBowlController)
			{
				MixerBowlController c = foodTouch.UserData as MixerBowlController;
				if (c.Bw.IsFilled())
				{
					SunbanJijum planeSpot = FindClosestAvailablePlateForLiquid(c.transform.position);
					planeSpot.AddLiquidFood(c.Instance);
					c.Bw.InitFilling();
				}
				ReleaseBowlTouch();
			}


			if (foodTouch.UserData is MoldingMainTul)
			{
                Debug.Log("Dddddddd");
                MoldingJojulja.Instance.SetMainTulFinish();
				MoldingMainTul currentMoldingTul = foodTouch.UserData as MoldingMainTul;
				SunbanJijum spot = FindClosestAvailablePlateForFood(null, currentMoldingTul.transform.position);
				spot.AddTulFood();
				currentMoldingTul.InitTul();

				currentMoldingTul.gameObject.SetActive(false);
				ReleaseMopldingTulTouch();
			}

			if (foodTouch.UserData is Tul)
			{
				ReleaseTulTouch();
			}

			// Captured before ReleaseLqdTouch clears activeLiquid, so the check below still knows
			// a liquid was dropped.
			bool liquidDropped = activeLiquid != null;
			if (activeLiquid != null)
			{
				SunbanJijum spot2 = FindClosestAvailablePlateForLiquid(activeLiquid.transform.position);

				Color finalColor = activeLiquid.Instance.GetColor();

				spot2.AddLiquidFood(activeLiquid.Instance, activeLiquid);

				ReleaseLqdTouch();
			}

			// foodTouch is cleared only when one of the branches above handled something.
			if (selFgoGrp.Count > 1 || selFgoGrp.Count == 1 || foodTouch.UserData is JewsergiCup || foodTouch.UserData is Tul || foodTouch.UserData is MixerBowlController || foodTouch.UserData is MoldingMainTul || liquidDropped)
			{
				foodTouch = null;
			}
		}

		if (scrollTouch == null)
		{
			// A press on the tray becomes the scroll touch. Marking it Used also satisfies the
			// Used check the pickup branch applies to held touches.
			scrollTouch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);

			if (scrollTouch != null)
			{
				scrollTouch.Used = true;
				float depth = (TrayShelfGeo.position - SunbanCamera.Instance.transform.position).magnitude;
				// Records the drag start at the shelf's distance from the shelf camera, 0.03
				// closer, together with the holder's current z.
				orgScrollPos = scrollTouch.ScreenPositionAtDepthOnCameraPlane(depth - 0.03f, SunbanCamera.Instance.Cam);
				orgHolderX = TrayStuffHolder.localPosition.z;
				scrollLastPos = Vector3.zero;
			}
		}
		else
		{
			if (scrollTouch.State == MTouchState.Release)
			{
				scrollTouch = null;
			}
		}

	}

	/// <summary>
	/// True when the touch ray through the shelf camera hits the tray collider within 1000 units.
	/// </summary>
	bool TouchFilter(MTouch touch)
	{
		RaycastHit rh;
		return TrayCollider.Raycast (touch.ToRay (SunbanCamera.Instance.getCam ()), out rh, 1000.0f);

	}

	/// <summary>
	/// Uses the game camera, and is true when the ray misses the tray collider.
	/// </summary>
	bool TouchOutsideFilter(MTouch touch)
	{
		RaycastHit rh;
		return !TrayCollider.Raycast (touch.ToRay (GameCamera.Instance.getCam ()), out rh, 1000.0f);
	}


	/// <summary>
	/// Tested with a ray through the GUI camera against the tray button collider.
	/// </summary>
	protected bool TouchButtonFilter(MTouch touch)
	{
		RaycastHit rh;
		return TrayButtonCollider.Raycast (touch.ToRay (GUICamera.Instance.getCam ()), out rh, 1000.0f);
	}


	/// <summary>
	/// Accepts touches already marked used that carry a food and sit in the bottom 20 percent of
	/// the viewport.
	/// </summary>
	private bool OpenTouchFilter(MTouch touch)
	{
		return touch.Used && touch.UserData is EumsikMulchae && touch.ViewPortPosition().y <= 0.2f;
	}

	/// <summary>
	/// Returns the live list, so changes made by callers change the tray's plates.
	/// </summary>
	public List<SunbanJubsi> getPlates()
	{
		return this.plates;
	}
}
