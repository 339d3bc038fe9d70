// The host's part for the preparing stations: the kitchen and UI the tool stations open over (cameras, touch, sound, food, the
// serving tray, the bottom tray) and the tool scenes GiguLoader loads. Scene objects are made inactive, given the
// project's components and the fields a scene sets, then activated. Prefabs sit active under an inactive holder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Kitchen builds the lasting objects and registers a builder with Host for each tool scene name;
/// each builder makes and activates its scene's root. At, Screen and Prefab read Cam and prefabs,
/// which only Kitchen assigns. Before Kitchen, Prefab makes root objects and At or Screen throw on
/// the null camera.
/// </summary>
public static class PrepScene
{
	/// <summary>
	/// Kitchen registers these numbers for the "tray" and "toolHolder" layer names, and 9 for
	/// "tool".
	/// </summary>
	public const int TrayLayer = 10, HolderLayer = 12;
	// The camera looks 30 degrees down at the tool, whose centre is 0.5 in front of it.
	public static readonly Vector3 CamPos = new Vector3(7.3f, 0.6f, -5.45f);
	public static readonly Quaternion CamRot = Quaternion.Euler(30f, 0f, 0f);
	/// <summary>
	/// Worked out: forward turned 30 degrees down is (0, -0.5, 0.866). Half of that is (0, -0.25,
	/// 0.433), so Table is about (7.3, 0.35, -5.017).
	/// </summary>
	public static readonly Vector3 Table = CamPos + CamRot * Vector3.forward * 0.5f;
	public static readonly Color Chocolate = new Color(0.4f, 0.2f, 0.1f, 1f);
	/// <summary>
	/// The index is shared: Moulds[i], the mould's tulIdx and the blueprint name "Chocolate" +
	/// Shapes[i] use the same i, and the bottom tray's slots 1 and 2 are Heart and Star.
	/// </summary>
	public static readonly string[] Shapes = { "Round", "Heart", "Star" };
	/// <summary>
	/// Food fills this and BottomTray reads it, so Food has to run before BottomTray, as it does in
	/// Kitchen.
	/// </summary>
	public static readonly GameObject[] Moulds = new GameObject[3];
	public static Camera Cam;
	/// <summary>
	/// Holds the bottom tray's slot objects; BottomTray assigns it.
	/// </summary>
	public static Transform BottomItems;
	/// <summary>Whether the mould lever's scene starts with its batter container filled.</summary>
	public static bool Batter;
	/// <summary>
	/// Holder for all prefabs, assigned in Kitchen.
	/// </summary>
	static Transform prefabs;
	/// <summary>
	/// Static and never reset, so ids keep rising across every scene built in the process; the
	/// first food gets 1001.
	/// </summary>
	static int ids = 1000;

	/// <summary>
	/// Turns a screen pixel plus a distance along the main camera's view into a world point, e.g.
	/// At(640, 50, 0.4) is 0.4 in front of the camera near the bottom middle of the screen.
	/// </summary>
	public static Vector3 At(float sx, float sy, float depth) { return Cam.ScreenToWorldPoint(new Vector3(sx, sy, depth)); }
	public static Vector2 Screen(Vector3 world) { return Cam.WorldToScreenPoint(world); }
	public static Vector2 Screen(Component c) { return Screen(c.transform.position); }
	/// <summary>
	/// Objects under the UI root are seen by the GUI camera, so their screen points must come from
	/// it.
	/// </summary>
	public static Vector2 GuiScreen(Component c) { return GUICamera.Instance.getCam().WorldToScreenPoint(c.transform.position); }

	public static GameObject Prefab(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		// Without a parent the object goes under the prefabs holder; a parent nests it inside
		// another prefab, as LiquidPrefab and Item do.
		go.transform.SetParent(parent ?? prefabs, false);
		return go;
	}

	/// <summary>A scene object at a world point; a root stays inactive until activated.</summary>
	static GameObject Part(string name, GameObject parent, Vector3 world)
	{
		var go = Boot.Make(name, parent?.transform);
		go.transform.position = world;
		// A root stays inactive until Kitchen or a builder calls Boot.Activate, while a child is
		// active and comes alive with its root.
		go.SetActive(parent != null);
		return go;
	}
	/// <summary>
	/// Places the part at its parent's position; parent must not be null here.
	/// </summary>
	static GameObject Part(string name, GameObject parent) { return Part(name, parent, parent.transform.position); }

