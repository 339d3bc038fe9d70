/*
 * Checks the save store, the shop behind the parents' keypad, rewarded ads and effect sounds
 * against a ShopScene. Scene builds it, runs an optional callback that seeds saved values, then
 * steps two frames before taps begin. TapOn projects a named object's world position through the
 * scene camera to a screen point, and Type taps the Key objects digit by digit. The ad, billing,
 * Android-call and random state are static, so Services resets them on construction and again in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>Save store, shop behind the parents' keypad, rewarded ads, sound (panels and share: PanelsTests.cs).</summary>
public partial class ShopTests : Stage
{
	public ShopTests() { Services(); }
	public override void Dispose() { Services(); base.Dispose(); }

	// The outside services keep their state in statics: each test starts from their defaults.
	static void Services()
	{
		Advertisement.Ready = false;
		Advertisement.Result = ShowResult.Failed;
		BillingService.Reset();
		AndroidJavaObject.Calls.Clear();
		// A fixed seed makes the random clip choices in the sound tests repeat from run to run.
		UnityEngine.Random.seed = 6;
	}

	/// <summary>The scene, with what an earlier session saved, then its first frames.</summary>
	static ShopScene Scene(Action saved = null)
	{
		var s = ShopScene.Build();
		// The seed runs after the build but before any frame.
		saved?.Invoke();
		Host.Step(2);
		return s;
	}

	static void TapOn(ShopScene s, string name) { Tap(ScreenOf(s.Cam, s[name].transform.position)); }
	static void Type(ShopScene s, string digits) { foreach (char c in digits) TapOn(s, "Key" + c); }
	static LocalDataController Store { get { return LocalDataController.Instance; } }

	static LocalDataController NewStore()
	{
		var go = Boot.Make("LocalDataController");
		var store = Boot.Add<LocalDataController>(go);
		Boot.Activate(go);
		return store;
	}

	[Fact]
	public void SaveStoreReadsBackWhatWasSetAfterARestart()
	{
		NewStore();
		Host.Step();
		Store.SetGradeNum(7); Store.SetExFood(3); Store.SetFryShapeOn(); Store.SetPipping(6); Store.SetPattern(5);
		Store.SetTopingColor(0); Store.SetDecoBox(2); Store.SetDecoPowder(4); Store.SetAdsMode(1); Store.SetParentMode(1);
		Store.SetUnlockItem(1); Store.SetHeartNum(4); Store.SaveContestUId("cake-1"); Store.SaveContestLike(1, 9);

		// The second store is read after Host.Reset, so the values come from storage rather than
		// the first store's memory.
		Host.Reset();
		NewStore();
		Host.Step();

		Assert.Equal(7, Store.GetGradeNum());
		Assert.True(Store.ExFoodPossible(3) && Store.ExFryShpaePossible() && Store.ExPippingPossible(6) && Store.ExPatternPossible(5));
		Assert.True(Store.ExTopingColorPossible(0) && Store.ExDecoBoxPossible(2) && Store.ExDecoPowderPossible(4));
		// Every value set before the restart reads back, including the contest id and like count
		// for slot 1.
		Assert.Equal(new[] { 1, 1, 1, 4 }, new[] { Store.GetAdsMode(), Store.GetParentMode(), Store.GetUnlockItem(), Store.GetHeartNum() });
		Assert.Equal(1, Store.GetContestFullCount());
		Assert.Equal("cake-1", Store.GetContestUid(1));
		Assert.Equal(9, Store.GetContestLike(1));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KeysNeverSetReadTheirDefaultsAndASecondStoreRemovesOnlyItself()
	{
		var first = NewStore();
		// The duplicate store shares its object with an AudioSource. Only the store component is
		// removed, while the object and the AudioSource stay.
		var dup = Boot.Make("Duplicate");
		Boot.Add<AudioSource>(dup);
		var second = Boot.Add<LocalDataController>(dup);
		Boot.Activate(dup);
		Host.Step();
		Assert.Same(first, LocalDataController.Instance);
		Assert.True(second == null);
		Assert.True(dup != null && dup.GetComponent<AudioSource>() != null);

		first.SetExFood(1); first.SetPattern(0);
		// Only the indexes that were set read as unlocked.
		Assert.False(first.ExFoodPossible(0) || first.ExFoodPossible(2) || first.ExPatternPossible(1) || first.IsAllOpened());
		// Keys never set read 0, and a contest id never set reads as an empty string.
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, new[] { first.GetGradeNum(), first.GetAdsMode(), first.GetParentMode(), first.GetFryShape(), first.GetContestFullCount() });
		Assert.Equal("", first.GetContestUid(1));
	}

	[Fact]
	public void ShopButtonOpensTheShopThroughTheKeypadAndUnpaidBuysUnlockNothing()
	{
		var s = Scene();
		TapOn(s, "ShopButton");
		Host.Run(0.2f);
		Assert.True(s["ParentsLock"].activeSelf);
		Assert.False(s["Shop"].activeSelf);

		// The birth year of a 100-year-old is accepted. It turns parent mode on, hides the keypad
		// and opens the shop.
		Type(s, (DateTime.Now.Year - 100).ToString());
		TapOn(s, "Ok");
		Assert.Equal(1, Store.GetParentMode());
		Assert.False(s["ParentsLock"].activeSelf);
		Assert.True(s["Shop"].activeSelf && s.Gui.isShopOpen);

		Host.Step();
		TapOn(s, "NoAds");
		TapOn(s, "FryShapes");
		// Both purchases are requested, but without PayNext neither unlocks anything.
		Assert.Equal(new[] { IAPJojulja.NoAdsProduct, IAPJojulja.FryShapesProduct }, BillingService.Requests);
		Assert.Equal(0, Store.GetAdsMode());
		Assert.False(Store.ExFryShpaePossible());

		TapOn(s, "ShopExit");
		Assert.False(s["Shop"].activeSelf || s.Gui.isShopOpen);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void KeypadRefusesAgesOutsideFourteenToHundredItsBackspaceErasesAndCloseShutsIt()
	{
		var s = Scene();
		TapOn(s, "ShopButton");
		Host.Run(0.2f);
		TapOn(s, "Close");
		Assert.False(s["ParentsLock"].activeSelf || s["Shop"].activeSelf);

		TapOn(s, "ShopButton");
		Host.Run(0.2f);
		int year = DateTime.Now.Year;
		// Ages 101 and 13 are refused with the parentsNoanim animation. Four backspaces then clear
		// the four-digit year.
		foreach (int age in new[] { 101, 13 })
		{
			Type(s, (year - age).ToString());
			TapOn(s, "Ok");
			Assert.True(s["ParentsLock"].GetComponent<Animation>().IsPlaying("parentsNoanim"));
			Assert.True(s["ParentsLock"].activeSelf);
			Assert.False(s["Shop"].activeSelf);
			Assert.Equal(0, Store.GetParentMode());
			for (int i = 0; i < 4; i++) TapOn(s, "Back");
		}
		// Two wrong digits erased and retyped: a 5th digit without erasing would only overwrite the last one.
		string fourteen = (year - 14).ToString();
		Type(s, fourteen.Substring(0, 2) + "77");
		TapOn(s, "Back");
		TapOn(s, "Back");
		Type(s, fourteen.Substring(2));
		TapOn(s, "Ok");
		Assert.True(s["Shop"].activeSelf);
		Assert.Equal(1, Store.GetParentMode());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithParentModeOnTheShopOpensAtOnceOnlyPaidBuysUnlockAndEscapeClosesIt()
	{
		// Parent mode is seeded before the first frame, so the keypad is skipped.
		var s = Scene(() => Store.SetParentMode(1));
		TapOn(s, "ShopButton");
		Host.Run(0.2f);
		Assert.False(s["ParentsLock"].activeSelf);
		Assert.True(s["Shop"].activeSelf);

		// PayNext marks one product as paid, so only that purchase unlocks.
		BillingService.PayNext(IAPJojulja.NoAdsProduct);
		TapOn(s, "NoAds");
		Assert.Equal(1, Store.GetAdsMode());
		Assert.False(Store.ExFryShpaePossible());
		BillingService.PayNext(IAPJojulja.FryShapesProduct);
		TapOn(s, "FryShapes");
		Assert.True(Store.ExFryShpaePossible());

		// Escape closes the open shop without a tap.
		Host.keysDown.Add(KeyCode.Escape);
		Host.Step();
		Assert.False(s["Shop"].activeSelf || s.Gui.isShopOpen);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LockedTrayItemUnlocksOnlyAfterAFinishedRewardedAd()
	{
		var s = Scene();
		var item = s.LockedPattern(2);
		Host.Step(2);
		var playButton = item.playBtn;
		Assert.NotNull(playButton);
		Vector2 at = ScreenOf(s.Cam, item.transform.position);

		// The first tap selects the item. The second tap, with the ad ready but skipped, unlocks
		// nothing and leaves the play button in place.
		Tap(at);
		Assert.Same(item.gameObject, s.Gui.curSelectedItem);
		Advertisement.Ready = true;
		Advertisement.Result = ShowResult.Skipped;
		Tap(at);
		Assert.False(Store.ExPatternPossible(2) || item.isPossible);
		Assert.True(playButton != null);

		Advertisement.Result = ShowResult.Finished;
		// A finished ad unlocks only pattern 2 and destroys the play button.
		Tap(at);
		Assert.True(Store.ExPatternPossible(2) && item.isPossible);
		Assert.False(Store.ExPatternPossible(1));
		Assert.True(playButton == null);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GiftBoxAdGivesTheExtraFoodShowsCongratsAndRemovesTheBoxOnlyWhenFinished()
	{
		var s = Scene();
		// With no ad ready the tap gives nothing and the gift box stays.
		TapOn(s, "RewardButton");
		Assert.False(Store.ExFoodPossible(0));
		Assert.True(s.GiftBox != null && s["RewardButton"].activeSelf);

		Advertisement.Ready = true;
		Advertisement.Result = ShowResult.Finished;
		TapOn(s, "RewardButton");
		Assert.True(Store.ExFoodPossible(0));
		Assert.True(s["Congrats"].activeSelf);
		Assert.False(s["RewardButton"].activeSelf);
		Assert.True(s.GiftBox == null);
		Assert.Empty(Host.Errors);
	}

	// Sound: the recipe button plays ToolBackButton (two clips) on each press; the grade button stops all effects.
	static IEnumerable<SoriJeryo> Effects(ShopScene s) { return s.Sound.GetComponentsInChildren<SoriJeryo>().Where(j => j.name == "Effect Source"); }
	/// <summary>
	/// The highest PlayID marks the source used most recently.
	/// </summary>
	static SoriJeryo Latest(ShopScene s) { return Effects(s).OrderBy(j => j.PlayID).Last(); }

	[Fact]
	public void ButtonSoundPlaysOnAPooledEffectSourceAndStopAllEffectsSilencesIt()
	{
		var s = Scene();
		TapOn(s, "RecipeButton");
		var src = Latest(s);
		Assert.True(src.Source.isPlaying);
		Assert.Contains(src.Source.clip.name, new[] { "back1", "back2" });
		// The pooled source plays one of the two clips at full volume.
		Assert.Equal(1f, src.Source.volume);

		TapOn(s, "GradeButton");
		Assert.All(Effects(s), e => Assert.Equal(0f, e.Source.volume));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EffectsNeverRepeatAClipTwiceInARowAndADelayedEffectPlaysAfterItsDelay()
	{
		var s = Scene();
		var played = new List<string>();
		for (int i = 0; i < 20; i++) { TapOn(s, "RecipeButton"); played.Add(Latest(s).Source.clip.name); }
		Assert.Contains("back1", played);
		// Each press is compared with the next, so no two presses in a row may pick the same clip.
		Assert.DoesNotContain(true, played.Zip(played.Skip(1), (a, b) => a == b));

		// With a 0.3 s delay the chosen source starts silent and plays once that time has passed.
		s.Bank.ToolBackButton.Delay = 0.3f;
		TapOn(s, "RecipeButton");
		var src = Latest(s);
		Assert.False(src.Source.isPlaying);
		Host.Run(0.3f);
		Assert.True(src.Source.isPlaying);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GlazingLoopPlaysWhileTheToolRunsAndStopsWhenTheToolGoes()
	{
		var s = Scene();
		var glazing = s.Glazing();
		Host.Step(2);
		// Exactly one source is playing a loop, and it is the glazing loop.
		var loop = s.Sound.GetComponentsInChildren<SoriJeryo>().Single(j => j.PlayingLoop);
		Assert.True(loop.Source.isPlaying && loop.Source.loop);
		Assert.Equal("glazeLoop", loop.Source.clip.name);
		// The loop runs silent until the slide is pressed, then plays at 0.5. It keeps playing
		// after release.
		Assert.Equal(0f, loop.Source.volume);
		Press(ScreenOf(s.Cam, s["Slide"].transform.position));
		Assert.Equal(0.5f, loop.Source.volume);
		Release();
		Host.Run(1f);
		Assert.True(loop.Source.isPlaying);

		// Destroying the tool stops the loop and clears its PlayingLoop flag.
		UnityEngine.Object.Destroy(glazing.gameObject);
		Host.Run(0.3f);
		Assert.False(loop.Source.isPlaying || loop.PlayingLoop);
		Assert.Empty(Host.Errors);
	}
}
