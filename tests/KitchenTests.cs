/*
 * Drives a built kitchen through mouse input and checks what the fridge, the serving tray, the
 * kitchen plates and dragged food do in response. Each test first builds a new KitchenScene into
 * s, through Scene, UnlockedFridge or KitchenTable, and some then load a tool scene with LoadTool.
 * Input is given as world points that s.Screen or s.GuiScreen turn into screen points for Press,
 * Move, Tap and Release. Host.Run and Host.Step move time forward between steps. Every test ends
 * by asserting that Host.Errors is empty.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The fridge, the serving tray, the kitchen table and the food drag, driven by the mouse through TouchSystem.</summary>
public class KitchenTests : Stage
{
	/// <summary>
	/// The scene under test; each Scene call replaces it, so helpers that read s only see the scene
	/// built in the current test.
	/// </summary>
	KitchenScene s;
	/// <summary>
	/// beforeStart is handed to the KitchenScene constructor; UnlockedFridge uses it to set saved
	/// data for the scene being built.
	/// </summary>
	void Scene(System.Action beforeStart = null) { s = new KitchenScene(beforeStart); }
	/// <summary>The locked extra food of the fridge's second slot, unlocked.</summary>
	void UnlockedFridge() { Scene(() => LocalDataController.Instance.SetExFood(1)); }

	/// <summary>
	/// Passes when the two points are no farther apart than within, 0.005 by default, measured as
	/// the length of their difference.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float within = 0.005f) { Assert.InRange((actual - expected).magnitude, 0f, within); }
	static bool Played(string clip) { return KitchenScene.Played(clip); }
	void Drag(Vector3 from, Vector3 to, int steps = 8)
	{
		// i starts at 1, so the first Move is already one step away from from and the last one
		// lands exactly on to; with 8 steps the fractions are 0.125, 0.25 … 1. This only moves the
		// pointer: the caller presses before and releases after.
		for (int i = 1; i <= steps; i++) Move(s.Screen(Vector3.Lerp(from, to, (float)i / steps)));
	}
	/// <summary>
	/// GetComponentInChildren gives null when the slot holds no NangjangEumsik, which is what the
	/// tests check after a food has been taken.
	/// </summary>
	NangjangEumsik FridgeFood(int slot) { return s.Slots[slot].GetComponentInChildren<NangjangEumsik>(); }
	/// <summary>
	/// A point 0.045 right of and 0.05 above the fridge collider's origin, used both to tap the
	/// fridge and to scroll it.
	/// </summary>
	Vector3 FridgeFront { get { return s.Fridge.col.transform.position + new Vector3(0.045f, 0.05f, 0); } }
	/// <summary>
	/// Runs one second so the opening has finished; the first test checks the final z after the
	/// same wait.
	/// </summary>
	void OpenFridge() { Tap(s.Screen(FridgeFront)); Host.Run(1f); }
	/// <summary>Holds a fridge food until it is grabbed, then drags it to a world point and releases it there.</summary>
	void TakeFromFridge(int slot, Vector3 to)
	{
		// The position is read before the press, because the drag has to start where the food
		// sits.
		var food = FridgeFood(slot).transform.position;
		Press(s.Screen(food));
		// The 0.3 s hold comes before any movement; that is the wait the summary calls "until it
		// is grabbed".
		Host.Run(0.3f);
		Drag(food, to);
		Move(s.Screen(to), 10);
		Release();
	}

	[Fact]
	public void FridgeOpensOnATapScrollsGivesAFoodToTheTableAndClosesOnATapElsewhere()
	{
		Scene();
		// Two fridge foods exist at the start. Only slot 1 has a playBtn, and UnlockedFridge is
		// what unlocks that slot.
		Assert.Equal(2, Host.Live<NangjangEumsik>().Count());
		Assert.NotNull(s.Slots[1].playBtn);
		Assert.Null(s.Slots[0].playBtn);
		int opened = 0;
		s.Fridge.OnFrigdeOpen += () => opened++;
		// The gauge is checked while the fridge is open and again after it closes.
		var gauge = s.Ui.gradeButton.GetComponent<GradeButton>().gaugeImg;
		float closedZ = s.Fridge.transform.position.z;

		Tap(s.Screen(FridgeFront));
		Assert.True(Played("FridgeOpen"));
		Assert.False(s.Fridge.IsClosed);
		Assert.True(opened > 0);
		Assert.False(gauge.activeSelf);
		Host.Run(1f);
		// When fully open the fridge sits 0.1 nearer in z than closed, checked to two decimals.
		Assert.Equal(closedZ - 0.1f, s.Fridge.transform.position.z, 2);
		Assert.Equal(0f, s.Ui.shopButton.GetComponentInChildren<SpriteRenderer>().color.a, 2);

		float y = s.Fridge.transform.position.y;
		Press(s.Screen(FridgeFront));
		// A 0.04 upward drag in four steps on the fridge front scrolls it. The check after 0.3 s
		// accepts a rise of 0.03 to 0.1.
		Drag(FridgeFront, FridgeFront + new Vector3(0, 0.04f, 0), 4);
		Release();
		Host.Run(0.3f);
		Assert.InRange(s.Fridge.transform.position.y, y + 0.03f, y + 0.1f);

		var table = new Vector3(-0.05f, 0.45f, 0.05f);
		TakeFromFridge(0, table);
		var food = Assert.Single(Host.Live<EumsikMulchae>());
		Near(table, food.transform.position);
		// The table list then holds exactly this food's Instance and nothing else.
		Assert.Equal(new[] { food.Instance }, s.Foods.tableFood);
		Host.Step();
		// After one frame only one fridge food is left, so the taken food is gone from its slot.
		// The check after closing shows slot 0 filled again.
		Assert.Single(Host.Live<NangjangEumsik>());

		// A tap on an empty point of the kitchen closes the fridge, puts the gauge back and brings
		// the fridge back to its closed z.
		Tap(s.Screen(new Vector3(-0.1f, 0.35f, 0)));
		Assert.True(s.Fridge.IsClosed);
		Assert.True(Played("FridgeClose"));
		Assert.True(gauge.activeSelf);
		Host.Run(1f);
		Assert.Equal(closedZ, s.Fridge.transform.position.z, 2);
		Assert.NotNull(FridgeFood(0));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AFridgeFoodReleasedOnTheMouthIsEatenUnlessTheCustomerIsStillReacting()
	{
		UnlockedFridge();
		OpenFridge();
		var mouth = s.Lip.InnerCollider.transform.position;
		TakeFromFridge(0, mouth);
		// A release on the lip's inner collider is checked at once: the customer is in Like and
		// playing eat_like before any frame runs.
		Assert.Equal(JuingongJojulja.State.Like, s.Customer.state);
		Assert.True(s.Customer.GetComponent<Animation>().IsPlaying("eat_like"));
		Host.Step();
		Assert.Null(FridgeFood(0));
		Assert.Empty(s.Foods.tableFood);

		var second = FridgeFood(1);
		// The second food reaches the mouth while the customer is still reacting. Half a second
		// later it is back in slot 1, within 0.01, and the table is still empty.
		TakeFromFridge(1, mouth);
		Host.Run(0.5f);
		Assert.NotNull(FridgeFood(1));
		Near(s.Slots[1].transform.position, second.transform.position, 0.01f);
		Assert.Empty(s.Foods.tableFood);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheFridgeGivesNoFoodOnceTheTableHoldsTen()
	{
		UnlockedFridge();
		// Nine table foods spread 0.01 apart along x, from -0.3 to -0.22, so one food from the
		// fridge brings the table to ten.
		for (int i = 0; i < 9; i++) s.TableFood(new Vector3(-0.3f + 0.01f * i, 0.3f, 0));
		OpenFridge();
		TakeFromFridge(0, new Vector3(-0.05f, 0.45f, 0.05f));
		Assert.Equal(10, s.Foods.tableFood.Count);
		// A food taken at ten is refused. The count stays at 10 for both the list and the live
		// objects, and the food goes back to slot 1.
		TakeFromFridge(1, new Vector3(-0.05f, 0.5f, 0.05f));
		Host.Run(0.5f);
		Assert.Equal(10, s.Foods.tableFood.Count);
		Assert.Equal(10, Host.Live<EumsikMulchae>().Count());
		Near(s.Slots[1].transform.position, FridgeFood(1).transform.position, 0.01f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheFridgeIgnoresTapsWhileTheShopIsOpen()
	{
		Scene();
		// While the shop UI is shown a tap on the fridge does nothing, even after a second. Once
		// it is hidden, the same tap opens the fridge at once.
		s.Ui.ShowShopUI();
		Tap(s.Screen(FridgeFront));
		Host.Run(1f);
		Assert.True(s.Fridge.IsClosed);
		Assert.False(Played("FridgeOpen"));
		s.Ui.HideShopUI();
		Tap(s.Screen(FridgeFront));
		Assert.False(s.Fridge.IsClosed);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// The tray button lives under the UI, so its screen point comes from the GUI camera and not
	/// from the main camera.
	/// </summary>
	Vector2 TrayButton { get { return s.GuiScreen(s.TrayBtn.col.transform.position); } }
	Vector3 PlatePos(int i) { return s.Tray.getPlates()[i].transform.position; }
	/// <summary>
	/// One count per tray plate, in plate order, e.g. {0, 0, 1} when only the third plate holds a
	/// food.
	/// </summary>
	int[] TrayFoods() { return s.Tray.getPlates().Select(p => p.GetTrayFoods().Count).ToArray(); }
	/// <summary>A tool scene loaded over the kitchen, as its tool button does.</summary>
	void LoadTool(string scene = "Gigu") { s.Loader.Load(scene); Host.Step(2); }

	[Fact]
	public void TheTrayButtonOpensAndClosesTheTrayAndAFoodGoesOnAPlateAndBackIntoTheWorldAndAPackLeavesAsAPack()
	{
		Scene();
		LoadTool();
		var shelf = s.Tray.TrayShelf;
		// The hidden shelf height and the camera height are kept so the closing can be checked
		// against them.
		float hidden = shelf.position.y, camY = s.Game.transform.position.y;
		Tap(TrayButton);
		Assert.False(s.Tray.IsClosed);
		Assert.True(Played("TrayOpen"));
		Assert.True(s.TrayBtn.trayP.GetComponent<Animation>().IsPlaying("buttonAnim"));
		Host.Run(1f);
		// Opening raises the shelf by 0.035 and moves the game camera up by more than 0.005.
		Assert.Equal(hidden + 0.035f, shelf.position.y, 3);
		Assert.True(s.Game.transform.position.y > camY + 0.005f);

		var food = s.TableFood(new Vector3(0, 0.35f, 1.5f));
		Press(s.Screen(food.transform.position));
		// The 1.2 s hold comes before the drag so that the food is taken.
		Host.Run(1.2f);
		Drag(food.transform.position, PlatePos(2), 5);
		Host.Step(5);
		Assert.True(food.floating);
		Release();
		// The release over the third plate puts the food on that plate and takes it off the table
		// list. After one more frame no world food is left.
		Assert.Equal(new[] { 0, 0, 1 }, TrayFoods());
		Assert.Empty(s.Foods.tableFood);
		Host.Step();
		Assert.Empty(Host.Live<EumsikMulchae>());

		Press(s.Screen(PlatePos(2)));
		Host.Run(0.2f);
		// Dragging up 0.06 from the plate takes the food off again as a single world food back on
		// the table list.
		Drag(PlatePos(2), PlatePos(2) + new Vector3(0, 0.06f, 0), 6);
		Assert.Equal(new[] { 0, 0, 0 }, TrayFoods());
		var back = Assert.Single(Host.Live<EumsikMulchae>());
		Assert.Equal(new[] { back.Instance }, s.Foods.tableFood);
		// The active touch's UserData is the new food, so the same press keeps dragging it without
		// a new touch.
		Assert.Same(back, Host.Live<TouchSystem>().Single().GetLastActiveTouch().Single().UserData);
		Release();
		var flour = s.Foods.CreateFoodInstance(s.Flour);
		// A flour food placed straight on the first plate. Dragging it off gives a single
		// PackedFoodGameObject, which is the instance's packedObject.
		s.Tray.getPlates()[0].AddFood(flour);
		Press(s.Screen(PlatePos(0)));
		Host.Run(0.2f);
		Drag(PlatePos(0), PlatePos(0) + new Vector3(0, 0.06f, 0), 6);
		Assert.Same(flour.packedObject, Assert.Single(Host.Live<PackedFoodGameObject>()));
		Release();

		Tap(TrayButton);
		Assert.True(s.Tray.IsClosed);
		Assert.True(Played("TrayClose"));
		Host.Run(1f);
		// Closing brings the shelf and the camera back to the heights recorded at opening, to
		// three decimals.
		Assert.Equal(hidden, shelf.position.y, 3);
		Assert.Equal(camY, s.Game.transform.position.y, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ACupLandsOnTheTrayOnlyWhenFilledAndItsDrinkDraggedOffComesBackAsALiquidThatFollowsTheFinger()
	{
		Scene();
		LoadTool("Jewsergi");
		var cup = s.Cup.transform.position;
		Press(s.Screen(cup));
		// Pressing the juice cup opens the tray at once, with no tap on the tray button.
		Assert.False(s.Tray.IsClosed);
		Host.Run(0.5f);
		Drag(cup, PlatePos(1), 5);
		Host.Step(3);
		// An empty cup over a plate is moved to TrayLayer, yet the release leaves no liquid on any
		// plate.
		Assert.Equal(KitchenScene.TrayLayer, s.Cup.gameObject.layer);
		Release();
		Assert.All(s.Tray.getPlates(), p => Assert.Empty(p.GetTrayLiquids()));

		s.Cup.cw.StartFilling();
		// Half a second of filling, then half a second after stopping, before the full cup is
		// dragged.
		Host.Run(0.5f);
		s.Cup.cw.StopFilling();
		Host.Run(0.5f);
		Press(s.Screen(s.Cup.transform.position));
		Drag(s.Cup.transform.position, PlatePos(1), 5);
		Host.Step(3);
		Assert.Equal(KitchenScene.TrayLayer, s.Cup.gameObject.layer);
		Release();
		// The full cup leaves one liquid on the second plate, carrying the cup's Instance, and the
		// cup is empty afterwards.
		var liquid = Assert.Single(s.Tray.getPlates()[1].GetTrayLiquids());
		Assert.Same(s.Cup.Instance, liquid.Instance);
		Assert.False(s.Cup.cw.IsFilled());

		Press(s.Screen(PlatePos(1)));
		Host.Run(0.2f);
		// Dragging the liquid off the plate turns it into one LiquidFoodGameObject with the same
		// Instance, listed as a table liquid.
		Drag(PlatePos(1), PlatePos(1) + new Vector3(0, 0.06f, 0), 6);
		Assert.Empty(s.Tray.getPlates()[1].GetTrayLiquids());
		var poured = Assert.Single(Host.Live<LiquidFoodGameObject>());
		Assert.Same(liquid.Instance, poured.Instance);
		Assert.Equal(new[] { poured.Instance }, s.Foods.tableLiquidFood);
		// The finger goes out to x 0.3, yet after 0.9 s the liquid is between 0.09 and 0.1 from
		// the tool, measured flat.
		Drag(PlatePos(1) + new Vector3(0, 0.06f, 0), new Vector3(0.3f, 0.35f, 1.5f), 4);
		Host.Run(0.9f);
		Assert.InRange(FromTool(poured.transform.position), 0.09f, 0.1f);
		Release();
		Assert.False(poured.drag.IsTouching());
		Host.Run(1f);
		// A second after the release, a new press on the liquid starts a touch on it again.
		Press(s.Screen(poured.transform.position));
		Assert.True(poured.drag.IsTouching());
		Release();
		Assert.Empty(Host.Errors);
	}

	/// <summary>Back in the kitchen from a tool with two foods on the table: GiguLoader closes the tool, as the back button does.</summary>
	JubangPlate[] KitchenTable()
	{
		Scene();
		LoadTool();
		s.Scenes.currentScene = SceneLoader.SceneList.Jubang;
		s.TableFood(new Vector3(0, 0.35f, 1.5f));
		s.TableFood(new Vector3(0.05f, 0.35f, 1.5f));
		s.Loader.Load("JuBang");
		Host.Step(2);
		return s.Table.JTStuffHolder.GetComponentsInChildren<JubangPlate>();
	}
	/// <summary>
	/// Leaves the press down over to; the caller releases or checks the drag state first.
	/// </summary>
	void DragPlate(JubangPlate plate, Vector3 to)
	{
		Press(s.Screen(plate.transform.position));
		Host.Run(0.2f);
		Drag(plate.transform.position, to);
	}

	[Fact]
	public void KitchenPlatesCopyTheTrayAndAPlateDroppedOnTheBinIsEmptiedWithItsTrayPlate()
	{
		var plates = KitchenTable();
		Assert.Equal(new[] { 2, 0, 0 }, TrayFoods());
		// The kitchen plates are checked at local x 0, -0.22 and -0.44 after rounding to three
		// places.
		Assert.Equal(new[] { 0f, -0.22f, -0.44f }, plates.Select(p => (float)System.Math.Round(p.transform.localPosition.x, 3)));
		// The first kitchen plate holds the same instances as the first tray plate, in the same
		// order.
		Assert.Equal(s.Tray.getPlates()[0].GetTrayFoods().Select(f => f.Instance), plates[0].JpFoods.Select(f => f.Instance));
		Assert.Empty(plates[1].JpFoods);
		var home = plates[0].transform.position;

		DragPlate(plates[0], s.Trash.transform.position);
		Assert.True(Played("PlateTouch"));
		Assert.True(Played("PlateOnGigu"));
		Assert.True(s.Trash.GetComponent<Animation>().IsPlaying("trash"));
		// Over the bin the plate is shrunk to between 0.5 and 0.8 of its scale.
		Assert.InRange(plates[0].transform.localScale.x, 0.5f, 0.8f);
		Release();
		Assert.True(Played("Trash"));
		Assert.True(s.Trash.GetComponent<Animation>().IsPlaying("trashIdle"));
		Assert.Empty(plates[0].JpFoods);
		// The release empties the kitchen plate and its tray plate together.
		Assert.Equal(new[] { 0, 0, 0 }, TrayFoods());
		Host.Run(1f);
		Assert.Empty(Host.Live<JubangPlateFood>());
		Assert.Empty(Host.Live<SunbanEumsik>());
		// A second later no plate food or tray food objects are left, and the plate is back home
		// at scale 1.
		Near(home, plates[0].transform.position);
		Assert.Equal(1f, plates[0].transform.localScale.x, 2);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TheTrayToolButtonTakesOnlyANonEmptyPlate()
	{
		var plates = KitchenTable();
		var button = s.TrayTool.transform.position;
		// An empty plate dropped on the tray tool is not taken: slotA stays empty and the plate
		// keeps its parent.
		DragPlate(plates[1], button);
		Release();
		Host.Run(1f);
		Assert.Equal(0, s.TrayTool.slotA.childCount);
		Assert.Same(s.Table.JTStuffHolder, plates[1].transform.parent);

		DragPlate(plates[0], button);
		// The trayTool animation already plays while the full plate is held over the button.
		Assert.True(s.TrayTool.GetComponent<Animation>().IsPlaying("trayTool"));
		Release();
		Host.Step(5);
		// Five frames after the release the plate is parented to slotA, sits on it and keeps both
		// foods.
		Assert.Same(s.TrayTool.slotA, plates[0].transform.parent);
		Near(s.TrayTool.slotA.position, plates[0].transform.position);
		Assert.Equal(2, plates[0].JpFoods.Count);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Distance in the x–z plane only, ignoring height, e.g. dx 0.06 and dz 0.08 give 0.1.
	/// </summary>
	static float FromTool(Vector3 p) { var t = GiguJojulja.Instance.tool.position; return new Vector2(p.x - t.x, p.z - t.z).magnitude; }

	[Fact]
	public void AFoodFollowsTheFingerWithinHalfTheToolRadiusAndAStillHoldTakesTheTableFoodToTheTray()
	{
		Scene();
		LoadTool();
		var a = s.TableFood(new Vector3(0, 0.35f, 1.5f));
		var b = s.TableFood(new Vector3(-0.05f, 0.35f, 1.5f));
		var touches = Host.Live<TouchSystem>().Single();
		Press(s.Screen(a.transform.position));
		// The press gives the touch this food as its UserData straight away.
		Assert.Same(a, touches.GetLastActiveTouch().Single().UserData);
		Drag(a.transform.position, new Vector3(0.3f, 0.35f, 1.5f));
		Host.Run(0.4f);
		// Dragged toward x 0.3, the food stops between 0.09 and 0.1 in x and within 0.1 of the
		// tool. The tray stays closed after 0.4 s.
		Assert.InRange(a.transform.position.x, 0.09f, 0.1f);
		Assert.InRange(FromTool(a.transform.position), 0f, 0.1f);
		Assert.True(s.Tray.IsClosed);

		// One more second of a still hold opens the tray, plays FoodLongPress and selects both
		// table foods.
		Host.Run(1f);
		Assert.False(s.Tray.IsClosed);
		Assert.True(Played("FoodLongPress"));
		// OrderBy on f == b sorts a (false) before b (true), so the check passes whichever order
		// the selection has.
		Assert.Equal(new[] { a, b }, s.Tray.selFgoGrp.OrderBy(f => f == b));
		// b is dragged along as well and stays within 0.1 of the tool.
		Assert.True(b.drag.Dragging());
		Host.Run(0.3f);
		Assert.InRange(FromTool(b.transform.position), 0f, 0.1f);

		Release();
		Assert.False(a.drag.Dragging());
		// After the release Dragging() is false while isDragging stays true, the body is no longer
		// kinematic and the layer is 13. Both foods stay on the table list.
		Assert.True(a.drag.isDragging);
		Assert.False(a.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(13, a.gameObject.layer);
		Assert.Empty(s.Tray.selFgoGrp);
		Assert.Equal(2, s.Foods.tableFood.Count);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void InTheDiningRoomAFoodReleasedOnTheMouthIsEaten()
	{
		Scene();
		// No tool is loaded here, so the food is dragged in the dining room straight from a table
		// point to the lip.
		var food = s.TableFood(new Vector3(-0.05f, 0.45f, 0.05f));
		var mouth = s.Lip.InnerCollider.transform.position;
		Press(s.Screen(food.transform.position));
		Drag(food.transform.position, mouth);
		Release();
		Assert.Equal(JuingongJojulja.State.Like, s.Customer.state);
		Assert.Empty(s.Foods.tableFood);
		// The food leaves the table list on release and its object is gone one frame later.
		Host.Step();
		Assert.Empty(Host.Live<EumsikMulchae>());
		Assert.Empty(Host.Errors);
	}
}
