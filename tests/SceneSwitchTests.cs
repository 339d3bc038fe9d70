/*
 * Drives scene switching through a SceneSwitchScene fixture: taps and drags go to screen points
 * the fixture computes, and Host advances frames or simulated seconds so fades, animations, sounds
 * and loads can finish. Each test gets a fresh fixture and reset ad counters from the constructor,
 * because xUnit builds the class once per test method. ToKitchen, OpenPan and Serve chain the
 * common steps: from Sikdang to Jubang, from Jubang into the pan tool, and from a plate back to
 * Sikdang. Most tests end by asserting Host.Errors is empty, so an error the host records fails
 * the test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SceneSwitchTests : Stage
{
	readonly SceneSwitchScene s;

	public SceneSwitchTests()
	{
		// Reset comes before the fixture is built, so the interstitial load and show counts
		// asserted later hold only this test's calls.
		AdmobService.Reset();
		s = new SceneSwitchScene();
	}

	void ToKitchen()
	{
		Tap(s.OnGui(s.KitchenButton.gameObject));
		// 1.6 seconds covers the whole switch. The first test shows the loader still on Sikdang at
		// 0.6 s, and on Jubang with the fade cleared by 1.6 s.
		Host.Run(1.6f);
	}

	[Fact]
	public void KitchenButtonFadesToTheKitchenAndBringsTheTrayFood()
	{
		// The liquid goes on tray plate 1 before the switch, so the Jubang plates built on arrival
		// carry it as plate 1's single red liquid.
		s.TrayLiquid(1, Color.red);
		int loaded = 0;
		s.Loader.OnSceneLoaded += () => loaded++;
		Tap(s.OnGui(s.KitchenButton.gameObject));
		Assert.True(SceneSwitchScene.Playing("ToolBackButton"));
		Assert.True(s.KitchenButton.anim.IsPlaying("buttonAnimNormal"));
		// At 0.6 s the fade is more than 0.3 opaque while the loader still reports Sikdang, so the
		// scene changes under the fade.
		Host.Run(0.6f);
		Assert.Equal(SceneLoader.SceneList.Sikdang, s.Loader.currentScene);
		Assert.True(s.FadeAlpha(s.Fade) > 0.3f);
		Host.Run(1f);
		Assert.Equal(SceneLoader.SceneList.Jubang, s.Loader.currentScene);
		Assert.Equal("JuBang", s.Gigu.currentScene);
		// With the default ads mode the camera sits 0.2 above the (10, 0, 0) pose that the
		// ads-mode-1 test expects, and it copies the Jubang camera's rotation and 30 field of
		// view.
		Assert.Equal(new Vector3(10, 0.2f, 0), s.Game.transform.position);
		Assert.Equal(s.JubangCam.transform.rotation, s.Game.transform.rotation);
		Assert.Equal(30f, s.Game.fieldOfView);
		var plates = s.KitchenPlates();
		Assert.Equal(3, plates.Count);
		Assert.Single(plates[1].JpLiquidFoods);
		Assert.Equal(Color.red, plates[1].JpLiquidFoods[0].Instance.GetColor());
		// Both buttons are hidden in Jubang. Serving plate 1 brings them back, and a second
		// ToKitchen shows the switch can be repeated.
		Assert.False(s.ShareButton.activeSelf || s.KitchenButton.gameObject.activeSelf);
		Assert.Equal(0f, s.FadeAlpha(s.Fade), 3);
		Assert.Equal(1, loaded);
		// Each switch loads one interstitial. After the four switches of the ads test the count is
		// 4.
		Assert.Equal(1, AdmobService.InterstitialLoads);

		Serve(1);
		Assert.Equal(SceneLoader.SceneList.Sikdang, s.Loader.currentScene);
		Assert.True(s.ShareButton.activeSelf && s.KitchenButton.gameObject.activeSelf);
		ToKitchen();
		Assert.Equal(SceneLoader.SceneList.Jubang, s.Loader.currentScene);
		Assert.Empty(Host.Errors);
	}

	void Drag(Vector2 from, Vector2 to)
	{
		// The pointer stays longer on the start point than on the midpoint and target, so the
		// press lands on the plate before any motion.
		Press(from);
		Move(from, 8);
		Move((from + to) * 0.5f, 2);
		Move(to, 2);
		Release();
	}

	[Fact]
	public void ToolButtonOpensTheToolAndBackButtonReturnsToTheKitchen()
	{
		ToKitchen();
		int loaded = 0, destroyed = 0;
		// Subscribing after ToKitchen means the counters see only tool loads and removals.
		s.Gigu.OnToolLoaded += () => loaded++;
		s.Gigu.OnToolDestroyed += () => destroyed++;
		Tap(s.OnGame(s.PanButton));
		Host.Step(2);
		// One scene request, for the pan, shows the tool loads as its own scene. autoFoodImport is
		// -1 for a tool opened by a tap; a dropped plate 1 sets it to 1.
		Assert.Equal(new[] { SceneSwitchScene.Pan }, Host.SceneRequests);
		Assert.Equal(SceneSwitchScene.Pan, s.Gigu.currentScene);
		Assert.Equal(-1, s.Gigu.autoFoodImport);
		Assert.Single(Host.Live<FryingPanController>());
		Assert.True(s.Back.gameObject.activeSelf && s.Ui.trayRootButton.activeSelf);
		Assert.Equal(1, loaded);

		Tap(s.OnGui(s.Back.gameObject));
		Assert.True(SceneSwitchScene.Playing("ToolBackButton"));
		Host.Run(0.5f);
		Assert.Equal("JuBang", s.Gigu.currentScene);
		Assert.Empty(Host.Live<FryingPanController>());
		// Closing the tool also clears the GiguJojulja singleton and hides the back and tray-root
		// buttons.
		Assert.True(GiguJojulja.Instance == null);
		Assert.False(s.Back.gameObject.activeSelf || s.Ui.trayRootButton.activeSelf);
		Assert.Equal(1, destroyed);

		// A second open and close cycle moves both counters to 2, so the tool can be reopened
		// after it is removed.
		Tap(s.OnGame(s.PanButton));
		Host.Step(2);
		Assert.Equal(2, loaded);
		Tap(s.OnGui(s.Back.gameObject));
		Host.Run(0.5f);
		Assert.Equal(2, destroyed);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PlateDroppedOnTheToolIsImportedAtTheSpawnPoint()
	{
		s.TrayLiquid(1, Color.red);
		ToKitchen();
		var plate = s.KitchenPlates()[1];
		Drag(s.OnGame(plate), s.OnGame(s.PanButton));
		Assert.True(SceneSwitchScene.Playing("PlateOnGigu"));
		// The drop plays the PlateOnGigu sound and the plate's jubangcup animation before any food
		// arrives.
		Assert.True(plate.GetComponent<Animation>().IsPlaying("jubangcup"));
		var eumsik = EumsikJojulja.Instance;
		// Steps at most 100 frames until the food manager holds a liquid, so the test does not
		// depend on the exact frame count; if none arrives, Assert.Single fails.
		for (int i = 0; i < 100 && eumsik.tableLiquidFood.Count == 0; i++) Host.Step();
		Assert.Equal(1, s.Gigu.autoFoodImport);
		var liquid = Assert.Single(eumsik.tableLiquidFood);
		Assert.Equal(Color.red, liquid.GetColor());
		// The liquid appears at the tool's spawnPos under toolGigu and leaves tray plate 1, so it
		// is moved rather than duplicated.
		Assert.Equal(s.Tool.spawnPos.position, liquid.Object.transform.position);
		Assert.Equal(s.Tool.toolGigu, liquid.Object.transform.parent);
		Assert.Empty(s.Tray.getPlates()[1].GetTrayLiquids());
		Host.Run(1f);
		// One second later the plate's drag animation has finished.
		Assert.False(plate.GetComponent<JubangPlateDrag>().isAnimIng);
		Assert.Empty(Host.Errors);
	}

	void OpenPan()
	{
		ToKitchen();
		Tap(s.OnGame(s.PanButton));
		Host.Step(2);
	}

	[Fact]
	public void BackIsRefusedWhileTheToolLimitsIt()
	{
		OpenPan();
		// While isBackBtnLimit is set and isBackAllowed is false the back tap is ignored. Setting
		// only isBackAllowed afterwards lets the next tap close the tool.
		s.Tool.isBackBtnLimit = true;
		s.Tool.isBackAllowed = false;
		Tap(s.OnGui(s.Back.gameObject));
		Host.Run(0.5f);
		Assert.Equal(SceneSwitchScene.Pan, s.Gigu.currentScene);
		Assert.Single(Host.Live<FryingPanController>());
		s.Tool.isBackAllowed = true;
		Tap(s.OnGui(s.Back.gameObject));
		Host.Run(0.5f);
		Assert.Equal("JuBang", s.Gigu.currentScene);
		Assert.Empty(Host.Live<FryingPanController>());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RefusedPlateTintsTheToolAndLoadsNothing()
	{
		// Plate 1 holds a mixed liquid, and the pan limits mixed food.
		s.TrayLiquid(1, Color.white).isMixed = true;
		s.PanButton.limitMixedFood = true;
		ToKitchen();
		var empty = s.KitchenPlates()[0];
		// Hovering empty plate 0 over the pan tints its material (green channel under 0.7) and
		// opens it; releasing returns it to panIdle.
		Press(s.OnGame(empty));
		Move(s.OnGame(empty), 8);
		Move(s.OnGame(s.PanButton), 12);
		Assert.True(s.PanButton.mat.GetColor("_Color").g < 0.7f);
		Assert.True(s.PanButton.jbGiguAni.ani.IsPlaying("panOpen"));
		Release();
		Assert.True(s.PanButton.jbGiguAni.ani.IsPlaying("panIdle"));
		// The mixed plate is refused: after 1.5 s no scene was requested and no tool exists.
		Drag(s.OnGame(s.KitchenPlates()[1]), s.OnGame(s.PanButton));
		Host.Run(1.5f);
		Assert.Empty(Host.SceneRequests);
		Assert.True(GiguJojulja.Instance == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DecoButtonSwapsTheOpenToolForTheDecoTool()
	{
		OpenPan();
		Tap(s.OnGui(s.DecoButton.gameObject));
		Host.Step(2);
		// Deco is requested after Pan, the pan controller is gone, and the fixture's Tool becomes
		// the GiguJojulja instance.
		Assert.Equal(new[] { SceneSwitchScene.Pan, SceneSwitchScene.Deco }, Host.SceneRequests);
		Assert.Equal(SceneSwitchScene.Deco, s.Gigu.currentScene);
		Assert.Empty(Host.Live<FryingPanController>());
		Assert.Equal(s.Tool, GiguJojulja.Instance);
		Assert.Empty(Host.Errors);
	}

	void Serve(int plate)
	{
		Drag(s.OnGame(s.KitchenPlates()[plate]), s.OnGame(s.Serve));
		// 2.2 seconds lets the serve animation and the switch back to Sikdang finish.
		Host.Run(2.2f);
	}

	[Fact]
	public void PlateDroppedOnTheTrayIsServedInTheDiningRoom()
	{
		s.TrayLiquid(1, Color.red);
		ToKitchen();
		var plate = s.KitchenPlates()[1];
		Drag(s.OnGame(plate), s.OnGame(s.Serve));
		// Right after the drop the plate is parented to the tray's slotA and trayServe plays; only
		// after the switch is it moved to the dining holder.
		Assert.Equal(s.Serve.slotA, plate.transform.parent);
		Assert.True(s.Serve.jbGiguAni.ani.IsPlaying("trayServe"));
		Host.Run(2.2f);
		Assert.Equal(SceneLoader.SceneList.Sikdang, s.Loader.currentScene);
		Assert.Equal("SikDang", s.Gigu.currentScene);
		// The Sikdang pose has the same 0.2 height as the Jubang pose, at x = 0.
		Assert.Equal(new Vector3(0, 0.2f, 0), s.Game.transform.position);
		Assert.Equal(s.SikdangCam.transform.rotation, s.Game.transform.rotation);
		Assert.Equal(s.Dining.plateHolderCenter, plate.transform.parent);
		// The served liquid leaves tray plate 1, and the plate deco button stays hidden.
		Assert.Empty(s.Tray.getPlates()[1].GetTrayLiquids());
		Assert.False(s.Ui.plateDeCoButton.activeSelf);
		Assert.Equal(0f, s.FadeAlpha(s.Fade), 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EveryFourthSwitchShowsAnInterstitialInAdsModeZero()
	{
		// Two filled plates are needed for the two serves, giving four switches in total.
		s.TrayLiquid(0, Color.red);
		s.TrayLiquid(1, Color.red);
		ToKitchen();
		Serve(0);
		// KitchenHint is a second way back to Jubang, with the same sound and the same 1.6 s
		// timing.
		Tap(s.OnGame(s.KitchenHint));
		Assert.True(SceneSwitchScene.Playing("ToolBackButton"));
		Host.Run(1.6f);
		Assert.Equal(SceneLoader.SceneList.Jubang, s.Loader.currentScene);
		// After three switches no interstitial has been shown.
		Assert.Equal(0, AdmobService.InterstitialShows);
		Serve(1);
		// The fourth switch shows one interstitial and leaves the fade fully opaque. One more
		// second clears it, and the scene-ad counter has wrapped to 0.
		Assert.Equal(1, AdmobService.InterstitialShows);
		Assert.Equal(1f, s.FadeAlpha(s.Fade), 3);
		Host.Run(1f);
		Assert.Equal(0f, s.FadeAlpha(s.Fade), 3);
		Assert.Equal(4, AdmobService.InterstitialLoads);
		Assert.Equal(0, AlvafenJojulja.Instance.sceneAdCounter);
		Assert.Equal(SceneLoader.SceneList.Sikdang, s.Loader.currentScene);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithoutAdsTheCameraTakesTheDefaultPoseAndNoAdIsAskedFor()
	{
		// Ads mode 1 is set before the first switch, so that switch loads no ad and uses the pose
		// without the 0.2 offset.
		LocalDataController.Instance.SetAdsMode(1);
		ToKitchen();
		Assert.Equal(new Vector3(10, 0, 0), s.Game.transform.position);
		Assert.Equal(0, AdmobService.InterstitialLoads);
		Assert.Equal(0, AlvafenJojulja.Instance.sceneAdCounter);
		Assert.Equal(0f, s.FadeAlpha(s.Fade), 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LockButtonOpensTheShopAndToolsIgnorePressesWhileItIsOpen()
	{
		ToKitchen();
		// Lock opens the shop panel and plays PlateOnGigu. The pan tap that follows requests no
		// scene.
		Tap(s.OnGame(s.Lock));
		Assert.True(s.Ui.isShopOpen && s.Ui.shop.activeSelf);
		Assert.True(SceneSwitchScene.Playing("PlateOnGigu"));
		Tap(s.OnGame(s.PanButton));
		Host.Step(2);
		Assert.Empty(Host.SceneRequests);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Adds Escape to the keys down and steps one frame, so handlers reading input on that frame
	/// see it.
	/// </summary>
	static void Escape() { Host.keysDown.Add(KeyCode.Escape); Host.Step(); }

	[Fact]
	public void BackKeyInTheDiningRoomSavesTheTimeAndReturnsToTheTitle()
	{
		// Registering Doip lets the scene request recorded below resolve.
		Host.RegisterScene("Doip", () => { });
		int pressed = 0;
		AlvafenJojulja.Instance.OnAndroidBackPressed += () => pressed++;
		// One second earlier to allow for timing at the seconds boundary.
		var before = System.DateTime.Now.AddSeconds(-1);
		Escape();
		Assert.Equal(1, pressed);
		Host.Run(0.3f);
		// Halfway through 0.6 s the back fade is only partway opaque and no scene has been
		// requested yet.
		Assert.InRange(s.FadeAlpha(s.BackFade), 0.3f, 0.9f);
		Assert.Empty(Host.SceneRequests);
		Host.Run(0.3f);
		Assert.Equal(new[] { "Doip" }, Host.SceneRequests);
		// Leaving for Doip removes both ad singletons and the scene loader.
		Assert.True(AdmobJojulja.Instance == null && AdmobJojuljaBanner.Instance == null);
		Assert.Empty(Host.Live<SceneLoader>());
		Assert.Empty(Host.Errors);
		Host.Reset();
		// sysString holds DateTime.ToBinary as decimal text. The stored moment must fall between
		// just before the Escape and now.
		var saved = System.DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("sysString")));
		Assert.InRange(saved, before, System.DateTime.Now);
	}

	[Fact]
	public void BackKeyWithAToolOpenClosesTheToolAndStaysInTheKitchen()
	{
		OpenPan();
		Escape();
		// With a tool open, Escape closes the tool instead: the scene stays Jubang, no further
		// scene is requested, and the ad singleton remains.
		Host.Run(1.5f);
		Assert.Equal("JuBang", s.Gigu.currentScene);
		Assert.Empty(Host.Live<FryingPanController>());
		Assert.Equal(new[] { SceneSwitchScene.Pan }, Host.SceneRequests);
		Assert.True(AdmobJojulja.Instance != null);
		Assert.Empty(Host.Errors);
	}
}
