// The host's part for the scene switches: what the game scene would hold (dining room, kitchen, GUI, tray) and the frying pan's
// tool scene, built with the project's components and the fields a scene sets. The dining camera pose is at the
// origin, the kitchen's at x = 10; GUI buttons stand 0.3 in front of a GUI camera at y = 50.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SceneSwitchScene
{
	/// <summary>
	/// Names of the two tool scenes registered with Host in the constructor; the pan button's
	/// ToolScene is set to Pan.
	/// </summary>
	public const string Pan = "FryingPan", Deco = "GiguDeco";
	/// <summary>
	/// Game is the one live camera here; SikdangCam and JubangCam are the switched-off pose cameras
	/// read by Loader.
	/// </summary>
	public Camera Game, Gui, SikdangCam, JubangCam;
	public SceneLoader Loader;
	public FadingJojulja Fade, BackFade;
	public GiguLoader Gigu;
	public GuiJojulja Ui;
	public MoveToJubangButton KitchenButton;
	public MoveToJuBang KitchenHint;
	public ToolButton PanButton;
	public ToolButtonUI DecoButton;
	public BackButton Back;
	public TrayToolButton Serve;
	public DecoLockToolButton Lock;
	public SunbanJojulja Tray;
	public JubangTableController Table;
	public JuingongViewJojulja Dining;
	public GameObject ShareButton;
	/// <summary>
	/// Within this class, Tool is assigned only by the two scene callbacks, so it stays null until
	/// Pan or Deco is built.
	/// </summary>
	public GiguJojulja Tool;
	public Transform Prefabs;
	/// <summary>
	/// Template material taken from the Materials object; Mat returns a new copy of it for each
	/// user.
	/// </summary>
	readonly Material plain;

	/// <summary>
	/// These forward to Boot. The constructor sets each component's fields in its set action before
	/// calling On for the object.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, Vector3 pos = default(Vector3)) { return Boot.Make(name, parent, pos); }
	static T Add<T>(GameObject go, System.Action<T> set = null) where T : Component { return Boot.Add(go, set); }
	static GameObject On(GameObject go) { return Boot.Activate(go); }
	/// <summary>A prefab: active itself, under the inactive holder, so only its copies run.</summary>
	GameObject Prefab(string name) { var go = new GameObject(name); go.transform.SetParent(Prefabs, false); return go; }
	static Animation Anim(GameObject go, params string[] clips) { return Boot.Animation(go, 0.4f, clips); }
	/// <summary>A pose camera: switched off, SceneLoader only reads its pose and field of view.</summary>
	static Camera Cam(string name, Vector3 pos, Quaternion rot, float fov)
	{
		var go = Make(name, null, pos);
		go.transform.rotation = rot;
		// A disabled Camera does not render, so the pose cameras only hold a position, rotation
		// and field of view.
		var c = Add<Camera>(go, x => { x.fieldOfView = fov; x.enabled = false; });
		On(go);
		return c;
	}
	static BoxCollider Box(GameObject go, float size) { return Add<BoxCollider>(go, b => b.size = Vector3.one * size); }
	Material Mat() { return new Material(plain); }
	static FadingJojulja Fader(string name) { var go = Make(name); var f = Boot.Fade(go); f.StartWhite = false; On(go); return f; }

	/// <summary>A GUI button at height y (the Start of pinned buttons sets its x and z), with the press clips.</summary>
	GameObject GuiButton(string name, float x, float y)
	{
		// y is offset from the GUI camera's height of 50. For example, GuiButton("BackButton", 0,
		// 0.1f) stands at (0, 50.1, 0.3).
		var go = Make(name, null, new Vector3(x, 50 + y, 0.3f));
		Box(go, 0.04f);
		Anim(go, "buttonAnimNormal", "buttonAnimIdle", "buttonAnimPingPong");
		return go;
	}

	public SceneSwitchScene()
	{
		Host.layers["tool"] = 9;
		// Layer numbers are registered with the host before any object is made.
		Host.layers["tray"] = 12;
		var mats = On(Make("Materials"));
		// Reading .material on a renderer gives it its own instance; that instance becomes the
		// template behind Mat.
		plain = Add<MeshRenderer>(mats).material;

		var data = Make("LocalDataController");
		Add<LocalDataController>(data);
		Add<DataJaryo>(data);
		On(data);
		var sound = Make("Sound");
		Add<SoriJojulja>(sound);
		Add<AlvafenSoriJungsim>(sound, s => { s.ToolBackButton = Boot.Sound("ToolBackButton"); s.PlateOnGigu = Boot.Sound("PlateOnGigu"); s.PlateTouch = Boot.Sound("PlateTouch"); });
		On(sound);
		Add<AdmobJojulja>(On(Make("Admob")));
		Add<AdmobJojuljaBanner>(On(Make("AdmobBanner")));
		var prefabs = Make("Prefabs");
		Prefabs = prefabs.transform;

		// Cameras: the game camera, the tray camera following it, the GUI camera, the two poses.
		SikdangCam = Cam("SikdangCam", Vector3.zero, Quaternion.Euler(5, 0, 0), 25);
		// Each pose camera's AdPosition is its DefPosition raised by 0.2 on y: (0, 0.2, 0) at the
		// origin and (10, 0.2, 0) at x = 10.
		Add<CamAdPosition>(SikdangCam.gameObject, p => { p.AdPosition = new Vector3(0, 0.2f, 0); p.DefPosition = Vector3.zero; });
		JubangCam = Cam("JubangCam", new Vector3(10, 0, 0), Quaternion.identity, 30);
		Add<CamAdPosition>(JubangCam.gameObject, p => { p.AdPosition = new Vector3(10, 0.2f, 0); p.DefPosition = new Vector3(10, 0, 0); });
		Add<TouchSystem>(On(Make("TouchSystem")));
		var game = Make("Main Camera", null, Vector3.zero);
		// The game camera starts on the SikdangCam pose, with the same position, rotation and 25
		// degree field of view.
		game.transform.rotation = SikdangCam.transform.rotation;
		Game = Add<Camera>(game, c => c.fieldOfView = 25);
		Add<GameCamera>(game);
		On(game);
		var sunban = Make("SunbanCamera");
		// The set action also adds the Camera that s.Cam refers to, on the same object as
		// SunbanCamera.
		Add<SunbanCamera>(sunban, s => s.Cam = Add<Camera>(sunban));
		On(sunban);
		var gui = Make("GUICamera", null, new Vector3(0, 50, 0));
		// Unity's default near clip plane is 0.3, exactly the distance of the GUI buttons.
		// Lowering it to 0.01 keeps them inside the view.
		Gui = Add<Camera>(gui, c => c.nearClipPlane = 0.01f);
		Add<GUICamera>(gui, g => g.Cam = Gui);
		On(gui);

		var hub = Make("ParticleHub");
		var bubble = On(Make("huraiOilbubble", hub.transform));
		// The bubble child is switched on before the hub, and the hub's ParticleHub holds its
		// ParticleEffect.
		Add<ParticleHub>(hub, h => h.huraiOilbubble = Add<ParticleEffect>(bubble));
		On(hub);

		// Food, tray (the shelf and its plates far below the views) and the kitchen table.
		var eumsik = Make("EumsikJojulja");
		Add<EumsikJojulja>(eumsik, e => { e.Liquid = Mat(); e.FoodFrontMaterial = Mat(); });
		On(eumsik);
		var mesh = Prefab("TrayLiquidMesh");
		// One empty Mesh prefab serves as both TrayLiquid and TrayMixtureMesh.
		Add<MeshFilter>(mesh).sharedMesh = new Mesh();
		var trayPlate = Prefab("TrayPlate");
		Add<SunbanJubsi>(trayPlate);
		Box(trayPlate, 0.04f);
		var trayLiquid = Prefab("TrayLiquidFood");
		Add<MeshFilter>(trayLiquid);
		Box(trayLiquid, 0.04f);
		Add<TrayLiquidFood>(trayLiquid);
		var tray = Make("Tray", null, new Vector3(0, -30, 0));
		var shelf = On(Make("TrayShelf", tray.transform));
		var holder = On(Make("TrayStuffHolder", shelf.transform));
		var trayCol = On(Make("TrayCollider", tray.transform));
		Tray = Add<SunbanJojulja>(tray, s =>
		{
			s.TrayShelf = s.TrayShelfGeo = shelf.transform; s.TrayStuffHolder = holder.transform;
			s.PlateHolder = On(Make("PlateHolder", holder.transform)).transform;
			// TrayItem is switched on here, while TrayItem43 is only made.
			s.TrayItem = On(Make("TrayItem", shelf.transform)).transform; s.TrayItem43 = Make("TrayItem43", shelf.transform).transform;
			s.TrayCollider = Box(trayCol, 0.5f);
			s.PlatePrefab = trayPlate; s.TrayLiquidFoodPrefab = trayLiquid; s.TrayLiquid = s.TrayMixtureMesh = mesh;
		});
		On(tray);

		var jplate = Prefab("JubangPlate");
		// The plate's food lists start empty rather than null.
		Add<JubangPlate>(jplate, p => { p.JpFoods = new List<JubangPlateFood>(); p.JpLiquidFoods = new List<JubangLiquidFood>(); });
		Add<JubangPlateDrag>(jplate);
		Add<JubangPlateSmoke>(jplate);
		Add<JubangPlateButton>(jplate);
		Box(jplate, 0.2f);
		Add<Animation>(jplate).AddClip(new AnimationClip { name = "jubangplate", length = 0.8f }, "jubangplate");
		var jliquid = Prefab("JubangLiquid");
		Add<MeshFilter>(jliquid);
		Add<BoxCollider>(jliquid);
		Add<JubangLiquidFood>(jliquid);
		var table = Make("JubangTable");
		var hint = On(Make("CheckHint", table.transform));
		Add<JubangViewSelected>(hint);
		Table = Add<JubangTableController>(table, t =>
		{
			// The holder for kitchen plates, at (10.2, -0.5, 4) in front of the kitchen pose;
			// KitchenPlates reads the plates from here.
			t.JTStuffHolder = On(Make("JTStuffHolder", table.transform, new Vector3(10.2f, -0.5f, 4))).transform;
			t.PlatePrefab = jplate; t.JpLiquidPrefab = jliquid; t.CheckHint = hint; t.CupPrefab = DiningScene.CupPrefab(Prefab("Cup"));
		});
		On(table);
		Add<JubangViewRootController>(On(Make("JubangViewRoot")), r => r.giguTargetColor = Color.red);

		// The dining room: the customer and the serving tray with its holders.
		Add<JuingongJojulja>(On(Make("Juingong")));
		var mouth = Make("Mouth", null, new Vector3(0, 0, 3));
		// One 0.05 box serves as both the inner and the outer collider of the mouth.
		Add<JuingongLip>(mouth, l => { l.mouth = mouth.transform; l.InnerCollider = l.OuterCollider = Box(mouth, 0.05f); });
		On(mouth);
		var view = Make("JuingongView", null, new Vector3(0, -0.6f, 3));
		var bread = Make("BreadBubble");
		Add<BubbleButton>(bread);
		Dining = Add<JuingongViewJojulja>(view, v =>
		{
			v.tray = view.transform; v.breadBubble = bread;
			v.plateHolderCenter = On(Make("Center", view.transform)).transform;
			v.plateHolderA = On(Make("A", view.transform, new Vector3(-0.3f, 0, 0))).transform;
			// Holders A and B stand 0.3 to either side of Center on the view.
			v.plateHolderB = On(Make("B", view.transform, new Vector3(0.3f, 0, 0))).transform;
		});
		On(view);

		// The scene switch and the back key, each with its own fade.
		Fade = Fader("SceneFade");
		// Loader and KitchenHint share Fade, while AlvafenJojulja fades with BackFade. FadeAlpha
		// can therefore tell the two transitions apart.
		Loader = Add<SceneLoader>(On(Make("SceneLoader")), l => { l.FadingJojulja = Fade; l.jubangCam = JubangCam; l.sikdangCam = SikdangCam; });
		BackFade = Fader("BackFade");
		Add<AlvafenJojulja>(On(Make("Alvafen")), a => a.FadingJojulja = BackFade);
		Gigu = Add<GiguLoader>(On(Make("GiguLoader")));

		// GUI: kitchen button (dining room), back and tray buttons (tools), the deco tool button.
		var kitchen = GuiButton("MoveToJubang", 0, -0.1f);
		KitchenButton = Add<MoveToJubangButton>(kitchen, b => b.anim = kitchen.GetComponent<Animation>());
		On(kitchen);
		var deco = GuiButton("DecoButton", 0.1f, -0.1f);
		DecoButton = Add<ToolButtonUI>(deco, b => b.anim = deco.GetComponent<Animation>());
		On(deco);
		var back = GuiButton("BackButton", 0, 0.1f);
		var backTray = On(Make("BackTray", back.transform));
		Back = Add<BackButton>(back, b => { b.anim = back.GetComponent<Animation>(); b.trayP = backTray.transform; });
		// The tray button has the same position as the back button, (0, 50.1, 0.3).
		var trayButton = GuiButton("TrayButton", 0, 0.1f);
		var trayP = On(Make("TrayP", trayButton.transform));
		Anim(trayP, "buttonAnim");
		Add<TrayButton>(trayButton, b => { b.col = trayButton.GetComponent<Collider>(); b.trayP = trayP.transform; });
		var plateDeco = Make("PlateDeCoButton", null, new Vector3(0.2f, 50, 0.3f));
		Add<plateDeCoButton>(plateDeco);
		// The tray's button collider is linked only after the tray itself has been switched on.
		Tray.TrayButtonCollider = trayButton.GetComponent<Collider>();
		ShareButton = On(Make("ShareButton", null, new Vector3(-0.2f, 50, 0.3f)));
		var ui = Make("GuiJojulja");
		Ui = Add<GuiJojulja>(ui, g =>
		{
			g.backButton = back; g.trayRootButton = trayButton; g.plateDeCoButton = plateDeco;
			g.sikdangButtons = new List<GameObject> { kitchen, ShareButton };
			g.shop = Make("Shop");
		});
		On(ui);

		// The dining room's own way to the kitchen, in front of its camera.
		var hintGo = Make("MoveToJuBang", null, new Vector3(0.5f, -0.3f, 3));
		Anim(hintGo, "moveToJubangHint");
		// The hint's collider is a 0.3 box added inside the set action, and its fade is the same
		// Fade as Loader's.
		KitchenHint = Add<MoveToJuBang>(hintGo, m => { m.col = Box(hintGo, 0.3f); m.FadingJojulja = Fade; });
		On(hintGo);

		// Kitchen: the frying pan's button and the serving tray, 4 units in front of the kitchen pose.
		var pan = Make("PanButton", null, new Vector3(10.8f, 0.5f, 4));
		Box(pan, 0.6f);
		var panAni = On(Make("PanModel", pan.transform));
		Anim(panAni, "panIdle");
		PanButton = Add<ToolButton>(pan, b =>
		{
			// ToolScene = Pan ties this button to the scene registered under that name.
			b.ToolScene = Pan; b.mat = Mat(); b.releaseSound = Boot.Sound("Release");
			b.jbGiguAni = Add<JubangGiguAni>(panAni, a => { a.giguAni = new AnimationClip { name = "panOpen", length = 0.5f }; a.giguAniIdle = new AnimationClip { name = "panIdle", length = 0.5f }; });
		});
		On(pan);
		var lockGo = Make("DecoLock", null, new Vector3(10, 0.9f, 4));
		Box(lockGo, 0.3f);
		Lock = Add<DecoLockToolButton>(lockGo);
		On(lockGo);
		var serve = Make("TrayToolButton", null, new Vector3(9.2f, 0.5f, 4));
		Box(serve, 0.6f);
		var serveAni = On(Make("TrayModel", serve.transform));
		Add<Animation>(serveAni);
		Serve = Add<TrayToolButton>(serve, t =>
		{
			t.trayHint = On(Make("TrayHint", serve.transform)).transform; Add<MeshRenderer>(t.trayHint.gameObject);
			t.slotA = On(Make("SlotA", serve.transform)).transform; t.slotB = On(Make("SlotB", serve.transform)).transform;
			// The serve animation has only a giguAni clip; unlike the pan's, it has no idle clip.
			t.jbGiguAni = Add<JubangGiguAni>(serveAni, a => a.giguAni = new AnimationClip { name = "trayServe", length = 0.5f });
		});
		On(serve);

		// The frying pan's tool scene, built when GiguLoader loads it.
		var lqd = Prefab("Liquid");
		Add<BoxCollider>(lqd);
		Add<LiquidFoodGameObject>(lqd);
		Add<LiquidDrag>(lqd);
		Add<MeshRenderer>(On(Make("LiquidMesh", lqd.transform)));
		// Whenever Host builds Pan, this callback makes a new root at (10, -0.5, 3) and points
		// Tool at that root's GiguJojulja.
		Host.RegisterScene(Pan, () =>
		{
			var root = Make(Pan, null, new Vector3(10, -0.5f, 3));
			var panModel = On(Make("Pan", root.transform));
			var spawn = On(Make("SpawnPos", panModel.transform, new Vector3(0, 0.3f, 0)));
			var loop = On(Make("FryingLoop", root.transform));
			// tool and toolGigu are both the pan model, spawnPos is 0.3 above it, and toolRadius
			// equals the controller's PanRadius of 0.5.
			Tool = Add<GiguJojulja>(root, g => { g.tool = g.toolGigu = panModel.transform; g.spawnPos = spawn.transform; g.liquid = lqd; g.toolRadius = 0.5f; });
			Add<FryingPanController>(root, f =>
			{
				f.PanTransform = f.CollisionRotationPivot = panModel.transform; f.PanRadius = 0.5f;
				f.ComponentToAttach = Add<GiguBupoom>(panModel); f.fryingLoop = Add<SoriJeryo>(loop);
			});
			On(root);
		});
		// The Deco scene is only an object with a GiguJojulja, which becomes Tool.
		Host.RegisterScene(Deco, () => { Tool = Add<GiguJojulja>(On(Make(Deco))); });
		// Two steps after everything is switched on, before a test starts using the scene.
		Host.Step(2);
	}

	/// <summary>A liquid on the tray's plate, as one poured there earlier.</summary>
	public LiquidFoodInstance TrayLiquid(int plate, Color color)
	{
		var l = new LiquidFoodInstance(color);
		// The liquid is added straight to the plate's list, with no pour; the caller keeps the
		// returned instance to check later.
		Tray.getPlates()[plate].AddLiquidFood(l);
		return l;
	}

	public Vector2 OnGui(GameObject go) { return Gui.WorldToScreenPoint(go.transform.position); }
	/// <summary>
	/// Screen points come from the camera that draws each object: Gui for buttons and Game for
	/// world objects.
	/// </summary>
	public Vector2 OnGame(Component c) { return Game.WorldToScreenPoint(c.transform.position); }
	/// <summary>
	/// The alpha of the first fade transform's renderer material; reading .material gives that
	/// renderer's own instance.
	/// </summary>
	public float FadeAlpha(FadingJojulja f) { return f.FadeTransforms[0].GetComponent<Renderer>().material.color.a; }
	/// <summary>
	/// GetComponentsInChildren without an argument skips inactive objects, so only active kitchen
	/// plates are listed.
	/// </summary>
	public List<JubangPlate> KitchenPlates() { return Table.JTStuffHolder.GetComponentsInChildren<JubangPlate>().ToList(); }
	/// <summary>
	/// True only for a playing AudioSource with volume above 0 and a clip of that name, so a loop
	/// muted to volume 0 does not count.
	/// </summary>
	public static bool Playing(string clip) { return Host.Live<AudioSource>().Any(a => a.isPlaying && a.volume > 0 && a.clip != null && a.clip.name == clip); }
}
