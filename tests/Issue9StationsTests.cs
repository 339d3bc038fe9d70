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
}
