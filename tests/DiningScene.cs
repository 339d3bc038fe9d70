// The host's part for the dining room: what the game scene holds around the dining room (Sikdang) and the kitchen (Jubang).
// The game camera looks along +z from (0, 0.3, -1) in the dining room and from (10, 0.3, -1) in the kitchen;
// the GUI camera stands apart at x = 100. Prefabs hang under an inactive "Prefabs" object, so they stay out of play;
// their serialized lists are empty lists, as Unity loads them.
using System.Collections.Generic;
using UnityEngine;

/// <summary>The model's idle clip: it poses the rig each frame before LateUpdate, as an animated skeleton is posed.</summary>
public class IdleClip : MonoBehaviour
{
	/// <summary>
	/// Bones must be set before Awake. DiningScene assigns them in the Add callback before it
	/// switches the customer on.
	/// </summary>
	public Transform[] Bones;
	Quaternion[] rest;
	/// <summary>
	/// The rest pose is captured once, from the local rotations the bones have at Awake.
	/// </summary>
	void Awake() { rest = System.Array.ConvertAll(Bones, b => b.localRotation); }
	/// <summary>
	/// Each frame starts again from the rest pose, whatever turned the bones during the previous
	/// frame.
	/// </summary>
	void Update() { for (int i = 0; i < Bones.Length; i++) Bones[i].localRotation = rest[i]; }
}

/// <summary>
/// The constructor builds the whole scene. The public fields are the handles tests use afterwards.
/// </summary>
public class DiningScene
{
	/// <summary>
	/// The world point where the Mouth collider is placed, shared so tests can aim food at it.
	/// </summary>
	public static readonly Vector3 Mouth = new Vector3(0f, 0.32f, 0.1f);

	public Camera Cam, GuiCam;
	public JuingongJojulja Customer;
	public JuingongNoonJojulja Noon;
	public JuingongViewJojulja View;
	public EumsikJojulja Foods;
	public SunbanJojulja Tray;
	public JubangTableController Table;
	public TrayToolButton Hatch;
	public SceneLoader Loader;
	public MoveToJubangButton ToKitchen;
	public JuingongEumsikPyungga Taste;
	public EumsikBoksa Liked, Disliked;
	public Animation Model;
	/// <summary>
	/// The inactive root under which Prefab places every prefab.
	/// </summary>
	Transform prefabs;

	static GameObject Make(string name, Transform parent = null, Vector3 pos = default(Vector3)) { return Boot.Make(name, parent, pos); }
	/// <summary>
	/// Switches the object on and returns it, so creation calls can be chained.
	/// </summary>
	static GameObject On(GameObject go) { go.SetActive(true); return go; }
	static GameObject Box(GameObject go, Vector3 size) { Boot.Add<BoxCollider>(go, b => b.size = size); return go; }
	/// <summary>
	/// Adds an Animation whose clips have only a name and a length, so code can look them up and
	/// play them by name.
	/// </summary>
	static Animation Clips(GameObject go, params (string name, float length)[] clips)
	{
		var a = Boot.Add<Animation>(go);
		foreach (var c in clips) a.AddClip(new AnimationClip { name = c.name, length = c.length }, c.name);
		return a;
	}
	/// <summary>
	/// The prefab is active in itself but inactive through its parent, so it stays out of play.
	/// Copies instantiated under an active parent come out active.
	/// </summary>
	GameObject Prefab(string name) { return On(Make(name, prefabs)); }

	public static Mesh Cube(float s) { return Stage.Cube(s); }

	/// <summary>
	/// Every texture slot shares one proxy texture, both meshes are the same 0.01 cube, and every
	/// scale is 1.
	/// </summary>
	EumsikBoksa Blueprint(EumsikJongryu type)
	{
		var tex = Host.CreateAsset<ProxyTexture>(t => t.DefaultResTexture = "Textures/food");
		return Host.CreateAsset<EumsikBoksa>(b =>
		{
			b.Type = type; b.DisplayMesh = b.HullMesh = Cube(0.01f);
			b.Texture = b.BakedTexture = b.FryedTexture = b.DeepFryedTexture = tex;
			b.Scale = b.SikdangScale = b.JubangScale = b.trayScale = b.ColMeshSCale = 1f; b.SikdangColMeshScale = Vector3.one;
		});
	}

