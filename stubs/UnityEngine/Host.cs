// Stand-in for the Unity engine (UnityEngine): the frame loop, time, scenes, resources, PlayerPrefs, input, screen and logging,
// plus the host side (class Host) with which play/ and the tests play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>The host side: not Unity's API. Runs frames, sets input, registers scenes and assets.</summary>
	public static class Host
	{
		public const float FrameTime = 0.02f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Routine> routines = new List<Routine>();
		static readonly List<(Object obj, float when)> doomed = new List<(Object, float)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		static string pendingScene;
		static float levelLoadTime;

		public static readonly List<string> Logs = new List<string>();
		public static readonly List<Exception> Errors = new List<Exception>();
		public static readonly List<string> SceneRequests = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested;
		public static bool Echo = true;

		public static Vector3 mousePosition;
		public static readonly bool[] mouseButtons = new bool[3];
		internal static readonly bool[] previousButtons = new bool[3];
		public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static Touch[] touches = new Touch[0];
		public static Vector3 acceleration;
		public static int screenWidth = 1280, screenHeight = 720;
		public static DeviceType deviceType = DeviceType.Desktop;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "bakery-game");
		public static readonly Dictionary<string, int> layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };

		internal static float time, deltaTime;
		internal static int frameCount;

		/// <summary>Starts over: no objects, time 0, input cleared; PlayerPrefs read again from its file.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray()) { foreach (var c in go.components) c.destroyed = true; go.destroyed = true; }
			objects.Clear(); routines.Clear(); doomed.Clear(); scenes.Clear(); resources.Clear();
			Logs.Clear(); Errors.Clear(); SceneRequests.Clear(); OpenedUrls.Clear();
			QuitRequested = false; pendingScene = null;
			time = deltaTime = 0; frameCount = 0; levelLoadTime = 0;
			mousePosition = Vector3.zero; Array.Clear(mouseButtons, 0, 3); Array.Clear(previousButtons, 0, 3);
			keysDown.Clear(); touches = new Touch[0]; acceleration = Vector3.zero;
			PlayerPrefs.Forget();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>An asset as the engine loads it: made, its fields set, then sent Awake.</summary>
		public static T CreateAsset<T>(Action<T> init) where T : ScriptableObject, new()
		{
			var asset = new T();
			init?.Invoke(asset);
			Messages.Find(typeof(T), "Awake", 0)?.Invoke(asset, null);
			return asset;
		}
		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
		internal static Object Resource(string path) { resources.TryGetValue(path, out var o); return o; }

		/// <summary>Runs frames: FixedUpdate, Start, Update, coroutines, LateUpdate, OnGUI, end of frame, then destruction and scene loads.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Runs frames for the given number of seconds.</summary>
		public static void Run(float seconds) { Step(Mathf.Max(1, (int)Math.Ceiling(seconds / FrameTime - 1e-4))); }

		static void Frame()
		{
			frameCount++;
			deltaTime = FrameTime;
			time += FrameTime;
			Each("FixedUpdate");
			// Objects made during a Start are started too before Update, as Unity does.
			for (bool again = true; again; )
			{
				again = false;
				foreach (var c in Behaviours()) if (!c.started && !c.destroyed && c.IsEnabled && c.go.activeInHierarchy) { c.started = again = true; Messages.Send(c, "Start"); }
			}
			Each("Update");
			Resume(false);
			Each("LateUpdate");
			Each("OnGUI");
			Resume(true);
			for (int i = 0; i < 3; i++) previousButtons[i] = mouseButtons[i];
			keysDown.Clear();
			DestroyDue();
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s, false); }
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components.ToArray()) if (c is MonoBehaviour mb && c.awoken) list.Add(mb);
			return list;
		}

		static void Each(string message)
		{
			foreach (var c in Behaviours())
				if (c.started && !c.destroyed && c.IsEnabled && c.go.activeInHierarchy) Messages.Send(c, message);
		}

		static void Resume(bool endOfFrame)
		{
			foreach (var r in routines.ToArray())
				if (routines.Contains(r) && !r.owner.destroyed && r.Ready(endOfFrame)) r.Run();
		}

		public static IEnumerable<T> Live<T>() { return Live(typeof(T)).Cast<T>(); }
		internal static IEnumerable<object> Live(Type type)
		{
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
		}

		internal static void Awaken(Component c)
		{
			if (!c.awoken) { c.awoken = true; Messages.Send(c, "Awake"); }
			if (!c.destroyed && c.IsEnabled && c.go.activeInHierarchy) Messages.Send(c, "OnEnable");
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine(e);
		}

		internal static void QueueDestroy(Object obj, float when) { doomed.Add((obj, when)); }

		static void DestroyDue()
		{
			foreach (var entry in doomed.ToArray())
			{
				if (entry.when > time + 1e-5f) continue;
				doomed.Remove(entry);
				DestroyNow(entry.obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.children.ToArray()) DestroyNow(child.go);
				bool active = go.activeInHierarchy;
				foreach (var c in go.components.ToArray()) Remove(c, active);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { DestroyNow(c.go); return; }
				Remove(c, c.go.activeInHierarchy);
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Remove(Component c, bool active)
		{
			if (active && c.awoken && c.IsEnabled) Messages.Send(c, "OnDisable");
			if (c.awoken) Messages.Send(c, "OnDestroy");
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			c.destroyed = true;
		}

		internal static void RequestScene(string name, bool now)
		{
			Announce(name);
			if (!scenes.ContainsKey(name)) { Debug.Log("[host] scene '" + name + "' is not registered"); return; }
			if (now) LoadNow(name, false); else pendingScene = name;
		}

		internal static void Announce(string name)
		{
			SceneRequests.Add(name);
			Debug.Log("[host] scene requested: " + name);
		}

		internal static void LoadNow(string name, bool additive)
		{
			if (!scenes.TryGetValue(name, out var build)) return;
			if (!additive)
			{
				foreach (var go in objects.ToArray())
					if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
				levelLoadTime = time;
			}
			build();
		}

		internal static float TimeSinceLevelLoad { get { return time - levelLoadTime; } }
	}

	public static class Time
	{
		public static float deltaTime { get { return Host.deltaTime; } }
		public static float fixedDeltaTime { get { return Host.FrameTime; } }
		public static float time { get { return Host.time; } }
		public static int frameCount { get { return Host.frameCount; } }
		public static float timeSinceLevelLoad { get { return Host.TimeSinceLevelLoad; } }
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath { get { Directory.CreateDirectory(Host.persistentDataPath); return Host.persistentDataPath; } }
		public static RuntimePlatform platform { get { return Host.platform; } }
		public static int targetFrameRate { get; set; }
		public static void LoadLevel(string name) { Host.RequestScene(name, false); }
		/// <summary>Not in the game's own calls: GiguLoader uses it for the tool scenes. Builds the scene at once, keeping what is loaded.</summary>
		public static void LoadLevelAdditive(string name) { Host.Announce(name); Host.LoadNow(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return new AsyncOperation(name); }
		public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Debug.Log("[host] OpenURL " + url); }
		public static void Quit() { Host.QuitRequested = true; Debug.Log("[host] Quit"); }
	}

	/// <summary>A scene loading in the background: progress climbs to 0.9, then waits for allowSceneActivation.</summary>
	public class AsyncOperation : YieldInstruction
	{
		readonly string scene;
		float _progress;
		bool done;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get { return done; } }
		public float progress { get { return _progress; } }

		internal AsyncOperation(string scene)
		{
			this.scene = scene;
			Host.Announce(scene);
			new GameObject("AsyncOperation").AddComponent<Loader>().op = this;
		}

		class Loader : MonoBehaviour
		{
			internal AsyncOperation op;
			void Awake() { DontDestroyOnLoad(gameObject); }
			void Update()
			{
				op._progress = Mathf.Min(0.9f, op._progress + 0.3f);
				if (op._progress < 0.9f || !op.allowSceneActivation) return;
				Destroy(gameObject);
				op._progress = 1f;
				op.done = true;
				Host.LoadNow(op.scene, false);
			}
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object { return Host.Resource(path) as T; }
		public static void UnloadAsset(Object asset) { }
	}

	/// <summary>Kept in a file under persistentDataPath, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = System.IO.File.Exists(File) ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
				return values;
			}
		}
		internal static void Forget() { values = null; }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value)
		{
			Values[key] = value;
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(values));
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Host.Logs.Add(text);
			if (Host.Echo) Console.WriteLine(text);
		}
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
	}

	public enum KeyCode { None, Escape }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		public static Vector3 mousePosition { get { return Host.mousePosition; } }
		public static Vector3 acceleration { get { return Host.acceleration; } }
		public static Touch[] touches { get { return Host.touches; } }
		public static bool GetMouseButton(int button) { return Host.mouseButtons[button]; }
		public static bool GetMouseButtonDown(int button) { return Host.mouseButtons[button] && !Host.previousButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !Host.mouseButtons[button] && Host.previousButtons[button]; }
		public static bool GetKeyDown(KeyCode key) { return Host.keysDown.Contains(key); }
	}

	public static class Screen
	{
		public static int width { get { return Host.screenWidth; } }
		public static int height { get { return Host.screenHeight; } }
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }
	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return Host.deviceType; } }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string layerName) { return Host.layers.TryGetValue(layerName, out int l) ? l : -1; }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string fileName { get; set; }
		public string menuName { get; set; }
		public int order { get; set; }
	}
}
