// The host's part for the decorating stations: the kitchen UI scene (cameras, trays, tabs, sound, food) and the four
// decorating tool scenes GiguLoader loads on it. Things sit by screen fractions before the game camera (looking +z); presses where their code clamps.
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for the decorating tests. Kitchen must run first, because it sets Cam, which At and Screen
/// use, and builds the GiguLoader that Load goes through. A tool-scene builder then fills the
/// protected fields the derived tests touch and read.
/// </summary>
public abstract class DecoratingScene : Stage
{
	protected Camera Cam, GuiCam;
	protected Transform Ui, Prefabs;
	protected Transform TopA, TopB, DecoA, DecoB, DecoC, PipItems;
	protected GameObject BackBtn;
	protected EumsikBoksa Candy;
	/// <summary>
	/// At depth 1 this gives a half-height of 0.20345 and a half-width of 0.20345 × 16 / 9 ≈
	/// 0.3617.
	/// </summary>
	const float Tan = 0.20345f; // tan(23° / 2): GameCamera's field of view at 16:9

	protected static GameObject Obj(string name, Transform parent, Vector3 pos, Vector3? box = null, int layer = 0)
	{
		// The layer is set on creation, so a collider added below is on that layer from the start.
		var go = new GameObject(name) { layer = layer };
		// worldPositionStays is false, so pos is local to the parent.
		go.transform.SetParent(parent, false);
		go.transform.localPosition = pos;
		// A collider is added only when a box size is given; objects without one cannot be hit by
		// a touch.
		if (box != null) go.AddComponent<BoxCollider>().size = box.Value;
		return go;
	}
	/// <summary>
	/// Same as Obj, at the parent's origin with no collider, returning the transform.
	/// </summary>
	static Transform Obj(string name, Transform parent) { return Obj(name, parent, Vector3.zero).transform; }

	/// <summary>
	/// The set callback runs right after AddComponent, so the component's fields are filled before
	/// the scene is activated.
	/// </summary>
	protected static T Add<T>(GameObject go, Action<T> set = null) where T : Component { var c = go.AddComponent<T>(); set?.Invoke(c); return c; }

	/// <summary>The world point at screen fractions (sx, sy), depth in front of the game camera.</summary>
	protected Vector3 At(float sx, float sy, float depth) { float h = depth * Tan; return Cam.transform.position + new Vector3((sx * 2 - 1) * h * 16 / 9, (sy * 2 - 1) * h, depth); }

	/// <summary>
	/// Screen points of world objects go through the game camera; Gui uses the GUI camera for the
	/// buttons placed before it.
	/// </summary>
	protected Vector2 Screen(Vector3 world) { return Cam.WorldToScreenPoint(world); }
	protected Vector2 Screen(GameObject go) { return Screen(go.transform.position); }
	protected Vector2 Gui(GameObject go) { return GuiCam.WorldToScreenPoint(go.transform.position); }

