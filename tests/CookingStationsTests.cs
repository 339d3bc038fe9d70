/*
 * Drives each cooking station (mixer, melter, frying pan, deep fryer, pot, oven) through the
 * shared CookingScene host. Each test builds the kitchen with Kitchen, sometimes places food on
 * plate 0 before the tool exists so the tool's Start imports it, then creates the tool and
 * simulates touches with Tap, Press, Move and Release. Host.Run and Host.Step advance simulated
 * time between touches. Assertions read the tool's own state fields, the table lists on
 * EumsikJojulja and Host.Errors. The mixer tests are the only ones that tolerate errors, and only
 * those matched by OnlyOtherToolsReadsFail.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static CookingScene;

/// <summary>The cooking stations, each from its Start and a touch on the scene as the tool scene holds it.</summary>
public class CookingStationsTests : Stage
{
	/// <summary>
	/// Projects the component's world position through the test camera, so a touch at this point
	/// lands on its collider.
	/// </summary>
	static Vector2 At(Component c) { return ScreenOf(Cam, c.transform.position); }
	/// <summary>
	/// True when any live AudioSource is playing a clip with this name; the clip must be playing at
	/// the moment of the call, not merely have played earlier.
	/// </summary>
	static bool Played(string clip) { return Host.Live<AudioSource>().Any(a => a.isPlaying && a.clip.name == clip); }
	static Color Lamp(GameObject lamp) { return lamp.GetComponent<Renderer>().propertyBlock.colors[Shader.PropertyToID("_Color")]; }

	/// <summary>
	/// BowlMixture.Update ends reading MeltingJojulja's rotor and the mixer gives each food it receives the deep fryer's
	/// TuigimgiEumsik, which reads TuigimgiController: neither tool is in a mixer scene, so those reads fail each frame
	/// (Unity logs them and goes on). Nothing else may fail.
	/// </summary>
	static void OnlyOtherToolsReadsFail()
	{
		// Without Multiline, ^ anchors only at the start of the trace, so each error's first frame
		// must be BowlMixture.Update or a parameterless TuigimgiEumsik method. With no errors,
		// Assert.All passes trivially.
		Assert.All(Host.Errors, e => Assert.Matches(@"^\s+at (BowlMixture\.Update|TuigimgiEumsik\.\w+)\(\)", e.StackTrace));
	}

	/// <summary>Flour and milk packs and a strawberry can on plate 0, imported by the mixer's Start; the can pours and goes.</summary>
	static MixerController MixerWithImport(out EumsikGakChae flour, out EumsikGakChae can)
	{
		Kitchen();
		flour = OnPlate(0, Food("Flour", Color.white, b => b.isPack = true));
		OnPlate(0, Food("Milk", new Color(0f, 0f, 1f), b => b.isPack = true));
		can = OnPlate(0, Food("Strawberry", Color.red, b => b.isCan = true));
		flour.Salty = 0.4f;
		// Set before the mixer is created, as in every helper that relies on the Start import.
		GiguLoader.Instance.autoFoodImport = 0;
		var mixer = Mixer();
		// Half a second lets the import and the can's pour finish; the first test asserts right
		// away that the can object is gone.
		Host.Run(0.5f);
		return mixer;
	}

	[Fact]
	public void MixerSpinsTheIngredientsIntoTheBowlsLiquid()
	{
		var mixer = MixerWithImport(out var flour, out var can);
		Assert.True(can.canObject == null);
		var kiwi = Drop(Food("Kiwi", new Color(0f, 1f, 0f)), S + new Vector3(0f, 0.02f, 0f));
		Tap(At(mixer.ButtonCollider));
		Host.Run(1f);
		// One second after the tap the mixer is in Mixing: Back is blocked and the loop clip plays
		// at volume 0.6.
		Assert.Equal(MixerController.State.Mixing, mixer.state);
		Assert.False(GiguJojulja.Instance.isBackAllowed);
		Assert.True(mixer.jewsergiIng.Source.isPlaying);
		Assert.Equal("JewsergiLoop", mixer.jewsergiIng.Source.clip.name);
		Assert.Equal(0.6f, mixer.jewsergiIng.Source.volume, 3);
		Assert.NotEqual(Quaternion.identity, mixer.transform.localRotation);
		Assert.Equal((Color.white + new Color(0f, 0f, 1f) + new Color(0f, 1f, 0f)) / 3f, mixer.curColor);
		Assert.True(mixer.Bw.GetComponent<Renderer>().enabled && mixer.Bw.curHeight > 0.15f);
		// 2.1 s after the tap the mix is over: the mixer is back to Default, the bowl is the only
		// table liquid, and the solid foods, kiwi included, are used up.
		Host.Run(1.1f);
		var bowl = mixer.mxBowl.Instance;
		Assert.Equal(MixerController.State.Default, mixer.state);
		Assert.Equal(new[] { bowl }, EumsikJojulja.Instance.tableLiquidFood);
		Assert.Empty(EumsikJojulja.Instance.tableFood);
		Assert.True(kiwi.Object == null);
		Assert.Equal(0.4f / 3f, bowl.Salty, 4);
		Assert.True(bowl.isMixed);
		Assert.False(bowl.isZup);
		var bwMat = mixer.Bw.GetComponent<Renderer>().material;
		Assert.Same(mixer.mainTex, bwMat.GetTexture("_MainTex"));
		Assert.Same(can.OriginBlueprint.AddedTexture, bwMat.GetTexture("_AddTex"));
		Assert.Same(can.OriginBlueprint.AddedTexture, bowl.frontMaterial.GetTexture("_AddTex"));
		OnlyOtherToolsReadsFail();
	}

	[Fact]
	public void MixedBowlIsDraggedOntoTheTrayOnceTheMixHasEnded()
	{
		var mixer = MixerWithImport(out _, out _);
		var bowl = mixer.mxBowl;
		Tap(At(bowl));
		Assert.True(SunbanJojulja.Instance.IsClosed);
		Tap(At(mixer.ButtonCollider));
		Host.Run(2.4f);
		Assert.True(bowl.enableDrag);
		Press(At(bowl));
		Assert.False(SunbanJojulja.Instance.IsClosed);
		Move(ScreenOf(Cam, SunbanJojulja.Instance.TrayCollider.transform.position), 5);
		Release();
		// Single fails unless exactly one liquid sits on the trays of all plates together.
		var onTray = SunbanJojulja.Instance.getPlates().SelectMany(p => p.GetTrayLiquids()).Single();
		Assert.Same(bowl.Instance, onTray.Instance);
		Assert.Empty(EumsikJojulja.Instance.tableLiquidFood);
		OnlyOtherToolsReadsFail();
	}

	[Fact]
	public void MixWithoutFlourMilkOrEggComesOutAsJuice()
	{
		Kitchen();
		var mixer = Mixer();
		// One step lets the mixer's Start run before the kiwi falls in, so nothing is imported
		// here.
		Host.Step();
		Drop(Food("Kiwi", new Color(0f, 1f, 0f)), S + new Vector3(0f, 0.02f, 0f));
		Tap(At(mixer.ButtonCollider));
		Host.Run(2.1f);
		var bowl = mixer.mxBowl.Instance;
		Assert.Equal(new[] { bowl }, EumsikJojulja.Instance.tableLiquidFood);
		// With neither flour, milk nor egg in the mix, the bowl is flagged isZup rather than
		// isMixed, and the bowl mesh keeps emptyTex as its main texture.
		Assert.True(bowl.isZup);
		Assert.False(bowl.isMixed);
		Assert.Same(mixer.emptyTex, mixer.Bw.GetComponent<Renderer>().material.GetTexture("_MainTex"));
		OnlyOtherToolsReadsFail();
	}

	[Fact]
	public void WithoutIngredientsOrBowlTheMixerButtonOnlyClicks()
	{
		// First pass: a bowl but nothing to mix. Second pass: imported flour but Mixer(false), so
		// no bowl.
		foreach (bool bowlIn in new[] { true, false })
		{
			// Reset clears the previous pass's scene and errors, so both passes start from
			// nothing.
			Host.Reset();
			Kitchen();
			if (!bowlIn)
			{
				OnPlate(0, Food("Flour", Color.white, b => b.isPack = true));
				GiguLoader.Instance.autoFoodImport = 0;
			}
			var mixer = Mixer(bowlIn);
			Host.Run(0.5f);
			float x0 = mixer.button.transform.localPosition.x;
			Tap(At(mixer.ButtonCollider));
			Host.Run(0.1f);
			// 0.1 s after the tap the button has moved to x 0.013–0.02; 0.5 s later it is back at
			// its starting x to three places.
			Assert.InRange(mixer.button.transform.localPosition.x, 0.013f, 0.02f);
			Host.Run(0.5f);
			Assert.Equal(x0, mixer.button.transform.localPosition.x, 3);
			Assert.Equal(MixerController.State.Default, mixer.state);
			Assert.True(GiguJojulja.Instance.isBackAllowed);
			Assert.False(mixer.Bw.GetComponent<Renderer>().enabled);
			Assert.Empty(EumsikJojulja.Instance.tableLiquidFood);
			OnlyOtherToolsReadsFail();
		}
	}

	/// <summary>A chocolate can and an almond can on plate 0, imported by the melter's Start; each pours 20 pieces.</summary>
	static MeltingJojulja MelterWithImport(bool chocolate, out EumsikGakChae almond)
	{
		Kitchen();
		var brown = new Color(0.4f, 0.2f, 0.1f, 1f);
		if (chocolate) OnPlate(0, Food("ChocoCan", brown, b => { b.isCan = b.isChocoCan = true; b.spawnInstance = Food("Choco", brown); }));
		almond = OnPlate(0, Food("AlmondCan", Color.yellow, b => { b.isCan = b.isAlmondCan = true; b.spawnInstance = Food("Almond", Color.yellow); }));
		GiguLoader.Instance.autoFoodImport = 0;
		var melter = Melter();
		// 1.5 s lets both cans finish pouring their pieces.
		Host.Run(1.5f);
		return melter;
	}

	[Fact]
	public void MelterMeltsTheCansPiecesIntoTheBowlAndTheStickTurnsTheRotor()
	{
		var melter = MelterWithImport(true, out var almond);
		var pieces = EumsikJojulja.Instance.tableFood.ToList();
		Assert.Equal(40, pieces.Count);
		Assert.All(pieces, p => Assert.Same(melter.spawnHolder, p.Object.transform.parent));
		Tap(At(melter.buttonCol));
		// The click sound plays on the tap itself, before any time has passed.
		Assert.True(Played("DeepFryerButtonClick"));
		Host.Run(1f);
		Assert.Equal(MeltingJojulja.State.Melting, melter.state);
		// After one second every piece has Melted == 1 and its object has been destroyed.
		Assert.All(pieces, p => Assert.True(p.Melted == 1f && p.Object == null));
		Assert.Empty(EumsikJojulja.Instance.tableFood);
		Assert.Equal(new Color(0.4f, 0.2f, 0.1f, 1f), melter.curColor);
		Assert.Equal(0.2f, melter.meltingAudio.Source.volume, 3);
		var bowl = melter.mxBowl;
		Assert.Equal(new[] { bowl.Instance }, EumsikJojulja.Instance.tableLiquidFood);
		Assert.Same(almond.OriginBlueprint.AddedTexture, bowl.Bw.GetComponent<Renderer>().material.GetTexture("_AddTex"));
		Assert.Same(almond.OriginBlueprint.AddedTexture, bowl.Instance.frontMaterial.GetTexture("_AddTex"));
		Assert.False(bowl.enableDrag);
		// 4.4 s after the tap the melter is back to Default and the bowl becomes draggable.
		Host.Run(3.4f);
		Assert.Equal(MeltingJojulja.State.Default, melter.state);
		Assert.True(bowl.enableDrag);
		var rotor = melter.Rotater.transform.localRotation;
		Vector2 stick = At(melter.stickCol);
		Press(stick);
		// Ten moves of 3 px each drag the stick 30 px to the right, which turns the rotor and
		// raises the motor volume to 0.5.
		for (int i = 1; i <= 10; i++) Move(stick + new Vector2(3f * i, 0f));
		Assert.True(melter.isRotaing);
		Assert.NotEqual(rotor, melter.Rotater.transform.localRotation);
		Assert.Equal(0.5f, melter.meltingMotorAudio.Source.volume, 3);
		Release();
		Assert.False(melter.isRotaing);
		// A second press melts again into the same bowl, which stays on the table once.
		Tap(At(melter.buttonCol));
		Host.Run(1f);
		Assert.Equal(new[] { bowl.Instance }, EumsikJojulja.Instance.tableLiquidFood);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithoutAChocolateCanTheMelterRunsTheEmptyCycle()
	{
		var melter = MelterWithImport(false, out _);
		Tap(At(melter.buttonCol));
		Host.Run(0.5f);
		Assert.Equal(MeltingJojulja.State.Default, melter.state);
		Assert.True(GiguJojulja.Instance.isBackAllowed);
		// Without chocolate the button only runs the empty cycle: the bowl never fills and all 20
		// almonds stay on the table.
		Assert.False(melter.Bw.IsFilling());
		Assert.Equal(20, EumsikJojulja.Instance.tableFood.Count);
		Assert.Empty(EumsikJojulja.Instance.tableLiquidFood);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FryingPanFriesWhatLiesOnItAndSwaysUnderAPress()
	{
		Kitchen();
		var pan = FryingPan();
		Host.Step();
		Vector3 p = pan.PanTransform.position;
		var egg = Drop(Food("Egg", Color.white), p + new Vector3(0.01f, 0.01f, 0f));
		var lifted = Drop(Food("Toast", Color.yellow), p + new Vector3(-0.03f, 0.15f, 0f));
		var batter = Pour(Color.yellow, p + new Vector3(0f, 0.01f, 0f));
		Host.Run(0.5f);
		Assert.InRange(egg.Fryed, 0.45f, 0.55f);
		Assert.Equal(egg.Fryed, batter.Fryed);
		Assert.Equal(0f, lifted.Fryed);
		Assert.Equal(GiguHyogwa.FRYING, egg.PrimaryEffect);
		Assert.NotNull(egg.Object.GetComponent<GiguBupoom>());
		Assert.Same(egg.OriginBlueprint.FryedTexture.GetTexture(), egg.frontMaterial.GetTexture("_SecTex"));
		// The fried texture is blended in as _SecTex with _Blend equal to the Fryed amount.
		Assert.Equal(egg.Fryed, egg.frontMaterial.GetFloat("_Blend"));
		Host.Run(0.6f);
		Assert.Equal(1f, egg.Fryed);

		Vector3 rest = pan.CollisionRotationPivot.position;
		// Pressing 0.075 right of centre shifts the pivot 0.004–0.0051 in x within 0.2 s; half a
		// second after release it is back within 0.0005.
		Press(ScreenOf(Cam, p + new Vector3(0.075f, 0f, 0f)));
		Host.Run(0.2f);
		Assert.InRange(pan.CollisionRotationPivot.position.x - rest.x, 0.004f, 0.0051f);
		Release();
		Host.Run(0.5f);
		Assert.True(Vector3.Distance(rest, pan.CollisionRotationPivot.position) < 0.0005f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DeepFryerDropsADonutItsLeverMovesTheEmitterAndItsBasketFriesIt()
	{
		Kitchen();
		var fryer = DeepFryer();
		Host.Step();
		Tap(At(fryer.ButtonCollider));
		// The donut appears on the tap itself, with no time run, at the emitter position.
		var donut = EumsikJojulja.Instance.tableFood.Single();
		Assert.Equal(fryer.emitPos.position, donut.Object.transform.position);
		Assert.True(Played("DeepFryerButtonClick") && Played("lever"));
		Assert.Equal(fryer.afterColor, Lamp(fryer.donutLightA));
		// Only lamp A is lit after the first donut; lamp B has not been touched yet.
		Assert.Null(fryer.donutLightB.GetComponent<Renderer>().propertyBlock);

		Vector2 lever = At(fryer.JoyStickCollider);
		Press(lever);
		// Dragging the lever up over 30 steps moves the emitter to local z 0.0115–0.0125.
		Move(new Vector2(lever.x, lever.y * 1.5f + 80f), 30);
		Assert.InRange(fryer.fryEmitter.transform.localPosition.z, 0.0115f, 0.0125f);
		Release();

		var basket = DeepFryerBasket.Instance;
		float up = basket.transform.position.y;
		Tap(At(basket.SmallCollider));
		Host.Run(0.5f);
		Assert.True(fryer.Smoke.isPlaying);
		Assert.InRange(up - basket.transform.position.y, 0.06f, 0.07f);
		Assert.InRange(donut.DeepFryed, 0.45f, 0.6f);
		Assert.Equal(GiguHyogwa.DEEP_FRYING, donut.PrimaryEffect);
		Tap(At(basket.SmallCollider));
		Host.Run(0.5f);
		float fried = donut.DeepFryed;
		Host.Run(0.3f);
		Assert.Equal(fried, donut.DeepFryed);
		Assert.False(fryer.Smoke.isPlaying);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BatterGivesFourDonutsThenTheButtonOnlyClicks()
	{
		Kitchen();
		var fryer = DeepFryer();
		Host.Step();
		// The fifth tap finds the batter empty after four donuts and adds none; all four lamps are
		// lit by then.
		for (int i = 0; i < 5; i++) Tap(At(fryer.ButtonCollider));
		Assert.Equal(4, EumsikJojulja.Instance.tableFood.Count);
		Assert.False(fryer.zubMixture.IsFilled());
		Assert.All(new[] { fryer.donutLightA, fryer.donutLightB, fryer.donutLightC, fryer.donutLightD }, l => Assert.Equal(fryer.afterColor, Lamp(l)));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PotBoilsAndBobsTheImportedFoodUntilItIsGrabbed()
	{
		Kitchen();
		var egg = OnPlate(0, Food("Egg", Color.white));
		var soup = EumsikJojulja.Instance.CreateLiquidInstance(Box(0.02f));
		// The soup liquid goes onto plate 0 beside the egg, so the pot imports both.
		SunbanJojulja.Instance.getPlates()[0].AddLiquidFood(soup);
		GiguLoader.Instance.autoFoodImport = 0;
		var pot = Pot();
		Host.Run(1.2f);
		Assert.InRange(pot.BoilingPercentage, 0.55f, 0.65f);
		Assert.Equal(1f, egg.Boiled);
		Assert.Equal(GiguHyogwa.BOILING, egg.PrimaryEffect);
		// The egg's first vertex colour changes as it boils; its green channel lands in 81–90.
		Assert.InRange(egg.DisplayMesh.colors32[0].g, 81, 90);
		Assert.InRange(soup.Boiled, 0.95f, 1f);
		// Read at index 1 of the table liquids, the pot's own liquid takes the pot's tgcolor and
		// has Boiled 5.
		var potLiquid = EumsikJojulja.Instance.tableLiquidFood[1];
		Assert.Equal(pot.tgcolor, potLiquid.GetColor());
		Assert.Equal(5f, potLiquid.Boiled);

		// While bobbing, the egg's Y is frozen; four steps give four different heights, all
		// 0.05–0.075 above the tool.
		Assert.Equal(RigidbodyConstraints.FreezePositionY, egg.Object.GetComponent<Rigidbody>().constraints);
		var heights = Enumerable.Range(0, 4).Select(i => { Host.Step(); return egg.Object.transform.position.y; }).ToList();
		Assert.Equal(4, heights.Distinct().Count());
		Assert.All(heights, h => Assert.InRange(h - pot.tool.position.y, 0.05f, 0.075f));
		Press(At(egg.Object));
		Host.Run(0.3f);
		// Once held for 0.3 s, the egg sits at the tool's height.
		Assert.Equal(pot.tool.position.y, egg.Object.transform.position.y, 3);
		Release();
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PotBoilsOnlyOnceFoodIsPutIn()
	{
		Kitchen();
		var pot = Pot();
		Host.Step();
		Vector3 inPot = pot.tool.position + new Vector3(0f, 0.05f, 0f);
		var soup = Pour(Color.white, inPot);
		Host.Run(0.5f);
		// Liquid alone does not start the boil: the percentage and the soup both stay at 0 until
		// the egg goes in.
		Assert.Equal(0f, pot.BoilingPercentage);
		Assert.Equal(0f, soup.Boiled);
		Drop(Food("Egg", Color.white), inPot);
		Host.Run(0.5f);
		// Half a second after the egg drops in, the pot is at 0.2–0.3 and the soup at 0.45–0.55.
		Assert.InRange(pot.BoilingPercentage, 0.2f, 0.3f);
		Assert.InRange(soup.Boiled, 0.45f, 0.55f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void OvenBakesTheImportedFoodBehindTheClosedHatchThenOpens()
	{
		var oven = OvenWithImport(out var bread);
		Assert.NotNull(bread.Object.GetComponent<ObeunFood>());
		// The imported bread gets an ObeunFood and is placed at the tool's spawnPos.
		Assert.Equal(GiguJojulja.Instance.spawnPos.position, bread.Object.transform.position);
		Tap(At(oven.HatchCollider));
		Host.Run(1.6f);
		Assert.True(oven.isClosed);
		Assert.InRange(oven.Hatch.localEulerAngles.y, 0f, 5f);
		Assert.Equal(RigidbodyConstraints.FreezePositionZ, bread.Object.GetComponent<Rigidbody>().constraints);
		Host.Run(2.1f);
		// The oven opens by itself 3.7 s after the tap, with the bread nearly fully baked.
		Assert.False(oven.isClosed);
		Assert.InRange(bread.Baked, 0.95f, 1f);
		Assert.Equal(GiguHyogwa.BAKEING, bread.PrimaryEffect);
		// Baking reshapes the mesh; vertex 7 ends at x 0.0145–0.0151.
		Assert.InRange(bread.DisplayMesh.vertices[7].x, 0.0145f, 0.0151f);
		Host.Run(0.5f);
		Assert.InRange(oven.Hatch.localEulerAngles.y, 70f, 78.5f);
		Assert.Equal(RigidbodyConstraints.None, bread.Object.GetComponent<Rigidbody>().constraints);
		Assert.Empty(Host.Errors);
	}

	static ObeunJojulja OvenWithImport(out EumsikGakChae bread)
	{
		Kitchen();
		bread = OnPlate(0, Food("Bread", Color.yellow));
		GiguLoader.Instance.autoFoodImport = 0;
		var oven = Oven();
		Host.Run(1.2f);
		return oven;
	}

	[Fact]
	public void OvenOpensEarlyOnASecondTap()
	{
		var oven = OvenWithImport(out var bread);
		Tap(At(oven.HatchCollider));
		Host.Run(2f);
		Tap(At(oven.HatchCollider));
		// The second tap, 2 s in, opens the oven within 0.1 s; baking stops at 0.2–0.35 and stays
		// there.
		Host.Run(0.1f);
		Assert.False(oven.isClosed);
		float baked = bread.Baked;
		Host.Run(1f);
		Assert.Equal(baked, bread.Baked);
		Assert.InRange(baked, 0.2f, 0.35f);
		Assert.Equal(RigidbodyConstraints.None, bread.Object.GetComponent<Rigidbody>().constraints);

		// A second tap while the hatch is still closing opens it for good.
		Tap(At(oven.HatchCollider));
		Host.Run(0.7f);
		Tap(At(oven.HatchCollider));
		Host.Run(1.5f);
		Assert.False(oven.isClosed);
		Assert.Equal(baked, bread.Baked);
		Assert.Empty(Host.Errors);
	}
}
