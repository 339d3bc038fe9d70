// The host's part for issue 9: the kitchen and UI scene the tool stations open over (cameras, touch, sound, food,
// the serving tray and the bottom tray), and the six tool scenes as GiguLoader loads them. Scenes are not written:
// objects are made inactive, given the project's components and the fields a scene sets, then activated.
// Prefabs sit active under an inactive holder, so only their Instantiate'd copies live.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Issue9Scene
{
	public const int ToolLayer = 9, TrayLayer = 10, HolderLayer = 12;
	// The camera looks 30 degrees down at the tool; the tool's centre is 0.5 in front of it.
	public static readonly Vector3 CamPos = new Vector3(7.3f, 0.6f, -5.45f);
	public static readonly Quaternion CamRot = Quaternion.Euler(30f, 0f, 0f);
	public static readonly Vector3 Table = CamPos + CamRot * Vector3.forward * 0.5f;

	public static Camera Cam;
	static Transform prefabs;
	static int ids = 1000;

	// ---- helpers ----

	/// <summary>A world point under a screen point at a depth along the main camera's view.</summary>
	public static Vector3 At(float sx, float sy, float depth) { return Cam.ScreenToWorldPoint(new Vector3(sx, sy, depth)); }
	public static Vector2 Screen(Vector3 world) { return Cam.WorldToScreenPoint(world); }
	public static Vector2 Screen(Component c) { return Cam.WorldToScreenPoint(c.transform.position); }

	/// <summary>A prefab: active itself, under the inactive holder, so nothing of it runs until it is copied.</summary>
	public static GameObject Prefab(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent ?? prefabs, false);
		return go;
	}

	/// <summary>An object of a scene: inactive until its root is activated.</summary>
	public static GameObject Part(string name, Transform parent, Vector3 world)
	{
		var go = Boot.Make(name, parent);
		go.transform.position = world;
		go.SetActive(parent != null);
		return go;
	}

	public static BoxCollider Box(GameObject go, float size, int layer = 0)
	{
		go.layer = layer;
		return Boot.Add<BoxCollider>(go, b => b.size = Vector3.one * size);
	}

	/// <summary>A cube of the given edge centred on its origin, with normals and (for skinned use) bone weights.</summary>
	public static Mesh Cube(float size)
	{
		float h = size / 2f;
		Vector3[] c = { new Vector3(-h, -h, -h), new Vector3(h, -h, -h), new Vector3(h, h, -h), new Vector3(-h, h, -h),
			new Vector3(-h, -h, h), new Vector3(h, -h, h), new Vector3(h, h, h), new Vector3(-h, h, h) };
		int[][] faces = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 3, 7, 6, 2 }, new[] { 0, 4, 7, 3 }, new[] { 1, 2, 6, 5 } };
		var verts = new Vector3[24];
		var tris = new int[36];
		for (int f = 0; f < 6; f++)
		{
			for (int k = 0; k < 4; k++) verts[f * 4 + k] = c[faces[f][k]];
			int[] q = { 0, 1, 2, 0, 2, 3 };
			for (int k = 0; k < 6; k++) tris[f * 6 + k] = f * 4 + q[k];
		}
		var mesh = new Mesh { name = "Cube" };
		mesh.vertices = verts;
		mesh.triangles = tris;
		mesh.RecalculateNormals();
		mesh.boneWeights = new BoneWeight[24];
		return mesh;
	}

	public static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

	public static EumsikBoksa Blueprint(string name, Color liquid, float size, Action<EumsikBoksa> set = null)
	{
		return Host.CreateAsset<EumsikBoksa>(b =>
		{
			b.name = name;
			b.DisplayMesh = b.HullMesh = Cube(size);
			b.Scale = b.ColMeshSCale = b.trayScale = 1f;
			b.SikdangColMeshScale = Vector3.one;
			b.LiquidColor = b.LiquidBoiledColor = b.LiquidFryedColor = b.LiquidBakedColor = b.LiquidDeepFryedColor = liquid;
			b.Texture = b.BakedTexture = b.FryedTexture = b.DeepFryedTexture = Host.CreateAsset<ProxyTexture>(p => p.DefaultResTexture = name);
			set?.Invoke(b);
		});
	}

	/// <summary>A food the player left on a tray plate earlier, as the kitchen table hands it to the plate.</summary>
	public static EumsikGakChae OnPlate(int plate, EumsikBoksa blueprint, Action<EumsikGakChae> set = null)
	{
		var food = new EumsikGakChae(blueprint, ++ids, true);
		set?.Invoke(food);
		EumsikMulchae fgo = EumsikJojulja.Instance.CreateTableFood(food, null, Table, Quaternion.identity);
		SunbanJojulja.Instance.getPlates()[plate].AddFood(fgo);
		Host.Step();
		return food;
	}

	/// <summary>A drink or batter the player left on a tray plate.</summary>
	public static LiquidFoodInstance LiquidOnPlate(int plate, Color color)
	{
		TrayLiquidFood tl = SunbanJojulja.Instance.getPlates()[plate].AddTrayLiquid(color);
		Host.Step();
		return tl.Instance;
	}

	public static bool Played(string clip)
	{
		return Host.Live<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
	}

	public static AudioSource Loop(string clip)
	{
		return Host.Live<AudioSource>().FirstOrDefault(a => a.isPlaying && a.loop && a.clip != null && a.clip.name == clip);
	}

	static Animation Anim(GameObject go, params string[] clips)
	{
		var a = Boot.Add<Animation>(go);
		foreach (string c in clips) a.AddClip(new AnimationClip { name = c, length = 0.5f }, c);
		return a;
	}

	// ---- the kitchen and UI ----

	/// <summary>Builds what stays loaded under the tool scenes, registers the tool scenes, and runs a frame.</summary>
	public static void Kitchen()
	{
		Host.layers["tool"] = ToolLayer;
		Host.layers["tray"] = TrayLayer;
		Host.layers["toolHolder"] = HolderLayer;
		prefabs = Boot.Make("Prefabs").transform;

		var camGo = Part("Main Camera", null, CamPos);
		camGo.transform.rotation = CamRot;
		Cam = Boot.Add<Camera>(camGo, c => c.fieldOfView = 23f);
		Boot.Add<GameCamera>(camGo);
		var trayCam = Part("Tray Camera", null, CamPos);
		trayCam.transform.rotation = CamRot;
		Boot.Add<Camera>(trayCam, c => c.fieldOfView = 23f);
		Boot.Add<SunbanCamera>(trayCam);
		var guiCam = Part("GUI Camera", null, new Vector3(100f, 0f, 0f));
		Boot.Add<Camera>(guiCam, c => c.nearClipPlane = 0.01f);
		Boot.Add<GUICamera>(guiCam);
		var touch = Part("TouchSystem", null, Vector3.zero);
		Boot.Add<TouchSystem>(touch, t => t.MainCamera = Cam);

		var data = Part("LocalDataController", null, Vector3.zero);
		Boot.Add<LocalDataController>(data);
		var sound = Part("Sound", null, Vector3.zero);
		Boot.Add<SoriJojulja>(sound);
		Boot.Add<AlvafenSoriJungsim>(sound, bank =>
		{
			foreach (FieldInfo f in typeof(AlvafenSoriJungsim).GetFields())
				if (f.FieldType == typeof(SoriHyogwa)) f.SetValue(bank, Boot.Sound(f.Name));
				else if (f.FieldType == typeof(SoriBanbok))
					f.SetValue(bank, Host.CreateAsset<SoriBanbok>(s => { s.name = f.Name; s.Clips = new[] { Boot.Clip(f.Name, 1f) }; }));
		});

		var loader = Part("Loader", null, Vector3.zero);
		var fade = Boot.Add<FadingJojulja>(loader, f => f.FadeTransforms = new Transform[0]);
		Boot.Add<SceneLoader>(loader, s => s.FadingJojulja = fade);
		Boot.Add<AlvafenJojulja>(loader, a => a.FadingJojulja = fade);
		Boot.Add<GiguLoader>(loader, g => g.currentScene = "JuBang");
		Boot.Add<GetAcceleration>(loader);
		var lip = Part("Lip", null, new Vector3(0f, -100f, 0f));
		Boot.Add<JuingongLip>(lip, l => l.InnerCollider = Box(lip, 0.1f));

		var hub = Part("ParticleHub", null, Vector3.zero);
		var cut = Prefab("CutParticle");
		Boot.Add<ParticleSystem>(cut);
		var cutEffect = Boot.Add<ParticleEffect>(cut);
		Boot.Add<ParticleHub>(hub, h => h.domaCutparticle = cutEffect);

		Gui();
		Food();
		Tray();
		BottomTray();

		foreach (GameObject root in new[] { camGo, trayCam, guiCam, touch, data, sound, loader, lip, hub })
			Boot.Activate(root);
		Activate<GuiJojulja>(); Activate<EumsikJojulja>(); Activate<SunbanJojulja>(); Activate<BottomSunbanJojulja>();

		Host.RegisterScene("Jungsugi", Purifier);
		Host.RegisterScene("Jewsergi", Juicer);
		Host.RegisterScene("Tul", MouldLever);
		Host.RegisterScene("Doma", CuttingBoard);
		Host.RegisterScene("Mildae", RollingPin);
		Host.RegisterScene("Molding", Moulding);
		Host.RegisterScene("Refriger", Chiller);
		Batter = true;
		Host.Step(3);
		SceneLoader.Instance.currentScene = SceneLoader.SceneList.Jubang;
	}

	static void Activate<T>() where T : Component { Boot.Activate(pending[typeof(T)]); }
	static readonly System.Collections.Generic.Dictionary<Type, GameObject> pending = new System.Collections.Generic.Dictionary<Type, GameObject>();

	static void Gui()
	{
		var ui = Part("UI", null, new Vector3(100f, 0f, 1f));
		pending[typeof(GuiJojulja)] = ui;
		GameObject Button<T>(string name, float x) where T : Component
		{
			var b = Part(name, ui.transform, new Vector3(100f + x, 0.15f, 1f));
			b.SetActive(false);
			var p = Part("trayP", b.transform, b.transform.position);
			Anim(p, "buttonAnim");
			var on = Part("trayOn", b.transform, b.transform.position);
			var off = Part("trayOff", b.transform, b.transform.position);
			Boot.Add<SpriteRenderer>(off);
			Box(b, 0.05f);
			return b;
		}
		var tray = Button<TrayButton>("TrayButton", 0.2f);
		Boot.Add<TrayButton>(tray, t => { t.col = tray.GetComponent<Collider>(); t.trayP = tray.transform.GetChild(0); t.trayOn = tray.transform.GetChild(1); t.trayOff = tray.transform.GetChild(2); });
		var back = Button<BackButton>("BackButton", -0.2f);
		Boot.Add<BackButton>(back, t => t.trayP = back.transform.GetChild(0));
		var bottom = Button<TrayBottomButton>("TrayBottomButton", 0f);
		bottom.SetActive(true);
		Boot.Add<TrayBottomButton>(bottom, t => { t.col = bottom.GetComponent<Collider>(); t.trayP = bottom.transform.GetChild(0); t.trayOn = bottom.transform.GetChild(1); t.trayOff = bottom.transform.GetChild(2); });
		var lockBtn = Prefab("LockButton");
		Box(lockBtn, 0.01f);
		Boot.Add<PlayLockBtn>(lockBtn);
		var shop = Part("Shop", ui.transform, ui.transform.position);
		shop.SetActive(false);
		Boot.Add<GuiJojulja>(ui, g =>
		{
			g.trayRootButton = tray; g.backButton = back; g.trayBottomButton = bottom;
			g.lockButton = lockBtn; g.shakerPrefab = Prefab("ShakerHint"); g.shop = shop;
		});
	}

	public static GameObject FoodPrefab;
	public static readonly string[] Shapes = { "Round", "Heart", "Star" };
	public static readonly GameObject[] Moulds = new GameObject[3];

	/// <summary>A mould of a shape: its filling (hidden until poured) with a joint and the skinned chocolate.</summary>
	static GameObject Mould(GameObject go, int shape)
	{
		Box(go, 0.02f);
		var filling = new GameObject("Filling");
		filling.transform.SetParent(go.transform, false);
		filling.SetActive(false);
		var joint = new GameObject("Joint");
		joint.transform.SetParent(filling.transform, false);
		var mesh = new GameObject("Chocolate");
		mesh.transform.SetParent(filling.transform, false);
		Boot.Add<SkinnedMeshRenderer>(mesh);
		Boot.Add<BbangTul>(filling, b => { b.upperJoints = new System.Collections.Generic.List<GameObject> { joint }; b.startCv = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 10f)); });
		Boot.Add<Tul>(go, t => { t.tulIdx = shape; t.chocoInstance = Blueprint("Chocolate" + Shapes[shape], new Color(0.4f, 0.2f, 0.1f, 1f), 0.002f); });
		return go;
	}

	/// <summary>The liquid prefab a tool spawns for a liquid from the tray.</summary>
	static GameObject LiquidPrefab(string name)
	{
		var liquid = Prefab(name);
		Box(liquid, 0.005f);
		Boot.Add<MeshRenderer>(Prefab(name + "Mesh", liquid.transform));
		Boot.Add<LiquidFoodGameObject>(liquid);
		Boot.Add<LiquidDrag>(liquid);
		return liquid;
	}

	public static Vector2 GuiScreen(Component c) { return GUICamera.Instance.getCam().WorldToScreenPoint(c.transform.position); }

	static void Food()
	{
		var root = Part("EumsikJojulja", null, Vector3.zero);
		pending[typeof(EumsikJojulja)] = root;
		FoodPrefab = Prefab("Food");
		for (int i = 0; i < Shapes.Length; i++) Moulds[i] = Mould(Prefab(Shapes[i] + "Mould"), i);
		Boot.Add<MeshCollider>(FoodPrefab);
		Boot.Add<Rigidbody>(FoodPrefab);
		Boot.Add<EumsikMulchae>(FoodPrefab);
		Boot.Add<EumsikKkulGi>(FoodPrefab);
		Boot.Add<EumsikJojulja>(root, e =>
		{
			foreach (FieldInfo f in typeof(EumsikJojulja).GetFields())
				if (f.FieldType == typeof(Material)) f.SetValue(e, Mat(f.Name));
			e.FoodPrefab = FoodPrefab;
			e.defaultMixtureTex = new Texture2D(1, 1) { name = "Mixture" };
			e.tulPrint = Blueprint("ChocolateTray", new Color(0.4f, 0.2f, 0.1f, 1f), 0.006f, b => b.isChocoTul = true);
			e.tulIdx = new System.Collections.Generic.List<int> { 0, 0, 0, 0, 0, 0 };
			e.tulFilled = new System.Collections.Generic.List<bool> { false, false, false, false, false, false };
			e.tulMat = Enumerable.Range(0, 6).Select(i => Mat("Slot" + i)).ToList();
			e.tultray = Moulds.ToList();
			e.TrayFoodScale = e.JubangTableFoodScale = 1f;
		});
	}

	static void Tray()
	{
		var root = Part("Tray", null, At(640f, 50f, 0.4f));
		root.transform.rotation = CamRot;
		pending[typeof(SunbanJojulja)] = root;
		var shelf = Part("TrayShelf", root.transform, root.transform.position);
		var geo = Part("TrayShelfGeo", shelf.transform, root.transform.position);
		var holder = Part("PlateHolder", shelf.transform, At(400f, 50f, 0.4f));
		var stuff = Part("TrayStuffHolder", shelf.transform, root.transform.position);
		var item = Part("TrayItem", shelf.transform, root.transform.position);
		var item43 = Part("TrayItem43", shelf.transform, root.transform.position);
		var plate = Prefab("Plate");
		Box(plate, 0.03f);
		Boot.Add<SunbanJubsi>(plate);
		var trayFood = Prefab("TrayFood");
		Box(trayFood, 0.02f);
		Boot.Add<MeshFilter>(trayFood);
		Boot.Add<SunbanEumsik>(trayFood);
		var tulFood = Prefab("TrayTulFood");
		Box(tulFood, 0.02f);
		Prefab("Trays", tulFood.transform);
		Boot.Add<SunbanEumsik>(tulFood);
		var trayLiquid = Prefab("TrayLiquidFood");
		Box(trayLiquid, 0.02f);
		Boot.Add<MeshFilter>(trayLiquid);
		Boot.Add<TrayLiquidFood>(trayLiquid);
		var liquidMesh = Prefab("TrayLiquid");
		Boot.Add<MeshFilter>(liquidMesh, m => m.sharedMesh = Cube(0.02f));
		var collider = Box(root, 1f);
		collider.size = new Vector3(0.4f, 0.02f, 0.005f);
		Boot.Add<SunbanJojulja>(root, s =>
		{
			s.TrayShelf = shelf.transform; s.TrayShelfGeo = geo.transform; s.PlateHolder = holder.transform; s.TrayStuffHolder = stuff.transform;
			s.TrayItem = item.transform; s.TrayItem43 = item43.transform; s.TrayCollider = collider;
			s.TrayButtonCollider = pending[typeof(GuiJojulja)].GetComponent<GuiJojulja>().trayRootButton.GetComponent<Collider>();
			s.PlatePrefab = plate; s.TrayFoodPrefab = trayFood; s.TrayTulFoodPrefab = tulFood; s.TrayLiquidFoodPrefab = trayLiquid;
			s.TrayLiquid = liquidMesh; s.TrayMixtureMesh = liquidMesh; s.TrayLayer = TrayLayer; s.camScrollY = 0f; s.depthLen = 0.4f;
		});
	}

	public static Transform BottomItems;

	static void BottomTray()
	{
		var root = Part("BottomTray", null, At(640f, 60f, 0.42f));
		root.transform.rotation = CamRot;
		pending[typeof(BottomSunbanJojulja)] = root;
		var shelf = Part("TrayShelf", root.transform, root.transform.position);
		Transform P(string name) { return Part(name, shelf.transform, root.transform.position).transform; }
		BottomItems = P("TulItems");
		for (int i = 1; i <= 2; i++)
		{
			var slot = Part("Slot" + i, BottomItems, At(480f + 160f * i, 60f, 0.42f));
			var item = Part(Shapes[i] + "Item", slot.transform, slot.transform.position);
			Box(item, 0.02f);
			int shape = i;
			Boot.Add<BottomTrayItem>(item, b => { b.Tul = Moulds[shape]; b.isExItem = shape == 2; });
		}
		var collider = Box(root, 1f);
		collider.size = new Vector3(0.4f, 0.03f, 0.005f);
		Boot.Add<BottomSunbanJojulja>(root, b =>
		{
			b.TrayShelf = shelf.transform; b.TrayShelfGeo = P("TrayShelfGeo"); b.PlateHolder = P("PlateHolder");
			b.TrayItem = P("TrayItem"); b.TrayItem43 = P("TrayItem43"); b.MildaeTrayItem = P("MildaeTrayItem"); b.MildaeTrayItem43 = P("MildaeTrayItem43");
			b.tulItems = BottomItems.gameObject; b.pippingItems = P("PippingItems").gameObject;
			b.TrayCollider = collider; b.TrayButtonCollider = pending[typeof(GuiJojulja)].GetComponent<GuiJojulja>().trayBottomButton.GetComponent<Collider>();
			b.camScrollY = 0f; b.depthLen = 0.42f;
		});
	}

	// ---- tool scenes ----

	/// <summary>The root of a tool scene with its GiguJojulja: the tool's centre at Table, food spawning just above it.</summary>
	static GameObject Tool(string name, Action<GiguJojulja> set = null)
	{
		var root = Boot.Make(name);
		var tool = Part("Tool", root.transform, Table);
		var spawn = Part("SpawnPos", root.transform, Table + new Vector3(0f, 0.02f, 0f));
		Boot.Add<GiguJojulja>(root, g =>
		{
			g.tool = g.toolGigu = tool.transform; g.spawnPos = spawn.transform;
			g.GroundDepth = 0.5f; g.toolRadius = 0.2f;
			set?.Invoke(g);
		});
		return root;
	}

	/// <summary>A cup in its holder with the water that fills it (a skinned mesh with a top bone).</summary>
	static JewsergiCup Cup(Transform parent, Vector3 world)
	{
		var holder = Part("CupHolder", parent, world);
		var cup = Part("Cup", holder.transform, world);
		var water = Part("CupWater", cup.transform, world);
		var top = Part("TopBone", water.transform, world + new Vector3(0f, 0.02f, 0f));
		Box(cup, 0.03f);
		Boot.Add<SkinnedMeshRenderer>(water, r => r.sharedMesh = Cube(0.02f));
		var js = Boot.Add<JewsergiCup>(cup);
		var cw = Boot.Add<CupWater>(water, c => { c.topBone = top.transform; c.jsCup = js; });
		js.cw = cw;
		return js;
	}

	static void Purifier()
	{
		var root = Tool("Jungsugi");
		var cup = Cup(root.transform, Table);
		var stream = Part("Stream", root.transform, Table + new Vector3(0f, 0.06f, 0f));
		var bone = Part("BottomBone", stream.transform, stream.transform.position);
		var button = Part("Button", Part("ButtonBase", root.transform, At(900f, 400f, 0.5f)).transform, At(900f, 400f, 0.5f));
		Boot.Add<JungLiquidStream>(stream, s => { s.streamParticle = Boot.Add<ParticleSystem>(stream); s.BottomBone = bone.transform; });
		Boot.Add<JungsugiJojulja>(root, j =>
		{
			j.ButtonCollider = Box(button, 0.02f); j.Button = button.transform;
			j.liquidStream = stream.GetComponent<JungLiquidStream>(); j.cW = cup.cw; j.jewsergiCup = cup;
		});
		Boot.Activate(root);
	}

	static void Juicer()
	{
		var root = Tool("Jewsergi");
		var cup = Cup(root.transform, Table + new Vector3(0.06f, 0f, 0f));
		var machine = Part("Machine", root.transform, Table + new Vector3(0f, 0.04f, 0f));
		var top = Part("Top", machine.transform, Table + new Vector3(0f, 0.08f, 0f));
		var lid = Part("Lid", top.transform, top.transform.position);
		var col = Part("ColBone", machine.transform, machine.transform.position);
		var limit = Part("MixLimit", machine.transform, machine.transform.position);
		var buttonBase = Part("ButtonBase", root.transform, At(900f, 400f, 0.5f));
		var button = Part("Button", buttonBase.transform, buttonBase.transform.position);
		var stream = Part("Stream", root.transform, Table + new Vector3(0.06f, 0.06f, 0f));
		var bone = Part("BottomBone", stream.transform, stream.transform.position);
		var streamMesh = Part("StreamMesh", stream.transform, stream.transform.position);
		Boot.Add<SkinnedMeshRenderer>(streamMesh, r => r.sharedMesh = Cube(0.01f));
		Boot.Add<LiquidStream>(stream, s => { s.streamParticle = Boot.Add<ParticleSystem>(stream); s.BottomBone = bone.transform; s.meshTr = streamMesh.transform; });
		Boot.Add<JewsergiJojulja>(root, j =>
		{
			j.MixLimit = limit.transform; j.JuiceMachineShakePart = machine.transform; j.JuiceMachineTopShakePart = top.transform;
			j.ButtonTransform = button.transform; j.ButtonCollider = Box(buttonBase, 0.02f);
			j.LidAnimator = Anim(lid, "JewsergiOpen", "JewsergiClose"); j.colTransform = col.transform;
			j.liquidStream = stream.GetComponent<LiquidStream>(); j.cW = cup.cw; j.jsCup = cup;
			j.ShakeParticle = Boot.Add<ParticleSystem>(machine);
		});
		Boot.Activate(root);
	}

	/// <summary>Whether the mould lever's scene starts with its batter container filled.</summary>
	public static bool Batter;

	static void MouldLever()
	{
		var root = Tool("Tul", g => g.isBackBtnLimit = true);
		var rack = Part("TulItemHolder", root.transform, Table + new Vector3(-0.08f, 0f, 0f));
		var bowl = Part("ZubGi", root.transform, Table + new Vector3(0f, 0.05f, 0f));
		var rotor = Part("ZubGiRotation", bowl.transform, bowl.transform.position);
		var mixture = Part("Mixture", bowl.transform, bowl.transform.position);
		Boot.Add<MeshRenderer>(mixture);
		var leverBase = Part("LeverBase", root.transform, At(950f, 450f, 0.5f));
		var lever = Part("Lever", leverBase.transform, leverBase.transform.position);
		var finish = Part("TulFinishPos", root.transform, Table + new Vector3(0f, 0f, 0.05f));
		var upGroup = Part("TulUpGroup", root.transform, bowl.transform.position);
		var mould = Prefab("Mould");
		Box(mould, 0.02f);
		Boot.Add<Tul>(mould);
		Boot.Add<TulController>(root, t =>
		{
			t.TulItemHolder = rack; t.Button = lever; t.ButtonCollider = Box(leverBase, 0.03f); t.zubGiRotation = rotor;
			t.zubGiMixture = Boot.Add<ZubGiMixture>(mixture, z => z.isFilled = Batter);
			t.tulFinishPos = finish; t.tulObj = mould; t.tulUpGroup = upGroup;
		});
		Boot.Activate(root);
	}

	static void CuttingBoard()
	{
		var root = Tool("Doma");
		var board = Part("Doma", root.transform, Table);
		var line = Part("CuttingLine", root.transform, Table);
		Boot.Add<LineRenderer>(line);
		Boot.Add<CuttingLine>(line);
		var limit = Part("LimitParticle", root.transform, Table);
		Boot.Add<CalJojulja>(root, c => { c.domaTransform = board.transform; c.limitParticle = Boot.Add<ParticleSystem>(limit); });
		Boot.Activate(root);
	}

	static void RollingPin()
	{
		var dough = LiquidPrefab("Dough");
		Boot.Add<Animator>(dough);
		var root = Tool("Mildae", g => g.liquid = dough);
		var pin = Part("Pin", root.transform, Table + new Vector3(0.05f, 0.03f, 0f));
		var stickInit = Part("StickInit", root.transform, pin.transform.position);
		var stickOut = Part("StickOut", root.transform, Table + new Vector3(0.12f, 0.03f, 0f));
		Box(pin, 0.02f);
		var stick = Boot.Add<MildaeStickController>(pin, s => { s.stickInit = stickInit.transform; s.stickOut = stickOut.transform; });
		var leverBase = Part("LeverBase", root.transform, At(1000f, 600f, 0.5f));
		var lever = Part("JjikgaeStick", leverBase.transform, leverBase.transform.position);
		var centre = Part("RotateCenter", leverBase.transform, leverBase.transform.position);
		var rack = Part("TulItemHolder", root.transform, Table);
		Boot.Add<MilDaeController>(root, m =>
		{
			m.TulItemHolder = rack; m.stick = stick; m.JjikgaeStick = lever; m.rotateCenter = centre; m.rotCollider = Box(leverBase, 0.03f);
			m.jjikgaeBread = Blueprint("MildaeBread", new Color(0.9f, 0.7f, 0.4f, 1f), 0.02f);
		});
		Boot.Activate(root);
	}

	static void Moulding()
	{
		var root = Tool("Molding", g => g.liquid = LiquidPrefab("MeltedChocolate"));
		var rail = Part("Rail", root.transform, Table);
		var tray = Part("MouldTray", rail.transform, Table);
		Box(tray, 1f).size = new Vector3(0.08f, 0.01f, 0.08f);
		var holders = new Transform[6];
		for (int i = 0; i < 6; i++)
		{
			var holder = Part("Holder" + "ABCDEF"[i], tray.transform, Table + new Vector3(i % 2 * 0.03f - 0.015f, 0.006f, 0.025f - i / 2 * 0.025f));
			Box(holder, 1f, HolderLayer).size = new Vector3(0.02f, 0.002f, 0.02f);
			Mould(Part("RoundMould", holder.transform, holder.transform.position), 0);
			holders[i] = holder.transform;
		}
		var leverBase = Part("LeverBase", root.transform, At(1050f, 600f, 0.5f));
		var lever = Part("Lever", leverBase.transform, leverBase.transform.position);
		var header = Part("LeverHeader", lever.transform, leverBase.transform.position);
		var bowl = Part("Bowl", root.transform, Table + new Vector3(0f, 0.08f, 0.05f));
		Boot.Add<SkinnedMeshRenderer>(bowl);
		var streams = Part("Streams", root.transform, bowl.transform.position);
		GameObject Stream(string name) { var s = Part(name, streams.transform, streams.transform.position); Boot.Add<MeshRenderer>(s); return s; }
		var mainTul = Boot.Add<MoldingMainTul>(tray, m =>
		{
			m.holderA = holders[0]; m.holderB = holders[1]; m.holderC = holders[2]; m.holderD = holders[3]; m.holderE = holders[4]; m.holderF = holders[5];
		});
		Boot.Add<MoldingJojulja>(root, m =>
		{
			m.joyStick = lever; m.joyStickHeader = header; m.JoyStickCollider = Box(leverBase, 0.03f); m.ButtonCollider = m.JoyStickCollider;
			m.zubGiMixture = Boot.Add<ZubGiMixture>(bowl); m.mainTul = mainTul;
			m.rayA = m.rayB = streams.transform; m.fLqdA = Stream("StreamA"); m.fLqdB = Stream("StreamB");
		});
		Boot.Activate(root);
	}

	static void Chiller()
	{
		var root = Tool("Refriger");
		var door = Part("Door", root.transform, At(250f, 500f, 0.5f));
		var leverBase = Part("LeverBase", root.transform, At(1050f, 350f, 0.5f));
		var lever = Part("Lever", leverBase.transform, leverBase.transform.position);
		var header = Part("LeverHeader", lever.transform, leverBase.transform.position);
		var thermoBase = Part("ThermometerBase", root.transform, At(1100f, 600f, 0.5f));
		var thermometer = Part("Thermometer", thermoBase.transform, thermoBase.transform.position);
		var glass = Part("Glass", root.transform, Table);
		Boot.Add<MeshRenderer>(glass);
		GameObject Hand(string name) { var h = Prefab(name); Boot.Add<MeshRenderer>(h); return h; }
		Boot.Add<RefrigerController>(root, r =>
		{
			r.joyStick = lever; r.joyStickHeader = header; r.JoyStickCollider = Box(leverBase, 0.03f); r.CloseCollider = Box(door, 0.04f);
			r.theroeometer = thermometer; r.refrigerGlass = glass; r.leftHand = Hand("LeftHand"); r.rightHand = Hand("RightHand");
		});
		Boot.Activate(root);
	}
}