	static BoxCollider Box(GameObject go, float x, float y = -1f, float z = -1f, int layer = 0)
	{
		// The layer is always overwritten, with 0 when none is given.
		go.layer = layer;
		// A negative y or z falls back to x: Box(go, 0.02f) is a 0.02 cube, and Box(root, 0.4f,
		// 0.02f, 0.005f) is a flat 0.4-wide slab.
		return Boot.Add<BoxCollider>(go, b => b.size = new Vector3(x, y < 0f ? x : y, z < 0f ? x : z));
	}

	/// <summary>A cube of the given edge around its origin, with normals and bone weights.</summary>
	public static Mesh Cube(float size)
	{
		var verts = new List<Vector3>();
		var tris = new List<int>();
		// One face per axis and sign, six in all. Each adds four corners and two triangles, giving
		// 24 vertices and 36 indices.
		for (int axis = 0; axis < 3; axis++)
			for (int sign = -1; sign <= 1; sign += 2)
			{
				Vector3 n = Vector3.zero, u = Vector3.zero, v = Vector3.zero;
				// u and v span the face, and v's sign follows the face, so the same index order
				// turns the same way relative to every face's normal. Example: axis 0, sign 1
				// gives n (1,0,0), u (0,1,0), v (0,0,1), and the first corner is (1,-1,-1) ×
				// size/2.
				n[axis] = sign; u[(axis + 1) % 3] = 1f; v[(axis + 2) % 3] = sign;
				int b = verts.Count;
				// Corners lie at ±1 on each axis before scaling, so the cube spans -size/2 to
				// size/2.
				foreach (var c in new[] { u * -1f - v, u - v, u + v, v - u }) verts.Add((n + c) * (size / 2f));
				tris.AddRange(new[] { b, b + 2, b + 1, b, b + 3, b + 2 });
			}
		var mesh = new Mesh { name = "Cube", vertices = verts.ToArray(), triangles = tris.ToArray() };
		mesh.RecalculateNormals();
		// Unity needs one bone weight per vertex; these are default entries, one for each of the
		// 24 vertices.
		mesh.boneWeights = new BoneWeight[verts.Count];
		return mesh;
	}

	/// <summary>
	/// No shader, only a name, which lets materials be told apart by name.
	/// </summary>
	static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

	public static EumsikBoksa Blueprint(string name, Color liquid, float size, Action<EumsikBoksa> set = null)
	{
		// Everything gets one value: one cube for display and hull, 1 for every scale, the liquid
		// colour for every cooked colour, and one ProxyTexture named after the blueprint for every
		// texture. set runs last and can override any of them, as Food does with isChocoTul.
		return Host.CreateAsset<EumsikBoksa>(b =>
		{
			b.name = name;
			b.DisplayMesh = b.HullMesh = Cube(size);
			b.Scale = b.ColMeshSCale = b.trayScale = 1f;
			b.LiquidColor = b.LiquidBoiledColor = b.LiquidFryedColor = b.LiquidBakedColor = b.LiquidDeepFryedColor = liquid;
			b.Texture = b.BakedTexture = b.FryedTexture = b.DeepFryedTexture = Host.CreateAsset<ProxyTexture>(p => p.DefaultResTexture = name);
			set?.Invoke(b);
		});
	}

	/// <summary>A food the player left on a tray plate earlier: made on the kitchen table, handed to the plate.</summary>
	public static EumsikGakChae OnPlate(int plate, EumsikBoksa blueprint, Action<EumsikGakChae> set = null)
	{
		var food = new EumsikGakChae(blueprint, ++ids, true);
		// set runs before the table food is made from this instance, so its changes are carried
		// into that food.
		set?.Invoke(food);
		// The food is made at Table with no rotation and given to the chosen plate; one frame then
		// runs before the instance is returned.
		SunbanJojulja.Instance.getPlates()[plate].AddFood(EumsikJojulja.Instance.CreateTableFood(food, null, Table, Quaternion.identity));
		Host.Step();
		return food;
	}

	public static void LiquidOnPlate(int plate, Color color) { SunbanJojulja.Instance.getPlates()[plate].AddTrayLiquid(color); Host.Step(); }

