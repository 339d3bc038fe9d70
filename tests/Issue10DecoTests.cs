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

	[Fact]
	public void GlazingPress_PushedOntoTheHolderStampsThePatternDraggedFromTheToppingTrayAfterTwoSeconds()
	{
		var stars = Tex("stars");
		BottomTrayTopingItem item = null;
		Kitchen(ToppingCam, () => item = TrayItem<BottomTrayTopingItem>(TopA, 0.3f, i => { i.isPattern = true; i.targetTex = stars; }, 1));
		Load("Toping", ToppingScene);
		Drag(Screen(item.gameObject), Screen(PatternCol));
		Assert.Same(stars, Stamp.curTex);
		Assert.Same(stars, Stamp.patternGeo.transform.GetChild(0).GetComponent<MeshRenderer>().material.GetTexture("_MainTex"));

		var rest = StampGeo.transform.position;
		Press(Screen(StampGeo));
		Move(Screen(new Vector3(3.055f, 0.3f, -2.62f)), 3);
		Release();
		Assert.True(StampGeo.transform.position.y < 0.31f);
		Host.Run(1.2f);
		Assert.True(Played("glazerPressure"));
		Assert.Null(StampedDonut.GetComponent<MeshRenderer>().material.GetTexture("_MainTex"));
		Host.Run(0.9f);
		Assert.Same(stars, StampedDonut.GetComponent<MeshRenderer>().material.GetTexture("_MainTex"));
		Assert.True((StampGeo.transform.position - rest).magnitude < 0.001f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GlazingButton_TogglesTheCameraBetweenItsTwoViews()
	{
		Kitchen(Vector3.zero);
		Load("Glazing", GlazingScene);
		var button = GuiJojulja.Instance.glazingButton;
		Tap(Gui(button));
		Assert.False(Glazer.isCamPosA);
		Assert.True(button.transform.GetChild(2).GetComponent<Animation>().IsPlaying("buttonAnimGlazing"));
		Host.Run(1);
		Assert.Equal(0.05f, Cam.transform.position.x, 3);
		Tap(Gui(button));
		Host.Run(1);
		Assert.True(Glazer.isCamPosA);
		Assert.Equal(0f, Cam.transform.position.x, 3);
		Assert.Empty(Host.Errors);
	}
}
