/*
 * Checks how TouchSystem hands mouse touches to its handlers: the GUI handler sees each Press,
 * Hold and Release before the FOOD handler, and a handler added twice is called once per touch and
 * gets nothing after removal.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TouchSystemTests : Stage
{
	[Fact]
	public void PressHoldAndReleaseReachTheHandlersHigherPriorityFirst()
	{
		var ts = Touches(out _);
		var seen = new List<string>();
		ts.AddTouchDelegate(t => { foreach (var m in t) seen.Add("food:" + m.State); }, TouchWoosun.FOOD);
		ts.AddTouchDelegate(t => { foreach (var m in t) seen.Add("gui:" + m.State); }, TouchWoosun.GUI);

		Press(new Vector2(100, 200));
		Move(new Vector2(110, 200));
		Release();

		Assert.Equal(new[] { "gui:Press", "food:Press", "gui:Hold", "food:Hold", "gui:Release", "food:Release" }, seen);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AHandlerIsRegisteredOnceAndCanBeRemoved()
	{
		var ts = Touches(out _);
		int calls = 0;
		TouchSystem.OnTouchDelegate handler = t => calls += t.Count;
		ts.AddTouchDelegate(handler, TouchWoosun.FOOD);
		ts.AddTouchDelegate(handler, TouchWoosun.GUI);
		Press(Vector2.zero);
		// One touch under two registrations still counts once.
		Assert.Equal(1, calls);
		Assert.True(ts.RemoveTouchDelegate(handler));
		Assert.False(ts.RemoveTouchDelegate(handler));
		Release();
		// The release after removal adds nothing.
		Assert.Equal(1, calls);
	}
}