	/// <summary>Everything up to the first frames: Start has run everywhere and TouchSystem reads the mouse.</summary>
	public DiningScene()
	{
		// The Prefabs root is made first, because every Prefab call below parents to it.
		prefabs = Make("Prefabs").transform;
		// One material serves as both the food front material and the liquid material.
		var mat = new Material((Shader)null);

		Boot.Add<LocalDataController>(On(Make("LocalDataController")));
		var sound = Make("Sound");
		Boot.Add<SoriJojulja>(sound); Boot.Add<AlvafenSoriJungsim>(sound);
		On(sound);
		Boot.Add<AdmobJojulja>(On(Make("Admob")));

		var camGo = Make("Main Camera", null, new Vector3(0f, 0.3f, -1f));
		Cam = Boot.Add<Camera>(camGo); Boot.Add<GameCamera>(camGo); Boot.Add<SunbanCamera>(camGo);
		On(camGo);
		var gui = Make("GUI Camera", null, new Vector3(100f, 0f, 0f));
		GuiCam = Boot.Add<Camera>(gui, c => c.nearClipPlane = 0.01f); Boot.Add<GUICamera>(gui);
		On(gui);
		// Each view camera's CamAdPosition has its ad position and default position both set to
		// the camera's own spot. Its field of view is 23 degrees.
		Camera ViewCam(string name, Vector3 at)
		{
			var go = Make(name, null, at);
			Boot.Add<CamAdPosition>(go, p => p.AdPosition = p.DefPosition = at);
			return Boot.Add<Camera>(On(go), c => c.fieldOfView = 23f);
		}
		// These dining-room and kitchen cameras are handed to the SceneLoader further down.
		var sikdangCam = ViewCam("SikdangCam", new Vector3(0f, 0.3f, -1f));
		var jubangCam = ViewCam("JubangCam", new Vector3(10f, 0.3f, -1f));
		On(Make("TouchSystem")).AddComponent<TouchSystem>();

		var ui = Make("UI");
		var plateDeCo = On(Make("PlateDeCoButton", ui.transform));
		Boot.Add<plateDeCoButton>(plateDeCo);
		var trayRoot = Make("TrayRootButton", ui.transform);
		Boot.Add<TrayButton>(trayRoot, b => b.trayP = On(Make("TrayP", trayRoot.transform)).transform);
		// GetChild(0) is the TrayP object made just above, so the button animation is attached
		// there.
		Clips(trayRoot.transform.GetChild(0).gameObject, ("buttonAnim", 0.2f));
		Boot.Add<GuiJojulja>(ui, g => { g.plateDeCoButton = plateDeCo; g.trayRootButton = trayRoot; });
		On(ui);

		var loaderGo = Make("Loaders");
		Boot.Add<GiguLoader>(loaderGo);
		// A fade of 0.1 s.
		var fade = Boot.Fade(loaderGo); fade.LerpTime = 0.1f;
		Loader = Boot.Add<SceneLoader>(loaderGo, s => { s.FadingJojulja = fade; s.sikdangCam = sikdangCam; s.jubangCam = jubangCam; });
		Boot.Add<ParticleHub>(loaderGo);
		Boot.Add<JubangViewRootController>(loaderGo);
		On(loaderGo);
		var alvafen = Make("Alvafen");
		// The Alvafen object gets its own separate fade.
		var backFade = Boot.Fade(alvafen);
		Boot.Add<AlvafenJojulja>(alvafen, a => a.FadingJojulja = backFade);
		On(alvafen);

		// Foods and liquids.
		var food = Prefab("Food");
		Box(food, new Vector3(0.03f, 0.03f, 0.03f));
		// The food prefab carries both a box collider and a mesh collider, plus a Rigidbody.
		Boot.Add<MeshCollider>(food); Boot.Add<Rigidbody>(food); Boot.Add<EumsikMulchae>(food); Boot.Add<EumsikKkulGi>(food);
		Foods = Boot.Add<EumsikJojulja>(On(Make("EumsikJojulja")), f => { f.FoodPrefab = food; f.FoodFrontMaterial = mat; f.Liquid = mat; });

		// The tray, at the lower left of the dining view; its plates stand aside.
		var trayGo = Make("Tray", null, new Vector3(-0.2f, 0.2f, -0.3f));
		Transform Part(string name) { return On(Make(name, trayGo.transform)).transform; }
		var trayArea = Box(On(Make("TrayArea", trayGo.transform)), new Vector3(0.2f, 0.1f, 0.01f));
		// Placed by the GUI camera at x 100, not in the dining view.
		var trayButton = Box(On(Make("TrayButtonArea", null, new Vector3(100f, -5f, 1f))), new Vector3(0.01f, 0.01f, 0.01f));
		var trayPlate = Prefab("TrayPlate");
		Box(trayPlate, new Vector3(0.04f, 0.01f, 0.04f)); Boot.Add<SunbanJubsi>(trayPlate);
		var trayFood = Prefab("TrayFood");
		Box(trayFood, Vector3.one); Boot.Add<MeshFilter>(trayFood); Boot.Add<SunbanEumsik>(trayFood);
		var trayLiquid = Prefab("TrayLiquid");
		Boot.Add<MeshFilter>(trayLiquid, f => f.sharedMesh = Cube(0.01f));
		var trayLiquidFood = Prefab("TrayLiquidFood");
		Box(trayLiquidFood, Vector3.one); Boot.Add<MeshFilter>(trayLiquidFood); Boot.Add<TrayLiquidFood>(trayLiquidFood);
		Tray = Boot.Add<SunbanJojulja>(trayGo, t =>
		{
			t.TrayShelf = Part("Shelf"); t.TrayShelfGeo = Part("ShelfGeo"); t.TrayStuffHolder = Part("Stuff"); t.TempSpotHolder = Part("TempSpots");
			t.TrayItem = Part("TrayItem"); t.TrayItem43 = Part("TrayItem43");
			// The plate holder stands at x 20, apart from the dining view at x 0 and the kitchen
			// at x 10.
			t.PlateHolder = On(Make("TrayPlates", null, new Vector3(20f, 0f, 0f))).transform;
			t.TrayCollider = trayArea.GetComponent<Collider>(); t.TrayButtonCollider = trayButton.GetComponent<Collider>();
			t.PlatePrefab = trayPlate; t.TrayFoodPrefab = trayFood; t.TrayLiquidFoodPrefab = trayLiquidFood; t.TrayLiquid = trayLiquid;
			t.camScrollY = 0f; t.depthLen = 0.5f;
		});
		On(trayGo);

		// The kitchen table, its plates and the serving hatch (TrayToolButton).
		var plate = Prefab("Plate");
		Box(plate, new Vector3(0.03f, 0.004f, 0.03f));
		Boot.Add<JubangPlate>(plate, p => { p.JpFoods = new List<JubangPlateFood>(); p.JpLiquidFoods = new List<JubangLiquidFood>(); }); Boot.Add<JubangPlateDrag>(plate); Boot.Add<JubangPlateButton>(plate); Boot.Add<JubangPlateSmoke>(plate);
		Boot.Add<Animation>(plate);
		var jpFood = Prefab("PlateFood");
		Box(jpFood, Vector3.one); Boot.Add<MeshFilter>(jpFood); Boot.Add<MeshCollider>(jpFood); Boot.Add<JubangPlateFood>(jpFood);
		var jpLiquid = Prefab("PlateLiquid");
		Box(jpLiquid, Vector3.one); Boot.Add<MeshFilter>(jpLiquid); Boot.Add<JubangLiquidFood>(jpLiquid);
		var tableGo = Make("JubangTable");
		Table = Boot.Add<JubangTableController>(tableGo, t =>
		{
			t.JTStuffHolder = On(Make("JTStuff", null, new Vector3(10f, 0.25f, -0.2f))).transform;
			// The cup prefab is built on its own object under Prefabs by CupPrefab.
			t.PlatePrefab = plate; t.JpFoodPrefab = jpFood; t.JpLiquidPrefab = jpLiquid; t.CupPrefab = CupPrefab(Prefab("Cup"));
		});
		On(tableGo);
		var ani = Make("HatchAni");
		Clips(ani, ("hatchIdle", 1f));
		// The hatch uses a 0.3 s clip and a 1 s idle clip. The idle clip matches the one added to
		// the HatchAni object by name.
		Boot.Add<JubangGiguAni>(ani, g => { g.giguAni = new AnimationClip { name = "hatch", length = 0.3f }; g.giguAniIdle = new AnimationClip { name = "hatchIdle", length = 1f }; });
		On(ani);
		// Stands just in front of the kitchen camera, which is at x 10.
		var hatch = Box(Make("TrayToolButton", null, new Vector3(10.2f, 0.3f, -0.2f)), new Vector3(0.1f, 0.1f, 0.02f));
		var hint = On(Make("Hint", hatch.transform)); Boot.Add<MeshRenderer>(hint);
		Hatch = Boot.Add<TrayToolButton>(hatch, h =>
		{
			h.trayHint = hint.transform; h.jbGiguAni = ani.GetComponent<JubangGiguAni>();
			h.slotA = On(Make("SlotA", hatch.transform)).transform; h.slotB = On(Make("SlotB", hatch.transform)).transform;
		});
		On(hatch);

		// The dining room: the customer's table (holders) and the GUI buttons.
		var bubble = Make("Bubble", null, new Vector3(100f, 5f, 1f));
		var sprite = On(Make("Sprite", bubble.transform)); Boot.Add<SpriteRenderer>(sprite);
		Boot.Add<SpriteRenderer>(On(Make("Icon", sprite.transform)));
		Box(bubble, new Vector3(0.01f, 0.01f, 0.01f)); Boot.Add<BubbleButton>(bubble);
		On(bubble);
		var liquid = Prefab("SikdangLiquid");
		Box(liquid, new Vector3(0.03f, 0.03f, 0.03f)); Boot.Add<LiquidFoodGameObjectSikdang>(liquid); Boot.Add<LiquidDragSikdang>(liquid);
		var viewGo = Make("JuingongView");
		// The three plate holders are in a row at x -0.25, 0 and 0.25, all at the same height and
		// depth.
		Transform Holder(string name, float x) { return On(Make(name, viewGo.transform, new Vector3(x, 0.2f, -0.1f))).transform; }
		View = Boot.Add<JuingongViewJojulja>(viewGo, v =>
		{
			v.tray = On(Make("DishTray", viewGo.transform, new Vector3(0f, 0.1f, -0.3f))).transform;
			v.plateHolderCenter = Holder("Center", 0f); v.plateHolderA = Holder("A", -0.25f); v.plateHolderB = Holder("B", 0.25f);
			v.liquid = liquid; v.breadBubble = bubble;
		});
		On(viewGo);
		// Like the other buttons, it stands near the GUI camera at x 100.
		var toKitchen = Box(Make("MoveToJubang", null, new Vector3(100f, 0f, 0.3f)), new Vector3(0.03f, 0.03f, 0.01f));
		ToKitchen = Boot.Add<MoveToJubangButton>(toKitchen, b => b.anim = Clips(toKitchen, ("buttonAnimNormal", 0.2f), ("buttonAnimIdle", 0.2f), ("buttonAnimPingPong", 0.5f)));
		On(toKitchen);

		// The customer: JuingongBurugi loads the placeholder model; the rig's bones and the mouth are the host's.
		Taste = Host.CreateAsset<JuingongEumsikPyungga>(t => { t.Chocolate = 3f; t.OriginChocolate = -3f; t.PepperValue = -6f; });
		Liked = Blueprint(EumsikJongryu.CHOCOLATE);
		Disliked = Blueprint(EumsikJongryu.O_CHOCO);
		var model = Prefab("judy");
		Clips(model, ("idle", 2f), ("eat", 1f), ("eat_like", 1f), ("eat_dislike", 1f), ("drink", 2f), ("react_dish", 1f), ("react_hot", 1f));
		// The model is registered under a resource path and CharacterToLoad is set before
		// JuingongBurugi is added, so the load it performs can find the model.
		Host.RegisterResource("Character/judy", model);
		JuingongBurugi.CharacterToLoad = Character.JUDY;
		var cust = Make("Juingong", null, new Vector3(0f, 0.25f, 0.15f));
		Transform Bone(string name, Vector3 at) { var b = On(Make(name, cust.transform)).transform; b.position = at; return b; }
		var neck = Bone("Neck", new Vector3(0f, 0.35f, 0.15f));
		var head = Bone("Head", new Vector3(0f, 0.4f, 0.15f));
		var leftEye = Bone("LeftEye", new Vector3(-0.02f, 0.38f, 0.1f));
		var rightEye = Bone("RightEye", new Vector3(0.02f, 0.38f, 0.1f));
		var mouth = Box(On(Make("Mouth", cust.transform)), new Vector3(0.06f, 0.04f, 0.02f));
		mouth.transform.position = Mouth;
		// The outer mouth area (0.2 × 0.12) is a child collider around the smaller inner collider
		// (0.06 × 0.04).
		var outer = Box(On(Make("MouthArea", mouth.transform)), new Vector3(0.2f, 0.12f, 0.02f));
		Boot.Add<JuingongLip>(mouth, l => { l.InnerCollider = mouth.GetComponent<Collider>(); l.OuterCollider = outer.GetComponent<Collider>(); l.mouth = mouth.transform; });
		Boot.Add<JuingongBurugi>(cust);
		Customer = Boot.Add<JuingongJojulja>(cust, c => c.FoodEvaluation = Taste);
		Noon = Boot.Add<JuingongNoonJojulja>(cust, n =>
		{
			n.NeckBone = neck; n.HeadBone = head; n.LeftEye = leftEye; n.RightEye = rightEye; n.DepthToCamera = 1f;
			n.EyeLookCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
		});
		// IdleClip gets the same four bones the eye and head controller uses, so both act on them
		// each frame.
		Boot.Add<IdleClip>(cust, p => p.Bones = new[] { neck, head, leftEye, rightEye });
		On(cust);
		// Looked up after the customer is switched on, so the Animation on the loaded model can be
		// found.
		Model = cust.GetComponentInChildren<Animation>();
		Host.Step(3);
	}

