// The host's part for issue 10: the kitchen UI scene (cameras, trays, tabs, sound, food machinery) and the four
// decorating tool scenes that GiguLoader loads on top of it. Everything is placed by screen fractions in front of
// the game camera, which looks along +z; the presses and shaker sit where their code clamps them.
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public abstract class Issue10Scene : Stage
{
	protected Camera Cam, TrayCam, GuiCam;
	protected Transform Ui, Prefabs;
	protected Transform TopA, TopB, DecoA, DecoB, DecoC, PipItems;
	protected GameObject BackBtn;
	protected EumsikBoksa Candy;
	const float Tan = 0.20345f; // tan(23° / 2), the game camera's field of view at 16:9

	// ---- building blocks ----

	protected static GameObject Obj(string name, Transform parent, Vector3 pos, Vector3? box = null, int layer = 0)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = pos;
		go.layer = layer;
		if (box != null) go.AddComponent<BoxCollider>().size = box.Value;
		return go;
	}

	protected static T Add<T>(GameObject go, Action<T> set = null) where T : Component { var c = go.AddComponent<T>(); set?.Invoke(c); return c; }

	/// <summary>The world point at screen fractions (sx, sy), depth in front of the game camera.</summary>
	protected Vector3 At(float sx, float sy, float depth)
	{
		float h = depth * Tan, w = h * 1280f / 720f;
		return Cam.transform.position + new Vector3((sx * 2 - 1) * w, (sy * 2 - 1) * h, depth);
	}

	protected Vector2 Screen(Vector3 world) { return Cam.WorldToScreenPoint(world); }
	protected Vector2 Screen(GameObject go) { return Screen(go.transform.position); }
	protected Vector2 Gui(GameObject go) { return GuiCam.WorldToScreenPoint(go.transform.position); }

	/// <summary>A box mesh from min to max, vertex colours white with alpha 0.</summary>
	protected static Mesh Box(Vector3 min, Vector3 max)
	{
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
		return Mesh(v, 0, 1, 3, 0, 3, 2, 4, 7, 5, 4, 6, 7, 0, 5, 1, 0, 4, 5, 2, 3, 7, 2, 7, 6, 0, 2, 6, 0, 6, 4, 1, 5, 7, 1, 7, 3);
	}

	/// <summary>A flat surface in local y = 0: corners at ±0.04 and vertex 4 at (0, 0, 0.02).</summary>
	protected static Mesh Surface() { return Mesh(new[] { new Vector3(-0.04f, 0, -0.04f), new Vector3(0.04f, 0, -0.04f), new Vector3(-0.04f, 0, 0.04f), new Vector3(0.04f, 0, 0.04f), new Vector3(0, 0, 0.02f) }, 0, 2, 4, 1, 3, 4); }

	/// <summary>The angle in degrees between two rotations.</summary>
	protected static float Deg(Quaternion a, Quaternion b) { return 2 * (float)Math.Acos(Math.Min(1, Math.Abs(Quaternion.Dot(a, b)))) * 57.29578f; }

	static Mesh Mesh(Vector3[] v, params int[] tris)
	{
		var m = new Mesh { vertices = v, triangles = tris };
		m.colors32 = v.Select(_ => new Color32(255, 255, 255, 0)).ToArray();
		return m;
	}

	/// <summary>A paintable surface (MeshFilter, bounds MeshCollider) on a layer.</summary>
	protected static GameObject PaintSurface(string name, Transform parent, Vector3 pos, int layer)
	{
		var go = Obj(name, parent, pos, null, layer);
		var mesh = Surface();
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshCollider>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	protected static Color32 VertexColor(GameObject surface, int i) { return surface.GetComponent<MeshFilter>().sharedMesh.colors32[i]; }

	protected static EumsikBoksa Print(string name, float size, bool candy = false)
	{
		var mesh = Box(new Vector3(-size, -size, -size), new Vector3(size, 0, size));
		Host.RegisterResource(name, Tex(name));
		var look = Host.CreateAsset<ProxyTexture>(t => t.DefaultResTexture = name);
		return Host.CreateAsset<EumsikBoksa>(b => { b.name = name; b.DisplayMesh = mesh; b.HullMesh = mesh; b.Texture = look; b.Scale = 1; b.ColMeshSCale = 1; b.isDecoCandy = candy; });
	}

	protected static Texture Tex(string name) { return new Texture2D(2, 2) { name = name }; }

	protected static Animation Anim(GameObject go, string clip) { var a = go.AddComponent<Animation>(); a.AddClip(new AnimationClip { name = clip, length = 0.3f }, clip); return a; }

	protected static bool Played(string clip) { return Host.Live<AudioSource>().Any(a => a.isPlaying && a.volume > 0 && a.clip != null && a.clip.name == clip); }

	protected static List<EumsikMulchae> Foods(Transform under) { return under.GetComponentsInChildren<EumsikMulchae>().ToList(); }

	/// <summary>Press, hold past the 0.1 s long touch, move to a point and wait there, release.</summary>
	protected static void Drag(Vector2 from, Vector2 to)
	{
		Press(from);
		Move(from, 8);
		Move((from + to) * 0.5f, 2);
		Move(to, 10);
		Release();
	}

	// ---- the kitchen UI scene ----

	/// <summary>Cameras at camPos, the UI scene's singletons, its four trays and their tabs; items put in the tray sets by fill.</summary>
	protected void Kitchen(Vector3 camPos, Action fill = null)
	{
		Host.layers["decoObj"] = 15;
		Host.layers["decoCream"] = 16;
		Touches(out Cam);
		Cam.transform.position = camPos;
		Cam.gameObject.AddComponent<GameCamera>();
		var root = Boot.Make("UI");
		Ui = root.transform;
		var prefabs = Obj("Prefabs", Ui, Vector3.zero);
		prefabs.SetActive(false);
		Prefabs = prefabs.transform;

		Add<LocalDataController>(Obj("LocalDataController", Ui, Vector3.zero));
		var sound = Obj("Sound", Ui, Vector3.zero);
		Add<SoriJojulja>(sound);
		Add<AlvafenSoriJungsim>(sound, bank =>
		{
			foreach (var f in typeof(AlvafenSoriJungsim).GetFields())
				if (f.FieldType == typeof(SoriHyogwa)) f.SetValue(bank, Boot.Sound(f.Name));
				else if (f.FieldType == typeof(SoriBanbok)) f.SetValue(bank, Host.CreateAsset<SoriBanbok>(s => { s.name = f.Name; s.Clips = new[] { Boot.Clip(f.Name, 1f) }; }));
		});
		var tc = Obj("TrayCamera", Ui, camPos);
		TrayCam = Add<Camera>(tc, c => c.fieldOfView = 23);
		Add<SunbanCamera>(tc, s => s.Cam = TrayCam);
		var gc = Obj("GUICamera", Ui, new Vector3(100, 0, 0));
		GuiCam = Add<Camera>(gc, c => c.nearClipPlane = 0.01f);
		Add<GUICamera>(gc, g => g.Cam = GuiCam);
		Add<GiguLoader>(Obj("GiguLoader", Ui, Vector3.zero), l => l.currentScene = "JuBang");
		var fade = Boot.Fade(Obj("Fade", Ui, new Vector3(-60, 0, 0)));
		Add<SceneLoader>(Obj("SceneLoader", Ui, Vector3.zero), s => s.FadingJojulja = fade);
		Add<AlvafenJojulja>(Obj("Alvafen", Ui, Vector3.zero), a => a.FadingJojulja = fade);
		Add<UnityAdsJojulja>(Obj("Ads", Ui, Vector3.zero));
		Add<JuingongLip>(Obj("Lip", Ui, new Vector3(-80, 0, 0), Vector3.one * 0.1f), l => { l.InnerCollider = l.GetComponent<Collider>(); l.OuterCollider = l.InnerCollider; });

		var food = Obj("Food", Prefabs, Vector3.zero);
		Add<EumsikMulchae>(food); Add<EumsikKkulGi>(food); Add<MeshCollider>(food); Add<Rigidbody>(food);
		var shader = new Material((Shader)null);
		Add<EumsikJojulja>(Obj("EumsikJojulja", Ui, Vector3.zero), e =>
		{
			e.FoodPrefab = food;
			e.FoodFrontMaterial = e.DecoCandyMaterial = e.DecoItemMaterial = e.MainTulMaterial = e.ChocoCanFrontMaterial = shader;
		});
		Candy = Print("Candy", 0.002f, true);

		var gui = Add<GuiJojulja>(Obj("GuiJojulja", Ui, Vector3.zero));
		BackBtn = gui.backButton = Obj("BackButton", Ui, new Vector3(100, 5, 1));
		gui.trayRootButton = Obj("TrayRootButton", Ui, new Vector3(100, 5, 1));
		gui.trayBottomButton = Obj("TrayBottomButton", Ui, new Vector3(100, 5, 1));
		var play = Obj("PlayButton", Prefabs, Vector3.zero, Vector3.one * 0.003f);
		Add<PlayAdsButton>(play);
		gui.playButton = play;
		var glazing = GuiTab("GlazingButton", 0.1f, "buttonAnimGlazing");
		gui.glazingButton = glazing.gameObject;
		Add<GlazingToolButton>(glazing.gameObject, b => { b.col = glazing.GetComponent<Collider>(); b.trayP = glazing.GetChild(2); b.trayOn = glazing.GetChild(0); b.trayOff = glazing.GetChild(1); });
		for (int i = 0; i < 3; i++)
		{
			var t = GuiTab("DecoTab" + i, 0.12f - 0.04f * i, "buttonAnimDeco");
			int idx = i;
			gui.trayBottomDecoButton.Add(Add<TrayBottomDecoButton>(t.gameObject, b => { b.col = t.GetComponent<Collider>(); b.trayP = t.GetChild(2); b.trayOn = t.GetChild(0); b.trayOff = t.GetChild(1); b.idx = idx; }).gameObject);
		}
		for (int i = 0; i < 2; i++)
		{
			var t = GuiTab("TopingTab" + i, -0.04f - 0.04f * i, "buttonAnimDeco");
			int idx = i;
			gui.trayBottomTopingButton.Add(Add<BottomTopingDecoButton>(t.gameObject, b => { b.col = t.GetComponent<Collider>(); b.trayP = t.GetChild(2); b.trayOn = t.GetChild(0); b.trayOff = t.GetChild(1); b.idx = idx; }).gameObject);
		}

		// The kitchen tray sits off to the side; the three bottom trays share the bottom strip of the screen.
		var far = new Vector3(-50, 0, 0);
		var plate = Obj("Plate", Prefabs, Vector3.zero, Vector3.one * 0.01f);
		Add<SunbanJubsi>(plate);
		Add<SunbanJojulja>(Obj("Tray", Ui, far), s =>
		{
			s.TrayShelf = s.TrayShelfGeo = s.TrayStuffHolder = s.PlateHolder = s.TrayItem = s.TrayItem43 = s.transform;
			s.TrayCollider = s.TrayButtonCollider = Obj("TrayCol", s.transform, Vector3.zero, Vector3.one * 0.1f).GetComponent<Collider>();
			s.PlatePrefab = plate; s.depthLen = -0.12f; s.camScrollY = 0;
		});
		var bag = Obj("PippingBag", Prefabs, Vector3.zero);
		Add<MeshRenderer>(bag);
		Add<MeshRenderer>(Obj("Bag", bag.transform, Vector3.zero));
		Obj("Nozzle", bag.transform, Vector3.zero); Obj("Tip", bag.transform, Vector3.zero);
		var strip = At(0.5f, 0.08f, 0.4f);
		var bottom = Obj("BottomTray", Ui, strip, new Vector3(1, 0.02f, 0.001f));
		var button = Obj("TrayButton", Ui, new Vector3(100, 5, 0.3f), Vector3.one * 0.01f);
		Transform Dummy(Transform parent) { return Obj("Shelf", parent, Vector3.zero).transform; }
		Transform Set(string name, Transform parent, bool on) { var s = Obj(name, parent, Vector3.zero); s.SetActive(on); return s.transform; }
		Add<BottomSunbanJojulja>(Obj("ToolTray", Ui, strip), s =>
		{
			s.TrayShelf = s.TrayShelfGeo = s.PlateHolder = Dummy(s.transform);
			s.TrayCollider = bottom.GetComponent<Collider>(); s.TrayButtonCollider = button.GetComponent<Collider>();
			s.tulItems = Set("TulItems", s.transform, true).gameObject; PipItems = Set("PipItems", s.transform, false);
			s.pippingItems = PipItems.gameObject; s.pippingPrefabs = bag; s.camScrollY = 0;
		});
		Add<BottomTopingSunbanJojulja>(Obj("TopingTray", Ui, strip), s =>
		{
			s.TrayShelf = s.TrayShelfGeo = s.TrayStuffHolder = s.PlateHolder = Dummy(s.transform);
			s.TrayCollider = bottom.GetComponent<Collider>(); s.TrayButtonCollider = button.GetComponent<Collider>();
			TopA = Set("ItemA", s.transform, true); TopB = Set("ItemB", s.transform, false);
			s.ItemA = TopA.gameObject; s.ItemB = TopB.gameObject; s.camScrollY = 0;
		});
		Add<BottomDecoSunbanJojulja>(Obj("DecoTray", Ui, strip), s =>
		{
			s.TrayShelf = s.TrayShelfGeo = s.TrayStuffHolder = s.PlateHolder = Dummy(s.transform);
			s.TrayCollider = bottom.GetComponent<Collider>(); s.TrayButtonCollider = button.GetComponent<Collider>();
			DecoA = Set("ItemA", s.transform, true); DecoB = Set("ItemB", s.transform, false); DecoC = Set("ItemC", s.transform, false);
			s.ItemA = DecoA.gameObject; s.ItemB = DecoB.gameObject; s.ItemC = DecoC.gameObject;
			s.pippingPrefabs = s.butPrefabs = bag; s.depthLen = -0.12f; s.camScrollY = 0;
		});
		fill?.Invoke();
		Boot.Activate(root);
		Host.Step(2);
	}

	/// <summary>A GUI-camera button (the tray tab style): a collider, an Animation with the clip, on/off children.</summary>
	Transform GuiTab(string name, float y, string clip)
	{
		var go = Obj(name, Ui, new Vector3(100, y, 0.3f), new Vector3(0.02f, 0.02f, 0.001f));
		Obj("On", go.transform, Vector3.zero); Obj("Off", go.transform, Vector3.zero);
		Anim(Obj("P", go.transform, Vector3.zero), clip);
		return go.transform;
	}

	/// <summary>A tray item in its own slot of a tray set, at screen x fraction sx on the bottom strip.</summary>
	protected T TrayItem<T>(Transform set, float sx, Action<T> init = null, int renderChildren = 0) where T : Component
	{
		var slot = Obj("Slot", set, set.InverseTransformPoint(At(sx, 0.08f, 0.39f)));
		var item = Obj(typeof(T).Name, slot.transform, Vector3.zero, Vector3.one * 0.01f);
		Add<MeshRenderer>(item);
		for (int i = 0; i < renderChildren; i++) Add<MeshRenderer>(Obj("Mesh" + i, item.transform, Vector3.zero));
		return Add(item, init);
	}

	/// <summary>Loads a tool scene through GiguLoader, as the kitchen's tool buttons do, and lets its Start run.</summary>
	protected void Load(string scene, Action build)
	{
		Host.RegisterScene(scene, build);
		GiguLoader.Instance.Load(scene, -1);
		Host.Step(2);
	}

	protected static GameObject Root(string name) { return Boot.Make(name); }

	protected static GiguJojulja Gigu(GameObject root, Transform tool = null, float offsetY = 0)
	{
		return Add<GiguJojulja>(Obj("GiguJojulja", root.transform, Vector3.zero), g => { g.tool = tool; g.TrayItemParallelOffsetY = offsetY; g.trayCamDownOffsetScale = 0; });
	}

	static GameObject Body(string name, Transform parent, Vector3 pos, Vector3? box = null)
	{
		var go = Obj(name, parent, pos, box);
		go.AddComponent<FSBodyComponent>();
		return go;
	}

	// ---- the tool scenes ----

	protected GlazingController Glazer;
	protected GameObject Donut, Turntable, Column, SlideGeo, LeverA, LeverB, Slide;

	/// <summary>The glazing station: slide and glazer over a holder with a donut, two levers, the turntable. Camera at the origin.</summary>
	protected void GlazingScene()
	{
		var root = Root("Glazing");
		var t = root.transform;
		Gigu(root).trayCamLeftOffsetScale = 0.05f;
		Slide = Obj("Slide", t, At(0.5f, 0.8f, 1), Vector3.one * 0.04f);
		LeverA = Obj("LeverA", t, At(0.15f, 0.55f, 1), Vector3.one * 0.04f);
		LeverB = Obj("LeverB", t, At(0.85f, 0.55f, 1), Vector3.one * 0.04f);
		var holder = Obj("Holder", t, At(0.5f, 0.3f, 1), Vector3.one * 0.04f);
		Add<GlazingHolder>(holder);
		Donut = PaintSurface("Cream", Obj("Donut", Obj("Slot", holder.transform, Vector3.zero).transform, Vector3.zero).transform, Vector3.zero, 0);
		Column = Obj("Column", t, At(0.5f, 0.6f, 1));
		var stream = Obj("Stream", Column.transform, Vector3.zero);
		Add<MeshRenderer>(stream); Add<MeshFilter>(stream, f => f.sharedMesh = Surface()); Add<GlazerLqd>(stream);
		Turntable = Obj("Turntable", t, At(0.5f, 0.2f, 1));
		SlideGeo = Obj("SlideGeo", t, Vector3.zero);
		var tank = Obj("Tank", t, At(0.9f, 0.9f, 1));
		var tankMesh = Surface();
		tankMesh.boneWeights = new BoneWeight[tankMesh.vertexCount];
		tankMesh.RecalculateNormals();
		Add<SkinnedMeshRenderer>(tank, r => r.sharedMesh = tankMesh);
		Glazer = Add<GlazingController>(Obj("GlazingController", t, Vector3.zero), g =>
		{
			g.joyStick = LeverA; g.joyStickHeader = LeverA; g.JoyStickCollider = LeverA.GetComponent<Collider>();
			g.joyStickB = LeverB; g.joyStickBHeader = LeverB; g.JoyStickBCollider = LeverB.GetComponent<Collider>();
			g.glazingSlideGeo = SlideGeo; g.glazingSlideCol = Slide.GetComponent<Collider>();
			g.glazerGeo = Obj("Glazer", t, Vector3.zero); g.glazingLqdObj = Column; g.glazingRotGeo = Turntable;
			g.rayPointB = Obj("RayPointB", t, At(0.5f, 0.3f, 1) - new Vector3(0, 0.05f, 0)).transform;
			g.glazingRayPointList = new List<Transform> { Obj("RayPoint", t, At(0.5f, 0.3f, 1) + new Vector3(0, 0.1f, 0)).transform };
			g.curColor = new Color(1, 0, 0.5f, 1);
		});
		Add<GlazingLiquid>(tank, l => { l.topBone = Obj("TopBone", tank.transform, Vector3.zero).transform; l.topScale = 2; });
		Boot.Activate(root);
	}

	protected TopingController Toping;
	protected GlazingPressure Stamp;
	protected TopingPressure CandyPress;
	protected TopingMachine Machine;
	protected GameObject StampGeo, StampedDonut, CandyGeo, Stick, PatternCol, PackCol;
	protected EumsikBoksa PressCandy;

	/// <summary>The topping station, camera at (3, 0.34, -3): the pattern press (x 3.04-3.07) over a holder, the candy press
	/// (x 2.91-2.94), the joystick machine, the pattern and pack drop areas; all at z -2.62 where the presses are clamped.</summary>
	protected void ToppingScene()
	{
		var root = Root("Toping");
		var t = root.transform;
		Gigu(root);
		const float z = -2.62f;
		var holder = Obj("Holder", t, new Vector3(3.055f, 0.31f, z), Vector3.one * 0.01f);
		Add<GlazingHolder>(holder);
		StampedDonut = Obj("Glaze", Obj("Donut", Obj("Slot", holder.transform, Vector3.zero).transform, Vector3.zero).transform, Vector3.zero);
		Add<MeshRenderer>(StampedDonut);
		StampGeo = Body("PatternPress", t, new Vector3(3.055f, 0.39f, z), Vector3.one * 0.015f);
		var pattern = Obj("PatternGeo", StampGeo.transform, Vector3.zero);
		Add<MeshRenderer>(Obj("Pattern", pattern.transform, Vector3.zero));
		Stamp = Add<GlazingPressure>(StampGeo, g =>
		{
			g.pressureGeo = StampGeo; g.patternGeo = pattern; g.curTex = Tex("plain");
			g.lineRootGeo = Body("Line", t, new Vector3(3.055f, 0.42f, z)); g.lineRootGeo2 = Body("Line2", t, new Vector3(3.06f, 0.42f, z));
		});
		PressCandy = Print("PressCandy", 0.002f, true);
		CandyGeo = Body("CandyPress", t, new Vector3(2.925f, 0.39f, z), Vector3.one * 0.015f);
		CandyPress = Add<TopingPressure>(CandyGeo, p =>
		{
			p.pressureGeo = CandyGeo; p.spawnPoint = Obj("CandySpawn", t, new Vector3(2.925f, 0.3f, z)).transform;
			p.colorList = new List<Color> { new Color(0, 1, 0, 1) }; p.spawnBluePrint = PressCandy;
			p.topPackObj = Add<MeshRenderer>(Obj("TopPack", t, Vector3.zero)).gameObject; p.bottomPackObj = Add<MeshRenderer>(Obj("BottomPack", t, Vector3.zero)).gameObject;
		});
		Stick = Obj("Joystick", t, At(0.2f, 0.55f, 0.38f), Vector3.one * 0.012f);
		Machine = Add<TopingMachine>(Obj("Machine", t, Vector3.zero), m =>
		{
			m.joyStick = Stick; m.joyStickHeader = Stick; m.JoyStickCollider = Stick.GetComponent<Collider>();
			m.spawnPoint = Obj("MachineSpawn", t, new Vector3(2.9f, 0.29f, z)).transform;
			m.colorList = new List<Color> { new Color(1, 1, 0, 1), new Color(0, 0, 1, 1) }; m.spawnBluePrint = Candy;
		});
		PatternCol = Obj("PatternDrop", t, new Vector3(2.99f, 0.40f, z), Vector3.one * 0.015f);
		PackCol = Obj("PackDrop", t, new Vector3(2.88f, 0.40f, z), Vector3.one * 0.015f);
		var slide = Obj("ToppingSlide", t, new Vector3(3.2f, 0.5f, z), Vector3.one * 0.01f);
		Toping = Add<TopingController>(Obj("TopingController", t, Vector3.zero), c =>
		{
			c.glazingSlideGeo = slide; c.glazingSlideCol = slide.GetComponent<Collider>(); c.glazingRotGeo = Obj("Rot", t, Vector3.zero);
			c.rayPointA = Obj("RayPointA", t, new Vector3(3.055f, 0.28f, z)).transform;
			c.patternCol = PatternCol.GetComponent<Collider>(); c.topingCol = PackCol.GetComponent<Collider>();
			c.glPressure = Stamp; c.tpPressure = CandyPress; c.candyHolder = Obj("CandyHolder", t, Vector3.zero).transform;
		});
		Boot.Activate(root);
	}

	protected PippingMachineController Piping;
	protected PipperController Pipper;
	protected GameObject Rail, ButtonA, ButtonB, PlateTop, RotArea;

	/// <summary>The piping station, camera at the origin: buttons A and B, a rail of six slots with a donut (decoObj) on
	/// slot 0, the swipe area, the piping bag and the cream controller.</summary>
	protected void PipingScene()
	{
		var root = Root("Pipping");
		var t = root.transform;
		var plateAt = new Vector3(0, -0.1f, 1);
		Gigu(root, Obj("Tool", t, plateAt).transform, 0.02f);
		ButtonA = Obj("ButtonA", t, At(0.2f, 0.85f, 1), Vector3.one * 0.04f);
		ButtonB = Obj("ButtonB", t, At(0.35f, 0.85f, 1), Vector3.one * 0.04f);
		Rail = Obj("Rail", Obj("RailBase", t, plateAt).transform, Vector3.zero);
		for (int i = 0; i < 6; i++) Obj("Pivot", Obj("Slot" + i, Rail.transform, new Vector3(0, 0, -0.15f * i)).transform, Vector3.zero);
		PlateTop = Obj("Donut", Rail.transform.GetChild(0).GetChild(0), new Vector3(0, -0.01f, 0), new Vector3(0.1f, 0.02f, 0.1f), 15);
		RotArea = Obj("RotArea", t, At(0.8f, 0.6f, 1), new Vector3(0.2f, 0.15f, 0.01f));
		var tube = Obj("Tube", Prefabs, Vector3.zero);
		Add<MeshFilter>(tube); Add<MeshRenderer>(tube);
		var pip = Obj("Pipper", t, At(0.75f, 0.25f, 1), Vector3.one * 0.03f);
		Add<MeshRenderer>(pip);
		var section = Obj("Section", t, Vector3.zero);
		for (int i = 0; i < 4; i++) Obj("V" + i, section.transform, new Vector3(Mathf.Cos(i * 1.57f), Mathf.Sin(i * 1.57f), 0));
		Pipper = Add<PipperController>(pip, p =>
		{
			p.emitPos = Obj("Emit", pip.transform, Vector3.zero).transform; p.readMeshVertexObject = section; p.pippingMesh = tube;
			p.lineRootGeo = Body("Line", t, At(0.75f, 0.4f, 1)); p.lineRootGeo2 = Body("Line2", t, At(0.76f, 0.4f, 1));
			p.lineTopTrs = pip.transform; p.radius = 0.005f; p.color = Color.white;
		});
		Add<CreamController>(Obj("CreamController", t, Vector3.zero), c => c.divVal = 4);
		Piping = Add<PippingMachineController>(Obj("PippingMachine", t, Vector3.zero), m =>
		{
			m.ButtonCollider = ButtonA.GetComponent<Collider>(); m.button = ButtonA.transform;
			m.ButtonColliderB = ButtonB.GetComponent<Collider>(); m.buttonB = ButtonB.transform;
			m.railGeo = Rail; m.pipperController = Pipper; m.rotCollider = RotArea.GetComponent<Collider>();
		});
		Boot.Activate(root);
	}

	protected DecoDishJojulja Dish;
	protected ShakerPressure Shaker;
	protected GameObject ShakerGeo, DishButton, Powder, TogoLid, BoxArea, BoxCloser, DishFood;
	protected TogoBox Togo;
	protected Vector3 DishTop;

	/// <summary>The deco dish, camera at (4.65, 0.4, -3.1): the shaker (clamped to x 4.62-4.69, y 0.40-0.46 at z -2.7) over a
	/// powder surface, its button, the food on the dish, the to-go box and its close button.</summary>
	protected void DecoScene()
	{
		var root = Root("Deco");
		var t = root.transform;
		const float z = -2.7f;
		DishTop = new Vector3(4.58f, 0.37f, z);
		Gigu(root, Obj("Tool", t, DishTop).transform, 0.001f).TrayParallel = true;
		var center = Obj("RotateCenter", t, DishTop);
		DishButton = Obj("DishButton", t, new Vector3(4.77f, 0.36f, z), Vector3.one * 0.015f);
		var tool = Obj("ShakerTool", t, new Vector3(4.655f, 0.43f, z));
		ShakerGeo = Obj("ShakerHead", tool.transform, Vector3.zero, Vector3.one * 0.015f);
		var ps = Add<ParticleSystem>(Obj("Powder", tool.transform, new Vector3(0, -0.03f, 0)));
		Powder = PaintSurface("PowderSurface", t, new Vector3(4.655f, 0.37f, z), 16);
		Add<PowderMesh>(Powder);
		var anchor = Obj("Anchor", t, new Vector3(4.655f, 0.47f, z));
		var pA = Add<DecoPressure>(Obj("PressureA", t, Vector3.zero), d => { d.targetA = ShakerGeo; d.targetB = anchor; });
		var pB = Add<DecoPressure>(Obj("PressureB", t, Vector3.zero), d => { d.targetA = ShakerGeo; d.targetB = anchor; d.inverse = true; });
		Shaker = Add<ShakerPressure>(ShakerGeo, s =>
		{
			s.pressureGeo = ShakerGeo; s.particleSystem = s.burstParticleSystem = ps; s.ShakeEmitRate = 5; s.targetColor = Color.white;
			s.powderGeo = Add<MeshRenderer>(Obj("PowderGeo", tool.transform, Vector3.zero)).gameObject; s.pepper = Boot.Sound("pepper");
		});
		var box = Obj("TogoBox", t, new Vector3(4.72f, 0.44f, z));
		for (int i = 0; i < 5; i++) Add<MeshRenderer>(Obj("Side" + i, box.transform, Vector3.zero));
		TogoLid = Obj("Lid", box.transform, Vector3.zero);
		Togo = Add<TogoBox>(box, b => b.boxTop = TogoLid);
		BoxArea = Obj("BoxArea", t, box.transform.position, Vector3.one * 0.03f);
		Dish = Add<DecoDishJojulja>(Obj("DecoDish", t, Vector3.zero), d =>
		{
			d.PanTransform = center.transform; d.PanRadius = 0.1f; d.rotateCenter = center;
			d.ButtonCollider = DishButton.GetComponent<Collider>(); d.button = DishButton.transform;
			d.ShakerTool = tool; d.shakerPressure = Shaker; d.decoPressureA = pA; d.decoPressureB = pB;
			d.togoBox = box; d.boxCollider = BoxArea.GetComponent<Collider>(); d.rotCollider = d.boxCollider;
		});
		// The imported donut on the dish, a decoObj surface 0.04 wide with its top at DishTop.
		DishFood = Obj("DishFood", center.transform, new Vector3(0, -0.01f, 0), new Vector3(0.04f, 0.02f, 0.04f), 15);
		BoxCloser = Obj("BoxCloseBtn", t, new Vector3(100, -0.06f, 0.3f), new Vector3(0.02f, 0.02f, 0.001f));
		Add<BoxCloseBtn>(BoxCloser);
		Boot.Activate(root);
	}
}