	/// <summary>
	/// Only a source currently playing counts, so a clip that has already finished reads false.
	/// </summary>
	public static bool Played(string clip) { return Host.Live<AudioSource>().Any(a => a.isPlaying && a.clip?.name == clip); }
	/// <summary>
	/// Only looping sources count; gives null when none matches.
	/// </summary>
	public static AudioSource Loop(string clip) { return Host.Live<AudioSource>().FirstOrDefault(a => a.isPlaying && a.loop && a.clip?.name == clip); }

	static Animation Anim(GameObject go, params string[] clips) { return Boot.Animation(go, 0.5f, clips); }

	/// <summary>Builds what stays loaded under the tools, registers the tool scenes, and runs a few frames.</summary>
	public static void Kitchen()
	{
		// The layer names are registered before any object is built.
		Host.layers["tool"] = 9; Host.layers["tray"] = TrayLayer; Host.layers["toolHolder"] = HolderLayer;
		prefabs = Boot.Make("Prefabs").transform;
		// Reset on every Kitchen call, so a test that turns Batter off affects only the Tul scene
		// it builds afterwards.
		Batter = true;
		var roots = new List<GameObject>();
		// Every root is collected for the activation at the end. view turns it to CamRot, so the
		// cameras and both trays face the same way as the main camera.
		GameObject Root(string name, Vector3 at, bool view = false) { var r = Part(name, null, at); if (view) r.transform.rotation = CamRot; roots.Add(r); return r; }

		var camGo = Root("Main Camera", CamPos, true);
		Cam = Boot.Add<Camera>(camGo, c => c.fieldOfView = 23f);
		Boot.Add<GameCamera>(camGo);
		var trayCam = Root("Tray Camera", CamPos, true);
		Boot.Add<Camera>(trayCam, c => c.fieldOfView = 23f);
		Boot.Add<SunbanCamera>(trayCam);
		// The GUI camera sits at x 100, away from the kitchen, and the UI root is one unit in
		// front of it.
		var guiCam = Root("GUI Camera", new Vector3(100f, 0f, 0f));
		Boot.Add<Camera>(guiCam, c => c.nearClipPlane = 0.01f);
		Boot.Add<GUICamera>(guiCam);
		Boot.Add<TouchSystem>(Root("TouchSystem", Vector3.zero), t => t.MainCamera = Cam);
		Boot.Add<LocalDataController>(Root("LocalDataController", Vector3.zero));
		var sound = Root("Sound", Vector3.zero);
		Boot.Add<SoriJojulja>(sound);
		Boot.Add<AlvafenSoriJungsim>(sound, bank =>
		{
			// Each public SoriHyogwa field gets Boot.Sound of its own name. Each SoriBanbok field
			// gets an asset holding one clip named after the field.
			foreach (FieldInfo f in typeof(AlvafenSoriJungsim).GetFields())
				if (f.FieldType == typeof(SoriHyogwa)) f.SetValue(bank, Boot.Sound(f.Name));
				else if (f.FieldType == typeof(SoriBanbok))
					f.SetValue(bank, Host.CreateAsset<SoriBanbok>(s => { s.name = f.Name; s.Clips = new[] { Boot.Clip(f.Name, 1f) }; }));
		});
		var loader = Root("Loader", Vector3.zero);
		// The loader object carries one fading component, which SceneLoader and AlvafenJojulja
		// share. GiguLoader starts on "JuBang".
		var fade = Boot.Add<FadingJojulja>(loader, f => f.FadeTransforms = new Transform[0]);
		Boot.Add<SceneLoader>(loader, s => s.FadingJojulja = fade);
		Boot.Add<AlvafenJojulja>(loader, a => a.FadingJojulja = fade);
		Boot.Add<GiguLoader>(loader, g => g.currentScene = "JuBang");
		Boot.Add<GetAcceleration>(loader);
		// The lip sits 100 below everything else, with a 0.1 inner collider.
		var lip = Root("Lip", new Vector3(0f, -100f, 0f));
		Boot.Add<JuingongLip>(lip, l => l.InnerCollider = Box(lip, 0.1f));
		var cut = Prefab("CutParticle");
		Boot.Add<ParticleSystem>(cut);
		Boot.Add<ParticleHub>(Root("ParticleHub", Vector3.zero), h => h.domaCutparticle = Boot.Add<ParticleEffect>(cut));

		// Gui is built first because Tray and BottomTray read its button colliders. Food comes
		// before BottomTray because it fills Moulds.
		var gui = Gui(Root("UI", new Vector3(100f, 0f, 1f)));
		Food(Root("EumsikJojulja", Vector3.zero));
		// The serving tray sits at screen (640, 50), 0.4 deep; the bottom tray at (640, 60), 0.42
		// deep, slightly behind it.
		Tray(Root("Tray", At(640f, 50f, 0.4f), true), gui);
		BottomTray(Root("BottomTray", At(640f, 60f, 0.42f), true), gui);
		// Roots come alive only once every component has its fields set.
		foreach (var r in roots) Boot.Activate(r);

		Host.RegisterScene("Jungsugi", Purifier);
		Host.RegisterScene("Jewsergi", Juicer);
		Host.RegisterScene("Tul", MouldLever);
		Host.RegisterScene("Doma", CuttingBoard);
		Host.RegisterScene("Mildae", RollingPin);
		Host.RegisterScene("Molding", Moulding);
		Host.RegisterScene("Refriger", Chiller);
		// Three frames run first; currentScene is set after them, so Jubang is its value when a
		// test starts.
		Host.Step(3);
		SceneLoader.Instance.currentScene = SceneLoader.SceneList.Jubang;
	}