	/// <summary>
	/// The game camera's screen point. The conversion to Vector2 drops the depth.
	/// </summary>
	public Vector2 Screen(Vector3 world) { return Cam.WorldToScreenPoint(world); }

	public EumsikGakChae NewFood(EumsikBoksa blueprint) { return Foods.CreateFoodInstance(blueprint); }

	/// <summary>A liquid made from one ingredient, as the juicer makes it.</summary>
	public LiquidFoodInstance NewDrink(EumsikBoksa ingredient)
	{
		// The drink's mesh is a 0.01 cube. Its cooking state is copied from a newly made food of
		// the ingredient.
		var drink = Foods.CreateLiquidInstance(Cube(0.01f));
		drink.AddCookingStateFromFoodinst(NewFood(ingredient));
		return drink;
	}

	/// <summary>A dish as setDishFinised leaves it before the customer: a kitchen plate in a holder, its drag and button off.</summary>
	public JubangPlate ServedPlate(Transform holder)
	{
		// A copy of the table's plate prefab under the holder, turned -90 degrees about y and
		// scaled sevenfold.
		var plate = Object.Instantiate(Table.PlatePrefab, holder).GetComponent<JubangPlate>();
		plate.transform.localRotation = Quaternion.Euler(0f, -90f, 0f);
		plate.transform.localScale = new Vector3(7f, 7f, 7f);
		plate.GetComponent<JubangPlateButton>().enabled = false;
		plate.GetComponent<JubangPlateDrag>().enabled = false;
		return plate;
	}

