using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the engine's part for a test: a fresh host, a camera, a TouchSystem, and mouse input.</summary>
public abstract class Stage : IDisposable
{
	protected Stage()
	{
		Host.Reset();
		Host.Echo = System.Environment.GetEnvironmentVariable("ECHO") != null;
		Host.persistentDataPath = Path.Combine(Path.GetTempPath(), "bakery-tests-" + Guid.NewGuid().ToString("N"));
	}

	public virtual void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(Host.persistentDataPath)) Directory.Delete(Host.persistentDataPath, true);
	}

	/// <summary>A camera at the origin looking along +z, and a TouchSystem that reads the mouse through it.</summary>
	protected static TouchSystem Touches(out Camera camera)
	{
		camera = new GameObject("Main Camera").AddComponent<Camera>();
		var ts = new GameObject("TouchSystem").AddComponent<TouchSystem>();
		ts.MainCamera = camera;
		Host.Step(2);
		return ts;
	}

	protected static void Press(Vector2 screen) { Host.mousePosition = screen; Host.mouseButtons[0] = true; Host.Step(); }
	protected static void Move(Vector2 screen, int frames = 1) { Host.mousePosition = screen; Host.Step(frames); }
	protected static void Release() { Host.mouseButtons[0] = false; Host.Step(); }
	protected static void Tap(Vector2 screen) { Press(screen); Release(); }
	/// <summary>A cube mesh with normals, centred on its origin.</summary>
	public static Mesh Cube(float size)
	{
		float h = size / 2;
		var m = new Mesh();
		m.vertices = new[] { new Vector3(-h, -h, -h), new Vector3(h, -h, -h), new Vector3(h, h, -h), new Vector3(-h, h, -h),
			new Vector3(-h, -h, h), new Vector3(h, -h, h), new Vector3(h, h, h), new Vector3(-h, h, h) };
		m.triangles = new[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4, 3, 7, 6, 3, 6, 2, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5 };
		m.RecalculateNormals();
		return m;
	}

	protected static Vector2 ScreenOf(Camera camera, Vector3 world) { return camera.WorldToScreenPoint(world); }
}