	static GuiJojulja Gui(GameObject ui)
	{
		GameObject Button(string name, float x, bool active)
		{
			// Buttons line up at y 0.15 and z 1, offset in x from the UI root's x of 100.
			var b = Part(name, ui, new Vector3(100f + x, 0.15f, 1f));
			b.SetActive(active);
			// Children are made in the order trayP, trayOn, trayOff, which is the GetChild 0, 1, 2
			// order the button components below read.
			Anim(Part("trayP", b), "buttonAnim");
			Part("trayOn", b);
			Boot.Add<SpriteRenderer>(Part("trayOff", b));
			Box(b, 0.05f);
			return b;
		}
		// The tray and back buttons start hidden; only the bottom button is shown.
		var tray = Button("TrayButton", 0.2f, false);
		var t1 = tray.transform;
		Boot.Add<TrayButton>(tray, t => { t.col = tray.GetComponent<Collider>(); t.trayP = t1.GetChild(0); t.trayOn = t1.GetChild(1); t.trayOff = t1.GetChild(2); });
		var back = Button("BackButton", -0.2f, false);
		Boot.Add<BackButton>(back, t => t.trayP = back.transform.GetChild(0));
		var bottom = Button("TrayBottomButton", 0f, true);
		var t2 = bottom.transform;
		Boot.Add<TrayBottomButton>(bottom, t => { t.col = bottom.GetComponent<Collider>(); t.trayP = t2.GetChild(0); t.trayOn = t2.GetChild(1); t.trayOff = t2.GetChild(2); });
		var lockBtn = Prefab("LockButton");
		Box(lockBtn, 0.01f);
		Boot.Add<PlayLockBtn>(lockBtn);
		var shop = Part("Shop", ui);
		// Part leaves children active, so the shop is switched off here.
		shop.SetActive(false);
		return Boot.Add<GuiJojulja>(ui, g =>
		{
			g.trayRootButton = tray; g.backButton = back; g.trayBottomButton = bottom;
			g.lockButton = lockBtn; g.shakerPrefab = Prefab("ShakerHint"); g.shop = shop;
		});
	}

