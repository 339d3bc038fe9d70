/*
 * Drives each food-preparation station through simulated taps, drags, second-button holds and
 * phone tilts, then checks station state, sounds, spawned objects and the shared food lists on
 * EumsikJojulja. Each test first places food with OnPlate or LiquidOnPlate, then calls Load, which
 * asks GiguLoader for a scene with that plate and steps the host once. The helpers build on each
 * other: ShapeAndPour and MouldsToTray work the mould station, and MouldsInChiller chains them to
 * carry the filled moulds into the Refriger scene for the chiller tests. Every test ends by
 * asserting that the host logged no errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static PrepScene;

public class PrepStationsTests : Stage
{
	/// <summary>
	/// xUnit builds a new instance for each fact, so Kitchen() runs before every test and no
	/// station state carries from one test to the next.
	/// </summary>
	public PrepStationsTests() { Kitchen(); }

	/// <summary>
	/// Calls without a plate pass -1 on to GiguLoader.Load. The single Host.Step gives the loaded
	/// scene one frame before the caller reads the station's Instance.
	/// </summary>
	static void Load(string scene, int plate = -1) { GiguLoader.Instance.Load(scene, plate); Host.Step(); }

	[Fact]
	public void WaterPurifierFirstPressArmsThenPressesToggleTheStream()
	{
		Load("Jungsugi");
		var purifier = JungsugiJojulja.Instance;
		// Screen projects the collider to a screen point so that Tap can press it like a touch.
		var button = Screen(purifier.ButtonCollider);

		Tap(button);
		Host.Run(0.5f);
		// The first tap must leave the stream off; it is still not running half a second later.
		Assert.False(purifier.liquidStream.running);

		// Only the second tap starts the flow, which sets the Filling state, makes cW report
		// filling and plays FlowLiquid.
		Tap(button);
		Host.Run(0.5f);
		Assert.True(purifier.liquidStream.running && purifier.cW.IsFilling());
		Assert.Equal(JungsugiJojulja.State.Filling, purifier.state);
		Assert.True(Played("FlowLiquid"));
		// One more second of flow, 1.5 s after the second tap, is enough for cW to report filled.
		Host.Run(1f);
		Assert.True(purifier.cW.IsFilled());

		// A third tap stops the stream, and the assertion follows with no Host.Run in between.
		Tap(button);
		Assert.False(purifier.liquidStream.running || purifier.cW.IsFilling());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void JuicerMixesTheIngredientsIntoTheCup()
	{
		// Red with Salty 0.6 and blue with the blueprint's own Salty. The expected 0.3 below is
		// half of 0.6, and the expected colour is the average of the two.
		OnPlate(0, Blueprint("Strawberry", new Color(1f, 0f, 0f, 1f), 0.02f), f => f.Salty = 0.6f);
		OnPlate(0, Blueprint("Blueberry", new Color(0f, 0f, 1f, 1f), 0.02f));
		Load("Jewsergi", 0);
		var juicer = JewsergiJojulja.Instance;
		// With plate 0 the lid opens first. The 2.2 s run lets both ingredients reach tableFood
		// before it is read.
		Assert.True(juicer.LidAnimator.IsPlaying("JewsergiOpen"));
		Host.Run(2.2f);
		// The GameObjects are kept so the test can check later that each was destroyed; Unity's ==
		// null is true for destroyed objects.
		var ingredients = EumsikJojulja.Instance.tableFood.Select(f => f.Object).ToList();
		Assert.Equal(2, ingredients.Count);

		Tap(Screen(juicer.ButtonCollider));
		Host.Run(0.6f);
		Assert.Equal(JewsergiJojulja.State.Mixing, juicer.state);
		// 0.6 s after the tap the juicer is mixing, its loop plays at volume 0.6, the stream pours
		// and the shake part is turned away from identity.
		Assert.Equal(0.6f, Loop("JewsergiLoop").volume);
		Assert.True(juicer.liquidStream.running && juicer.cW.IsFilling());
		Assert.NotEqual(Quaternion.identity, juicer.JuiceMachineShakePart.localRotation);
		// A further 2.1 s, 2.7 s after the tap, takes the juicer past the end of mixing and back
		// to Default.
		Host.Run(2.1f);

		Assert.Equal(JewsergiJojulja.State.Default, juicer.state);
		// curColor is the plain average of the two colours: (1,0,0,1) and (0,0,1,1) give (0.5, 0,
		// 0.5, 1).
		Assert.Equal(new Color(0.5f, 0f, 0.5f, 1f), juicer.curColor);
		// Checked to 3 decimal places: the cup's Salty is half of the strawberry's 0.6.
		Assert.Equal(0.3f, juicer.jsCup.Instance.Salty, 3);
		Assert.True(juicer.cW.IsFilled());
		// A green value under 0.5 shows that the cup took the mixed colour, whose green is 0.
		Assert.True(juicer.cW.GetColor().g < 0.5f);
		Assert.Empty(EumsikJojulja.Instance.tableFood);
		// Mixing uses the ingredients up: they leave tableFood and each GameObject is destroyed.
		Assert.All(ingredients, f => Assert.True(f == null));
		Assert.True(juicer.LidAnimator.IsPlaying("JewsergiOpen") && !juicer.liquidStream.running);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void JuicerMixesNothingWithoutIngredientsOrWithTheCupTakenOut()
	{
		OnPlate(0, Blueprint("Strawberry", Color.red, 0.02f));
		Load("Jewsergi", 0);
		var juicer = JewsergiJojulja.Instance;
		var button = Screen(juicer.ButtonCollider);

		// The tap comes at once, before the 2.2 s the previous test waits for the ingredients.
		// Mixing does not start, and after the rest of that wait the one strawberry lies on the
		// table untouched.
		Tap(button);
		Host.Run(0.7f);
		Assert.Equal(JewsergiJojulja.State.Default, juicer.state);
		Host.Run(1.5f);
		Assert.Single(EumsikJojulja.Instance.tableFood);

		// A second finger (the right button) holds the cup out of the juicer while the first presses.
		Host.mousePosition = Screen(juicer.jsCup);
		Host.mouseButtons[1] = true;
		Host.Step();
		// One host step with button 1 held over the cup is enough to take the cup out of the
		// juicer.
		Assert.False(juicer.jsCup.isInJewSergi);
		Press(button);
		Release();
		// Button 1 is let go only after the press and release, so the cup stays out for the whole
		// press.
		Host.mouseButtons[1] = false;
		Host.Run(0.7f);

		Assert.Equal(JewsergiJojulja.State.Default, juicer.state);
		// With the cup out the loop stays silent, cW never fills and the strawberry is not used.
		Assert.Equal(0f, Loop("JewsergiLoop").volume);
		Assert.False(juicer.cW.IsFilled());
		Assert.Single(EumsikJojulja.Instance.tableFood);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Maps Unity's 0..360 Euler angle to -180..180 so that negative lever angles compare directly.
	/// For example, 340 becomes -20, while 180 stays 180.
	/// </summary>
	static float Angle(float a) { return a > 180f ? a - 360f : a; }

	[Fact]
	public void MouldLeverTurnsAndMakesAMouldFromTheBatterEachSecondItIsHeld()
	{
		Load("Tul");
		var machine = TulController.Instance;
		var lever = machine.Button.transform;
		var start = Screen(machine.ButtonCollider);
		Host.Run(1f);
		// At rest, one second after loading, the lever sits at -20 degrees about z.
		Assert.Equal(-20f, Angle(lever.localEulerAngles.z), 0);

		Press(start);
		Move(start + new Vector2(0f, -250f), 2);
		// A drag 250 px down turns the lever to 16 degrees, within 1. Mixing starts, and back
		// navigation is blocked while it runs.
		Assert.Equal(16f, Angle(lever.localEulerAngles.z), 1);
		Assert.Equal(TulController.State.Mixing, machine.state);
		Assert.False(GiguJojulja.Instance.isBackAllowed);
		Host.Run(0.5f);
		// Half a second in there is no Tul yet. By 1.1 s the first Tul exists, placed at
		// tulFinishPos.
		Assert.Empty(Host.Live<Tul>());
		Host.Run(0.6f);
		var made = Assert.Single(Host.Live<Tul>());
		Assert.Equal(machine.tulFinishPos.transform.position, made.transform.position);
		Assert.True(!made.isInZubGi && machine.tulfillfinished);
		// Held down, the lever mixes the next portion for its own second.
		Host.Run(0.8f);
		Assert.Single(Host.Live<Tul>());
		Host.Run(0.2f);
		// At 1.9 s there is still one Tul; at 2.1 s there is a second, about a second after the
		// first.
		Assert.Equal(2, Host.Live<Tul>().Count());
		// A drag 300 left and 400 down from the start gives a larger angle than the first drag: 52
		// degrees against 16.
		Move(start + new Vector2(-300f, -400f), 2);
		Assert.Equal(52f, Angle(lever.localEulerAngles.z), 1);
		Release();
		// The release does not cut the running portion short. 1.2 s later a third Tul exists, the
		// machine is back in Default with back allowed, and the lever has returned to -20.
		Host.Run(1.2f);

		Assert.Equal(TulController.State.Default, machine.state);
		Assert.True(GiguJojulja.Instance.isBackAllowed);
		Assert.Equal(3, Host.Live<Tul>().Count());
		Assert.Equal(-20f, Angle(lever.localEulerAngles.z), 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnEmptyMouldLeverOnlySpins()
	{
		// With Batter false the same drag turns zubGiRotation but makes no Tul. The machine still
		// ends in Default with back allowed.
		Batter = false;
		Load("Tul");
		var machine = TulController.Instance;
		var start = Screen(machine.ButtonCollider);
		Press(start);
		Move(start + new Vector2(0f, -250f), 2);
		Release();
		Host.Run(1.5f);

		Assert.NotEqual(0f, machine.zubGiRotation.transform.localEulerAngles.y);
		Assert.Equal(TulController.State.Default, machine.state);
		Assert.True(GiguJojulja.Instance.isBackAllowed);
		Assert.Empty(Host.Live<Tul>());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CuttingBoardCutsTheFoodInTwoAlongTheSwipe()
	{
		var apple = OnPlate(0, Blueprint("Apple", new Color(0f, 1f, 0f, 1f), 0.02f));
		Load("Doma", 0);
		Host.Step();
		var food = apple.Object;
		Vector3 at = food.transform.position;
		var centre = Screen(food);
		// Single throws unless the scene holds exactly one LineRenderer, the one whose points
		// follow the swipe below.
		var line = Host.Live<LineRenderer>().Single();

		// A nearly level swipe from left of the food to right of it.
		Press(centre + new Vector2(-150f, 20f));
		Move(centre, 2);
		Assert.NotEqual(Vector3.zero, line.positions[0]);
		// Mid-swipe, the line's second point is the finger's screen point unprojected through Cam
		// at depth 0.2.
		Assert.True((Cam.ScreenToWorldPoint(new Vector3(centre.x, centre.y, 0.2f)) - line.positions[1]).magnitude < 1e-4f);
		Move(centre + new Vector2(150f, -20f), 2);
		Release();
		// Three steps after the release let the cut complete before anything is checked.
		Host.Step(3);

		Assert.True(food == null);
		var pieces = EumsikJojulja.Instance.activeFood.Where(f => f.Sliced).ToList();
		Assert.Equal(2, pieces.Count);
		Vector3 a = pieces[0].Object.transform.position, b = pieces[1].Object.transform.position;
		Assert.True(((a + b) / 2f - at).magnitude < 1e-4f);
		// The pieces are centred on the original position and lie mostly apart along y, with a y
		// share above 0.9. So a nearly level swipe splits the food into an upper and a lower
		// piece.
		Assert.True(Mathf.Abs((a - b).normalized.y) > 0.9f);
		Vector3 half = pieces[0].DisplayMesh.bounds.size;
		Assert.True((half - pieces[1].DisplayMesh.bounds.size).magnitude < 1e-5f);
		// Both pieces have equal bounds, and each is under 0.6 of the whole apple's height.
		Assert.True(half.y < 0.6f * apple.DisplayMesh.bounds.size.y);
		Assert.True(ParticleHub.Instance.domaCutparticle.GetComponent<ParticleSystem>().isPlaying);
		// The cut plays the board's particle, and the line's end point is reset to zero.
		Assert.Equal(Vector3.zero, line.positions[1]);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CuttingBoardCutsNothingOnAShortSwipeOrWithMoreThanFiveItems()
	{
		var apple = Blueprint("Apple", new Color(0f, 1f, 0f, 1f), 0.02f);
		OnPlate(0, apple);
		// Five more apples go on plate 1 for the second opening of the board.
		for (int i = 0; i < 5; i++) OnPlate(1, apple);
		Load("Doma", 0);
		Host.Step();
		var food = EumsikJojulja.Instance.tableFood[0].Object;
		Vector3 at = food.transform.position;
		var centre = Screen(food);

		// About 0.036 long at the cut depth: across the food, but not longer than 0.05.
		Press(centre + new Vector2(-60f, 0f));
		Move(centre + new Vector2(60f, 0f), 2);
		Release();
		Host.Step(3);
		// The short swipe leaves the food where it was and slices nothing.
		Assert.Equal(at, food.transform.position);
		Assert.DoesNotContain(EumsikJojulja.Instance.activeFood, f => f.Sliced);

		// The board opened again with five more: six items on the table.
		Load("Doma", 1);
		Host.Step();
		var cutter = Host.Live<CalJojulja>().Single();
		Assert.Equal(6, EumsikJojulja.Instance.tableFood.Count);
		// This 300 px swipe is the same length that cut the apple in the previous test. With six
		// items it is refused: limitParticle plays at once and has stopped by 1.1 s, and the six
		// items stay whole.
		Press(centre + new Vector2(-150f, 0f));
		Move(centre + new Vector2(150f, 0f), 2);
		Release();
		Assert.True(cutter.limitParticle.isPlaying);
		Host.Run(1.1f);
		Assert.False(cutter.limitParticle.isPlaying);
		Assert.Equal(6, EumsikJojulja.Instance.tableFood.Count);
		Assert.DoesNotContain(EumsikJojulja.Instance.activeFood, f => f.Sliced);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RollingPinSpreadsTheDoughAndThePressStampsTheBread()
	{
		// A dough-coloured liquid on plate 0 fills the press's liquid object, whose Animator is
		// checked below.
		LiquidOnPlate(0, new Color(0.8f, 0.6f, 0.3f, 1f));
		Load("Mildae", 0);
		var press = MilDaeController.Instance;
		var dough = press.liquid.GetComponent<Animator>();
		var at = Screen(press.stick);

		Press(at);
		// i % 2 * -60 gives -60 px on odd i and 0 on even i, so six moves roll the pin down and up
		// three times, three steps each.
		for (int i = 1; i <= 6; i++) Move(at + new Vector2(0f, i % 2 * -60f), 3);
		Assert.True(dough.Bools["spreading"] && dough.enabled && Played("dough"));
		// The bottom tray is closed while the dough spreads.
		Assert.True(BottomSunbanJojulja.Instance.IsClosed);
		dough.state = "spreadIdle"; // the host's animation: the spreading clip has reached its end
		Host.Step();
		Release();
		Host.Run(1.2f);
		// After the release and 1.2 s, the bottom tray is open again.
		Assert.False(BottomSunbanJojulja.Instance.IsClosed);

		var lever = Screen(press.rotCollider);
		Press(lever);
		Move(lever + new Vector2(-400f, -250f), 2);
		Release();
		// The lever drag, 400 left and 250 down, stamps at once. It plays the lever sound, sets
		// outting on the dough and places a mixed bread at the tool's position with the default
		// mixture texture.
		Assert.True(Played("lever") && dough.Bools["outting"]);
		var bread = EumsikJojulja.Instance.tableFood.Single(f => f.isMildaeFood);
		Assert.True(bread.isMixed);
		Assert.Equal(GiguJojulja.Instance.tool.position, bread.Object.transform.position);
		Assert.Same(EumsikJojulja.Instance.defaultMixtureTex, bread.frontMaterial.GetTexture("_MainTex"));
		Assert.NotEmpty(EumsikJojulja.Instance.tableLiquidFood);
		Host.Run(1.1f);
		// The liquid is still listed right after the stamp and gone from tableLiquidFood 1.1 s
		// later. One more second destroys the press's liquid object, leaving the bread as the only
		// table food.
		Assert.Empty(EumsikJojulja.Instance.tableLiquidFood);
		Host.Run(1f);
		Assert.True(press.liquid == null);
		Assert.Single(EumsikJojulja.Instance.tableFood);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Presses the collider's screen point, moves it by dy on the screen's y in two moves and
	/// releases.
	/// </summary>
	static void PullLever(Collider lever, float dy)
	{
		var at = Screen(lever);
		Press(at);
		Move(at + new Vector2(0f, dy), 2);
		Release();
	}

	// In the mould station with melted chocolate: the heart shape onto holder A, then three pours.
	static void ShapeAndPour()
	{
		var moulding = MoldingJojulja.Instance;
		Tap(GuiScreen(GuiJojulja.Instance.trayBottomButton.transform));
		Host.Run(0.5f);
		// Item 0 of the bottom tray is used; the 5 px move over eight steps starts the drag before
		// it is carried onto holderA.
		var heart = Screen(BottomItems.GetComponentsInChildren<BottomTrayItem>()[0]);
		Press(heart);
		Move(heart + new Vector2(0f, 5f), 8);
		Move(Screen(moulding.mainTul.holderA), 3);
		Release();
		Tap(new Vector2(200f, 650f));
		// The first pull is let back and pulled again while its pair is still pouring.
		var lever = Screen(moulding.JoyStickCollider);
		Press(lever);
		Move(lever + new Vector2(0f, -240f), 2);
		Move(lever, 2);
		Move(lever + new Vector2(0f, -240f), 2);
		Release();
		Host.Run(1.2f);
		// Two further full pulls, each given 1.2 s to pour.
		for (int i = 0; i < 2; i++)
		{
			PullLever(moulding.JoyStickCollider, -240f);
			Host.Run(1.2f);
		}
		// One extra second after the last pour before callers inspect the holders.
		Host.Run(1f);
	}

	// Drags the filled mould tray onto the serving tray; returns the plate it went to.
	static int MouldsToTray()
	{
		var tray = MoldingJojulja.Instance.mainTul;
		Press(Screen(tray));
		Move(new Vector2(500f, 200f), 3);
		Move(new Vector2(450f, 50f), 5);
		Release();
		Host.Step();
		// FindIndex returns -1 when no plate holds a Tul food, which callers treat as a failed
		// drop.
		return SunbanJojulja.Instance.getPlates().FindIndex(p => p.GetTrayFoods().Any(f => f.isTulFood));
	}

	[Fact]
	public void ChocolateMouldsAreShapedFilledAndSentToTheTray()
	{
		LiquidOnPlate(0, Chocolate);
		Load("Molding", 0);
		Host.Run(0.7f);
		var moulding = MoldingJojulja.Instance;
		var tray = moulding.mainTul;
		Assert.True(moulding.zubGiMixture.IsFilled());
		// 0.7 s after loading, the zubGiMixture is filled from the chocolate and the tray waits in
		// ReadyMolding.
		Assert.Equal(MoldingMainTul.State.ReadyMolding, tray.state);

		ShapeAndPour();

		Assert.Equal(1, tray.holderA.GetChild(0).GetComponent<Tul>().tulIdx);
		// holderA still has a single child, and that child's Tul has tulIdx 1.
		Assert.Equal(1, tray.holderA.childCount);
		var holders = new[] { tray.holderA, tray.holderB, tray.holderC, tray.holderD, tray.holderE, tray.holderF };
		// After the pours, the fill child of every one of the six holders is active.
		Assert.All(holders, h => Assert.True(h.GetChild(0).GetChild(0).gameObject.activeSelf));
		Assert.Equal(Chocolate, EumsikJojulja.Instance.MixtureMaterial.color);
		Assert.Empty(EumsikJojulja.Instance.tableLiquidFood);
		Assert.Equal(MoldingMainTul.State.Default, tray.state);
		// Pouring uses up the liquid. The tray returns to Default and can then be dragged.
		Assert.True(tray.enableDrag);

		int plate = MouldsToTray();
		Assert.NotEqual(-1, plate);
		Assert.False(tray.gameObject.activeSelf);
		// tulIdx records the shape of each holder: 1 for holderA, where the shape was placed, and
		// 0 for the five untouched holders.
		Assert.Equal(new[] { 1, 0, 0, 0, 0, 0 }, EumsikJojulja.Instance.tulIdx);
		Assert.All(EumsikJojulja.Instance.tulFilled, Assert.True);
		Assert.Empty(EumsikJojulja.Instance.tableFood);
		Assert.Empty(Host.Errors);
	}

	// The filled moulds made in the mould station, carried on the tray into the chiller.
	static EumsikGakChae MouldsInChiller()
	{
		LiquidOnPlate(0, Chocolate);
		Load("Molding", 0);
		Host.Run(0.7f);
		ShapeAndPour();
		// MouldsToTray's plate index is passed straight to Load, so the moulds arrive in the
		// chiller as the only table food.
		Load("Refriger", MouldsToTray());
		return EumsikJojulja.Instance.tableFood.Single();
	}

	[Fact]
	public void ChillerChillsTheMouldsAndShakingDropsTheChocolates()
	{
		var moulds = MouldsInChiller();
		var chiller = RefrigerController.Instance;
		Assert.True(moulds.isTulFood);
		Assert.Equal(GiguJojulja.Instance.spawnPos.position, moulds.Object.transform.position);

		Tap(Screen(chiller.CloseCollider));
		Assert.True(chiller.isClosed);
		// The tap closes the door at once. At 1.5 s it is still closed and refriCooling plays at
		// 0.2.
		Host.Run(1.5f);
		Assert.True(chiller.isClosed);
		Assert.Equal(0.2f, Loop("refriCooling").volume, 5);
		Host.Run(0.6f);
		// By 2.1 s the door has opened, cooking has finished and refriFinished has played.
		Assert.True(!chiller.isClosed && chiller.isCookFinished && Played("refriFinished"));
		Host.Run(1.3f);
		// 1.3 s more, 3.4 s after the tap, the moulds carry a MainTulShaker and shakingAlert has
		// played.
		Assert.NotNull(moulds.Object.GetComponent<MainTulShaker>());
		Assert.True(Played("shakingAlert"));

		var tray = moulds.Object;
		Press(Screen(tray));
		// Twenty moves alternate x between 300 and 980 at y 400, dragging the tray side to side.
		for (int i = 0; i < 20; i++) Move(new Vector2(i % 2 == 0 ? 300f : 980f, 400f));
		Release();
		var chocolates = EumsikJojulja.Instance.tableFood.Where(f => f.isChocolateFood).ToList();
		Assert.Equal(6, chocolates.Count);
		// Each chocoIdx from 1 to 6 appears once; OrderBy makes the comparison independent of list
		// order.
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, chocolates.Select(c => c.chocoIdx).OrderBy(i => i));
		// Exactly one chocolate comes from Moulds[1]'s chocoInstance, matching the tulIdx of 1
		// recorded on holderA.
		Assert.Equal(1, chocolates.Count(c => c.OriginBlueprint == Moulds[1].GetComponent<Tul>().chocoInstance));
		Host.Run(1.1f);
		Assert.True(tray == null);
		// The emptied tray is destroyed within 1.1 s, and the six chocolates stay on the table.
		Assert.Equal(6, EumsikJojulja.Instance.tableFood.Count);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TiltingThePhoneAlsoShakesOutTheChocolates()
	{
		var moulds = MouldsInChiller();
		Tap(Screen(RefrigerController.Instance.CloseCollider));
		// 3.5 s covers the 3.4 s the shaker takes to appear, and a ShakerHint clone is found in
		// the GUI by name.
		Host.Run(3.5f);
		Assert.NotNull(moulds.Object.GetComponent<MainTulShaker>());
		Assert.Single(GuiJojulja.Instance.GetComponentsInChildren<Transform>(), t => t.name == "ShakerHint(Clone)");

		// Twenty steps alternate the acceleration's x between +3 and -3. It is reset to zero
		// afterwards so that later steps see no tilt.
		for (int i = 0; i < 20; i++) { Host.acceleration = new Vector3(i % 2 == 0 ? 3f : -3f, 0f, 0f); Host.Step(); }
		Host.acceleration = Vector3.zero;
		Host.Run(1.1f);
		Assert.Equal(6, EumsikJojulja.Instance.tableFood.Count(f => f.isChocolateFood));
		// Shaking the chocolates out removes the hint and destroys the moulds.
		Assert.DoesNotContain(GuiJojulja.Instance.GetComponentsInChildren<Transform>(), t => t.name == "ShakerHint(Clone)");
		Assert.True(moulds.Object == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ChillerClosesOnlyOverTableFoodByDoorOrLever()
	{
		Load("Refriger");
		var chiller = RefrigerController.Instance;
		Tap(Screen(chiller.CloseCollider));
		Assert.True(Played("FridgeOpen"));
		Host.Run(0.5f);
		// Without a plate there is no table food: the tap plays FridgeOpen, but the door has not
		// closed half a second later.
		Assert.False(chiller.isClosed);

		OnPlate(0, Blueprint("Cake", new Color(1f, 1f, 1f, 1f), 0.02f));
		// The reload replaces the controller, so Instance is read again.
		Load("Refriger", 0);
		chiller = RefrigerController.Instance;
		Host.Run(0.5f);
		PullLever(chiller.JoyStickCollider, 220f);
		Assert.True(chiller.isClosed);
		Host.Run(2.1f);
		// Here the lever, pulled 220 px up, closes the door instead of the tap. Cooking ends 2.1 s
		// later with the door open.
		Assert.True(!chiller.isClosed && chiller.isCookFinished);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ALockedMouldShapeOpensTheShop()
	{
		Load("Molding");
		var holderA = MoldingJojulja.Instance.mainTul.holderA;
		Tap(GuiScreen(GuiJojulja.Instance.trayBottomButton.transform));
		Host.Run(0.5f);
		var star = BottomItems.GetComponentsInChildren<BottomTrayItem>()[1];
		// Item 1 of the bottom tray has a playBtn, unlike the item used in ShapeAndPour.
		Assert.NotNull(star.playBtn);
		Assert.False(GuiJojulja.Instance.shop.activeSelf);

		Press(Screen(star));
		Move(Screen(star) + new Vector2(0f, 5f), 8);
		Move(Screen(holderA), 3);
		Release();

		Assert.True(GuiJojulja.Instance.isShopOpen && GuiJojulja.Instance.shop.activeSelf);
		// Dropping it opens the shop, and holderA's Tul keeps tulIdx 0.
		Assert.Equal(0, holderA.GetChild(0).GetComponent<Tul>().tulIdx);
		Assert.Empty(Host.Errors);
	}
}
