using System.Linq;
using UnityEngine;
using Xunit;
using static Issue9Scene;

public class Issue9StationsTests : Stage
{
	public Issue9StationsTests() { Kitchen(); }

	static void Load(string scene, int plate = -1) { GiguLoader.Instance.Load(scene, plate); Host.Step(); }

	[Fact]
	public void WaterPurifierFirstPressArmsThenPressesToggleTheStream()
	{
		Load("Jungsugi");
		var purifier = JungsugiJojulja.Instance;
		var button = Screen(purifier.ButtonCollider);

		Tap(button);
		Host.Run(0.5f);
		Assert.False(purifier.liquidStream.running);

		Tap(button);
		Host.Run(0.5f);
		Assert.True(purifier.liquidStream.running);
		Assert.True(purifier.cW.IsFilling());
		Assert.Equal(JungsugiJojulja.State.Filling, purifier.state);
		Assert.True(Played("FlowLiquid"));
		Host.Run(1f);
		Assert.True(purifier.cW.IsFilled());

		Tap(button);
		Assert.False(purifier.liquidStream.running);
		Assert.False(purifier.cW.IsFilling());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void JuicerMixesTheIngredientsIntoTheCup()
	{
		OnPlate(0, Blueprint("Strawberry", new Color(1f, 0f, 0f, 1f), 0.02f), f => f.Salty = 0.6f);
		OnPlate(0, Blueprint("Blueberry", new Color(0f, 0f, 1f, 1f), 0.02f));
		Load("Jewsergi", 0);
		var juicer = JewsergiJojulja.Instance;
		Assert.True(juicer.LidAnimator.IsPlaying("JewsergiOpen"));
		Host.Run(2.2f);
		var ingredients = EumsikJojulja.Instance.tableFood.Select(f => f.Object).ToList();
		Assert.Equal(2, ingredients.Count);

		Tap(Screen(juicer.ButtonCollider));
		Host.Run(0.6f);
		Assert.Equal(JewsergiJojulja.State.Mixing, juicer.state);
		Assert.Equal(0.6f, Loop("JewsergiLoop").volume);
		Assert.True(juicer.liquidStream.running);
		Host.Run(1f);
		Assert.NotEqual(Quaternion.identity, juicer.JuiceMachineShakePart.localRotation);
		Assert.True(juicer.cW.IsFilling());
		Host.Run(1.1f);

		var average = new Color(0.5f, 0f, 0.5f, 1f);
		Assert.Equal(JewsergiJojulja.State.Default, juicer.state);
		Assert.Equal(average, juicer.curColor);
		Assert.Equal(0.3f, juicer.jsCup.Instance.Salty, 3);
		Assert.True(juicer.cW.IsFilled());
		Assert.True(juicer.cW.GetColor().g < 0.5f);
		Assert.Empty(EumsikJojulja.Instance.tableFood);
		Assert.All(ingredients, f => Assert.True(f == null));
		Assert.True(juicer.LidAnimator.IsPlaying("JewsergiOpen"));
		Assert.False(juicer.liquidStream.running);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void JuicerMixesNothingWithoutIngredientsOrWithTheCupTakenOut()
	{
		OnPlate(0, Blueprint("Strawberry", Color.red, 0.02f));
		Load("Jewsergi", 0);
		var juicer = JewsergiJojulja.Instance;
		var button = Screen(juicer.ButtonCollider);

		Tap(button);
		Host.Run(0.7f);
		Assert.Equal(JewsergiJojulja.State.Default, juicer.state);
		Host.Run(1.5f);
		Assert.Single(EumsikJojulja.Instance.tableFood);

		// A second finger (the right button) holds the cup out of the juicer while the first presses.
		Host.mousePosition = Screen(juicer.jsCup);
		Host.mouseButtons[1] = true;
		Host.Step();
		Assert.False(juicer.jsCup.isInJewSergi);
		Press(button);
		Release();
		Host.mouseButtons[1] = false;
		Host.Run(0.7f);

		Assert.Equal(JewsergiJojulja.State.Default, juicer.state);
		Assert.Equal(0f, Loop("JewsergiLoop").volume);
		Assert.False(juicer.cW.IsFilled());
		Assert.Single(EumsikJojulja.Instance.tableFood);
		Assert.Empty(Host.Errors);
	}

	static float Angle(float a) { return a > 180f ? a - 360f : a; }

	[Fact]
	public void MouldLeverTurnsAndMakesAMouldFromTheBatter()
	{
		Load("Tul");
		var machine = TulController.Instance;
		var lever = machine.Button.transform;
		var start = Screen(machine.ButtonCollider);
		Host.Run(1f);
		Assert.Equal(-20f, Angle(lever.localEulerAngles.z), 0);

		Press(start);
		Move(start + new Vector2(0f, -250f), 2);
		Assert.Equal(16f, Angle(lever.localEulerAngles.z), 1);
		Assert.Equal(TulController.State.Mixing, machine.state);
		Assert.False(GiguJojulja.Instance.isBackAllowed);
		Move(start + new Vector2(-300f, -400f), 2);
		Assert.Equal(52f, Angle(lever.localEulerAngles.z), 1);
		Release();
		Host.Run(0.5f);
		Assert.False(GiguJojulja.Instance.isBackAllowed);
		Assert.Empty(Host.Live<Tul>());
		Host.Run(0.7f);

		Assert.Equal(TulController.State.Default, machine.state);
		Assert.True(GiguJojulja.Instance.isBackAllowed);
		var made = Assert.Single(Host.Live<Tul>());
		Assert.Equal(machine.tulFinishPos.transform.position, made.transform.position);
		Assert.False(made.isInZubGi);
		Assert.True(machine.tulfillfinished);
		Assert.Equal(-20f, Angle(lever.localEulerAngles.z), 0);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AnEmptyMouldLeverOnlySpins()
	{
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
}
