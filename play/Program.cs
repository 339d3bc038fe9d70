// The start: plays the engine's part for the game's boot (intro, title, loading), printing what the game logs
// and each scene it asks for; ends when the game asks for the UI scene.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
	static int Main()
	{
		Boot.Register();
		Boot.Persistent();
		Boot.Intro();
		if (!RunUntil("Doip", 10f)) return Fail("the intro never asked for the title scene");

		Host.Run(1.5f);
		var title = UnityEngine.Object.FindObjectsOfType(typeof(Scene__SeonTak)).FirstOrDefault() as Scene__SeonTak;
		if (title == null) return Fail("the title scene was not built");
		Console.WriteLine("[play] tap the start button while the pop-up is open");
		Tap("StartButton");
		Console.WriteLine("[play] tap the pop-up's exit button, then the start button");
		Tap("ExitButton");
		Tap("StartButton");
		if (!RunUntil("DaeGi", 10f)) return Fail("the title never asked for the loading scene");
		if (!RunUntil("UI", 10f)) return Fail("the loading scene never asked for the UI scene");
		Console.WriteLine("[play] done: the game asked for the UI scene");
		return Host.Errors.Count == 0 ? 0 : Fail(Host.Errors.Count + " script errors");
	}

	static bool RunUntil(string scene, float seconds)
	{
		for (float t = 0; t < seconds && !Host.SceneRequests.Contains(scene); t += Host.FrameTime) Host.Step();
		return Host.SceneRequests.Contains(scene);
	}

	/// <summary>A left click on the named active button, through the engine's mouse input.</summary>
	static void Tap(string name)
	{
		var button = Host.Live<Collider>().First(c => c.gameObject.name == name);
		var camera = Camera.allCameras.First();
		Host.mousePosition = camera.WorldToScreenPoint(button.transform.position);
		Host.mouseButtons[0] = true;
		Host.Step();
		Host.mouseButtons[0] = false;
		Host.Step();
	}

	static int Fail(string why)
	{
		Console.Error.WriteLine("[play] failed: " + why);
		return 1;
	}
}
