/*
 * Drives the kitchen's decorating stations (glazing, topping, piping and cream, and the deco dish)
 * with simulated pointer input and checks the scene state that results. Each test first calls
 * Kitchen with a view position and, where needed, a callback that places tray items. It then loads
 * a station by name and presses, moves, drags or taps at screen points projected from world
 * positions. It advances time with Host.Run or Host.Step before asserting. Every test ends by
 * requiring Host.Errors to be empty, so any error logged along the way fails it. The last two
 * tests cover rules the trays share: tabs and ad-locked items.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// The scene handles (Glazer, Toping, Pipper, Shaker and the rest) and the input and time helpers
/// come from DecoratingScene. xUnit makes a new instance for each test, so whatever the base class
/// sets up is fresh every time.
/// </summary>
public class DecoratingTests : DecoratingScene
{
	/// <summary>
	/// The topping and deco tests pass these points to Kitchen. The glazing and piping tests pass
	/// Vector3.zero.
	/// </summary>
	static readonly Vector3 ToppingCam = new Vector3(3f, 0.34f, -3f), DecoCam = new Vector3(4.65f, 0.4f, -3.1f);
	/// <summary>
	/// White with zero alpha. An unpainted vertex is compared against it, so its zero alpha is what
	/// marks a vertex as untouched.
	/// </summary>
	static readonly Color32 Blank = new Color32(255, 255, 255, 0);

	// ---- 1. glazing ----

	[Fact]
	public void Glazing_SlidePoursAndPaintsTheDonutWhileHeld_LeversTurnTheTableAQuarter()
	{
		Kitchen(Vector3.zero);
		Load("Glazing", GlazingScene);
		var slide = Screen(Slide);
		// Pressing the slide alone starts the filling sound, before any drag.
		Press(slide);
		Assert.True(Played("glazerFulling"));
		// Dragging 60 pixels down in 20 steps while held pours the glaze. Vertex 4 takes
		// Glazer.curColor while vertex 0 stays Blank, which shows the paint lands per vertex and
		// not on the whole mesh.
		Move(slide + new Vector2(0, -60), 20);
		Assert.Equal(16, Donut.layer);
		Assert.Equal((Color32)Glazer.curColor, VertexColor(Donut, 4));
		Assert.Equal(Blank, VertexColor(Donut, 0));
		// The glaze column stretches past 4.5 in y while pouring. One second after release it has
		// shrunk back below 1.05.
		Assert.True(Column.transform.localScale.y > 4.5f);
		// The looping glazing source is found among live AudioSources by clip name and must play
		// at half volume while held.
		Assert.Equal(0.5f, Host.Live<AudioSource>().First(a => a.clip != null && a.clip.name == "glazerGlazingLoop").volume);
		Release();
		Assert.True(Played("glazerGlazing"));
		Host.Run(1);
		Assert.True(Column.transform.localScale.y < 1.05f);

		// Each lever is pulled 330 pixels down in 5 steps and then given two seconds. Two pulls
		// must leave the turntable at 180 degrees, so each pull turns it 90 degrees.
		foreach (var lever in new[] { LeverA, LeverB })
		{
			var at = Screen(lever);
			Press(at);
			Assert.True(Played("glazerLever"));
			Move(at - new Vector2(0, 330), 5);
			Release();
			Host.Run(2);
		}
		// Deg gives the angle between two rotations. Under 1 degree counts as reached.
		Assert.True(Deg(Turntable.transform.localRotation, Quaternion.Euler(0, 180, 0)) < 1);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GlazingPress_PushedOntoTheHolderStampsThePatternDraggedFromTheToppingTrayAfterTwoSeconds()
	{
		var stars = Tex("stars");
		BottomTrayTopingItem item = null;
		// The item reference is only set once Kitchen runs the callback, so it is still null
		// before that call.
		Kitchen(ToppingCam, () => item = TrayItem<BottomTrayTopingItem>(TopA, 0.3f, i => { i.isPattern = true; i.targetTex = stars; }, 1));
		Load("Toping", ToppingScene);
		// Dropping the pattern item on PatternCol gives its texture both to Stamp.curTex and to
		// the first child of the stamp's pattern geometry.
		Drag(Screen(item.gameObject), Screen(PatternCol));
		Assert.Same(stars, Stamp.curTex);
		Assert.Same(stars, MainTex(Stamp.patternGeo.transform.GetChild(0)));

		// The rest position is taken before any push, and both pushes are measured against it.
		var rest = StampGeo.transform.position;
		// Pushed down with no holder under it, the press goes back to rest.
		var holder = Host.Live<GlazingHolder>().Single().gameObject;
		// Single throws unless exactly one GlazingHolder is live. It is off only for this first
		// push and is switched back on right after.
		holder.SetActive(false);
		Press(Screen(StampGeo));
		// Both pushes aim at the same fixed world point, projected to the screen, and reach it in
		// 3 moves.
		Move(Screen(new Vector3(3.055f, 0.3f, -2.62f)), 3);
		Release();
		Host.Run(0.5f);
		Assert.True((StampGeo.transform.position - rest).magnitude < 0.001f);
		holder.SetActive(true);

		Press(Screen(StampGeo));
		Move(Screen(new Vector3(3.055f, 0.3f, -2.62f)), 3);
		Release();
		// With the holder present, the press stays down after release, below y 0.31.
		Assert.True(StampGeo.transform.position.y < 0.31f);
		// At 1.2 s the pressure sound has played but the donut has no texture yet. By 2.1 s the
		// donut has the stars texture and the press is back at rest, so the stamp lands between
		// these two times.
		Host.Run(1.2f);
		Assert.True(Played("glazerPressure"));
		Assert.Null(MainTex(StampedDonut));
		Host.Run(0.9f);
		Assert.Same(stars, MainTex(StampedDonut));
		Assert.True((StampGeo.transform.position - rest).magnitude < 0.001f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GlazingButton_TogglesTheCameraBetweenItsTwoViews()
	{
		Kitchen(Vector3.zero);
		Load("Glazing", GlazingScene);
		// The button is taken from GuiJojulja.Instance and is tapped through the GUI camera.
		var button = GuiJojulja.Instance.glazingButton;
		// One tap switches isCamPosA off at once and plays the glazing button animation on the
		// button's third child. The camera needs about a second to reach x 0.05, checked to three
		// decimals.
		Tap(Gui(button));
		Assert.False(Glazer.isCamPosA);
		Assert.True(button.transform.GetChild(2).GetComponent<Animation>().IsPlaying("buttonAnimGlazing"));
		Host.Run(1);
		Assert.Equal(0.05f, Cam.transform.position.x, 3);
		// A second tap returns to view A, where the camera x settles back at 0.
		Tap(Gui(button));
		Host.Run(1);
		Assert.True(Glazer.isCamPosA);
		Assert.Equal(0f, Cam.transform.position.x, 3);
		Assert.Empty(Host.Errors);
	}

	// ---- 2. topping ----

	[Fact]
	public void Topping_JoystickPastEightyFiveAndEachCandyPressDownStrokeDropTenCandies()
	{
		Kitchen(ToppingCam);
		Load("Toping", ToppingScene);
		var stick = Screen(Stick);
		Press(stick);
		// A 340-pixel pull of the joystick drops exactly ten candies, all made from the Candy
		// blueprint.
		Move(stick - new Vector2(0, 340), 3);
		Assert.True(Played("candyFalling"));
		var candies = Foods(Toping.candyHolder);
		Assert.Equal(10, candies.Count);
		Assert.All(candies, c => Assert.Same(Candy, c.Instance.OriginBlueprint));
		// Pulling 10 pixels further and holding for a second drops no second batch; the count
		// stays at 10.
		Move(stick - new Vector2(0, 350), 3);
		Release();
		Host.Run(1);
		Assert.Equal(10, Foods(Toping.candyHolder).Count);

		var press = Screen(CandyGeo);
		Press(press);
		// Moving 20 pixels up and then 20 below the start is one down stroke of the candy press.
		Move(press + new Vector2(0, 20));
		Move(press - new Vector2(0, 20), 2);
		// The ten joystick candies are still in the holder, so only those made from PressCandy are
		// counted here. Each must be tinted pure green.
		candies = Foods(Toping.candyHolder).Where(c => c.Instance.OriginBlueprint == PressCandy).ToList();
		Assert.Equal(10, candies.Count);
		Assert.All(candies, c => Assert.Equal(new Color(0, 1, 0, 1), c.Instance.frontMaterial.GetColor("_Color")));
		// A longer push and release adds nothing more. The holder ends with 10 + 10 = 20 candies,
		// none of them on the table's food list.
		Move(press - new Vector2(0, 40), 3);
		Release();
		Assert.Equal(20, Foods(Toping.candyHolder).Count);
		Assert.Empty(EumsikJojulja.Instance.tableFood);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void Topping_PackDraggedOntoTheMachineChangesTheCandies()
	{
		var caramel = Print("Caramel", 0.002f, true);
		var pack = Tex("caramel");
		BottomTrayTopingItem item = null;
		// The pack item sets the blueprint, the texture and a one-colour list of red for the
		// candies it produces.
		Kitchen(ToppingCam, () => item = TrayItem<BottomTrayTopingItem>(TopA, 0.4f, i =>
		{
			i.isToping = true; i.spawnCandyBluePrint = caramel; i.targetTex = pack; i.targetColorList = new List<Color> { Color.red };
		}, 2));
		Load("Toping", ToppingScene);
		// Dropping the pack on PackCol shows its texture on the press's top pack object.
		Drag(Screen(item.gameObject), Screen(PackCol));
		Assert.Same(pack, MainTex(CandyPress.topPackObj));
		// One press stroke now yields ten caramel candies. Each is tinted with the first and only
		// colour in targetColorList, red.
		var press = Screen(CandyGeo);
		Press(press);
		Move(press + new Vector2(0, 20));
		Move(press - new Vector2(0, 20), 2);
		Release();
		var candies = Foods(Toping.candyHolder);
		Assert.Equal(10, candies.Count);
		Assert.All(candies, c => { Assert.Same(caramel, c.Instance.OriginBlueprint); Assert.Equal(Color.red, c.Instance.frontMaterial.GetColor("_Color")); });
		Assert.Empty(Host.Errors);
	}

	// ---- 3. piping and cream ----

	[Fact]
	public void Piping_ButtonsMoveTheRailASlot_HeldBagPipesATubeAlongTheDrag_SwipeTurnsThePlate()
	{
		Kitchen(Vector3.zero);
		Load("Pipping", PipingScene);
		// ButtonA moves the rail to z 0.15 within two seconds. It also makes the first child of
		// the rail's second child the rotation centre. ButtonB brings the rail back to z 0.
		Tap(Screen(ButtonA));
		Assert.True(Played("DeepFryerButtonClick"));
		Host.Run(2);
		Assert.Equal(0.15f, Rail.transform.localPosition.z, 3);
		Assert.Same(Rail.transform.GetChild(1).GetChild(0).gameObject, Piping.rotateCenter);
		Tap(Screen(ButtonB));
		Host.Run(2);
		Assert.Equal(0f, Rail.transform.localPosition.z, 3);

		// Two world points 6 cm apart in x, at the same y and z.
		Vector3 a = new Vector3(-0.03f, -0.1f, 0.99f), b = new Vector3(0.03f, -0.1f, 0.99f);
		Press(Screen(Pipper.gameObject));
		Move(Screen(a), 5);
		// Ten moves at i/10 of the way walk the bag from a to b in equal steps.
		for (int i = 1; i <= 10; i++) Move(Screen(Vector3.Lerp(a, b, i / 10f)));
		Move(Screen(b), 3);
		Release();
		var tube = PlateTop.GetComponentInChildren<MeshFilter>();
		Assert.Equal(Pipper.color, tube.GetComponent<MeshRenderer>().material.GetColor("_Color"));
		var points = tube.sharedMesh.vertices;
		// The tube's mesh must have at least 5 × 4 × 4 = 80 vertices.
		Assert.True(points.Length >= 5 * 4 * 4);
		// The vertices must reach past -0.02 and past 0.02 in x, so the tube spans the drag from a
		// (-0.03) towards b (0.03).
		Assert.True(points.Min(p => p.x) < -0.02f && points.Max(p => p.x) > 0.02f);
		// Every vertex lies within 0.01 of y -0.097 and z 0.99, so the tube follows the drag line
		// and does not wander off it.
		Assert.All(points, p => Assert.True(Mathf.Abs(p.y + 0.097f) < 0.01f && Mathf.Abs(p.z - 0.99f) < 0.01f));

		var plate = Rail.transform.GetChild(0);
		// (-dir.y, dir.x) is dir turned 90 degrees. Ten moves of 6 pixels (60 in all) therefore
		// sweep across the plate rather than towards its centre.
		Vector2 center = Screen(plate.position), from = Screen(RotArea), dir = (from - center).normalized;
		Press(from);
		for (int i = 1; i <= 10; i++) Move(from + new Vector2(-dir.y, dir.x) * 6 * i);
		Release();
		Host.Run(1);
		// After the swipe and a second of settling, the plate's forward axis must have swung to x
		// below -0.05.
		Assert.True(plate.forward.x < -0.05f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PipingBag_TakesTheColourDraggedFromTheTrayAndStartsANewTubeInIt()
	{
		var pink = new Color(1, 0.4f, 0.7f, 1);
		BottomTrayPippingItem item = null;
		// The tray item points readMeshVertexObject and pippingHolder at its own object and
		// carries index 2.
		Kitchen(Vector3.zero, () => item = TrayItem<BottomTrayPippingItem>(PipItems, 0.3f, p =>
		{
			p.color = pink; p.idx = 2; p.readMeshVertexObject = p.gameObject; p.pippingHolder = p.gameObject;
		}));
		Load("Pipping", PipingScene);
		// Dropping the colour on the bag sets its colour, its material colour and nextIdx. It does
		// not set curIdx yet.
		Drag(Screen(item.gameObject), Screen(Pipper.gameObject));
		Assert.Equal(pink, Pipper.color);
		Assert.Equal(pink, Pipper.GetComponent<MeshRenderer>().material.color);
		Assert.Equal(2, Pipper.nextIdx);
		// Only the next drag onto the plate starts a tube. At that point curIdx becomes 2 and the
		// new tube's material takes the pink.
		Drag(Screen(Pipper.gameObject), Screen(new Vector3(0, -0.1f, 1)));
		Assert.Equal(2, Pipper.curIdx);
		Assert.Equal(pink, PlateTop.GetComponentInChildren<MeshRenderer>().material.GetColor("_Color"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CreamItem_HeldOverADecoCreamSurfacePaintsItsVertexColours()
	{
		BottomTrayCream cream = null;
		Kitchen(DecoCam, () => cream = TrayItem<BottomTrayCream>(DecoA, 0.3f, c => { c.pippingHolder = c.gameObject; c.pippingColor = Color.black; }));
		Load("Deco", DecoScene);
		// The target is a point 0.02 along Powder's local z axis, turned into world space and then
		// into screen space.
		var vertex = Screen(Powder.transform.TransformPoint(new Vector3(0, 0, 0.02f)));
		Press(Screen(cream.gameObject));
		// Eight moves at the item's own position come before the ten moves to the target.
		Move(Screen(cream.gameObject), 8);
		Move(vertex, 10);
		// Vertex 4 turns opaque black while vertex 0 stays Blank, so the cream paints only the
		// vertices it passes over.
		Assert.Equal(new Color32(0, 0, 0, 255), VertexColor(Powder, 4));
		Assert.Equal(Blank, VertexColor(Powder, 0));
		Assert.True(Played("pipping"));
		Release();
		Assert.Empty(Host.Errors);
	}

	// ---- 4. deco dish ----

	[Fact]
	public void DecoDish_ButtonRaisesTheShakerAndEachShakePowdersTheSurfaceInTheChosenColour()
	{
		BottomTrayParticleItem red = null;
		Kitchen(DecoCam, () => red = TrayItem<BottomTrayParticleItem>(DecoA, 0.3f, p => p.targetColor = Color.red, 1));
		Load("Deco", DecoScene);
		// Dropping the red item on the shaker sets both Shaker.targetColor and the start colour of
		// its particle system.
		Drag(Screen(red.gameObject), Screen(ShakerGeo));
		Assert.Equal(Color.red, Shaker.targetColor);
		Assert.Equal(Color.red, Shaker.particleSystem.startColor);

		// About 1.5 s after the button tap, the shaker tool is upright (within 0.1 degrees of
		// identity), and vertex 4 still has full green before any shaking.
		Tap(Screen(DishButton));
		Host.Run(1.5f);
		Assert.True(Dish.isButtonPshd);
		Assert.True(Deg(Dish.ShakerTool.transform.localRotation, Quaternion.identity) < 0.1f);
		Assert.Equal(255, VertexColor(Powder, 4).g);
		var at = Screen(ShakerGeo);
		Press(at);
		// Three shakes of 20 pixels up and 20 down.
		for (int i = 0; i < 3; i++) { Move(at + new Vector2(0, 20)); Move(at - new Vector2(0, 20)); }
		// One more frame lets the particle count settle at 15 for the three shakes.
		Host.Step();
		Assert.Equal(15, Shaker.particleSystem.particleCount);
		Assert.True(Played("pepper"));
		var tint = VertexColor(Powder, 4);
		// Red stays at 255 while green and blue drop together below 235, which is red blended onto
		// white. Alpha must also be above zero. Vertex 0's green is unchanged.
		Assert.True(tint.r == 255 && tint.g < 235 && tint.g == tint.b && tint.a > 0);
		Assert.Equal(Blank.g, VertexColor(Powder, 0).g);
		Release();

		// A second tap lowers the shaker again and leaves ShakerGeo with no FSBodyComponent.
		Tap(Screen(DishButton));
		Host.Run(1.5f);
		Assert.False(Dish.isButtonPshd);
		Assert.Null(ShakerGeo.GetComponent<FSBodyComponent>());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DecoTray_ItemsStickToTheFoodTheyAreDroppedOnAndASauceDropsASauceFoodThatSticks()
	{
		var sauce = Print("Sauce", 0.001f);
		BottomTrayDecoItem sprinkle = null;
		BottomTraySauceItem bottle = null;
		Kitchen(DecoCam, () =>
		{
			// The sprinkle's prefab is built under the inactive Prefabs root. It and the bottle
			// are both given a targetScale of 0.5.
			sprinkle = TrayItem<BottomTrayDecoItem>(DecoA, 0.3f, d => { d.decoPrefab = Obj("Sprinkle", Prefabs, Vector3.zero); d.targetScale = 0.5f; });
			bottle = TrayItem<BottomTraySauceItem>(DecoA, 0.5f, b => { b.spawnBluePrint = sauce; b.targetScale = 0.5f; });
		});
		Load("Deco", DecoScene);
		Drag(Screen(sprinkle.gameObject), Screen(DishTop));
		// The dropped clone becomes the first child of DishFood and sits within 2 mm of the drop
		// point.
		var stuck = DishFood.transform.GetChild(0);
		Assert.Equal("Sprinkle(Clone)", stuck.name);
		Assert.True((stuck.position - DishTop).magnitude < 0.002f);

		Drag(Screen(bottle.gameObject), Screen(DishTop));
		// Two frames after the bottle is dropped, exactly one food, active or not, sits under
		// DishFood. It is made from the sauce blueprint, has no Rigidbody and is missing from the
		// table's food list, so it stays on the dish instead of falling.
		Host.Step(2);
		var food = DishFood.GetComponentsInChildren<EumsikMulchae>(true).Single();
		Assert.Same(sauce, food.Instance.OriginBlueprint);
		Assert.Null(food.GetComponent<Rigidbody>());
		Assert.DoesNotContain(food.Instance, EumsikJojulja.Instance.tableFood);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DecoDish_BoxSkinDressesTheToGoBox_CloseButtonShutsItAndReleaseReopensIt()
	{
		var hearts = Tex("hearts");
		BottomTrayBoxItem skin = null;
		Kitchen(DecoCam, () => skin = TrayItem<BottomTrayBoxItem>(DecoA, 0.3f, b => b.boxTexture = hearts, 2));
		Load("Deco", DecoScene);
		// One second after loading, the box is open with its lid more than 10 degrees off its
		// closed rotation.
		Host.Run(1);
		Assert.True(Togo.isOpen);
		Assert.True(Deg(TogoLid.transform.localRotation, Quaternion.identity) > 10);
		Drag(Screen(skin.gameObject), Screen(BoxArea));
		// The skin reaches each of Togo's first five children and is also kept as the current
		// to-go box texture.
		for (int i = 0; i < 5; i++) Assert.Same(hearts, MainTex(Togo.transform.GetChild(i)));
		Assert.Same(hearts, EumsikJojulja.Instance.curTogoBoxTexture);

		// Holding the closer shuts the box and its lid at once, with no time advanced. Releasing
		// sets isOpen again at once, but the lid needs about a second to swing back open.
		Press(Gui(BoxCloser));
		Assert.False(Togo.isOpen);
		Assert.True(Deg(TogoLid.transform.localRotation, Quaternion.identity) < 0.01f);
		Release();
		Assert.True(Togo.isOpen);
		Host.Run(1);
		Assert.True(Deg(TogoLid.transform.localRotation, Quaternion.identity) > 10);
		Assert.Empty(Host.Errors);
	}

	// ---- rules the trays share: tabs, locked items ----

	[Fact]
	public void TrayTabs_OpenTheirSetSwitchToAnotherAfterClosingAndCloseOnTheirOwnTab()
	{
		Kitchen(DecoCam);
		Load("Deco", DecoScene);
		// Each entry pairs a tray singleton with its tab buttons and its item sets in tab order.
		var trays = new (MonoBehaviour tray, List<GameObject> tabs, Transform[] sets)[]
		{
			(BottomTopingSunbanJojulja.Instance, GuiJojulja.Instance.trayBottomTopingButton, new[] { TopA, TopB }),
			(BottomDecoSunbanJojulja.Instance, GuiJojulja.Instance.trayBottomDecoButton, new[] { DecoA, DecoB, DecoC }),
		};
		foreach (var (tray, tabs, sets) in trays)
		{
			// Reads IsClosed from whichever of the two tray types this entry holds.
			bool Closed() => tray is BottomDecoSunbanJojulja d ? d.IsClosed : ((BottomTopingSunbanJojulja)tray).IsClosed;
			int last = sets.Length - 1;
			// Tapping the last tab opens the tray showing only the last set. It hides BackBtn and
			// plays the tray sound.
			Tap(Gui(tabs[last]));
			Assert.False(Closed());
			Assert.False(BackBtn.activeSelf);
			Assert.True(Played("TrayOpen"));
			Assert.True(tabs[last].transform.GetChild(2).GetComponent<Animation>().IsPlaying("buttonAnimDeco"));
			Assert.Equal(new[] { last }, Enumerable.Range(0, sets.Length).Where(i => sets[i].gameObject.activeSelf));
			// Tapping a different tab closes the tray first. About 0.4 s later it reopens showing
			// only set 0.
			Tap(Gui(tabs[0]));
			Assert.True(Closed());
			Host.Run(0.4f);
			Assert.False(Closed());
			Assert.Equal(new[] { 0 }, Enumerable.Range(0, sets.Length).Where(i => sets[i].gameObject.activeSelf));
			// Tapping the tab that is already open closes the tray and brings BackBtn back.
			Tap(Gui(tabs[0]));
			Assert.True(Closed());
			Assert.True(BackBtn.activeSelf);
		}
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LockedItems_CarryAPlayButtonAndDoNotApplyUntilTheAdUnlocksThem()
	{
		var hearts = Tex("hearts");
		BottomTrayBoxItem box = null;
		BottomTrayParticleItem powder = null;
		BottomTrayTopingItem pattern = null;
		Kitchen(DecoCam, () =>
		{
			// Three items are locked with isExItem, each with its own ExItemNum.
			box = TrayItem<BottomTrayBoxItem>(DecoA, 0.3f, b => { b.boxTexture = hearts; b.isExItem = true; b.ExItemNum = 2; }, 2);
			powder = TrayItem<BottomTrayParticleItem>(DecoA, 0.5f, p => { p.targetColor = Color.red; p.isExItem = true; p.ExItemNum = 1; }, 1);
			pattern = TrayItem<BottomTrayTopingItem>(TopA, 0.7f, p => { p.isPattern = true; p.isExItem = true; p.ExItemNum = 3; }, 1);
		});
		Load("Deco", DecoScene);
		foreach (var item in new Component[] { box, powder, pattern })
		{
			// Each locked item's parent gets a second child whose PlayAdsButton refers back to the
			// item.
			Assert.Equal(2, item.transform.parent.childCount);
			Assert.Same(item.gameObject, item.transform.parent.GetChild(1).GetComponent<PlayAdsButton>().curObj);
		}
		// While locked, a drag still selects the box skin but does not apply it. The box stays
		// untextured and the shaker stays white.
		Drag(Screen(box.gameObject), Screen(BoxArea));
		Assert.Same(box.gameObject, GuiJojulja.Instance.curSelectedItem);
		Assert.Null(MainTex(Togo.transform.GetChild(0)));
		Drag(Screen(powder.gameObject), Screen(ShakerGeo));
		Assert.Equal(Color.white, Shaker.targetColor);

		// Advertisement is static, so the ready flag and the finished result are set only around
		// the tap. The finally block restores them even when the tap fails.
		Advertisement.Ready = true;
		Advertisement.Result = ShowResult.Finished;
		try { Tap(Screen(box.gameObject)); }
		finally { Advertisement.Ready = false; Advertisement.Result = ShowResult.Failed; }
		// After one frame the play button is gone (one child left) and box item 2 is marked
		// possible, so the same drag now applies the texture.
		Host.Step();
		Assert.Equal(1, box.transform.parent.childCount);
		Assert.True(LocalDataController.Instance.ExDecoBoxPossible(2));
		Drag(Screen(box.gameObject), Screen(BoxArea));
		Assert.Same(hearts, MainTex(Togo.transform.GetChild(0)));
		Assert.Empty(Host.Errors);
	}
}
