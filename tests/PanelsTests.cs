/*
 * Checks the grade, recipe and congrats panels and the share button by tapping named objects of a
 * scene built with Scene. Each test opens or toggles a panel, asserts which objects are active and
 * which sounds play, and ends with no Host errors. The share tests also read the PNG files in
 * Host.persistentDataPath and the recorded AndroidJavaObject calls.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The grade, recipe and congrats panels, and share.</summary>
public partial class ShopTests
{
	[Fact]
	public void GradePanelCountsTheSavedGradeAndTheGradeButtonOpensIt()
	{
		// A saved grade count of 7 is set before the scene starts. The expected split is all 5 of
		// grade A and 2 of grade B's 10, so A and B show icons while C and D show question marks.
		var s = Scene(() => Store.SetGradeNum(7));
		var g = s.Grade;
		Assert.True(g.gradeA.icon.activeSelf && g.gradeB.icon.activeSelf && g.gradeC.questionMark.activeSelf && g.gradeD.questionMark.activeSelf);
		Assert.False(g.gradeA.questionMark.activeSelf || g.gradeB.questionMark.activeSelf || g.gradeC.icon.activeSelf || g.gradeD.icon.activeSelf);
		Assert.Equal("5/5", g.gradeA.tm.text);
		Assert.Equal("2/10", g.gradeB.tm.text);
		var button = s["GradeButton"].GetComponent<GradeButton>();
		Assert.Equal("B", button.spriteRen.sprite.name);
		// The button shows sprite "B", and the gauge's _Amount is 0.2, that is 2 of the 10 steps
		// of grade B.
		Assert.Equal(0.2f, button.gaugeImg.GetComponent<SpriteRenderer>().material.GetFloat("_Amount"), 4);
		// Building the panels leaves the saved count at 7.
		Assert.Equal(7, Store.GetGradeNum());

		TapOn(s, "GradeButton");
		Assert.True(s["GradePanel"].activeSelf);
		TapOn(s, "GradeExit");
		Assert.False(s["GradePanel"].activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RecipeButtonTogglesItsPanelAndGradeAndRecipeStayShutWhileRecipeOrFridgeIsOpen()
	{
		var s = Scene();
		TapOn(s, "RecipeButton");
		// The recipe panel is checked after 0.15 s; the grade button then does nothing while it is
		// open.
		Host.Run(0.15f);
		Assert.True(s["RecipePanel"].activeSelf && s.Gui.isReceipeOpen);
		TapOn(s, "GradeButton");
		Assert.False(s["GradePanel"].activeSelf);
		TapOn(s, "RecipeClose");
		Assert.False(s["RecipePanel"].activeSelf || s.Gui.isReceipeOpen);

		TapOn(s, "FridgeCol");
		Assert.False(s.Fridge.IsClosed);
		// With the fridge open, the grade button closes the fridge and still leaves the grade
		// panel shut.
		TapOn(s, "GradeButton");
		Assert.False(s["GradePanel"].activeSelf);
		Assert.True(s.Fridge.IsClosed);
		// Half a second passes before the fridge is opened again.
		Host.Run(0.5f);
		TapOn(s, "FridgeCol");
		Assert.False(s.Fridge.IsClosed);
		TapOn(s, "RecipeButton");
		Host.Run(0.3f);
		// With the fridge open, the recipe button leaves the panel shut even after 0.3 s.
		Assert.False(s["RecipePanel"].activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CongratsPanelClosesAndItsGetItButtonOpensTheFridge()
	{
		var s = Scene();
		s.Gui.ShowCongratsUI();
		// One frame after showing the panel, its buttons are tapped.
		Host.Step();
		TapOn(s, "Hide");
		Assert.False(s["Congrats"].activeSelf);
		// Hide only closes the panel; the fridge stays shut.
		Assert.True(s.Fridge.IsClosed);

		s.Gui.ShowCongratsUI();
		Host.Step();
		TapOn(s, "GetIt");
		Assert.False(s["Congrats"].activeSelf);
		Assert.False(s.Fridge.IsClosed);
		Assert.False(s["Gauge"].activeSelf);
		// GetIt opens the fridge, hides the gauge and plays the fridgeOpen clip.
		Assert.Contains(Effects(s), e => e.Source.isPlaying && e.Source.clip.name == "fridgeOpen");
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShareButtonSavesAPngHandsItToTheShareIntentAndShowsTheButtonsAgain()
	{
		var s = Scene();
		TapOn(s, "ShareButton");
		Assert.Equal("shutter", Latest(s).Source.clip.name);
		// At the tap the shutter sound plays, the tray, back and deco buttons are hidden, and no
		// PNG exists yet.
		Assert.False(s["TrayRootButton"].activeSelf || s["BackButton"].activeSelf || s["DecoTrayButton"].activeSelf);
		Assert.Empty(Directory.GetFiles(Host.persistentDataPath, "*.png"));

		Host.Run(0.6f);
		var png = Directory.GetFiles(Host.persistentDataPath, "*.png").Single();
		// After 0.6 s there is exactly one PNG; its first four bytes match the start of the PNG
		// signature, and a startActivity call was made.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
		Assert.Contains("Call:startActivity", AndroidJavaObject.Calls);
		Assert.True(s["TrayRootButton"].activeSelf && s["BackButton"].activeSelf && s["DecoTrayButton"].activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithGlazingOpenTheShareButtonTogglesTheGlazingViewInstead()
	{
		var s = Scene();
		// Opens the glazing view and runs two frames before the share taps.
		var glazing = s.Glazing();
		Host.Step(2);
		TapOn(s, "ShareButton");
		Assert.False(glazing.isCamPosA);
		// With glazing open the first tap changes isCamPosA to false and plays buttonAnimGlazing;
		// a second tap sets it back to true.
		Assert.True(s["ShareTrayP"].GetComponent<Animation>().IsPlaying("buttonAnimGlazing"));
		TapOn(s, "ShareButton");
		Assert.True(glazing.isCamPosA);

		Host.Run(0.6f);
		Assert.Empty(Directory.GetFiles(Host.persistentDataPath, "*.png"));
		// No PNG and no Android call are made, and the tray root button stays shown.
		Assert.Empty(AndroidJavaObject.Calls);
		Assert.True(s["TrayRootButton"].activeSelf);
		Assert.Empty(Host.Errors);
	}
}
