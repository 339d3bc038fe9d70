// The host's part for the cooking stations: the kitchen a tool scene is loaded onto (cameras, TouchSystem, sound, tray, GUI,
// EumsikJojulja) and the tool scenes of the six stations, built as their scenes would hold them.
// The camera sits at the origin looking along +z; every station stands at S, one unit in front of it and a little below,
// so that touches projected on the tool's horizontal plane meet it.
using System;
using UnityEngine;

public static class CookingScene
{
	public static readonly Vector3 S = new Vector3(0f, -0.08f, 1f);
	public static Camera Cam;
	static Transform prefabs;

	/// <summary>A box mesh with normals, centred on its origin.</summary>
	public static Mesh Box(float size)
	{
		var m = new Mesh();
		var v = new Vector3[8];
		for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f) * size;
		m.vertices = v;
		m.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
		m.RecalculateNormals();
		return m;
	}

	public static Texture2D Tex(string name) { return new Texture2D(1, 1) { name = name }; }
	static Material Mat(string name) { return new Material((Shader)null) { name = name }; }

	static ProxyTexture Proxy(string name)
	{
		Host.RegisterResource(name, Tex(name));
		return Host.CreateAsset<ProxyTexture>(p => p.DefaultResTexture = name);
	}

	/// <summary>An object under the inactive prefab root: Instantiate makes live copies, the original never wakes.</summary>
	public static GameObject Prefab(string name, Action<GameObject> add)
	{
		var go = Boot.Make(name, prefabs);
		add(go);
		go.SetActive(true);
		return go;
	}

	/// <summary>An active child transform (its parent may still be inactive).</summary>
	public static Transform T(string name, Transform parent, Vector3 local = default(Vector3))
	{
		return Boot.Activate(Boot.Make(name, parent, local)).transform;
	}

	/// <summary>A touchable part: an active object with a box collider of the given size.</summary>
	public static BoxCollider Part(string name, Transform parent, Vector3 local, float size)
	{
		var go = Boot.Make(name, parent, local);
		var c = Boot.Add<BoxCollider>(go, b => b.size = Vector3.one * size);
		Boot.Activate(go);
		return c;
	}

	/// <summary>A food blueprint: a 2 cm box with a cooked shape 1.5 times its size and a texture per cooking.</summary>
	public static EumsikBoksa Food(string name, Color liquid, Action<EumsikBoksa> set = null)
	{
		// An asset the game reads with GetComponentInChildren, so it stays active (it holds no script).
		var cooked = Boot.Activate(Boot.Make(name + "Cooked", null, new Vector3(0f, 50f, 0f)));
		Boot.Add<SkinnedMeshRenderer>(Boot.Activate(Boot.Make("Mesh", cooked.transform)), r => r.sharedMesh = Box(0.03f));
		return Host.CreateAsset<EumsikBoksa>(b =>
		{
			b.name = name; b.Scale = b.ColMeshSCale = b.trayScale = 1f; b.LiquidColor = liquid;
			b.DisplayMesh = b.HullMesh = Box(0.02f); b.CookedObject = cooked;
			b.Texture = Proxy(name); b.FryedTexture = Proxy(name + "Fryed"); b.BakedTexture = Proxy(name + "Baked"); b.DeepFryedTexture = Proxy(name + "DeepFryed");
			b.AddedTexture = Tex(name + "Added");
			set?.Invoke(b);
		});
	}

	/// <summary>The kitchen: cameras, TouchSystem, GUI, sound, the tray with its three plates, EumsikJojulja. Runs its first frames.</summary>
	public static void Kitchen()
	{
		prefabs = Boot.Make("Prefabs").transform;
		// Tools move the game camera by whole units of its parent's space (the mixer by -1); the rig keeps that to 1 cm.
		var rig = Boot.Activate(Boot.Make("CameraRig"));
		rig.transform.localScale = Vector3.one * 0.01f;
		var camGo = Boot.Make("Main Camera", rig.transform);
		Cam = Boot.Add<Camera>(camGo);
		Boot.Add<GameCamera>(camGo);
		Boot.Activate(camGo);
		var ts = Boot.Add<TouchSystem>(Boot.Make("TouchSystem"), t => t.MainCamera = Cam);
		Boot.Activate(ts.gameObject);
		// The tray's camera follows the game camera; it gets the view GameCamera sets for 16:9.
		var sunbanCam = Boot.Make("SunbanCamera");
		Boot.Add<SunbanCamera>(sunbanCam, s => { s.Cam = Boot.Add<Camera>(sunbanCam); s.Cam.fieldOfView = 23f; });
		Boot.Activate(sunbanCam);
		var guiCam = Boot.Make("GUICamera", null, new Vector3(100f, 0f, 0f));
		Boot.Add<GUICamera>(guiCam, g => g.Cam = Boot.Add<Camera>(guiCam));
		Boot.Activate(guiCam);
		var guiButton = Part("TrayButtonCollider", null, new Vector3(100.3f, 0.15f, 1f), 0.05f);

		var sound = Boot.Make("Sound");
		Boot.Add<SoriJojulja>(sound);
		Boot.Add<AlvafenSoriJungsim>(sound, a =>
		{
			foreach (var f in typeof(AlvafenSoriJungsim).GetFields())
				if (f.FieldType == typeof(SoriHyogwa)) f.SetValue(a, Boot.Sound(f.Name));
				else if (f.FieldType == typeof(SoriBanbok)) f.SetValue(a, Host.CreateAsset<SoriBanbok>(l => { l.name = f.Name; l.Clips = new[] { Boot.Clip(f.Name, 1f) }; }));
		});
		Boot.Activate(sound);

		var kitchen = Boot.Make("Kitchen");
		Boot.Add<GiguLoader>(kitchen, g => g.currentScene = "JuBang");
		Boot.Add<ParticleHub>(kitchen);
		// The tray and back buttons are left unshown (GiguLoader.Load shows them; these scenes are built directly):
		// the tools only read their components.
		var trayButton = Boot.Make("TrayRootButton");
		Boot.Add<TrayButton>(trayButton, b => { b.col = Boot.Add<BoxCollider>(trayButton); b.trayOn = T("On", trayButton.transform); b.trayOff = T("Off", trayButton.transform); b.trayP = T("P", trayButton.transform); });
		var backButton = Boot.Make("BackButton");
		Boot.Add<BackButton>(backButton, b => b.trayP = T("P", backButton.transform));
		Boot.Add<GuiJojulja>(kitchen, g => { g.trayRootButton = trayButton; g.backButton = backButton; });
		Boot.Add<SceneLoader>(kitchen, s => s.FadingJojulja = Boot.Fade(kitchen));
		Boot.Add<JuingongLip>(kitchen, l => l.InnerCollider = Part("Lip", null, new Vector3(50f, 0f, 1f), 0.05f));

		var food = Prefab("Food", g => { Boot.Add<EumsikMulchae>(g); Boot.Add<EumsikKkulGi>(g); Boot.Add<MeshCollider>(g); Boot.Add<Rigidbody>(g); });
		var pack = Prefab("Pack", g => { Boot.Add<PackedFoodGameObject>(g); Boot.Add<PackFoodDrag>(g); Boot.Add<MeshFilter>(g); Boot.Add<MeshRenderer>(g); Boot.Add<BoxCollider>(g); });
		var can = Prefab("Can", g =>
		{
			Boot.Add<CanFoodGameObject>(g); Boot.Add<CanFoodDrag>(g); Boot.Add<MeshFilter>(g); Boot.Add<MeshRenderer>(g); Boot.Add<BoxCollider>(g);
			Boot.Add<Animation>(g).AddClip(new AnimationClip { name = "Can_flow_v01", length = 0.3f }, "Can_flow_v01");
		});
		Boot.Add<EumsikJojulja>(kitchen, e =>
		{
			e.FoodPrefab = food; e.PackPrefab = pack; e.CanPackPrefab = can; e.defaultMixtureTex = Tex("defaultMixture");
			e.FoodFrontMaterial = Mat("front"); e.Liquid = Mat("liquid"); e.MixtureMaterial = Mat("mixture"); e.ChocoCanFrontMaterial = Mat("choco");
		});

		var tray = Boot.Make("Tray", null, new Vector3(0f, -0.17f, 1f));
		Func<string, GameObject> meshHolder = n => Prefab(n, g => Boot.Add<MeshFilter>(g, f => f.sharedMesh = Box(0.03f)));
		Boot.Add<SunbanJojulja>(tray, s =>
		{
			s.TrayShelf = s.TrayShelfGeo = T("Shelf", tray.transform); s.TrayStuffHolder = T("Stuff", tray.transform);
			s.PlateHolder = T("Plates", tray.transform, new Vector3(-0.05f, 0f, 0f)); s.TrayItem = T("Item", tray.transform); s.TrayItem43 = T("Item43", tray.transform);
			s.TrayCollider = Boot.Add<BoxCollider>(tray, b => b.size = new Vector3(0.7f, 0.04f, 0.05f)); s.TrayButtonCollider = guiButton; s.TrayLayer = 12;
			s.PlatePrefab = Prefab("Plate", g => { Boot.Add<SunbanJubsi>(g); Boot.Add<BoxCollider>(g, b => b.size = Vector3.one * 0.04f); });
			s.TrayFoodPrefab = Prefab("TrayFood", g => { Boot.Add<SunbanEumsik>(g); Boot.Add<MeshFilter>(g); Boot.Add<BoxCollider>(g); });
			s.TrayLiquidFoodPrefab = Prefab("TrayLiquidFood", g => { Boot.Add<TrayLiquidFood>(g); Boot.Add<MeshFilter>(g); Boot.Add<BoxCollider>(g); });
			s.TrayLiquid = meshHolder("TrayLiquid"); s.TrayMixtureMesh = meshHolder("TrayMixture");
		});
		var bottom = Boot.Make("BottomTray", null, new Vector3(0f, -5f, 1f));
		Boot.Add<BottomSunbanJojulja>(bottom, s =>
		{
			s.TrayShelf = s.TrayShelfGeo = T("Shelf", bottom.transform); s.PlateHolder = T("Plates", bottom.transform);
			s.TrayItem = T("Item", bottom.transform); s.TrayItem43 = T("Item43", bottom.transform);
			s.TrayCollider = Boot.Add<BoxCollider>(bottom); s.TrayButtonCollider = guiButton;
		});
		Boot.Activate(kitchen); Boot.Activate(tray); Boot.Activate(bottom);
		Host.Step(2);
		SceneLoader.Instance.currentScene = SceneLoader.SceneList.Jubang;
	}

	/// <summary>Puts food on a tray plate, as the kitchen leaves it there for a tool to import.</summary>
	public static EumsikGakChae OnPlate(int plate, EumsikBoksa blueprint)
	{
		var food = EumsikJojulja.Instance.CreateFoodInstance(blueprint);
		SunbanJojulja.Instance.getPlates()[plate].AddFood(food);
		return food;
	}

	/// <summary>Food the player has dragged from the tray and let go at a point.</summary>
	public static EumsikGakChae Drop(EumsikBoksa blueprint, Vector3 at)
	{
		var food = EumsikJojulja.Instance.CreateFoodInstance(blueprint);
		EumsikJojulja.Instance.CreateFood(food, null, at, Quaternion.identity);
		return food;
	}

	/// <summary>Liquid the player has poured from the tray and let go at a point.</summary>
	public static LiquidFoodInstance Pour(Color color, Vector3 at)
	{
		var liquid = EumsikJojulja.Instance.CreateLiquidInstance(Box(0.02f));
		liquid.SetColor(color);
		EumsikJojulja.Instance.CreateLiquid(liquid, null, at, Quaternion.identity);
		return liquid;
	}

	/// <summary>The tool scene's GiguJojulja, its tool at the root, and the liquid prefab whose surface the tool dresses.</summary>
	static GiguJojulja Tool(GameObject root, string scene, Action<GameObject> surface = null)
	{
		GiguLoader.Instance.currentScene = scene;
		var liquid = Prefab(scene + "Liquid", g =>
		{
			Boot.Add<LiquidFoodGameObject>(g); Boot.Add<LiquidDrag>(g); Boot.Add<BoxCollider>(g, b => b.size = Vector3.one * 0.03f);
			var s = Boot.Make("Surface", g.transform);
			if (surface == null) Boot.Add<MeshRenderer>(s); else surface(s);
			s.SetActive(true);
		});
		return Boot.Add<GiguJojulja>(root, g =>
		{
			g.tool = g.toolGigu = T("Tool", root.transform); g.spawnPos = T("Spawn", root.transform, new Vector3(0f, 0.05f, 0f));
			g.liquid = liquid; g.toolRadius = 0.2f; g.GroundDepth = 1f;
		});
	}

	/// <summary>The oven: hatch and body colliders, the pan that slides in, a 2 s bake.</summary>
	public static ObeunJojulja Oven()
	{
		var root = Boot.Make("Oven", null, S);
		Tool(root, "Obeun");
		var body = Part("Body", root.transform, new Vector3(0.1f, 0f, 0.05f), 0.04f);
		Boot.Add<MeshRenderer>(body.gameObject);
		var o = Boot.Add<ObeunJojulja>(root, x =>
		{
			x.Hatch = T("Hatch", root.transform, new Vector3(0f, 0.02f, -0.03f)); x.HatchCollider = Part("HatchCol", x.Hatch, Vector3.zero, 0.04f);
			x.BodyCollider = body; x.ovenBody = body.transform; x.ObeunPan = T("Pan", root.transform); x.CookingDuration = 2f;
		});
		Boot.Activate(root);
		return o;
	}

	/// <summary>The bowl and its mixture surface, shared by the mixer and the melter.</summary>
	static MixerBowlController Bowl(Transform root, bool inMixer)
	{
		var go = Boot.Make("Bowl", root, new Vector3(0f, 0.008f, 0f));
		var holder = T("MixtureHolder", go.transform);
		var mix = Boot.Make("Mixture", holder);
		var bw = Boot.Add<BowlMixture>(mix, b => { Boot.Add<SkinnedMeshRenderer>(mix, r => r.sharedMesh = Box(0.04f)); b.topBone = T("TopBone", mix.transform); b.topLen = 1f; });
		Boot.Activate(mix);
		var bowl = Boot.Add<MixerBowlController>(go, b => { Boot.Add<BoxCollider>(go, c => c.size = Vector3.one * 0.05f); b.isInMixer = inMixer; b.Bw = bw; b.mixture = mix; b.mixtureHolder = holder.gameObject; });
		bw.bowl = bowl;
		Boot.Activate(go);
		return bowl;
	}

	/// <summary>The mixer: machine, button 10 cm to the right, lid, poom, alert, and the bowl (seated in it or not).</summary>
	public static MixerController Mixer(bool bowlIn = true)
	{
		var root = Boot.Make("Mixer", null, S);
		Tool(root, "Mixer");
		var bowl = Bowl(root.transform, bowlIn);
		var machine = Boot.Make("Machine", root.transform);
		var m = Boot.Add<MixerController>(machine, x =>
		{
			x.mxBowl = bowl; x.Bw = bowl.Bw; x.ButtonCollider = Part("Button", machine.transform, new Vector3(0.1f, 0f, 0f), 0.03f);
			x.button = x.ButtonCollider.gameObject; x.top = T("Top", machine.transform).gameObject; x.geoPoom = T("Poom", machine.transform).gameObject;
			x.alertRender = Boot.Add<SpriteRenderer>(machine); x.mainTex = Tex("dough"); x.emptyTex = Tex("empty");
		});
		Boot.Activate(machine);
		Boot.Activate(root);
		return m;
	}

	/// <summary>The melter: button 10 cm right, stick and rotor 10 cm left, the bowl, a holder for the pieces the cans pour.</summary>
	public static MeltingJojulja Melter()
	{
		var root = Boot.Make("Melter", null, S);
		Tool(root, "Melting");
		var bowl = Bowl(root.transform, false);
		var m = Boot.Add<MeltingJojulja>(root, x =>
		{
			x.mxBowl = bowl; x.Bw = bowl.Bw; x.buttonCol = Part("Button", root.transform, new Vector3(0.1f, 0f, 0f), 0.03f); x.button = x.buttonCol.gameObject;
			x.stickCol = Part("Stick", root.transform, new Vector3(-0.1f, 0.04f, 0f), 0.03f);
			x.Rotater = T("Rotor", root.transform, new Vector3(-0.1f, 0f, 0f)).gameObject; x.gear = T("Gear", root.transform).gameObject;
			x.spawnHolder = T("Pieces", root.transform); x.mainTex = Tex("melt"); x.emptyTex = Tex("empty");
		});
		Boot.Activate(root);
		return m;
	}

	/// <summary>The frying pan on its sway pivot, 8 cm across, with its oil; 1 s to fry.</summary>
	public static FryingPanController FryingPan()
	{
		var root = Boot.Make("FryingPan", null, S);
		Tool(root, "HuraiPan", s => { Boot.Add<MeshRenderer>(s); Boot.Add<HuraiPanWater>(s); });
		var pivot = T("Pivot", root.transform);
		var oil = Boot.Make("Oil", pivot);
		Boot.Add<MeshFilter>(oil, f => f.sharedMesh = Box(0.08f)); Boot.Add<MeshRenderer>(oil); Boot.Add<Oil>(oil);
		Boot.Activate(oil);
		var f0 = Boot.Add<FryingPanController>(root, f =>
		{
			f.PanTransform = T("Pan", pivot); f.PanRadius = 0.08f; f.CollisionRotationPivot = pivot; f.CookingEffect = GiguHyogwa.FRYING; f.CookingDuration = 1f;
			f.ComponentToAttach = Prefab("PanBupoom", g => Boot.Add<GiguBupoom>(g)).GetComponent<GiguBupoom>();
		});
		Boot.Activate(root);
		return f0;
	}

	/// <summary>The deep fryer: button, lever, emitter with its emit point, batter container, four lamps, basket; 1 s to fry.</summary>
	public static TuigimgiController DeepFryer(bool filled = true)
	{
		var root = Boot.Make("DeepFryer", null, S);
		Tool(root, "Tuigimgi");
		var basket = Boot.Make("Basket", root.transform);
		Boot.Add<DeepFryerBasket>(basket, b => b.SmallCollider = Part("Handle", basket.transform, new Vector3(0f, 0.02f, -0.04f), 0.03f));
		Boot.Activate(basket);
		var emitter = Boot.Make("Emitter", root.transform, new Vector3(-0.06f, 0.06f, 0.02f));
		var fryEmitter = Boot.Add<FryMachineEmitter>(emitter);
		Boot.Activate(emitter);
		var zub = Boot.Activate(Boot.Make("Batter", root.transform));
		Func<string, GameObject> lamp = n => { var g = Boot.Make(n, root.transform); Boot.Add<MeshRenderer>(g); return Boot.Activate(g); };
		var t = Boot.Add<TuigimgiController>(root, x =>
		{
			x.tool = root.transform; x.ButtonCollider = Part("Button", root.transform, new Vector3(0.1f, 0f, 0f), 0.03f); x.button = x.ButtonCollider.transform; x.buttonB = T("ButtonB", root.transform);
			x.JoyStickCollider = Part("Lever", root.transform, new Vector3(0.1f, 0.06f, 0f), 0.03f); x.joyStick = x.JoyStickCollider.gameObject; x.joyStickHeader = x.joyStick;
			x.Smoke = Boot.Add<ParticleSystem>(T("Smoke", root.transform).gameObject); x.fryEmitter = fryEmitter; x.emitPos = T("EmitPos", emitter.transform);
			x.zubMixture = Boot.Add<ZubGiMixture>(zub, z => z.isFilled = filled); x.donutBreadPrint = Food("Donut", Color.yellow);
			x.basketTrs = basket.transform; x.basketCollider = basket.GetComponent<DeepFryerBasket>().SmallCollider;
			x.gearA = T("GearA", root.transform).gameObject; x.gearB = T("GearB", root.transform).gameObject;
			x.donutLightA = lamp("LampA"); x.donutLightB = lamp("LampB"); x.donutLightC = lamp("LampC"); x.donutLightD = lamp("LampD");
			x.beforeColor = Color.black; x.afterColor = Color.red; x.CookingEffect = GiguHyogwa.DEEP_FRYING; x.CookingDuration = 1f;
		});
		Boot.Activate(root);
		return t;
	}

	/// <summary>The pot with its boiling water; its liquids' surfaces are NambiWater; 1 s to boil.</summary>
	public static NambiJojulja Pot()
	{
		var root = Boot.Make("Pot", null, S);
		Tool(root, "Nambi", s => { Boot.Add<SkinnedMeshRenderer>(s, r => r.sharedMesh = Box(0.03f)); Boot.Add<NambiWater>(s, w => w.topBone = T("TopBone", s.transform)); });
		var water = Boot.Make("Water", root.transform);
		Boot.Add<MeshFilter>(water, f => f.sharedMesh = Box(0.08f)); Boot.Add<MeshRenderer>(water); Boot.Add<BoilWater>(water);
		Boot.Activate(water);
		var n = Boot.Add<NambiJojulja>(root, x =>
		{
			x.tool = root.transform; x.ButtonCollider = Part("Button", root.transform, new Vector3(0.1f, 0f, 0f), 0.03f);
			x.CookingEffect = GiguHyogwa.BOILING; x.CookingDuration = 1f;
			x.tgcolor = new Color(0.9f, 0.5f, 0.2f, 1f);
		});
		Boot.Activate(root);
		return n;
	}
}
