/*
 * Runs the start-up scenes on the test host and checks their timing: the intro fade and its
 * hand-off to the title, the title's pop-up holding back the start button, the store-link buttons
 * and Escape, and the loading scene's delay before building the UI scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BootTests : Stage
{
	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from this setup and one
	/// stepped frame.
	/// </summary>
	public BootTests()
	{
		Boot.Register();
		Boot.Persistent();
		Host.Step();
	}

	static Color FadeColor(FadingJojulja fade) { return fade.FadeTransforms[0].GetComponent<Renderer>().material.color; }

	[Fact]
	public void IntroFadesInWaitsThenFadesToWhiteAndLoadsTheTitle()
	{
		var intro = Boot.Intro();
		Host.Run(0.6f);
		Assert.Equal(0f, FadeColor(intro.FadingJojulja).a, 2);
		// At 2.8 s the fade is partway and no scene has been requested yet; 0.3 s later "Doip" is
		// requested.
		Host.Run(2.2f);
		Assert.InRange(FadeColor(intro.FadingJojulja).a, 0.1f, 0.9f);
		Assert.Empty(Host.SceneRequests);
		Host.Run(0.3f);
		Assert.Equal(new[] { "Doip" }, Host.SceneRequests);
		Host.Step();
		Assert.Single(Object.FindObjectsOfType(typeof(Scene__SeonTak)));
		Assert.Empty(Object.FindObjectsOfType(typeof(LoadDoipScene)));
		Assert.Single(Object.FindObjectsOfType(typeof(LocalDataController)));
	}

	static void Tap(Camera camera, string name)
	{
		var button = Host.Live<Collider>().Last(c => c.gameObject.name == name);
		Tap(ScreenOf(camera, button.transform.position));
	}

	[Fact]
	public void TitleStartsOnlyAfterThePopUpIsClosed()
	{
		var title = Boot.Title();
		var camera = Camera.allCameras.First();
		JuingongBurugi.CharacterToLoad = Character.INO;
		Host.Run(1.2f);
		Assert.False(title.crossPromotion.activeSelf);
		Host.Run(0.2f);
		Assert.True(title.crossPromotion.activeSelf);

		// Tapped while the pop-up is open, Start changes nothing for 2 s.
		Tap(camera, "StartButton");
		Host.Run(2f);
		Assert.Equal(Character.INO, JuingongBurugi.CharacterToLoad);
		Assert.Empty(Host.SceneRequests);

		Tap(camera, "ExitButton");
		Assert.False(title.crossPromotion.activeSelf);
		Tap(camera, "StartButton");
		Assert.Equal(Character.JUDY, JuingongBurugi.CharacterToLoad);
		Assert.True(title.playButton.GetComponent<Animation>().IsPlaying("introPlay"));
		Assert.Contains(Host.Live<AudioSource>(), a => a.isPlaying && a.clip.name == "Start");
		Host.Run(0.9f);
		Assert.Empty(Host.SceneRequests);
		Host.Run(0.3f);
		Assert.Equal(new[] { "DaeGi" }, Host.SceneRequests);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TitlePromotionButtonsOpenStorePagesAndEscapeQuits()
	{
		Boot.Title();
		var camera = Camera.allCameras.First();
		Host.Step();
		Tap(camera, "RateUs");
		Tap(camera, "CrossPromotionIcon");
		// The position is kept so the same screen point can be tapped after the pop-up closes; the
		// URL count then stays at 2.
		var buttonC = Host.Live<Collider>().Single(c => c.gameObject.name == "ButtonC").transform.position;
		Tap(camera, "ButtonC");
		Assert.Equal(2, Host.OpenedUrls.Count);
		Assert.StartsWith("market://details?id=", Host.OpenedUrls[1]);
		Tap(camera, "ExitButton");
		Tap(ScreenOf(camera, buttonC));
		Assert.Equal(2, Host.OpenedUrls.Count);
		Host.keysDown.Add(KeyCode.Escape);
		Host.Step();
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void LoadingHoldsTheUiSceneUntilTheScreenIsWhite()
	{
		bool built = false;
		Host.RegisterScene("UI", () => built = true);
		var loading = Boot.Loading();
		Host.Run(1.4f);
		Assert.Empty(Host.SceneRequests);
		Host.Run(0.2f);
		Assert.Equal(new[] { "UI" }, Host.SceneRequests);
		Host.Run(0.5f);
		// The UI scene is requested at about 1.6 s but is built only between 2.1 and 2.7 s, after
		// which the loading object compares equal to null.
		Assert.False(built);
		Host.Run(0.6f);
		Assert.True(built);
		Assert.True(loading == null);
	}
}