	/// <summary>A box mesh from (-s, -s, -s) to (s, 0, s): its top at the origin.</summary>
	static Mesh Box(float s)
	{
		// Bit 0 of i picks x, bit 1 picks y (0 or -s), bit 2 picks z; for example i = 7 gives (s,
		// 0, s) and i = 0 gives (-s, -s, -s).
		var v = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) != 0 ? s : -s, (i & 2) != 0 ? 0 : -s, (i & 4) != 0 ? s : -s)).ToArray();
		// Twelve triangles, two for each of the six faces.
		return Mesh(v, 0, 1, 3, 0, 3, 2, 4, 7, 5, 4, 6, 7, 0, 5, 1, 0, 4, 5, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3);
	}

	/// <summary>A flat surface in local y = 0: corners at ±0.04 and vertex 4 at (0, 0, 0.02).</summary>
	protected static Mesh Surface() { return Mesh(new[] { new Vector3(-0.04f, 0, -0.04f), new Vector3(0.04f, 0, -0.04f), new Vector3(-0.04f, 0, 0.04f), new Vector3(0.04f, 0, 0.04f), new Vector3(0, 0, 0.02f) }, 0, 2, 4, 1, 3, 4); }

	/// <summary>The angle in degrees between two rotations.</summary>
	protected static float Deg(Quaternion a, Quaternion b) { return 2 * (float)Math.Acos(Math.Min(1, Math.Abs(Quaternion.Dot(a, b)))) * 57.29578f; }

	static Mesh Mesh(Vector3[] v, params int[] tris)
	{
		var m = new Mesh { vertices = v, triangles = tris };
		// Each vertex starts as white with alpha 0, the baseline VertexColor is compared against.
		m.colors32 = v.Select(_ => new Color32(255, 255, 255, 0)).ToArray();
		return m;
	}

	/// <summary>A paintable surface (MeshFilter, bounds MeshCollider) on a layer.</summary>
	static GameObject PaintSurface(string name, Transform parent, Vector3 pos, int layer)
	{
		var go = Obj(name, parent, pos, null, layer);
		// One mesh instance serves as both the rendered mesh and the collider mesh, and
		// VertexColor reads it back through the MeshFilter.
		go.AddComponent<MeshFilter>().sharedMesh = go.AddComponent<MeshCollider>().sharedMesh = Surface();
		return go;
	}

	protected static Color32 VertexColor(GameObject surface, int i) { return surface.GetComponent<MeshFilter>().sharedMesh.colors32[i]; }

	protected static EumsikBoksa Print(string name, float size, bool candy = false)
	{
		var mesh = Box(size);
		// The texture is registered under the blueprint's name; the ProxyTexture refers to it only
		// by that name.
		Host.RegisterResource(name, Tex(name));
		var look = Host.CreateAsset<ProxyTexture>(t => t.DefaultResTexture = name);
		// The box serves as both display and hull mesh, with both scales at 1.
		return Host.CreateAsset<EumsikBoksa>(b => { b.name = name; b.DisplayMesh = mesh; b.HullMesh = mesh; b.Texture = look; b.Scale = 1; b.ColMeshSCale = 1; b.isDecoCandy = candy; });
	}

	protected static Texture Tex(string name) { return new Texture2D(2, 2) { name = name }; }
	protected static Texture MainTex(Component c) { return c.GetComponent<MeshRenderer>().material.GetTexture("_MainTex"); }
	protected static Texture MainTex(GameObject go) { return MainTex(go.transform); }

	/// <summary>
	/// Stricter than the cooking tests' check: the source must also have a clip and a volume above
	/// 0.
	/// </summary>
	protected static bool Played(string clip) { return Host.Live<AudioSource>().Any(a => a.isPlaying && a.volume > 0 && a.clip != null && a.clip.name == clip); }

	protected static List<EumsikMulchae> Foods(Transform under) { return under.GetComponentsInChildren<EumsikMulchae>().ToList(); }

	/// <summary>Press, hold past the 0.1 s long touch, move to a point and wait there, release.</summary>
	protected static void Drag(Vector2 from, Vector2 to) { Press(from); Move(from, 8); Move((from + to) * 0.5f, 2); Move(to, 10); Release(); }

	/// <summary>Cameras at camPos, the UI scene's singletons, its four trays and their tabs; fill puts items in the tray sets.</summary>
	protected void Kitchen(Vector3 camPos, Action fill = null)
	{
		// The layer numbers the tool scenes use: the piping and dish donuts go on 15, the powder
		// surface on 16.
		Host.layers["decoObj"] = 15;
		Host.layers["decoCream"] = 16;
		Touches(out Cam);
		Cam.transform.position = camPos;
		Cam.gameObject.AddComponent<GameCamera>();
		// The shared UI root; its Prefabs child is deactivated so the templates under it never
		// start on their own.
		var root = Boot.Make("UI");
		Ui = root.transform;
		Prefabs = Obj("Prefabs", Ui);
		Prefabs.gameObject.SetActive(false);
		// Singletons, fade, lip and kitchen tray sit at x -50, far to the side of where the game
		// camera looks.
		var far = new Vector3(-50, 0, 0);
		var ui = Obj("Singletons", Ui, far);
		Add<LocalDataController>(ui); Add<SoriJojulja>(ui); Add<GiguLoader>(ui, l => l.currentScene = "JuBang"); Add<UnityAdsJojulja>(ui);
		Add<AlvafenSoriJungsim>(ui, bank =>
		{
			// Reflection fills every SoriHyogwa field with a sound and every SoriBanbok field with
			// a one-clip asset, each named after the field, so Played can find them by clip name.
			foreach (var f in typeof(AlvafenSoriJungsim).GetFields())
				if (f.FieldType == typeof(SoriHyogwa)) f.SetValue(bank, Boot.Sound(f.Name));
				else if (f.FieldType == typeof(SoriBanbok)) f.SetValue(bank, Host.CreateAsset<SoriBanbok>(b => { b.name = f.Name; b.Clips = new[] { Boot.Clip(f.Name, 1f) }; }));
		});
		var tc = Obj("TrayCamera", Ui, camPos);
		// The tray camera stands at camPos with the same 23° field of view.
		Add<SunbanCamera>(tc, c => c.Cam = Add<Camera>(tc, k => k.fieldOfView = 23));
		var gc = Obj("GUICamera", Ui, new Vector3(100, 0, 0));
		// The GUI camera is far off at x 100. The tabs at (100, y, 0.3) stand 0.3 in front of it,
		// and its near plane is 0.01.
		Add<GUICamera>(gc, c => c.Cam = GuiCam = Add<Camera>(gc, k => k.nearClipPlane = 0.01f));
		// One fade object is shared by SceneLoader and AlvafenJojulja.
		var fade = Boot.Fade(Obj("Fade", Ui, far));
		Add<SceneLoader>(ui, l => l.FadingJojulja = fade);
		Add<AlvafenJojulja>(ui, a => a.FadingJojulja = fade);
		// A single collider serves as both the inner and the outer lip collider.
		Add<JuingongLip>(Obj("Lip", Ui, far, Vector3.one * 0.1f), l => l.InnerCollider = l.OuterCollider = l.GetComponent<Collider>());
		var food = Obj("Food", Prefabs).gameObject;
		Add<EumsikMulchae>(food); Add<EumsikKkulGi>(food); Add<MeshCollider>(food); Add<Rigidbody>(food);
		var shader = new Material((Shader)null);
		// One material with a null shader stands in for the front, candy and item materials of
		// every food.
		Add<EumsikJojulja>(ui, e => { e.FoodPrefab = food; e.FoodFrontMaterial = e.DecoCandyMaterial = e.DecoItemMaterial = shader; });
		Candy = Print("Candy", 0.002f, true);

		var gui = Add<GuiJojulja>(ui);
		BackBtn = gui.backButton = Obj("BackButton", Ui).gameObject;
		gui.trayRootButton = Obj("TrayRootButton", Ui).gameObject;
		Add<PlayAdsButton>(gui.playButton = Obj("PlayButton", Prefabs, Vector3.zero, Vector3.one * 0.003f));
		// GUI buttons stand 0.3 before the GUI camera; their Start moves them to the top edge, keeping their height.
		Transform Tab(string name, float y, string clip)
		{
			// The children must stay in the order On, Off, P, because the button setters below
			// take them by GetChild(0), (1) and (2).
			var t = Obj(name, Ui, new Vector3(100, y, 0.3f), new Vector3(0.02f, 0.02f, 0.001f)).transform;
			Obj("On", t); Obj("Off", t);
			Add<Animation>(Obj("P", t).gameObject).AddClip(new AnimationClip { name = clip, length = 0.3f }, clip);
			return t;
		}
		// Tab heights: glazing 0.1, deco 0.12, 0.08 and 0.04, topping -0.04 and -0.08.
		var g = Tab("GlazingButton", 0.1f, "buttonAnimGlazing");
		gui.glazingButton = Add<GlazingToolButton>(g.gameObject, b => { b.col = g.GetComponent<Collider>(); b.trayOn = g.GetChild(0); b.trayOff = g.GetChild(1); b.trayP = g.GetChild(2); }).gameObject;
		for (int i = 0; i < 3; i++)
		{
			var t = Tab("DecoTab" + i, 0.12f - 0.04f * i, "buttonAnimDeco"); int idx = i;
			gui.trayBottomDecoButton.Add(Add<TrayBottomDecoButton>(t.gameObject, b => { b.col = t.GetComponent<Collider>(); b.trayOn = t.GetChild(0); b.trayOff = t.GetChild(1); b.trayP = t.GetChild(2); b.idx = idx; }).gameObject);
		}
		for (int i = 0; i < 2; i++)
		{
			var t = Tab("TopingTab" + i, -0.04f - 0.04f * i, "buttonAnimDeco"); int idx = i;
			gui.trayBottomTopingButton.Add(Add<BottomTopingDecoButton>(t.gameObject, b => { b.col = t.GetComponent<Collider>(); b.trayOn = t.GetChild(0); b.trayOff = t.GetChild(1); b.trayP = t.GetChild(2); b.idx = idx; }).gameObject);
		}

		// The kitchen tray sits off to the side; the three bottom trays share the bottom strip of the screen.
		var plate = Obj("Plate", Prefabs, Vector3.zero, Vector3.one * 0.01f);
		Add<SunbanJubsi>(plate);
		var tray = Obj("Tray", Ui, far, Vector3.one * 0.1f).transform;
		Add<SunbanJojulja>(tray.gameObject, s =>
		{
			// On the kitchen tray, every holder and shelf field points at the single tray
			// transform.
			s.TrayShelf = s.TrayShelfGeo = s.TrayStuffHolder = s.PlateHolder = s.TrayItem = s.TrayItem43 = tray;
			s.TrayCollider = s.TrayButtonCollider = tray.GetComponent<Collider>(); s.PlatePrefab = plate; s.depthLen = -0.12f; s.camScrollY = 0;
		});
		var bag = Obj("PippingBag", Prefabs);
		// The bag template has two renderers (the bag itself and its Bag child) and empty Nozzle
		// and Tip children.
		Add<MeshRenderer>(bag.gameObject); Add<MeshRenderer>(Obj("Bag", bag).gameObject); Obj("Nozzle", bag); Obj("Tip", bag);
		// For example, with the camera at the origin, (0.5, 0.08) at depth 0.4 is (0, (0.16 - 1) ×
		// 0.4 × 0.20345 ≈ -0.068, 0.4).
		var strip = At(0.5f, 0.08f, 0.4f);
		// The strip collider, 1 wide and 0.02 tall, and the tray button are shared by all three
		// bottom trays.
		var bottom = Obj("BottomTray", Ui, strip, new Vector3(1, 0.02f, 0.001f)).GetComponent<Collider>();
		var button = Obj("TrayButton", Ui, new Vector3(100, 5, 0.3f), Vector3.one * 0.01f).GetComponent<Collider>();
		// Makes a tray item set, active or inactive.
		Transform Set(string name, Transform parent, bool on) { var s = Obj(name, parent); s.gameObject.SetActive(on); return s; }
		Add<BottomSunbanJojulja>(Obj("ToolTray", Ui, strip), s =>
		{
			s.TrayShelf = s.TrayShelfGeo = s.PlateHolder = Obj("Shelf", s.transform); s.TrayCollider = bottom; s.TrayButtonCollider = button;
			// Only TulItems starts active; the piping set is kept in PipItems so tests can fill
			// it.
			s.tulItems = Set("TulItems", s.transform, true).gameObject; s.pippingItems = (PipItems = Set("PipItems", s.transform, false)).gameObject;
			s.pippingPrefabs = bag.gameObject; s.camScrollY = 0;
		});
		Add<BottomTopingSunbanJojulja>(Obj("TopingTray", Ui, strip), s =>
		{
			s.TrayShelf = s.TrayShelfGeo = s.TrayStuffHolder = s.PlateHolder = Obj("Shelf", s.transform); s.TrayCollider = bottom; s.TrayButtonCollider = button;
			s.ItemA = (TopA = Set("ItemA", s.transform, true)).gameObject; s.ItemB = (TopB = Set("ItemB", s.transform, false)).gameObject; s.camScrollY = 0;
		});
		Add<BottomDecoSunbanJojulja>(Obj("DecoTray", Ui, strip), s =>
		{
			s.TrayShelf = s.TrayShelfGeo = s.TrayStuffHolder = s.PlateHolder = Obj("Shelf", s.transform); s.TrayCollider = bottom; s.TrayButtonCollider = button;
			// Deco set A starts active; B and C start inactive.
			s.ItemA = (DecoA = Set("ItemA", s.transform, true)).gameObject; s.ItemB = (DecoB = Set("ItemB", s.transform, false)).gameObject;
			s.ItemC = (DecoC = Set("ItemC", s.transform, false)).gameObject; s.pippingPrefabs = s.butPrefabs = bag.gameObject; s.depthLen = -0.12f;
		});
		// fill runs after the trays and sets exist but before activation, so items placed there
		// are present when the trays start.
		fill?.Invoke();
		Boot.Activate(root);
		// Two steps let Awake and Start run across the UI scene.
		Host.Step(2);
	}

	/// <summary>A tray item in its own slot of a tray set, at screen x fraction sx on the bottom strip.</summary>
	protected T TrayItem<T>(Transform set, float sx, Action<T> init = null, int renderChildren = 0) where T : Component
	{
		// The slot is placed 0.01 nearer the camera than the strip collider at depth 0.4. Obj
		// takes a local position, hence InverseTransformPoint.
		var slot = Obj("Slot", set, set.InverseTransformPoint(At(sx, 0.08f, 0.39f)));
		var item = Obj(typeof(T).Name, slot.transform, Vector3.zero, Vector3.one * 0.01f);
		Add<MeshRenderer>(item);
		for (int i = 0; i < renderChildren; i++) Add<MeshRenderer>(Obj("Mesh" + i, item.transform, Vector3.zero));
		// T is added last, after the collider and the renderers, and init runs on it.
		return Add(item, init);
	}

	/// <summary>Loads a tool scene through GiguLoader, as the kitchen's tool buttons do, and lets its Start run.</summary>
	protected void Load(string scene, Action build)
	{
		// The build delegate is registered under the scene name, so GiguLoader's Load creates the
		// scene through it.
		Host.RegisterScene(scene, build);
		GiguLoader.Instance.Load(scene, -1);
		// Two steps let the loaded scene's Start run before the test touches it.
		Host.Step(2);
	}

	static Transform Gigu(string name, Vector3 tool, float offsetY = 0, float leftOffset = 0)
	{
		var root = Boot.Make(name).transform;
		// TrayParallel is on only when offsetY is nonzero: piping (0.02) and deco (0.001) are
		// parallel, glazing and topping are not.
		Add<GiguJojulja>(Obj("GiguJojulja", root).gameObject, g => { g.tool = Obj("Tool", root, tool).transform; g.TrayItemParallelOffsetY = offsetY; g.trayCamDownOffsetScale = 0; g.trayCamLeftOffsetScale = leftOffset; g.TrayParallel = offsetY != 0; });
		return root;
	}

	static GameObject Body(string name, Transform parent, Vector3 pos, Vector3? box = null) { var go = Obj(name, parent, pos, box); go.AddComponent<FSBodyComponent>(); return go; }

	/// <summary>holder / slot / donut / glaze, as GlazingController and GlazingPressure walk it.</summary>
	static Transform Holder(Transform t, Vector3 pos, float size)
	{
		var holder = Obj("Holder", t, pos, Vector3.one * size);
		Add<GlazingHolder>(holder);
		// The order holder / Slot / Donut is the path the glazing and pressure code walks; the
		// caller hangs its surface under the returned Donut.
		return Obj("Donut", Obj("Slot", holder.transform));
	}

	// ---- the tool scenes ----

	protected GlazingController Glazer;
	protected GameObject Donut, Turntable, Column, LeverA, LeverB, Slide;

	/// <summary>The glazing station, camera at the origin: slide and glaze column over a holder with a donut, two levers, the turntable.</summary>
	protected void GlazingScene()
	{
		// With the camera at the origin and depth 1, the slide comes out at about (0, 0.122, 1)
		// and the levers at about (∓0.253, 0.020, 1).
		var t = Gigu("Glazing", Vector3.zero, 0, 0.05f);
		// under is about (0, -0.081, 1); the holder, both ray points and the turntable line up on
		// this x.
		Vector3 box = Vector3.one * 0.04f, under = At(0.5f, 0.3f, 1);
		Slide = Obj("Slide", t, At(0.5f, 0.8f, 1), box);
		LeverA = Obj("LeverA", t, At(0.15f, 0.55f, 1), box);
		LeverB = Obj("LeverB", t, At(0.85f, 0.55f, 1), box);
		// The donut's paintable cream surface is on layer 0, unlike the decoObj donuts of the
		// other stations.
		Donut = PaintSurface("Cream", Holder(t, under, 0.04f), Vector3.zero, 0);
		Column = Obj("Column", t, At(0.5f, 0.6f, 1));
		var stream = Obj("Stream", Column.transform).gameObject;
		Add<MeshRenderer>(stream); Add<MeshFilter>(stream, f => f.sharedMesh = Surface()); Add<GlazerLqd>(stream);
		Turntable = Obj("Turntable", t, At(0.5f, 0.2f, 1));
		Glazer = Add<GlazingController>(Obj("GlazingController", t).gameObject, g =>
		{
			g.joyStick = g.joyStickHeader = LeverA; g.JoyStickCollider = LeverA.GetComponent<Collider>();
			g.joyStickB = g.joyStickBHeader = LeverB; g.JoyStickBCollider = LeverB.GetComponent<Collider>();
			g.glazingSlideGeo = Obj("SlideGeo", t).gameObject; g.glazingSlideCol = Slide.GetComponent<Collider>();
			g.glazerGeo = Obj("Glazer", t).gameObject; g.glazingLqdObj = Column; g.glazingRotGeo = Turntable;
			g.rayPointB = Obj("RayPointB", t, under - new Vector3(0, 0.05f, 0)).transform;
			// The only glazing ray point is 0.1 above the holder; rayPointB is 0.05 below it.
			g.glazingRayPointList = new List<Transform> { Obj("RayPoint", t, under + new Vector3(0, 0.1f, 0)).transform };
			g.curColor = new Color(1, 0, 0.5f, 1);
		});
		Boot.Activate(t.gameObject);
	}

	protected TopingController Toping;
	protected GlazingPressure Stamp;
	protected TopingPressure CandyPress;
	protected GameObject StampGeo, StampedDonut, CandyGeo, Stick, PatternCol, PackCol;
	protected EumsikBoksa PressCandy;

	/// <summary>The topping station, camera at (3, 0.34, -3), at z -2.62 where the presses are clamped: the pattern press (x 3.04-3.07)
	/// over a holder, the candy press (x 2.91-2.94), the joystick machine, the pattern and pack drop areas.</summary>
	protected void ToppingScene()
	{
		var t = Gigu("Toping", Vector3.zero);
		const float z = -2.62f;
		Vector3 box = Vector3.one * 0.015f;
		// The stamped donut's holder sits 0.08 below the pattern press, both at x 3.055.
		StampedDonut = Obj("Glaze", Holder(t, new Vector3(3.055f, 0.31f, z), 0.01f)).gameObject;
		Add<MeshRenderer>(StampedDonut);
		StampGeo = Body("PatternPress", t, new Vector3(3.055f, 0.39f, z), box);
		var pattern = Obj("PatternGeo", StampGeo.transform);
		Add<MeshRenderer>(Obj("Pattern", pattern).gameObject);
		Stamp = Add<GlazingPressure>(StampGeo, g =>
		{
			g.pressureGeo = StampGeo; g.patternGeo = pattern.gameObject; g.curTex = Tex("plain");
			g.lineRootGeo = Body("Line", t, new Vector3(3.055f, 0.42f, z)); g.lineRootGeo2 = Body("Line2", t, new Vector3(3.06f, 0.42f, z));
		});
		PressCandy = Print("PressCandy", 0.002f, true);
		CandyGeo = Body("CandyPress", t, new Vector3(2.925f, 0.39f, z), box);
		CandyPress = Add<TopingPressure>(CandyGeo, p =>
		{
			p.pressureGeo = CandyGeo; p.spawnPoint = Obj("CandySpawn", t, new Vector3(2.925f, 0.3f, z)).transform;
			// The candy press has a single green colour and spawns PressCandy 0.09 below itself.
			p.colorList = new List<Color> { new Color(0, 1, 0, 1) }; p.spawnBluePrint = PressCandy;
			p.topPackObj = Add<MeshRenderer>(Obj("TopPack", t).gameObject).gameObject; p.bottomPackObj = Add<MeshRenderer>(Obj("BottomPack", t).gameObject).gameObject;
		});
		// The joystick alone is placed relative to the camera through At; everything else in this
		// scene uses fixed coordinates at z -2.62.
		Stick = Obj("Joystick", t, At(0.2f, 0.55f, 0.38f), Vector3.one * 0.012f);
		Add<TopingMachine>(Obj("Machine", t).gameObject, m =>
		{
			m.joyStick = m.joyStickHeader = Stick; m.JoyStickCollider = Stick.GetComponent<Collider>(); m.spawnBluePrint = Candy;
			// The machine spawns Candy in yellow or blue.
			m.spawnPoint = Obj("MachineSpawn", t, new Vector3(2.9f, 0.29f, z)).transform; m.colorList = new List<Color> { new Color(1, 1, 0, 1), new Color(0, 0, 1, 1) };
		});
		PatternCol = Obj("PatternDrop", t, new Vector3(2.99f, 0.40f, z), box);
		PackCol = Obj("PackDrop", t, new Vector3(2.88f, 0.40f, z), box);
		var slide = Obj("ToppingSlide", t, new Vector3(3.2f, 0.5f, z), box);
		Toping = Add<TopingController>(Obj("TopingController", t).gameObject, c =>
		{
			c.glazingSlideGeo = slide; c.glazingSlideCol = slide.GetComponent<Collider>(); c.glazingRotGeo = Obj("Rot", t).gameObject;
			c.rayPointA = Obj("RayPointA", t, new Vector3(3.055f, 0.28f, z)).transform;
			c.patternCol = PatternCol.GetComponent<Collider>(); c.topingCol = PackCol.GetComponent<Collider>();
			// The controller gets both presses and the two drop areas as its pattern and topping
			// colliders.
			c.glPressure = Stamp; c.tpPressure = CandyPress; c.candyHolder = Obj("CandyHolder", t);
		});
		Boot.Activate(t.gameObject);
	}

	protected PippingMachineController Piping;
	protected PipperController Pipper;
	protected GameObject Rail, ButtonA, ButtonB, PlateTop, RotArea;

	/// <summary>The piping station, camera at the origin: buttons A and B, a rail of six slots with a donut (decoObj) on slot 0,
	/// the swipe area, the piping bag (its cross-section four points) and the cream controller.</summary>
	protected void PipingScene()
	{
		var plateAt = new Vector3(0, -0.1f, 1);
		var t = Gigu("Pipping", plateAt, 0.02f);
		ButtonA = Obj("ButtonA", t, At(0.2f, 0.85f, 1), Vector3.one * 0.04f);
		ButtonB = Obj("ButtonB", t, At(0.35f, 0.85f, 1), Vector3.one * 0.04f);
		Rail = Obj("Rail", Obj("RailBase", t, plateAt).transform, Vector3.zero);
		// Six slots 0.15 apart along -z, each with a Pivot child; slot 5 sits at local z -0.75.
		for (int i = 0; i < 6; i++) Obj("Pivot", Obj("Slot" + i, Rail.transform, new Vector3(0, 0, -0.15f * i)).transform);
		// The donut hangs 0.01 below slot 0's pivot with a box 0.02 high, so its top is level with
		// the pivot; it is on layer 15 (decoObj).
		PlateTop = Obj("Donut", Rail.transform.GetChild(0).GetChild(0), new Vector3(0, -0.01f, 0), new Vector3(0.1f, 0.02f, 0.1f), 15);
		RotArea = Obj("RotArea", t, At(0.8f, 0.6f, 1), new Vector3(0.2f, 0.15f, 0.01f));
		var tube = Obj("Tube", Prefabs).gameObject;
		Add<MeshFilter>(tube); Add<MeshRenderer>(tube);
		var pip = Obj("Pipper", t, At(0.75f, 0.25f, 1), Vector3.one * 0.03f);
		Add<MeshRenderer>(pip);
		var section = Obj("Section", t);
		// Four points on the unit circle at i × 1.57 rad: roughly (1, 0), (0, 1), (-1, 0) and (0,
		// -1).
		for (int i = 0; i < 4; i++) Obj("V" + i, section, new Vector3(Mathf.Cos(i * 1.57f), Mathf.Sin(i * 1.57f), 0));
		Pipper = Add<PipperController>(pip, p =>
		{
			// The emit position and the line top are the same transform.
			p.emitPos = p.lineTopTrs = Obj("Emit", pip.transform); p.readMeshVertexObject = section.gameObject; p.pippingMesh = tube;
			p.lineRootGeo = Body("Line", t, At(0.75f, 0.4f, 1)); p.lineRootGeo2 = Body("Line2", t, At(0.76f, 0.4f, 1));
			p.radius = 0.005f; p.color = Color.white;
		});
		Add<CreamController>(Obj("CreamController", t).gameObject, c => c.divVal = 4);
		Piping = Add<PippingMachineController>(Obj("PippingMachine", t).gameObject, m =>
		{
			m.ButtonCollider = ButtonA.GetComponent<Collider>(); m.button = ButtonA.transform;
			m.ButtonColliderB = ButtonB.GetComponent<Collider>(); m.buttonB = ButtonB.transform;
			// The machine gets both buttons, the rail, the pipper and the swipe area as its
			// rotation collider.
			m.railGeo = Rail; m.pipperController = Pipper; m.rotCollider = RotArea.GetComponent<Collider>();
		});
		Boot.Activate(t.gameObject);
	}

	protected DecoDishJojulja Dish;
	protected ShakerPressure Shaker;
	protected GameObject ShakerGeo, DishButton, Powder, TogoLid, BoxArea, BoxCloser, DishFood;
	protected TogoBox Togo;
	protected Vector3 DishTop = new Vector3(4.58f, 0.37f, -2.7f);

	/// <summary>The deco dish, camera at (4.65, 0.4, -3.1), at z -2.7: the shaker (clamped to x 4.62-4.69, y 0.40-0.46) over a powder
	/// surface, its button, the imported donut on the dish (decoObj, top at DishTop), the to-go box and its close button.</summary>
	protected void DecoScene()
	{
		var t = Gigu("Deco", DishTop, 0.001f);
		const float z = -2.7f;
		var center = Obj("RotateCenter", t, DishTop);
		// The dish food's box is 0.02 high and sits 0.01 below the rotate centre, so its top is at
		// DishTop; it is on layer 15.
		DishFood = Obj("DishFood", center.transform, new Vector3(0, -0.01f, 0), new Vector3(0.04f, 0.02f, 0.04f), 15);
		DishButton = Obj("DishButton", t, new Vector3(4.77f, 0.36f, z), Vector3.one * 0.015f);
		var tool = Obj("ShakerTool", t, new Vector3(4.655f, 0.43f, z)).transform;
		ShakerGeo = Obj("ShakerHead", tool, Vector3.zero, Vector3.one * 0.015f);
		// The powder surface on layer 16 (decoCream) lies 0.06 below the shaker tool.
		Powder = PaintSurface("PowderSurface", t, new Vector3(4.655f, 0.37f, z), 16);
		Add<PowderMesh>(Powder);
		var anchor = Obj("Anchor", t, new Vector3(4.655f, 0.47f, z));
		var pA = Add<DecoPressure>(Obj("PressureA", t).gameObject, d => { d.targetA = ShakerGeo; d.targetB = anchor; });
		// Both pressures link the shaker head and the anchor; the second one is inverted.
		var pB = Add<DecoPressure>(Obj("PressureB", t).gameObject, d => { d.targetA = ShakerGeo; d.targetB = anchor; d.inverse = true; });
		// ShakerPressure sits on the head it drags: InitStart takes the shake baseline from its own transform.
		Shaker = Add<ShakerPressure>(ShakerGeo, s =>
		{
			// A single particle system serves as both the regular and the burst emitter.
			s.pressureGeo = ShakerGeo; s.particleSystem = s.burstParticleSystem = Add<ParticleSystem>(Obj("Powder", tool, new Vector3(0, -0.03f, 0)));
			s.ShakeEmitRate = 5; s.targetColor = Color.white; s.pepper = Boot.Sound("pepper"); s.powderGeo = Add<MeshRenderer>(Obj("PowderGeo", tool).gameObject).gameObject;
		});
		var box = Obj("TogoBox", t, new Vector3(4.72f, 0.44f, z));
		// Five renderer sides and a separate Lid child make up the box.
		for (int i = 0; i < 5; i++) Add<MeshRenderer>(Obj("Side" + i, box.transform).gameObject);
		TogoLid = Obj("Lid", box.transform).gameObject;
		Togo = Add<TogoBox>(box, b => b.boxTop = TogoLid);
		BoxArea = Obj("BoxArea", t, box.transform.position, Vector3.one * 0.03f);
		Dish = Add<DecoDishJojulja>(Obj("DecoDish", t).gameObject, d =>
		{
			d.PanTransform = center.transform; d.PanRadius = 0.1f; d.rotateCenter = center;
			d.ButtonCollider = DishButton.GetComponent<Collider>(); d.button = DishButton.transform;
			d.ShakerTool = tool.gameObject; d.shakerPressure = Shaker; d.decoPressureA = pA; d.decoPressureB = pB;
			// One collider, BoxArea, is both the box drop area and the rotation collider.
			d.togoBox = box; d.boxCollider = d.rotCollider = BoxArea.GetComponent<Collider>();
		});
		// The close button is placed like the tabs, 0.3 in front of the GUI camera.
		BoxCloser = Obj("BoxCloseBtn", t, new Vector3(100, -0.06f, 0.3f), new Vector3(0.02f, 0.02f, 0.001f));
		Add<BoxCloseBtn>(BoxCloser);
		Boot.Activate(t.gameObject);
	}
}