	/// <summary>A mould of a shape: its filling (hidden until poured) holds a joint and the skinned chocolate.</summary>
	static GameObject Mould(GameObject go, int shape)
	{
		// The collider sits on the mould itself; the filling stays hidden until it is switched on.
		Box(go, 0.02f);
		var filling = new GameObject("Filling");
		filling.transform.SetParent(go.transform, false);
		filling.SetActive(false);
		var joint = new GameObject("Joint");
		joint.transform.SetParent(filling.transform, false);
		Boot.Add<SkinnedMeshRenderer>(new GameObject("Chocolate")).transform.SetParent(filling.transform, false);
		// The upper joint list holds the single joint, and startCv rises from 0 to 10 over 0 to 1.
		Boot.Add<BbangTul>(filling, b => { b.upperJoints = new List<GameObject> { joint }; b.startCv = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 10f)); });
		// Example: shape 1 gives a blueprint named "ChocolateHeart", sized 0.002.
		Boot.Add<Tul>(go, t => { t.tulIdx = shape; t.chocoInstance = Blueprint("Chocolate" + Shapes[shape], Chocolate, 0.002f); });
		return go;
	}

	static GameObject LiquidPrefab(string name)
	{
		// A 0.005 collider, a mesh child and the liquid and drag components; RollingPin and
		// Moulding give the result to their GiguJojulja as its liquid.
		var liquid = Prefab(name);
		Box(liquid, 0.005f);
		Boot.Add<MeshRenderer>(Prefab(name + "Mesh", liquid.transform));
		Boot.Add<LiquidFoodGameObject>(liquid);
		Boot.Add<LiquidDrag>(liquid);
		return liquid;
	}

	static void Food(GameObject root)
	{
		var food = Prefab("Food");
		Boot.Add<MeshCollider>(food); Boot.Add<Rigidbody>(food); Boot.Add<EumsikMulchae>(food); Boot.Add<EumsikKkulGi>(food);
		// Fills Moulds in Shapes order, which BottomTray then reads.
		for (int i = 0; i < Shapes.Length; i++) Moulds[i] = Mould(Prefab(Shapes[i] + "Mould"), i);
		Boot.Add<EumsikJojulja>(root, e =>
		{
			// Every public Material field of EumsikJojulja gets its own material named after the
			// field.
			foreach (FieldInfo f in typeof(EumsikJojulja).GetFields())
				if (f.FieldType == typeof(Material)) f.SetValue(e, Mat(f.Name));
			e.FoodPrefab = food;
			e.defaultMixtureTex = new Texture2D(1, 1) { name = "Mixture" };
			e.tulPrint = Blueprint("ChocolateTray", Chocolate, 0.006f, b => b.isChocoTul = true);
			// tulIdx, tulFilled and tulMat each hold six entries, matched by index; tultray holds
			// the three moulds.
			e.tulIdx = new List<int> { 0, 0, 0, 0, 0, 0 };
			e.tulFilled = new List<bool> { false, false, false, false, false, false };
			e.tulMat = Enumerable.Range(0, 6).Select(i => Mat("Slot" + i)).ToList();
			e.tultray = Moulds.ToList();
			e.TrayFoodScale = e.JubangTableFoodScale = 1f;
		});
	}

	static void Tray(GameObject root, GuiJojulja gui)
	{
		var shelf = Part("TrayShelf", root);
		GameObject P(string name) { return Part(name, shelf); }
		GameObject Item(string name, params Type[] parts)
		{
			var go = Prefab(name);
			Box(go, 0.02f);
			// Only the mould tray food gets a "Trays" child.
			if (name == "TrayTulFood") Prefab("Trays", go.transform);
			foreach (var t in parts) go.AddComponent(t);
			return go;
		}
		var plate = Item("Plate", typeof(SunbanJubsi));
		var trayFood = Item("TrayFood", typeof(MeshFilter), typeof(SunbanEumsik));
		var tulFood = Item("TrayTulFood", typeof(SunbanEumsik));
		var trayLiquid = Item("TrayLiquidFood", typeof(MeshFilter), typeof(TrayLiquidFood));
		var liquidMesh = Prefab("TrayLiquid");
		Boot.Add<MeshFilter>(liquidMesh, m => m.sharedMesh = Cube(0.02f));
		// The tray's own collider is a flat slab, 0.4 wide.
		var collider = Box(root, 0.4f, 0.02f, 0.005f);
		Boot.Add<SunbanJojulja>(root, s =>
		{
			// The plate holder sits at screen (400, 50), left of the tray's centre, at the tray's
			// depth.
			s.TrayShelf = shelf.transform; s.TrayShelfGeo = P("TrayShelfGeo").transform; s.PlateHolder = Part("PlateHolder", shelf, At(400f, 50f, 0.4f)).transform;
			s.TrayStuffHolder = P("TrayStuffHolder").transform; s.TrayItem = P("TrayItem").transform; s.TrayItem43 = P("TrayItem43").transform;
			s.TrayCollider = collider; s.TrayButtonCollider = gui.trayRootButton.GetComponent<Collider>();
			s.PlatePrefab = plate; s.TrayFoodPrefab = trayFood; s.TrayTulFoodPrefab = tulFood; s.TrayLiquidFoodPrefab = trayLiquid;
			// TrayLiquid and TrayMixtureMesh share one prefab.
			s.TrayLiquid = s.TrayMixtureMesh = liquidMesh; s.TrayLayer = TrayLayer; s.camScrollY = 0f; s.depthLen = 0.4f;
		});
	}

	/// <summary>The bottom tray of mould shapes: a heart, and a star locked until bought.</summary>
	static void BottomTray(GameObject root, GuiJojulja gui)
	{
		var shelf = Part("TrayShelf", root);
		Transform P(string name) { return Part(name, shelf).transform; }
		BottomItems = P("TulItems");
		// Slot i sits at screen x 480 + 160i: 640 for the heart, 800 for the star, both at y 60
		// and 0.42 deep.
		for (int i = 1; i <= 2; i++)
		{
			var item = Part(Shapes[i] + "Item", Part("Slot" + i, BottomItems.gameObject, At(480f + 160f * i, 60f, 0.42f)));
			Box(item, 0.02f);
			// A C# for loop shares one variable across iterations, so the lambda reads this copy
			// and sees this iteration's shape.
			int shape = i;
			// Only the star, shape 2, is marked as an extra item.
			Boot.Add<BottomTrayItem>(item, b => { b.Tul = Moulds[shape]; b.isExItem = shape == 2; });
		}
		var collider = Box(root, 0.4f, 0.03f, 0.005f);
		Boot.Add<BottomSunbanJojulja>(root, b =>
		{
			b.TrayShelf = shelf.transform; b.TrayShelfGeo = P("TrayShelfGeo"); b.PlateHolder = P("PlateHolder");
			b.TrayItem = P("TrayItem"); b.TrayItem43 = P("TrayItem43"); b.MildaeTrayItem = P("MildaeTrayItem"); b.MildaeTrayItem43 = P("MildaeTrayItem43");
			b.tulItems = BottomItems.gameObject; b.pippingItems = P("PippingItems").gameObject;
			b.TrayCollider = collider; b.TrayButtonCollider = gui.trayBottomButton.GetComponent<Collider>(); b.camScrollY = 0f; b.depthLen = 0.42f;
		});
	}

	/// <summary>A tool scene's root with its GiguJojulja: the tool's centre at Table, food spawning just above it.</summary>
	static GameObject Tool(string name, Action<GiguJojulja> set = null)
	{
		var root = Boot.Make(name);
		var tool = Part("Tool", root, Table);
		var spawn = Part("SpawnPos", root, Table + new Vector3(0f, 0.02f, 0f));
		Boot.Add<GiguJojulja>(root, g =>
		{
			// GroundDepth 0.5 matches Table's distance from the camera, and toolRadius is 0.2.
			g.tool = g.toolGigu = tool.transform; g.spawnPos = spawn.transform; g.GroundDepth = 0.5f; g.toolRadius = 0.2f;
			set?.Invoke(g);
		});
		return root;
	}

	/// <summary>A lever or button: a fixed collider with the moving part under it.</summary>
	static GameObject Handle(GameObject root, string name, Vector3 at, out Collider collider)
	{
		// The collider stays on the fixed base; the moving part is a child placed at the same
		// point, returned with the collider.
		var handleBase = Part(name + "Base", root, at);
		collider = Box(handleBase, 0.03f);
		return Part(name, handleBase);
	}

	/// <summary>A cup in its holder with the water that fills it (a skinned mesh with a top bone).</summary>
	static JewsergiCup Cup(GameObject root, Vector3 at)
	{
		// The holder and the cup both sit at at.
		var cup = Part("Cup", Part("CupHolder", root, at));
		var water = Part("CupWater", cup);
		// The water's top bone sits 0.02 above the cup.
		var top = Part("TopBone", water, at + new Vector3(0f, 0.02f, 0f));
		Box(cup, 0.03f);
		Boot.Add<SkinnedMeshRenderer>(water, r => r.sharedMesh = Cube(0.02f));
		var js = Boot.Add<JewsergiCup>(cup);
		// Cup and water point at each other; js.cw is set only after CupWater has been added.
		js.cw = Boot.Add<CupWater>(water, c => { c.topBone = top.transform; c.jsCup = js; });
		return js;
	}

	static void Purifier()
	{
		var root = Tool("Jungsugi");
		var cup = Cup(root, Table);
		var stream = Part("Stream", root, Table + new Vector3(0f, 0.06f, 0f));
		var bone = Part("BottomBone", stream);
		// The button sits at screen (900, 400), 0.5 deep.
		var button = Handle(root, "Button", At(900f, 400f, 0.5f), out Collider col);
		var js = Boot.Add<JungLiquidStream>(stream, s => { s.streamParticle = Boot.Add<ParticleSystem>(stream); s.BottomBone = bone.transform; });
		Boot.Add<JungsugiJojulja>(root, j => { j.ButtonCollider = col; j.Button = button.transform; j.liquidStream = js; j.cW = cup.cw; j.jewsergiCup = cup; });
		Boot.Activate(root);
	}

	static void Juicer()
	{
		var root = Tool("Jewsergi");
		// The cup sits 0.06 right of the tool's centre, and the stream hangs 0.06 above that spot.
		var cup = Cup(root, Table + new Vector3(0.06f, 0f, 0f));
		var machine = Part("Machine", root, Table + new Vector3(0f, 0.04f, 0f));
		var top = Part("Top", machine, Table + new Vector3(0f, 0.08f, 0f));
		var button = Handle(root, "Button", At(1050f, 550f, 0.5f), out Collider col);
		var stream = Part("Stream", root, Table + new Vector3(0.06f, 0.06f, 0f));
		var bone = Part("BottomBone", stream);
		var streamMesh = Part("StreamMesh", stream);
		Boot.Add<SkinnedMeshRenderer>(streamMesh, r => r.sharedMesh = Cube(0.01f));
		var ls = Boot.Add<LiquidStream>(stream, s => { s.streamParticle = Boot.Add<ParticleSystem>(stream); s.BottomBone = bone.transform; s.meshTr = streamMesh.transform; });
		Boot.Add<JewsergiJojulja>(root, j =>
		{
			j.MixLimit = Part("MixLimit", machine).transform; j.JuiceMachineShakePart = machine.transform; j.JuiceMachineTopShakePart = top.transform;
			// The lid gets both the open and the close clip.
			j.ButtonTransform = button.transform; j.ButtonCollider = col; j.LidAnimator = Anim(Part("Lid", top), "JewsergiOpen", "JewsergiClose");
			j.colTransform = Part("ColBone", machine).transform; j.liquidStream = ls; j.cW = cup.cw; j.jsCup = cup; j.ShakeParticle = Boot.Add<ParticleSystem>(machine);
		});
		Boot.Activate(root);
	}

	static void MouldLever()
	{
		var root = Tool("Tul", g => g.isBackBtnLimit = true);
		var bowl = Part("ZubGi", root, Table + new Vector3(0f, 0.05f, 0f));
		var mixture = Part("Mixture", bowl);
		Boot.Add<MeshRenderer>(mixture);
		var lever = Handle(root, "Lever", At(950f, 450f, 0.5f), out Collider col);
		var mould = Prefab("Mould");
		Box(mould, 0.02f);
		Boot.Add<Tul>(mould);
		Boot.Add<TulController>(root, t =>
		{
			// The mould item holder sits 0.08 left of the tool's centre.
			t.TulItemHolder = Part("TulItemHolder", root, Table + new Vector3(-0.08f, 0f, 0f)); t.Button = lever; t.ButtonCollider = col;
			// Batter is read while the scene is built, so it has to be set before "Tul" is loaded.
			t.zubGiRotation = Part("ZubGiRotation", bowl); t.zubGiMixture = Boot.Add<ZubGiMixture>(mixture, z => z.isFilled = Batter);
			t.tulFinishPos = Part("TulFinishPos", root, Table + new Vector3(0f, 0f, 0.05f)); t.tulObj = mould; t.tulUpGroup = Part("TulUpGroup", bowl);
		});
		Boot.Activate(root);
	}

	static void CuttingBoard()
	{
		var root = Tool("Doma");
		var line = Part("CuttingLine", root, Table);
		Boot.Add<LineRenderer>(line);
		Boot.Add<CuttingLine>(line);
		// The board and the limit particle both sit at the tool's centre.
		Boot.Add<CalJojulja>(root, c => { c.domaTransform = Part("Doma", root, Table).transform; c.limitParticle = Boot.Add<ParticleSystem>(Part("Limit", root, Table)); });
		Boot.Activate(root);
	}

	static void RollingPin()
	{
		// The dough is made before Tool, so the GiguJojulja can take it as its liquid.
		var dough = LiquidPrefab("Dough");
		Boot.Add<Animator>(dough);
		var root = Tool("Mildae", g => g.liquid = dough);
		var pin = Part("Pin", root, Table + new Vector3(0.05f, 0.03f, 0f));
		Box(pin, 0.02f);
		// The stick starts at the pin and goes out to 0.12 right of the tool's centre.
		var stick = Boot.Add<MildaeStickController>(pin, s => { s.stickInit = Part("StickInit", root, pin.transform.position).transform; s.stickOut = Part("StickOut", root, Table + new Vector3(0.12f, 0.03f, 0f)).transform; });
		var lever = Handle(root, "JjikgaeStick", At(1000f, 600f, 0.5f), out Collider col);
		Boot.Add<MilDaeController>(root, m =>
		{
			m.TulItemHolder = Part("TulItemHolder", root, Table); m.stick = stick; m.JjikgaeStick = lever; m.rotateCenter = Part("RotateCenter", lever); m.rotCollider = col;
			m.jjikgaeBread = Blueprint("MildaeBread", new Color(0.9f, 0.7f, 0.4f, 1f), 0.02f);
		});
		Boot.Activate(root);
	}

	static void Moulding()
	{
		// The melted chocolate prefab becomes this scene's liquid.
		var root = Tool("Molding", g => g.liquid = LiquidPrefab("MeltedChocolate"));
		var tray = Part("MouldTray", Part("Rail", root, Table));
		Box(tray, 0.08f, 0.01f);
		var holders = new Transform[6];
		for (int i = 0; i < 6; i++)
		{
			// x is -0.015 for even i and +0.015 for odd i; z steps down by 0.025 per pair through
			// integer division. Holder A is at (-0.015, 0.006, 0.025), D at (0.015, 0.006, 0), F
			// at (0.015, 0.006, -0.025).
			var holder = Part("Holder" + "ABCDEF"[i], tray, Table + new Vector3(i % 2 * 0.03f - 0.015f, 0.006f, 0.025f - i / 2 * 0.025f));
			// Holder colliders are thin, 0.02 × 0.002 × 0.02, on HolderLayer.
			Box(holder, 0.02f, 0.002f, 0.02f, HolderLayer);
			// Every holder carries a Round mould, shape 0.
			Mould(Part("RoundMould", holder), 0);
			holders[i] = holder.transform;
		}
		var lever = Handle(root, "Lever", At(1050f, 600f, 0.5f), out Collider col);
		var bowl = Part("Bowl", root, Table + new Vector3(0f, 0.08f, 0.05f));
		Boot.Add<SkinnedMeshRenderer>(bowl);
		GameObject Stream(string name) { var s = Part(name, bowl); Boot.Add<MeshRenderer>(s); return s; }
		var mainTul = Boot.Add<MoldingMainTul>(tray, m =>
		{
			m.holderA = holders[0]; m.holderB = holders[1]; m.holderC = holders[2]; m.holderD = holders[3]; m.holderE = holders[4]; m.holderF = holders[5];
		});
		Boot.Add<MoldingJojulja>(root, m =>
		{
			m.joyStick = lever; m.joyStickHeader = Part("LeverHeader", lever); m.JoyStickCollider = m.ButtonCollider = col;
			// Both rays use the bowl's transform.
			m.zubGiMixture = Boot.Add<ZubGiMixture>(bowl); m.mainTul = mainTul; m.rayA = m.rayB = bowl.transform; m.fLqdA = Stream("StreamA"); m.fLqdB = Stream("StreamB");
		});
		Boot.Activate(root);
	}

	static void Chiller()
	{
		var root = Tool("Refriger");
		var door = Part("Door", root, At(250f, 500f, 0.5f));
		var lever = Handle(root, "Lever", At(1050f, 350f, 0.5f), out Collider col);
		var glass = Part("Glass", root, Table);
		Boot.Add<MeshRenderer>(glass);
		GameObject Hand(string name) { var h = Prefab(name); Boot.Add<MeshRenderer>(h); return h; }
		Boot.Add<RefrigerController>(root, r =>
		{
			// The door's 0.04 collider is the one given as CloseCollider.
			r.joyStick = lever; r.joyStickHeader = Part("LeverHeader", lever); r.JoyStickCollider = col; r.CloseCollider = Box(door, 0.04f);
			// The thermometer sits at screen (1100, 600), 0.5 deep.
			r.theroeometer = Part("Thermometer", Part("ThermometerBase", root, At(1100f, 600f, 0.5f))); r.refrigerGlass = glass;
			r.leftHand = Hand("LeftHand"); r.rightHand = Hand("RightHand");
		});
		Boot.Activate(root);
	}
}
