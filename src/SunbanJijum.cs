/*
 * Keeps a set of solid and liquid food items on a tray collider, draws them in one render order,
 * and lets the player pick them up by touch. Start creates both item lists and registers OnTouch
 * with TouchSystem. OnTouch tracks a touch carrying a food object over the collider; on a
 * non-empty tray it turns a bare press into the LongPress coroutine, which after 0.1 seconds
 * starts a drag of every item with the still-held touch. Items arrive through the AddTray helpers,
 * which instantiate prefabs from SunbanJojulja, or move over from another SunbanJijum. They leave
 * through the Spawn methods, which remove them from TrayFoods and from EumsikJojulja's table lists
 * before EumsikJojulja recreates them as free objects and the touch is released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SunbanJijum : MonoBehaviour {
	/// <summary>
	/// Assigned in Start and used by both touch filters to raycast, so the filters can only run
	/// after Start.
	/// </summary>
	protected Collider Col;
	/// <summary>
	/// A touch whose UserData is a food object and whose ray hits this tray. While it is set,
	/// OnTouch only checks whether to drop it and starts no long press.
	/// </summary>
	MTouch touch;
		
	/// <summary>
	/// Solid items on this tray. The Add helpers create it when null because they can run before
	/// Start.
	/// </summary>
	protected List<SunbanEumsik> TrayFoods;

	/// <summary>
	/// Liquid items on this tray. The LiquidFoodInstance overload of AddTrayLiquid adds to it only
	/// while it is empty and otherwise mixes into element 0.
	/// </summary>
	protected List<TrayLiquidFood> TrayLiquidFoods;



	/////Main Script SunbanJijum's children(Listed by FGO Type)//////
	protected List<TrayLiquidFood> TrayPackFoods;
	protected List<TrayLiquidFood> TrayCanFoods;



	/// <summary>
	/// The press that may become a long press. LongPress replaces it with the result of a
	/// Hold-state filter, and OnTouch clears it on release.
	/// </summary>
	MTouch foodTouch;
	/// <summary>
	/// True while LongPress waits or a tray drag is running. While it is true, OnTouch looks for no
	/// new press.
	/// </summary>
	bool longPressing;
	Vector3 foodTouchOriginalPosition;
	SunbanEumsik touchingFood;
	TrayLiquidFood touchingTrayLiquidFood;

	private float startTime;
	public float TouchDelay;

	/// <summary>
	/// Set true by the EumsikGakChae overload of AddFood for jubang table food, after which OnTouch
	/// ignores all input. Start sets it back to false, so a value set before Start runs does not
	/// survive.
	/// </summary>
	bool isJubangTable = false;

	/// <summary>
	/// AddTrayFood adds the new item's sibling index to this on every call and reseeds
	/// UnityEngine.Random from it, so placement depends on the seed and the hierarchy order. For
	/// example, seed 10 and sibling index 3 give seed 13 for the offset and 202 for the yaw.
	/// </summary>
	public int randomSeed;

	#region overrides

	/// <summary>
	/// The previous tray's implementation is called by AddFood(SunbanEumsik) before the item is
	/// moved here.
	/// </summary>
	internal abstract void DetachFood(SunbanEumsik SunbanEumsik);
    /// <summary>
    /// Called on the previous tray by AddLiquidFood(TrayLiquidFood) before the liquid is moved
    /// here.
    /// </summary>
    internal abstract void DetachLiquid(TrayLiquidFood SunbanEumsik);
	public abstract SunbanEumsik AddFood(EumsikMulchae fgo, float extraRotation =0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false);
	public abstract SunbanEumsik AddChocolateFood(EumsikMulchae fgo, float extraRotation =0, float extraPosition = 0, bool isJubangTableFood = false, bool fastMove = false, int chocolateIdx = 0, int chocolateFCount = 0);
	public abstract SunbanEumsik AddTulFood(); 
	public abstract TrayLiquidFood AddLiquidFood(Color color, CupWater cw,float extraRotation = 0);
    public abstract TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdFinst,LiquidFoodGameObject lFgo, float extraRotation = 0);
    public abstract TrayLiquidFood AddLiquidFood(LiquidFoodInstance lqdFinst, float extraRotation =0);

	#endregion

	// Use this for initialization
	protected virtual void Start () {
		// Each list is created only when still null, so items added before Start are kept.
		startTime = Time.time;
		Col = GetComponent<Collider>();
		if (TrayFoods == null) {
			TrayFoods = new List<SunbanEumsik>();
		}

		if (TrayLiquidFoods == null) {
			TrayLiquidFoods = new List<TrayLiquidFood>();
		}

		// OnTouch receives every touch batch from now on under the TouchWoosun.TRAY_ITEMS key.
		TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);

		isJubangTable = false;

	}
	
	/// <summary>
	/// renderQueue restarts at EumsikJojulja.RenderBase on every call and is passed by ref through
	/// all solid items and then all liquids, so liquids take later queue slots. topRenderQueue is
	/// shared with the caller.
	/// </summary>
	public void Render(ref int topRenderQueue) {
		var renderQueue = EumsikJojulja.RenderBase;
		foreach (var foodItem in TrayFoods) {
			foodItem.Render(ref renderQueue, ref topRenderQueue);
		}
		foreach (var foodItem in TrayLiquidFoods) {
			foodItem.Render(ref renderQueue, ref topRenderQueue);
		}
	}


	public void OnTouch(List<MTouch> touches) {
		// A tray that received jubang table food takes no touches at all.
		if (isJubangTable == true) return;

		if (touch == null) {
			// Looks for a touch that carries a food object and hits this collider, and marks it
			// Used once found.
			touch = TouchSystem.FilterTouch(touches, TouchFilter, true);
			if (touch != null) {
				touch.Used = true;
			} else if (TrayLiquidFoods.Count != 0 || TrayFoods.Count != 0) {
				if (!longPressing) {
					if (foodTouch == null) {
						// Any Press-state touch whose ray hits the collider qualifies, whatever
						// its UserData.
						foodTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter2, false);
						if (foodTouch != null) {
							foodTouchOriginalPosition = foodTouch.ScreenPositionAtDepthOnPlane(SunbanJojulja.Instance.TrayShelf.position.z - 2);
							foodTouch.Used = true;
							// Stopping first keeps a single LongPress running. The string form is
							// needed because Unity's StopCoroutine(string) only stops coroutines
							// started by name.
							StopCoroutine("LongPress");
							StartCoroutine("LongPress");
						}
					}
				}

			}
		} else {
			// The held touch is dropped when it is released or when it no longer passes
			// TouchFilter, for example after it leaves the collider.
			if (touch.State == MTouchState.Release) {
				touch = null;
			} else if (!TouchFilter(touch)) {
				touch = null;
			}
		}
		// Runs after both branches, so releasing the press cancels a pending long press even while
		// LongPress is still waiting.
		if (foodTouch != null) {
			if (foodTouch.State == MTouchState.Release) {
				foodTouch = null;
				StopLongPress();
			}
		}
	}

	/// <summary>
	/// Clears the flag as well as stopping the coroutine, so the next press can start a new long
	/// press.
	/// </summary>
	private void StopLongPress() {
		StopCoroutine("LongPress");
		longPressing = false;
	}

	bool TouchFilter(MTouch filterTouch) {
		// Accepts only touches whose UserData is an EumsikMulchae, SunbanEumsik or TrayLiquidFood
		// and whose ray from SunbanCamera hits Col within 1000 units.
		if ((filterTouch.UserData is EumsikMulchae || filterTouch.UserData is SunbanEumsik || filterTouch.UserData is TrayLiquidFood)) {
			RaycastHit hit;
			if (Col.Raycast(filterTouch.ToRay(SunbanCamera.Instance.Cam), out hit, 1000)) {
				return true;
			}
		}
		return false;
	}

	bool TouchFilter2(MTouch filterTouch) {
		RaycastHit hit;
		// The same raycast as TouchFilter without the UserData check. It is used for presses and
		// holds on the tray itself.
		if (Col.Raycast(filterTouch.ToRay(SunbanCamera.Instance.Cam), out hit, 1000)) {
			return true;
		}
		return false;
	}
		
	internal void SpawnFood(SunbanEumsik SunbanEumsik, MTouch foodTouch) {
		// Ground depth falls back to 0 when no GiguJojulja exists. The touch is projected onto the
		// camera plane at that depth to place the new food.
		var basePointZ = 0f;
		if (GiguJojulja.Instance != null) {
			basePointZ = GiguJojulja.Instance.GroundDepth;
		}
		Vector3 screenTouchPosition = foodTouch.ScreenPositionAtDepthOnCameraPlane(basePointZ, SunbanCamera.Instance.getCam());
		// The item leaves both the tray list and EumsikJojulja's table food before CreateFood
		// builds the free object from the same Instance. The item's current rotation is carried
		// over.
		TrayFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
		EumsikJojulja.Instance.CreateFood(SunbanEumsik.Instance, foodTouch, screenTouchPosition, SunbanEumsik.transform.rotation);
		// Release comes last, after CreateFood has been handed the touch.
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
	}

	internal void SpawnFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch) {
		var basePointZ = 0f;
		if (GiguJojulja.Instance != null) {
			basePointZ = GiguJojulja.Instance.GroundDepth;
		}
		// Unlike SpawnFood, this passes a zero vector instead of a touch projection as the
		// position.
		Vector3 screenTouchPosition = new Vector3();
		TrayFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
		EumsikJojulja.Instance.CreateFood(SunbanEumsik.Instance, foodTouch, screenTouchPosition, SunbanEumsik.transform.rotation);
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
	}
		
	internal void SpawnLiquid(TrayLiquidFood SunbanEumsik, MTouch foodTouch) {
		Debug.Log("spawnLioquid!!");
		TrayLiquidFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableLiquid(SunbanEumsik.Instance);

		// Liquids use the item's current world position rather than a projection at ground depth.
		EumsikJojulja.Instance.CreateLiquid(SunbanEumsik.Instance, foodTouch, SunbanEumsik.transform.position, SunbanEumsik.transform.rotation);
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
	}

	internal void SpawnLiquidI(TrayLiquidFood SunbanEumsik, MTouch foodTouch) {
		Debug.Log("spawnLioquid!!");
		TrayLiquidFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableLiquid(SunbanEumsik.Instance);
		// Zero position, as in the other variants that end in I.
		Vector3 screenTouchPosition =  new Vector3();

		EumsikJojulja.Instance.CreateLiquid(SunbanEumsik.Instance, foodTouch, screenTouchPosition, SunbanEumsik.transform.rotation);
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);

		Debug.Log("spawnLioquid!!" + EumsikJojulja.Instance.tableLiquidFood.Count.ToString());
	}

	internal void SpawnPackFood(SunbanEumsik SunbanEumsik, MTouch foodTouch) {
		var basePointZ = 0f;
		if (GiguJojulja.Instance != null) {
			basePointZ = GiguJojulja.Instance.GroundDepth;
		}
		Vector3 screenTouchPosition = foodTouch.ScreenPositionAtDepthOnCameraPlane(basePointZ, SunbanCamera.Instance.getCam());
		TrayFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
		// After CreatePack runs, the packed object takes the blueprint texture. Renderer.material
		// gives that renderer its own material instance, so other objects sharing the material are
		// not changed.
		EumsikJojulja.Instance.CreatePack(SunbanEumsik.Instance, foodTouch, screenTouchPosition, SunbanEumsik.transform.rotation);
		Debug.Log(SunbanEumsik.Instance.packedObject);
		SunbanEumsik.Instance.packedObject.GetComponent<Renderer>().material.SetTexture("_MainTex", SunbanEumsik.Instance.OriginBlueprint.Texture.GetTexture());
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
	}

	internal void SpawnPackFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch) {
		var basePointZ = 0f;
		if (GiguJojulja.Instance != null) {
			basePointZ = GiguJojulja.Instance.GroundDepth;
		}
		TrayFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
		// This variant passes a zero position and copies no texture onto the packed object.
		Vector3 screenTouchPosition = new Vector3();
		EumsikJojulja.Instance.CreatePack(SunbanEumsik.Instance, foodTouch, screenTouchPosition, SunbanEumsik.transform.rotation);
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
	}

	internal void SpawnCanFood(SunbanEumsik SunbanEumsik, MTouch foodTouch) {
		var basePointZ = 0f;
		if (GiguJojulja.Instance != null) {
			basePointZ = GiguJojulja.Instance.GroundDepth;
		}
		Vector3 screenTouchPosition = foodTouch.ScreenPositionAtDepthOnCameraPlane(basePointZ, SunbanCamera.Instance.getCam());
		TrayFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
		// Same flow as SpawnPackFood, but through CreateCan and canObject.
		EumsikJojulja.Instance.CreateCan(SunbanEumsik.Instance, foodTouch, screenTouchPosition, SunbanEumsik.transform.rotation);
		SunbanEumsik.Instance.canObject.GetComponent<Renderer>().material.SetTexture("_MainTex", SunbanEumsik.Instance.OriginBlueprint.Texture.GetTexture());
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
	}

	internal void SpawnCanFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch) {
		var basePointZ = 0f;
		if (GiguJojulja.Instance != null) {
			basePointZ = GiguJojulja.Instance.GroundDepth;
		}
		// Zero position, and no texture copy onto canObject.
		Vector3 screenTouchPosition = new Vector3();
		TrayFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
		EumsikJojulja.Instance.CreateCan(SunbanEumsik.Instance, foodTouch, screenTouchPosition, SunbanEumsik.transform.rotation);
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
	}

	internal void SpawnTulFood(SunbanEumsik SunbanEumsik, MTouch foodTouch, GameObject tulObj) {
        Debug.Log("SpawnTulFood");

        var basePointZ = 0f;
		if (GiguJojulja.Instance != null) {
			basePointZ = GiguJojulja.Instance.GroundDepth;
		}
		Vector3 screenTouchPosition = foodTouch.ScreenPositionAtDepthOnCameraPlane(basePointZ, SunbanCamera.Instance.getCam());
		TrayFoods.Remove(SunbanEumsik);
		EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
		// The item's own rotation is ignored here: the free object always gets a -90 degree yaw,
		// and tulObj is passed on to CreateTul.
		EumsikJojulja.Instance.CreateTul(SunbanEumsik.Instance, foodTouch, screenTouchPosition, Quaternion.Euler(new Vector3(0, -90, 0)), false, false, 13, tulObj);
		SunbanJojulja.Instance.ReleaseTouch(foodTouch);
        // tulObj is destroyed only after CreateTul has been given it.
        Destroy(tulObj);
    }

    internal void SpawnTulFoodI(SunbanEumsik SunbanEumsik, MTouch foodTouch, GameObject tulObj) {
        Debug.Log("SpawnTulFood");

        var basePointZ = 0f;
        if (GiguJojulja.Instance != null) {
            basePointZ = GiguJojulja.Instance.GroundDepth;
        }
        // Same as SpawnTulFood except for the zero position.
        Vector3 screenTouchPosition = new Vector3();
        TrayFoods.Remove(SunbanEumsik);
        EumsikJojulja.Instance.RemoveFromTableFood(SunbanEumsik.Instance);
        EumsikJojulja.Instance.CreateTul(SunbanEumsik.Instance, foodTouch, screenTouchPosition, Quaternion.Euler(new Vector3(0, -90, 0)), false, false, 13, tulObj);
        SunbanJojulja.Instance.ReleaseTouch(foodTouch);

        Destroy(tulObj);
    }

    /// <summary>
    /// Only removes the item from the list. EumsikJojulja's table food is left untouched, unlike in
    /// the Spawn methods.
    /// </summary>
    internal void RemoveFood(SunbanEumsik SunbanEumsik) {
		TrayFoods.Remove(SunbanEumsik);
	}

	/// <summary>
	/// Returns the live list, not a copy, so changes the caller makes affect this tray.
	/// </summary>
	public List<SunbanEumsik> GetTrayFoods()
	{
		return TrayFoods;
	}

	public List<TrayLiquidFood> GetTrayLiquids()
	{
		return TrayLiquidFoods;
	}

	internal void AddFood(SunbanEumsik SunbanEumsik) {
		// Returning early keeps a tray from detaching an item from itself. Otherwise the old Spot
		// detaches the item before it switches plates, joins this list and is reparented.
		if (SunbanEumsik.Spot == this) return;
		SunbanEumsik.Spot.DetachFood(SunbanEumsik);
		SunbanEumsik.SwitchPlate(this);
		TrayFoods.Add(SunbanEumsik);
		SunbanEumsik.transform.parent = this.transform;
		EumsikJojulja.Instance.ClearFoodInstance(SunbanEumsik.Instance);
	}

	internal void AddLiquidFood(TrayLiquidFood SunbanEumsik) {
		// Mirrors AddFood(SunbanEumsik) for liquids, ending with EumsikJojulja clearing the liquid
		// instance.
		if (SunbanEumsik.Spot == this) return;
		SunbanEumsik.Spot.DetachLiquid(SunbanEumsik);
		SunbanEumsik.SwitchPlate(this);
		TrayLiquidFoods.Add(SunbanEumsik);
		SunbanEumsik.transform.parent = this.transform;
		EumsikJojulja.Instance.ClearLiquidInstance(SunbanEumsik.Instance);
	}

	internal void AddFood(EumsikGakChae instance, float extraRotation = 0, bool isJubangTableFood = false, bool fastMove = false) {
		// Builds a new tray item around an existing instance with Init scale 0.2.
		var sb = (Instantiate(SunbanJojulja.Instance.TrayFoodPrefab) as GameObject).GetComponent<SunbanEumsik>();
		// Jubang food puts the item on the jubang table layer and turns off touch for this whole
		// tray.
		if (isJubangTableFood){
			sb.gameObject.layer = JubangTableController.Instance.JTLayer;
			isJubangTable = true;
		}
		sb.Init(instance, this, 0.2f, isJubangTableFood);
		sb.transform.parent = this.transform;
		// The default pose is a 90 degree yaw at the tray origin. The pack and can blocks below
		// override it; if both flags are set, the can pose wins because it comes second.
		sb.transform.localRotation = Quaternion.Euler(0,90,0);
		sb.transform.localPosition = Vector3.zero;

		if (instance.OriginBlueprint.isPack == true) {
			sb.transform.localRotation = Quaternion.Euler(90, 0, 90);
			sb.transform.localPosition = new Vector3(-0.02f, 0, 0);
			sb.initPos = new Vector3(0.015f, 0, 0);
		}
		if (instance.OriginBlueprint.isCan == true) {
			sb.transform.localRotation = Quaternion.Euler(-270, 0, 90);
			sb.transform.localPosition = new Vector3(-0.02f, 0, 0);
			sb.initPos = new Vector3(0.015f, 0, 0);
		}

		if (TrayFoods == null) {
			TrayFoods = new List<SunbanEumsik>();
		}
		TrayFoods.Add(sb);
	}

	protected SunbanEumsik AddTrayFood(EumsikMulchae fgo, float extraRotation =0, float extraPosition = 0, int chocolateIdx = 0, int chocolateFcount = 0) {
		// The item spawns at the source object's world position and is then parented under this
		// tray.
		var sb = (Instantiate(SunbanJojulja.Instance.TrayFoodPrefab,
			                  fgo.trans.position,
			                  Quaternion.Euler(Maegae3.New(Vector2.zero,
				                  fgo.trans.eulerAngles.z + extraRotation))) as GameObject).GetComponent<SunbanEumsik>();
		sb.Init(fgo.Instance, this, fgo.Scale.x, false);
		sb.transform.parent = this.transform;
		randomSeed += sb.transform.GetSiblingIndex();

		// The first item sits at the tray centre. Later items get a seeded random offset of up to
		// 0.01 in local x and z, at a fixed height of 0.005; an empty or null list gives position
		// (0, 0.005, 0).
		float yDev = (TrayFoods != null && TrayFoods.Count > 0) ? 0.01f : 0;
		// UnityEngine.Random.seed is global, so this also fixes the sequence for any other Random
		// calls that follow in the game.
		UnityEngine.Random.seed = randomSeed;
		Vector2 deviation = UnityEngine.Random.insideUnitCircle * yDev;
		sb.transform.localPosition = new Vector3(deviation.x, 0.005f, deviation.y);
		sb.initPos = new Vector3(deviation.x, 0.005f, deviation.y);

		{
			// Adding 189 gives the yaw its own seed, separate from the offset. The yaw is uniform
			// between -180 and 180 degrees.
			UnityEngine.Random.seed = randomSeed + 189;
			float yDev2 = UnityEngine.Random.Range(-180f, 180f);
			sb.transform.localRotation = Quaternion.Euler(0, yDev2, 0);
		}


		// Chocolate items use a fixed 90 degree yaw and a preset slot chosen by chocolateFcount
		// (6, 4 or 2) and the one-based chocolateIdx. Any other count or index keeps the random
		// offset, and localScale is then not set.
		if (sb.Instance.isChocolateFood == true)
		{
            sb.transform.localRotation = Quaternion.Euler(0, 90, 0);
			sb.isChocolateFood = true;

			// This check is separate from the 4/2 chain below, but since the counts differ, at
			// most one layout applies. For example, a count of 4 with index 3 gives (-0.0052, 0,
			// 0.0064).
			if(chocolateFcount == 6)
			{
				sb.localScale = 1f;
				switch (chocolateIdx)
				{
					case 1:
						sb.transform.localPosition = new Vector3(-0.0052f, 0f, -0.0087f);
						sb.initPos = new Vector3(-0.0052f, 0f, -0.0087f);
						break;
					case 2:
						sb.transform.localPosition = new Vector3(0.0046f, 0f, -0.009f);
						sb.initPos = new Vector3(0.0046f, 0f, -0.009f);
						break;
					case 3:
						sb.transform.localPosition = new Vector3(-0.0052f, 0f, 0.001f);
						sb.initPos = new Vector3(-0.0052f, 0f, 0.001f);
						break;
					case 4:
						sb.transform.localPosition = new Vector3(0.0046f, 0f, 0.001f);
						sb.initPos = new Vector3(0.0046f, 0f, 0.001f);
						break;
					case 5:
						sb.transform.localPosition = new Vector3(-0.0052f, 0f, 0.0106f);
						sb.initPos = new Vector3(-0.0052f, 0f, 0.0106f);
						break;
					case 6:
						sb.transform.localPosition = new Vector3(0.0046f, 0f, 0.0106f);
						sb.initPos = new Vector3(0.0046f, 0f, 0.0106f);
						break;
				}
			}

			if (chocolateFcount == 4)
			{
				sb.localScale = 1f;
				switch (chocolateIdx)
				{
					case 1:
						sb.transform.localPosition = new Vector3(-0.0052f, 0f, -0.0046f);
						sb.initPos = new Vector3(-0.0052f, 0f, -0.0046f);
						break;
					case 2:
						sb.transform.localPosition = new Vector3(0.0046f, 0f, -0.0049f);
						sb.initPos = new Vector3(0.0046f, 0f, -0.0049f);
						break;
					case 3:
						sb.transform.localPosition = new Vector3(-0.0052f, 0f, 0.0064f);
						sb.initPos = new Vector3(-0.0052f, 0f, 0.0064f);
						break;
					case 4:
						sb.transform.localPosition = new Vector3(0.0046f, 0f, 0.0064f);
						sb.initPos = new Vector3(0.0046f, 0f, 0.0064f);
						break;
				}
			}
			else if (chocolateFcount == 2)
			{
				sb.localScale = 1f;
				switch (chocolateIdx)
				{
					case 1:
						sb.transform.localPosition = new Vector3(-0.0052f, 0f, 0.008f);
						sb.initPos = new Vector3(-0.0052f, 0f, 0.008f);
						break;
					case 2:
						sb.transform.localPosition = new Vector3(0.0046f, 0f, 0.0005f);
						sb.initPos = new Vector3(0.0046f, 0f, 0.0005f);
						break;
				}
			}
		}


		// For decorated chocolate with chocoIdx 1, an open togoBox is added as a sibling under
		// this tray. It is scaled by 3, turned 180 degrees and given curTogoBoxTexture on its
		// first two children.
		if (sb.Instance.isDecoFood == true && sb.Instance.isChocolateFood == true)
        {
			if(sb.Instance.chocoIdx==1)
            {
				GameObject rice2Obj = Instantiate(Singleton<EumsikJojulja>.Instance.togoBox,
											 sb.transform.position,
											 sb.transform.rotation, sb.transform.parent) as GameObject;
				rice2Obj.transform.localScale *= 3;
				rice2Obj.transform.localPosition = new Vector3(0, 0.0103f, 0);
				rice2Obj.transform.localRotation = Quaternion.Euler(new Vector3(0, -180, 0));
				rice2Obj.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
				rice2Obj.transform.GetChild(1).GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Singleton<EumsikJojulja>.Instance.curTogoBoxTexture);
				rice2Obj.GetComponent<TogoBox>().SetOpen();

				// The box and its first two children are moved to layer 10; any deeper children
				// keep the prefab's layer.
				rice2Obj.layer = 10;
				rice2Obj.transform.GetChild(0).gameObject.layer = 10;
				rice2Obj.transform.GetChild(1).gameObject.layer = 10;
			}
        }

		//해당 요리에 들어있는 소스(서브푸드)들의 수만큼 for문
		//해당 요리에 들어있는 소스(서브푸드)들 찾아서 가져가기
		if (fgo.transform.childCount > 0)
		{
			// Each child of the source object becomes a sub-food instance that stores its local
			// transform as a matrix. Types are tested in a fixed order and the first match wins;
			// children of any other type are skipped.
			EumsikGakChae subFoodFgo;
			for (int i = 0; i < fgo.transform.childCount; i++)
			{
				//assign mulch fgo of subfood
				if (fgo.transform.GetChild(i).GetComponent<EumsikMulchae>() != null) {
					Debug.Log("EumsikMulchae!!");
					// An EumsikMulchae child adds its existing Instance, not a new one, with the
					// matrix written onto that instance.
					subFoodFgo = fgo.transform.GetChild(i).GetComponent<EumsikMulchae>().Instance;
					subFoodFgo.subFoodMatrix = Matrix4x4.TRS(
						fgo.transform.GetChild(i).transform.localPosition,
						fgo.transform.GetChild(i).transform.localRotation,
						fgo.transform.GetChild(i).transform.localScale
					);

			        sb.Instance.subFoodInstances.Add(subFoodFgo); //해당 SunbanEumsik에 들어있는 소스(서브푸드)들 추가해주기
			    } else if (fgo.transform.GetChild(i).GetComponent<PippingMesh>() != null) {
			        var subFgo = EumsikJojulja.Instance.CreateFoodInstance(fgo.transform.GetChild(i).GetComponent<PippingMesh>().pippingPrint);
			        // MeshRenderer.material and MeshFilter.mesh give this child its own instances,
			        // and the sub-food keeps references to them.
			        subFgo.frontMaterial = fgo.transform.GetChild(i).GetComponent<MeshRenderer>().material;
					subFgo.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
					subFgo.subFoodMatrix = Matrix4x4.TRS(
						fgo.transform.GetChild(i).transform.localPosition,
						fgo.transform.GetChild(i).transform.localRotation,
						fgo.transform.GetChild(i).transform.localScale
					);
			        sb.Instance.subFoodInstances.Add(subFgo);
			    } else if (fgo.transform.GetChild(i).GetComponent<DecoItem>() != null) {
					// Deco children all share BottomDecoSunbanJojulja's blueprint and use
					// sharedMesh, so no mesh copy is made.
					var subFgo = EumsikJojulja.Instance.CreateFoodInstance(Singleton<BottomDecoSunbanJojulja>.Instance.bottonDecoBluePrint);
				    subFgo.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().sharedMesh;
				    subFgo.subFoodMatrix = Matrix4x4.TRS(
					    fgo.transform.GetChild(i).transform.localPosition,
					    fgo.transform.GetChild(i).transform.localRotation,
					    fgo.transform.GetChild(i).transform.localScale
					);
				    sb.Instance.subFoodInstances.Add(subFgo);
			    } else if (fgo.transform.GetChild(i).GetComponent<CreamMesh>() != null) {
			        var subFgo = EumsikJojulja.Instance.CreateFoodInstance(fgo.transform.GetChild(i).GetComponent<CreamMesh>().creamPrint);
			        subFgo.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
			        subFgo.frontMaterial = fgo.transform.GetChild(i).transform.GetComponent<MeshRenderer>().material;
			        // Cream and powder children store unit scale, so the child's local scale is
			        // not recorded.
			        subFgo.subFoodMatrix = Matrix4x4.TRS(
			                                            fgo.transform.GetChild(i).transform.localPosition,
			                                            fgo.transform.GetChild(i).transform.localRotation,
			                                            Vector3.one
			                                        );
			        sb.Instance.subFoodInstances.Add(subFgo);
			    } else if (fgo.transform.GetChild(i).GetComponent<PowderMesh>() != null) {
			        var subFgo = EumsikJojulja.Instance.CreateFoodInstance(fgo.transform.GetChild(i).GetComponent<PowderMesh>().creamPrint);
			        subFgo.DisplayMesh = fgo.transform.GetChild(i).GetComponent<MeshFilter>().mesh;
			        subFgo.frontMaterial = fgo.transform.GetChild(i).transform.GetComponent<MeshRenderer>().material;
			        subFgo.subFoodMatrix = Matrix4x4.TRS(
			                                            fgo.transform.GetChild(i).transform.localPosition,
			                                            fgo.transform.GetChild(i).transform.localRotation,
			                                            Vector3.one
			                                        );
			        sb.Instance.subFoodInstances.Add(subFgo);
			    }
			}
		}
		if (TrayFoods == null) {
			TrayFoods = new List<SunbanEumsik>();
		}
		TrayFoods.Add(sb);

		return sb;
	}

	protected SunbanEumsik AddTrayTulFood(Transform trs) {
        Debug.Log("AddTulFood!");

		var sb = (Instantiate(SunbanJojulja.Instance.TrayTulFoodPrefab, trs.position,
			Quaternion.identity) as GameObject).GetComponent<SunbanEumsik>();
		// The tul item is a fresh EumsikGakChae built from tulPrint with Init scale 0.7 and
		// identity rotation.
		EumsikGakChae Gakchae = new EumsikGakChae(EumsikJojulja.Instance.tulPrint, 0, true);
		sb.Init(Gakchae, this, 0.7f,false);
		sb.transform.parent = this.transform;
		sb.initPos = Vector3.zero;
		sb.transform.localRotation = Quaternion.Euler(0, 0, 0);
        sb.isTulFood = true;

		// When missing, the index list is filled from the first six entries of tulIdx, so tulIdx
		// must hold at least six values.
		if(Gakchae.chocolateIdxLst == null)
        {
			Gakchae.chocolateIdxLst = new List<int>();
			for(int i = 0; i < 6; i++)
				Gakchae.chocolateIdxLst.Add(EumsikJojulja.Instance.tulIdx[i]);
        }
		//6개의 tultray를 생성해 TrayTulPrefab 밑에 붙여주기

		GameObject tray = null;
		// Six tultray prefabs, chosen through chocolateIdxLst, are built under the item's first
		// child. They are laid out in two columns at x ±0.00333 and three rows at z 0.00658, 0 and
		// -0.00658. tulFilled and tulMat are read at the same index, so each must have six
		// entries.
		for(int i = 0; i < 6; i++)
        {
			tray = Instantiate(Singleton<EumsikJojulja>.Instance.tultray[Gakchae.chocolateIdxLst[i]], sb.transform.position,
						sb.transform.rotation, sb.transform.GetChild(0)) as GameObject;
			MathHelperDonut.ChangeLayersRecursively(tray.transform, "tray");
			tray.transform.localScale = Vector3.one * 1.3f;
			//초콜릿 유무
			if (!Singleton<EumsikJojulja>.Instance.tulFilled[i])
			{
				tray.transform.GetChild(0).gameObject.SetActive(false);
			}

			//초콜릿 종류
			tray.transform.GetChild(0).GetChild(1).gameObject.GetComponent<SkinnedMeshRenderer>().material = Singleton<EumsikJojulja>.Instance.tulMat[i];

			switch (i)
			{
				case 0: tray.transform.localPosition = new Vector3(-0.00333f, 0.0006f, 0.00658f); break;
				case 1: tray.transform.localPosition = new Vector3(0.00333f, 0.0006f, 0.00658f); break;
				case 2: tray.transform.localPosition = new Vector3(-0.00333f, 0.0006f, 0); break;
				case 3: tray.transform.localPosition = new Vector3(0.00333f, 0.0006f, 0); break;
				case 4: tray.transform.localPosition = new Vector3(-0.00333f, 0.0006f, -0.00658f); break;
				case 5: tray.transform.localPosition = new Vector3(0.00333f, 0.0006f, -0.00658f); break;
			}
			tray.transform.localScale = new Vector3(1.3f, 0.6f, 1.3f);
		}

		// Both lists are cleared in full, not just of this item's entries.
		EumsikJojulja.Instance.tableFood.Clear();
		EumsikJojulja.Instance.activeFood.Clear();
		if (TrayFoods == null) {
			TrayFoods = new List<SunbanEumsik>();
		}
		TrayFoods.Add(sb);
        Debug.Log(sb.isTulFood);
		return sb;
	}

	public TrayLiquidFood AddTrayLiquid(Color color, float extraRotation = 0) {
		Debug.Log("ddddddd");
		// This overload always creates a new liquid item, even when the tray already holds one.
		GameObject lObb = Instantiate(SunbanJojulja.Instance.TrayLiquidFoodPrefab, transform.position, transform.rotation) as GameObject;
		TrayLiquidFood sb = lObb.GetComponent<TrayLiquidFood>();

		Mesh mesh = SunbanJojulja.Instance.TrayLiquid.GetComponent<MeshFilter>().sharedMesh;
		LiquidFoodInstance lqd = EumsikJojulja.Instance.CreateLiquidInstance(mesh);
		lqd.SetColor(color);

		// Set default mixture to be nothing
		lqd.frontMaterial.SetTexture("_MainTex", EumsikJojulja.Instance.defaultMixtureTex);
		lqd.frontMaterial.SetTexture("_SecTex", EumsikJojulja.Instance.defaultMixtureTex);

		sb.Init(lqd, this);
		sb.transform.parent = this.transform;

		if (TrayLiquidFoods == null) {
			TrayLiquidFoods = new List<TrayLiquidFood>();
		}
		TrayLiquidFoods.Add(sb);

		return sb;
	}

    public TrayLiquidFood AddTrayLiquid(LiquidFoodInstance lqdInst, float extraRotation = 0) {
		Debug.Log("bbbbbbb");
		TrayLiquidFood sb;
		// The first liquid creates an item whose mesh depends on isMixed. Every later one only
		// blends its colour into element 0, and the incoming instance is not attached to anything.
		if (TrayLiquidFoods == null || TrayLiquidFoods.Count == 0) // Create new TrayLiquidFood
		{
			GameObject lObb = Instantiate(SunbanJojulja.Instance.TrayLiquidFoodPrefab, transform.position, transform.rotation) as GameObject;
			sb = lObb.GetComponent<TrayLiquidFood>();

			Mesh mesh;
			// Set display mesh according to whether it is a mixture or pure liquid
			if (lqdInst.isMixed) {
				mesh = SunbanJojulja.Instance.TrayMixtureMesh.GetComponent<MeshFilter>().sharedMesh;
			}
			else {
				mesh = SunbanJojulja.Instance.TrayLiquid.GetComponent<MeshFilter>().sharedMesh;
			}
			lqdInst.DisplayMesh = mesh;

			sb.Init(lqdInst, this);
			sb.transform.parent = this.transform;

			if (TrayLiquidFoods == null)
			{
				TrayLiquidFoods = new List<TrayLiquidFood>();
			}
			TrayLiquidFoods.Add(sb);
            return sb;
        } else // Merge
        {
            Color oldColor = TrayLiquidFoods[0].Instance.GetColor();
			Color newColor = lqdInst.GetColor();
			// Plain averaging: red (1,0,0,1) plus blue (0,0,1,1) gives (0.5,0,0.5,1). Each new
			// colour gets half the weight, so older colours fade with every merge.
			Color mixedColor = (oldColor + newColor) / 2f;
			TrayLiquidFoods[0].Instance.SetColor(mixedColor);
			return TrayLiquidFoods[0];
        }

	}

	/// <summary>
	/// A press counts as long after 0.1 seconds if the touch is still in Hold state over the
	/// collider. Every solid and liquid item then starts a full drag with that touch, so the whole
	/// tray moves together.
	/// </summary>
	IEnumerator LongPress() {
		longPressing = true;
		yield return new WaitForSeconds(0.1f);
		if (foodTouch != null) {
			List<MTouch> foodTouches = new List<MTouch>();
			foodTouches.Add(foodTouch);
			// foodTouch is replaced by the filter result, which is null when the touch is no
			// longer held over the tray.
			foodTouch = TouchSystem.FilterTouch(foodTouches, MTouchState.Hold, TouchFilter2, true);
			if (foodTouch != null) {
				foreach (var item in TrayFoods) {
					item.StartFullDrag(foodTouch);
				}
				foreach (var item in TrayLiquidFoods) {
					item.StartFullDrag(foodTouch);
				}
			} else {
				// longPressing stays true after a successful start until OnTouch sees the release
				// and calls StopLongPress.
				longPressing = false;
			}
		} else {
			longPressing = false;
		}
		yield return null;
	}

}
