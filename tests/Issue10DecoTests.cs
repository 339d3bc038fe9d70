using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class Issue10DecoTests : Issue10Scene
{
	static readonly Vector3 ToppingCam = new Vector3(3f, 0.34f, -3f), DecoCam = new Vector3(4.65f, 0.4f, -3.1f);
	static readonly Color32 Blank = new Color32(255, 255, 255, 0);

	// ---- 1. glazing ----

	[Fact]
	public void Glazing_SlidePoursAndPaintsTheDonutWhileHeld_LeversTurnTheTableAQuarter()
	{
		Kitchen(Vector3.zero);
		Load("Glazing", GlazingScene);
		var slide = Screen(Slide);
		Press(slide);
		Assert.True(Played("glazerFulling"));
		Move(slide + new Vector2(0, -60), 20);
		Assert.Equal(16, Donut.layer);
		Assert.Equal((Color32)Glazer.curColor, VertexColor(Donut, 4));
		Assert.Equal(Blank, VertexColor(Donut, 0));
		Assert.True(Column.transform.localScale.y > 4.5f);
		Assert.Equal(0.5f, Host.Live<AudioSource>().First(a => a.clip != null && a.clip.name == "glazerGlazingLoop").volume);
		Release();
		Assert.True(Played("glazerGlazing"));
		Host.Run(1);
		Assert.True(Column.transform.localScale.y < 1.05f);

		foreach (var lever in new[] { LeverA, LeverB })
		{
			var at = Screen(lever);
			Press(at);
			Assert.True(Played("glazerLever"));
			Move(new Vector2(at.x, 100), 5);
			Release();
			Host.Run(2);
		}
		Assert.True(Deg(Turntable.transform.localRotation, Quaternion.Euler(0, 180, 0)) < 1);
		Assert.Empty(Host.Errors);
	}
}
