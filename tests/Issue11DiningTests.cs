using System;
using UnityEngine;
using Xunit;

/// <summary>Issue 11: the customer in the dining room eats, drinks, looks, is served and tastes the seasoning.</summary>
public class Issue11DiningTests : Stage
{
	readonly Issue11Scene s;

	public Issue11DiningTests()
	{
		AdmobService.Reset();
		s = new Issue11Scene();
	}

	static void Drag(Vector2 from, Vector2 to, int steps = 8)
	{
		Press(from);
		Host.Step(2);
		for (int i = 1; i <= steps; i++) Move(from + (to - from) * ((float)i / steps));
	}

	/// <summary>Lifts the top item off the plate and lets it go in the customer's mouth.</summary>
	void FeedFrom(JubangPlate plate)
	{
		Drag(s.Screen(plate.transform.position), s.Screen(Issue11Scene.Mouth));
		Release();
	}

	JubangPlate PlateWith(params EumsikGakChae[] foods)
	{
		var plate = s.ServedPlate(s.View.plateHolderCenter);
		foreach (var f in foods) plate.AddFood(f);
		Host.Step(2);
		return plate;
	}

	static float Degrees(Quaternion a, Quaternion b)
	{
		return 2f * (float)(Math.Acos(Math.Min(1f, Math.Abs(Quaternion.Dot(a, b)))) * 180 / Math.PI);
	}

	[Fact]
	public void FoodDraggedFromTheDishIntoTheMouthIsEatenAndLiked()
	{
		var food = s.NewFood(s.Liked);
		var plate = PlateWith(food);

		FeedFrom(plate);

		Assert.Empty(plate.JpFoods);
		Assert.Null(food.Object);
		Assert.DoesNotContain(food, s.Foods.tableFood);
		Assert.Equal(JuingongJojulja.State.Like, s.Customer.state);
		Assert.True(s.Model.IsPlaying("eat_like"));
		Host.Run(1.1f);
		Assert.Equal(JuingongJojulja.State.ToWait, s.Customer.state);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LiquidFromTheDishIsDrunkThroughEatLqdAndDislikedByItsScore()
	{
		var plate = PlateWith();
		plate.AddLiquidFood(false, s.NewDrink(s.Disliked));
		Host.Step(2);

		FeedFrom(plate);

		Assert.Empty(plate.JpLiquidFoods);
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
		var plate = PlateWith(next, first);

		FeedFrom(plate);
		Assert.Equal(JuingongJojulja.State.Dislike, s.Customer.state);
		FeedFrom(plate);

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
		s.Taste.Chocolate = score;
		FeedFrom(PlateWith(s.NewFood(s.Liked)));

		Assert.Equal(state, s.Customer.state);
		Assert.True(s.Model.IsPlaying(clip));
	}
}