	/// <summary>The cup prefab (JubangTableController.CupPrefab) built on go: a kitchen plate marked as a cup, with its water and straw.</summary>
	public static GameObject CupPrefab(GameObject go)
	{
		Box(go, new Vector3(0.05f, 0.1f, 0.05f));
		Boot.Add<JubangPlate>(go, p => { p.JpFoods = new List<JubangPlateFood>(); p.JpLiquidFoods = new List<JubangLiquidFood>(); });
		Boot.Add<JubangPlateDrag>(go, d => d.isCup = true); Boot.Add<JubangPlateButton>(go);
		// The cup's Animation holds a single 0.8 s clip named jubangcup.
		Boot.Add<Animation>(go).AddClip(new AnimationClip { name = "jubangcup", length = 0.8f }, "jubangcup");
		var water = On(Make("Water", go.transform));
		Boot.Add<SkinnedMeshRenderer>(water, r => r.sharedMesh = new Mesh());
		var straw = On(Make("Straw", go.transform));
		var cup = Boot.Add<JubangTableCup>(go);
		// The water and straw both point back at the same JubangTableCup, and the straw also
		// points at the cup's water.
		cup.cw = Boot.Add<JubangTableCupWater>(water, w => { w.topBone = On(Make("Top", water.transform)).transform; w.jsCup = cup; });
		Boot.Add<JubangTableCupStraw>(straw, st =>
		{
			st.jtCup = cup; st.jtCupWater = cup.cw;
			// The straw's middle joint is 0.08 above the straw and its top joint 0.1 above.
			st.midJoint = On(Make("Mid", straw.transform, new Vector3(0f, 0.08f, 0f))).transform;
			st.topJoint = On(Make("TopJoint", straw.transform, new Vector3(0f, 0.1f, 0f))).transform;
		});
		return go;
	}

