/*
 * Drives a fresh DiningScene through simulated touches to check how the dining customer reacts to
 * food, drink, touch and seasoning. Stage's Press, Move and Release act as a finger, Host.Step
 * advances frames and Host.Run advances time. Drag and Feed combine these into one lift-and-carry
 * gesture that ends at the mouth. Each test checks the customer's state, the clip playing, what is
 * left on the plate or table, the interstitial count and Host.Errors, which must stay empty.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>The customer in the dining room eats, drinks, looks, is served and tastes the seasoning.</summary>
public class DiningTests : Stage
{
	readonly DiningScene s;

	public DiningTests()
	{
		// Reset runs before the scene is built, so the InterstitialShows values asserted later
		// count only this test's shows.
		AdmobService.Reset();
		s = new DiningScene();
	}

	/// <summary>
	/// Presses, waits two frames so the press takes hold, then moves in equal slices that end
	/// exactly at to. With from (0,0), to (80,0) and 8 steps, the finger visits x = 10, 20 … 80. It
	/// never releases, so the caller decides whether to keep holding or let go.
	/// </summary>
	static void Drag(Vector2 from, Vector2 to, int steps = 8)
	{
		Press(from);
		Host.Step(2);
		for (int i = 1; i <= steps; i++) Move(from + (to - from) * ((float)i / steps));
	}

	/// <summary>Lifts what lies there (the top item of a plate, a food on the table) and lets it go in the customer's mouth.</summary>
	void Feed(Component from)
	{
		Drag(s.Screen(from.transform.position), s.Screen(DiningScene.Mouth));
		Release();
	}

	JubangPlate PlateWith(params EumsikGakChae[] foods)
	{
		// Foods are added in argument order, and two frames are stepped before any drag.
		var plate = s.ServedPlate(s.View.plateHolderCenter);
		foreach (var f in foods) plate.AddFood(f);
		Host.Step(2);
		return plate;
	}

	static float Degrees(Quaternion a, Quaternion b)
	{
		// Angle between two rotations, computed as 2·acos(|dot|) in degrees. Abs treats q and -q
		// as the same rotation, and Min stops rounding above 1 from making Acos return NaN. Equal
		// rotations give 0; a 90° turn gives a dot of 0.7071, acos 45°, doubled to 90.
		return 2f * (float)(Math.Acos(Math.Min(1f, Math.Abs(Quaternion.Dot(a, b)))) * 180 / Math.PI);
	}

	[Fact]
	public void FoodDraggedFromTheDishIntoTheMouthIsEatenAndLiked()
	{
		var food = s.NewFood(s.Liked);
		var plate = PlateWith(food);
		var dishFood = plate.JpFoods[0];

		Feed(plate);

		Assert.Empty(plate.JpFoods);
		// The handler can no longer be removed, which shows that eating already unregistered the
		// dish food's touch.
		Assert.False(TouchSystem.Instance.RemoveTouchDelegate(dishFood.OnTouch));
		Assert.Null(food.Object);
		Assert.DoesNotContain(food, s.Foods.tableFood);
		Assert.Equal(JuingongJojulja.State.Like, s.Customer.state);
		Assert.True(s.Model.IsPlaying("eat_like"));
		Host.Run(1.1f);
		Assert.Equal(JuingongJojulja.State.ToWait, s.Customer.state);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LiquidFromTheDishIsDrunkThroughEatLqdEvenWhileBusyAndDislikedByItsScore()
	{
		var plate = PlateWith(s.NewFood(s.Liked));
		plate.AddLiquidFood(false, s.NewDrink(s.Disliked));
		Host.Step(2);
		var dishLiquid = plate.JpLiquidFoods[0];

		// The first Feed eats the liked solid; the second arrives during that reaction and still
		// drinks the disliked liquid.
		Feed(plate);
		Assert.Equal(JuingongJojulja.State.Like, s.Customer.state);
		Feed(plate);

		Assert.Empty(plate.JpLiquidFoods);
		Assert.False(TouchSystem.Instance.RemoveTouchDelegate(dishLiquid.OnTouch));
		Assert.Empty(s.Foods.tableLiquidFood);
		Assert.Empty(Host.Live<LiquidFoodGameObjectSikdang>());
		Assert.Equal(JuingongJojulja.State.Dislike, s.Customer.state);
		Assert.True(s.Model.IsPlaying("eat_dislike"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WhileBusyEatingTheNextFoodIsRefusedAndStays()
	{
		var first = s.NewFood(s.Disliked);
		var next = s.NewFood(s.Liked);
		// first is added last, and it is the one the first Feed eats, as the Dislike state after
		// it shows.
		var plate = PlateWith(next, first);

		Feed(plate);
		Assert.Equal(JuingongJojulja.State.Dislike, s.Customer.state);
		Feed(plate);

		Assert.NotNull(next.Object);
		Assert.Contains(next, s.Foods.tableFood);
		Assert.Equal(JuingongJojulja.State.Dislike, s.Customer.state);
		Assert.True(s.Model.IsPlaying("eat_dislike"));
		Assert.Empty(Host.Errors);
	}

	[Theory]
	[InlineData(2f, JuingongJojulja.State.Like, "eat_like")]
	[InlineData(1.9f, JuingongJojulja.State.Eat, "eat")]
	[InlineData(-2f, JuingongJojulja.State.Dislike, "eat_dislike")]
	public void TheReactionFollowsTheLikeAndDislikeThresholds(float score, JuingongJojulja.State state, string clip)
	{
		// The chocolate score alone picks the reaction: 2 reaches Like, 1.9 falls short into plain
		// Eat, and -2 reaches Dislike.
		s.Taste.Chocolate = score;
		Feed(PlateWith(s.NewFood(s.Liked)));

		Assert.Equal(state, s.Customer.state);
		Assert.True(s.Model.IsPlaying(clip));
	}

	[Fact]
	public void CupWhoseStrawStaysAtTheMouthIsDrunkTheMouthClosesWhenItLeavesAndTheMealEndsOnceItIsEmpty()
	{
		s.Tray.getPlates()[0].AddLiquidFood(s.NewDrink(s.Liked));
		// Going to the kitchen and dropping the cup on the hatch serves it onto the dining plate
		// holder.
		Tap(s.GuiCam.WorldToScreenPoint(s.ToKitchen.transform.position));
		Host.Run(0.6f);
		var cup = s.Table.JTStuffHolder.GetChild(0).GetComponent<JubangTableCup>();
		Drag(s.Screen(cup.transform.position), s.Screen(s.Hatch.transform.position));
		Release();
		Host.Run(0.8f);
		Assert.Same(s.View.plateHolderCenter, cup.transform.parent);
		Host.Run(2.1f);
		// The cup hangs 0.08 below the finger at depth 1.05, and JuingongLip judges it a seventh of the screen higher.
		Func<float, Vector2> finger = cupY => s.Screen(new Vector3(0f, cupY + 0.08f, 0.05f)) - new Vector2(0f, Screen.height / 7);

		// Holding the cup at height 0.23 brings the straw to the mouth, so drinking starts and the
		// level drops below 0.95.
		Drag(s.Screen(cup.transform.position), finger(0.23f));
		Host.Run(0.5f);
		float level = cup.cw.curHeight;

		Assert.Equal(JuingongJojulja.State.Drinking, s.Customer.state);
		Assert.True(s.Model.IsPlaying("drink"));
		Assert.True(level < 0.95f);
		// Lowering the cup to 0.1 takes the straw away: the drink clip stops, the customer shows
		// Like and the level stays put.
		Move(finger(0.1f), 10);
		Assert.False(s.Model.IsPlaying("drink"));
		Assert.Equal(JuingongJojulja.State.Like, s.Customer.state);
		level = cup.cw.curHeight;
		Host.Run(0.3f);
		Assert.Equal(level, cup.cw.curHeight);
		Release();
		Host.Run(1f);
		Assert.Equal(0, AdmobService.InterstitialShows);

		// Holding at the mouth for 4 s drains the cup; once it is released and empty, the holder
		// is cleared and one interstitial shows.
		Drag(s.Screen(cup.transform.position), finger(0.23f));
		Host.Run(4f);
		Assert.True(cup.cw.IsDrinkFinished());
		Release();
		Host.Run(3f);
		Assert.Equal(0, s.View.plateHolderCenter.childCount);
		Assert.Equal(1, AdmobService.InterstitialShows);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HeldTouchTurnsEyesAndNeckTowardTheFingerAndTheyEaseBackAfterRelease()
	{
		var eye = s.Noon.LeftEye; var neck = s.Noon.NeckBone;
		Quaternion eyeRest = eye.rotation, neckRest = neck.rotation;

		Press(new Vector2(1000f, 600f));
		Host.Run(0.6f);
		Assert.True(Degrees(eye.rotation, eyeRest) > 5f);
		Assert.True(Degrees(neck.rotation, neckRest) > 5f);
		Release();
		Host.Run(1f);

		Assert.True(Degrees(eye.rotation, eyeRest) < 0.1f);
		Assert.True(Degrees(neck.rotation, neckRest) < 0.1f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TouchShorterThanATenthOfASecondLeavesTheGazeAlone()
	{
		var neck = s.Noon.NeckBone;
		Quaternion rest = neck.rotation;
		float most = 0f;

		// The press lasts only four frames, and the neck's largest turn over fourteen frames must
		// round to 0 at three decimals.
		Press(new Vector2(1000f, 600f));
		for (int i = 0; i < 4; i++) { Host.Step(); most = Math.Max(most, Degrees(neck.rotation, rest)); }
		Release();
		for (int i = 0; i < 10; i++) { Host.Step(); most = Math.Max(most, Degrees(neck.rotation, rest)); }

		Assert.Equal(0f, most, 3);
	}

	[Fact]
	public void ShakerDraggedOffTheTrayAndShakenSeasonsTheFoodUnderItWhichThenScoresLower()
	{
		s.OpenTool(new Vector3(0.1f, 0.15f, 0f));
		var shaker = s.Shaker(SpiceTaste.PEPPER);
		var food = s.NewFood(s.Liked);
		var onTable = s.Foods.CreateTableFood(food, null, new Vector3(0.1f, 0.15f, 0f), Quaternion.identity);
		Host.Step(2);
		var over = s.Screen(new Vector3(0.1f, 0.25f, 0f));

		Drag(s.Screen(shaker.transform.position), over);
		for (int i = 0; i < 8; i++) { Move(over - new Vector2(20f, 0f), 2); Move(over + new Vector2(20f, 0f), 2); }
		Release();

		Assert.True(food.Peppery >= s.Taste.PepperThreshold);
		Assert.True(shaker.burstParticleSystem.particleCount > 0);
		// The food started out Liked, so the Dislike after eating it comes from the pepper.
		Feed(onTable);
		Assert.Null(food.Object);
		Assert.Equal(JuingongJojulja.State.Dislike, s.Customer.state);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FinishedPlateDroppedOnTheHatchIsServedAndClearedWithAnAdWhenEaten()
	{
		var food = s.NewFood(s.Liked);
		food.Heat = 1f;
		s.Foods.CreateTableFood(food, null, new Vector3(0.1f, 0.15f, 0f), Quaternion.identity);
		Tap(s.GuiCam.WorldToScreenPoint(s.ToKitchen.transform.position));
		Host.Run(0.6f);
		Assert.Equal(SceneLoader.SceneList.Jubang, s.Loader.currentScene);
		var plate = s.Table.JTStuffHolder.GetChild(0).GetComponent<JubangPlate>();

		// Dropping the plate on the hatch returns to the dining room and parents the plate, scaled
		// 7, under the plate holder with its button disabled.
		Drag(s.Screen(plate.transform.position), s.Screen(s.Hatch.transform.position));
		Release();
		Host.Run(0.8f);

		Assert.Equal(SceneLoader.SceneList.Sikdang, s.Loader.currentScene);
		Assert.Same(s.View.plateHolderCenter, plate.transform.parent);
		Assert.Equal(new Vector3(7f, 7f, 7f), plate.transform.localScale);
		Assert.False(plate.GetComponent<JubangPlateButton>().enabled);
		Assert.Empty(s.Tray.getPlates()[0].GetTrayFoods());
		Assert.True(s.Model.IsPlaying("react_hot"));
		Assert.Equal(0, AdmobService.InterstitialShows);
		Feed(plate);
		Host.Run(2.2f);
		Assert.Equal(0, s.View.plateHolderCenter.childCount);
		Assert.Equal(1, AdmobService.InterstitialShows);
		Assert.Empty(Host.Errors);
	}
}
