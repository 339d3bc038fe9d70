using System.Linq;
using UnityEngine;
using Xunit;

public class Issue5ScenesTests : Stage
{
	readonly Issue5Scene s;

	public Issue5ScenesTests()
	{
		AdmobService.Reset();
		s = new Issue5Scene();
	}

	void ToKitchen()
	{
		Tap(s.OnGui(s.KitchenButton.gameObject));
		Host.Run(1.6f);
	}

	[Fact]
	public void KitchenButtonFadesToTheKitchenAndBringsTheTrayFood()
	{
		s.TrayLiquid(1, Color.red);
		int loaded = 0;
		s.Loader.OnSceneLoaded += () => loaded++;
		Tap(s.OnGui(s.KitchenButton.gameObject));
		Assert.True(Issue5Scene.Playing("ToolBackButton"));
		Assert.True(s.KitchenButton.anim.IsPlaying("buttonAnimNormal"));
		Host.Run(0.6f);
		Assert.Equal(SceneLoader.SceneList.Sikdang, s.Loader.currentScene);
		Assert.True(s.FadeAlpha(s.Fade) > 0.3f);
		Host.Run(1f);
		Assert.Equal(SceneLoader.SceneList.Jubang, s.Loader.currentScene);
		Assert.Equal("JuBang", s.Gigu.currentScene);
		Assert.Equal(new Vector3(10, 0.2f, 0), s.Game.transform.position);
		Assert.Equal(s.JubangCam.transform.rotation, s.Game.transform.rotation);
		Assert.Equal(30f, s.Game.fieldOfView);
		var plates = s.KitchenPlates();
		Assert.Equal(3, plates.Count);
		Assert.Single(plates[1].JpLiquidFoods);
		Assert.Equal(Color.red, plates[1].JpLiquidFoods[0].Instance.GetColor());
		Assert.False(s.ShareButton.activeSelf);
		Assert.Equal(0f, s.FadeAlpha(s.Fade), 3);
		Assert.Equal(1, loaded);
		Assert.Equal(1, AdmobService.InterstitialLoads);
		Assert.Empty(Host.Errors);
	}
}