	/// <summary>A tool scene as GiguLoader builds it: only its settings matter to the tray's shaker.</summary>
	public GiguJojulja OpenTool(Vector3 at)
	{
		var go = Make("ToolScene");
		var tool = On(Make("Tool", go.transform, at)).transform;
		// Tool, toolGigu and spawnPos all share one transform at the given point, with a tool
		// radius of 1.
		var gigu = Boot.Add<GiguJojulja>(go, g => { g.tool = g.toolGigu = g.spawnPos = tool; g.toolRadius = 1f; });
		On(go);
		return gigu;
	}

	/// <summary>A spice shaker standing on the tray, in front of its collider.</summary>
	public SunbanHangmok Shaker(SpiceTaste taste)
	{
		var go = Box(Make("Shaker", Tray.TrayStuffHolder), new Vector3(0.04f, 0.06f, 0.02f));
		// At z -0.31 the shaker is 0.01 nearer the camera than the tray area at z -0.3, so it is
		// in front of the tray's collider.
		go.transform.position = new Vector3(-0.2f, 0.2f, -0.31f);
		ParticleSystem Particles(string name) { return Boot.Add<ParticleSystem>(On(Make(name, go.transform))); }
		// The shaker has two particle systems on separate children: one for sprinkling and one for
		// bursts.
		var shaker = Boot.Add<SunbanHangmok>(go, h => { h.taste = taste; h.particleSystem = Particles("Sprinkle"); h.burstParticleSystem = Particles("Burst"); });
		On(go);
		return shaker;
	}
}
