// The host's part for the kitchen: what the game's one scene holds around the kitchen (Jubang) and the dining room
// (Sikdang): cameras, touch, sound, GUI buttons, the fridge, the serving tray, the kitchen table with its trash bin and
// tray tool button, the customer's mouth, and a tool scene ("Gigu") that GiguLoader loads on top.
// The game camera stands at (0, 0.5, -1) looking along +z; the GUI camera stands apart at (10, 0, 0).
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the whole kitchen and dining scene in its constructor. Each group of objects is filled
/// while inactive, and its components receive their fields through Add's set callback before the
/// group is activated. The constructor ends with a single Host.Step.
/// </summary>
public class KitchenScene
{
	/// <summary>
	/// These layer numbers go both into Host.layers and to the tray and table controllers; the tool
	/// layer, 9, is registered by number only.
	/// </summary>
	public const int TrayLayer = 10, JTLayer = 12;
	public readonly Camera Game, Gui;
	public readonly EumsikBoksa Choco, Flour;
	public readonly EumsikJojulja Foods;
	public readonly NangJangJojulja Fridge;
	public readonly NangjangEumsikSpawner[] Slots;
	public readonly JuingongJojulja Customer;
	public readonly JuingongLip Lip;
	public readonly SunbanJojulja Tray;
	public readonly TrayButton TrayBtn;
	public readonly GuiJojulja Ui;
	public readonly JubangTableController Table;
	public readonly SseuRaeGiButton Trash;
	public readonly TrayToolButton TrayTool;
	public readonly GiguLoader Loader;
	public readonly SceneLoader Scenes;
	public readonly Transform Prefabs;

	/// <summary>
	/// Public cube mesh of the given edge length, taken from Stage.Cube; the private Box overload
	/// instead adds a BoxCollider of the given size to an object.
	/// </summary>
	public static Mesh Box(float size) { return Stage.Cube(size); }

	static GameObject Make(string name, Transform parent = null, Vector3 pos = default(Vector3)) { return Boot.Make(name, parent, pos); }
	static T Add<T>(GameObject go, System.Action<T> set = null) where T : Component { return Boot.Add(go, set); }
	static BoxCollider Box(GameObject go, Vector3 size) { return Add<BoxCollider>(go, b => b.size = size); }
	/// <summary>A prefab: active itself under the inactive prefab holder, so only its copies run.</summary>
	GameObject Prefab(string name) { var go = Make(name, Prefabs); go.SetActive(true); return go; }
	/// <summary>
	/// Wraps Boot.Animation with a fixed 0.3f argument for the button, tray and bin clips; the
	/// customer calls Boot.Animation directly with 1.5f.
	/// </summary>
	static Animation Anim(GameObject go, params string[] clips) { return Boot.Animation(go, 0.3f, clips); }

	/// <summary>
	/// Set only when Juicer builds the Jewsergi scene, and null before that.
	/// </summary>
	public JewsergiCup Cup;
	/// <summary>
	/// Kept past the constructor because every GiguJojulja that Tool builds is handed this same
	/// Liquid prefab.
	/// </summary>
	readonly GameObject liquid;

	/// <summary>beforeStart runs when every object is made, before the first frame (saved values, scene state).</summary>
	public KitchenScene(System.Action beforeStart = null)
	{
		Host.layers["tool"] = 9; Host.layers["tray"] = TrayLayer; Host.layers["jubang"] = JTLayer;
		Prefabs = Make("Prefabs").transform;

		var data = Make("LocalDataController");
		Add<LocalDataController>(data);
		Boot.Activate(data);
		var sound = Make("Sound");
		Add<SoriJojulja>(sound);
		// Each event field gets its own clip from Boot.Sound by name, and Played later finds a
		// sound by that same clip name.
		Add<AlvafenSoriJungsim>(sound, s =>
		{
			s.FridgeOpen = Boot.Sound("FridgeOpen"); s.FridgeClose = Boot.Sound("FridgeClose");
			s.TrayOpen = Boot.Sound("TrayOpen"); s.TrayClose = Boot.Sound("TrayClose"); s.ToolBackButton = Boot.Sound("ToolBackButton");
			s.PlateTouch = Boot.Sound("PlateTouch"); s.PlateOnGigu = Boot.Sound("PlateOnGigu"); s.FoodLongPress = Boot.Sound("FoodLongPress");
		});
		Boot.Activate(sound);

		var ts = Make("TouchSystem");
		Add<TouchSystem>(ts);
		Boot.Activate(ts);
		var cam = Make("Main Camera", null, new Vector3(0, 0.5f, -1));
		Game = Add<Camera>(cam, c => c.nearClipPlane = 0.01f);
		Add<GameCamera>(cam);
		Boot.Activate(cam);
		// The tray camera starts at the main camera's position but with a narrow 23° view.
		var tcam = Make("TrayCamera", null, cam.transform.position);
		Add<Camera>(tcam, c => { c.fieldOfView = 23f; c.nearClipPlane = 0.01f; });
		Add<SunbanCamera>(tcam);
		Boot.Activate(tcam);
		// Placed at (10, 0, 0), away from the game scene. The GUI below hangs under this camera,
		// so GuiScreen projects GUI objects through it.
		var gcam = Make("GUICamera", null, new Vector3(10, 0, 0));
		Gui = Add<Camera>(gcam, c => c.nearClipPlane = 0.01f);
		Add<GUICamera>(gcam);
		Boot.Activate(gcam);

		var loaders = Make("Loaders");
		// SceneLoader and AlvafenJojulja share this one fade object.
		var fade = Boot.Fade(loaders);
		Scenes = Add<SceneLoader>(loaders, s => s.FadingJojulja = fade);
		Add<AlvafenJojulja>(loaders, a => a.FadingJojulja = fade);
		Loader = Add<GiguLoader>(loaders);
		Add<ParticleHub>(loaders);
		Boot.Activate(loaders);

		// The GUI: top buttons 0.3 in front of the GUI camera, the shop panel hidden.
		var gui = Make("GUI", gcam.transform);
		var shop = Make("Shop", gui.transform);
		// Buttons sit 0.3 in front of the GUI camera along its local z, with colliders 2 cm by 2
		// cm and 1 mm thin.
		var shopBtn = Make("ShopButton", gui.transform, new Vector3(0, 0.05f, 0.3f));
		var shopSprite = Make("Sprite", shopBtn.transform);
		Add<SpriteRenderer>(shopSprite);
		Boot.Activate(shopSprite);
		Box(shopBtn, new Vector3(0.02f, 0.02f, 0.001f));
		Add<ShopButton>(shopBtn, b => b.sprite = shopSprite.transform);
		var gradeBtn = Make("GradeButton", gui.transform);
		var gauge = Make("Gauge", gradeBtn.transform);
		gauge.SetActive(true);
		Add<GradeButton>(gradeBtn, b => b.gaugeImg = gauge);
		var recipeBtn = Make("RecipeButton", gui.transform);
		Add<RecipeUI>(recipeBtn);
		var back = Make("BackButton", gui.transform, new Vector3(0, 0.05f, 0.3f));
		var backTray = Make("TrayP", back.transform);
		backTray.SetActive(true);
		Box(back, new Vector3(0.02f, 0.02f, 0.001f));
		Add<BackButton>(back, b => { b.trayP = backTray.transform; b.anim = Anim(back, "buttonAnimNormal", "buttonAnimIdle"); });
		var trayBtn = Make("TrayButton", gui.transform, new Vector3(0, 0.03f, 0.3f));
		var trayP = Make("TrayP", trayBtn.transform);
		// The buttonAnim clip carries an event at 0.1 that names ChangeTrayBtn. TrayButtonChange
		// is added below to this same trayP object, which is where Unity delivers animation
		// events.
		Anim(trayP, "buttonAnim").GetClip("buttonAnim").Events.Add((0.1f, "ChangeTrayBtn"));
		trayP.SetActive(true);
		var on = Make("On", trayBtn.transform); var off = Make("Off", trayBtn.transform);
		off.SetActive(true);
		// The collider made here is also handed to the tray as its TrayButtonCollider.
		TrayBtn = Add<TrayButton>(trayBtn, b => { b.col = Box(trayBtn, new Vector3(0.02f, 0.02f, 0.001f)); b.trayP = trayP.transform; b.trayOn = on.transform; b.trayOff = off.transform; });
		Add<TrayButtonChange>(trayP, c => { c.trayBtn = TrayBtn; c.backBtn = back.GetComponent<BackButton>(); });
		var deco = Make("PlateDecoButton", gui.transform);
		Add<plateDeCoButton>(deco);
		deco.SetActive(true);
		Ui = Add<GuiJojulja>(gui, g =>
		{
			g.shop = shop; g.shopButton = shopBtn; g.gradeButton = gradeBtn; g.recipeButton = recipeBtn;
			g.backButton = back; g.trayRootButton = trayBtn; g.plateDeCoButton = deco;
		});
		// The shop button is activated only after GuiJojulja holds its reference.
		shopBtn.SetActive(true);
		Boot.Activate(gui);

		// Foods: a 3 cm chocolate cube.
		var foodPrefab = Prefab("Food");
		Add<MeshCollider>(foodPrefab);
		Add<Rigidbody>(foodPrefab);
		Add<EumsikMulchae>(foodPrefab);
		Add<EumsikKkulGi>(foodPrefab);
		var packPrefab = Prefab("Pack");
		Add<PackedFoodGameObject>(packPrefab); Add<PackFoodDrag>(packPrefab); Add<MeshFilter>(packPrefab); Add<MeshRenderer>(packPrefab); Box(packPrefab, Vector3.one * 0.03f);
		var foods = Make("EumsikJojulja");
		Foods = Add<EumsikJojulja>(foods, f =>
		{
			f.FoodPrefab = foodPrefab; f.PackPrefab = packPrefab; f.FoodFrontMaterial = new Material((Shader)null); f.Liquid = new Material((Shader)null);
			f.FridgeFoodScale = f.TrayFoodScale = f.JubangTableFoodScale = 1f; f.BaseLiftOffset = 0f;
		});
		Boot.Activate(foods);
		// The two blueprints differ only in name and isPack; both have 3 cm display and hull
		// meshes and every scale set to 1. Both are of type CHOCOLATE, the type that the
		// customer's evaluation below scores at 3.
		EumsikBoksa Blueprint(string name, bool pack) => Host.CreateAsset<EumsikBoksa>(b =>
		{
			b.name = name; b.isPack = pack; b.DisplayMesh = Box(0.03f); b.HullMesh = Box(0.03f); b.Scale = b.ColMeshSCale = b.trayScale = b.JubangScale = b.SikdangScale = 1f;
			b.SikdangColMeshScale = Vector3.one; b.Type = EumsikJongryu.CHOCOLATE;
			// The texture resolves by the key choco, which is registered with Host just below,
			// before the first frame.
			b.Texture = Host.CreateAsset<ProxyTexture>(t => t.DefaultResTexture = "choco");
		});
		Choco = Blueprint("Choco", false);
		Flour = Blueprint("Flour", true);
		Host.RegisterResource("choco", new Texture2D(2, 2) { name = "choco" });

		// The dining room's customer: its mouth at the upper left of the view.
		var customer = Make("Customer", null, new Vector3(-0.25f, 0.62f, 0.5f));
		Customer = Add<JuingongJojulja>(customer, c =>
		{
			c.FoodEvaluation = Host.CreateAsset<JuingongEumsikPyungga>(e => e.Chocolate = 3f);
		});
		Boot.Animation(customer, 1.5f, "idle", "eat_like", "eat_dislike");
		var inner = Make("Inner", customer.transform); inner.SetActive(true);
		var outer = Make("Outer", customer.transform); outer.SetActive(true);
		// Two boxes on the customer: a 12 cm inner box whose transform is the mouth, inside a 30
		// cm outer one, both 5 cm deep.
		Lip = Add<JuingongLip>(customer, l => { l.InnerCollider = Box(inner, new Vector3(0.12f, 0.12f, 0.05f)); l.OuterCollider = Box(outer, new Vector3(0.3f, 0.3f, 0.05f)); l.mouth = inner.transform; });
		Boot.Activate(customer);

		// The fridge: its shelf root slides 0.1 toward the camera; two slots, the lower one a locked extra food.
		var fridgeFood = Prefab("FridgeFood");
		Add<BoxCollider>(fridgeFood);
		Add<NangjangEumsik>(fridgeFood);
		Add<NangjangDragable>(fridgeFood);
		var adButton = Prefab("PlayAdsButton");
		Add<PlayAdsButton>(adButton);
		var fridge = Make("Fridge", null, new Vector3(0.15f, 0.45f, 0f));
		var body = Make("FridgeBody", fridge.transform); body.SetActive(true);
		var front = Make("Front", fridge.transform, new Vector3(0, 0, 0.02f)); front.SetActive(true);
		var spawners = Make("Spawners", fridge.transform);
		Slots = new NangjangEumsikSpawner[2];
		for (int i = 0; i < 2; i++)
		{
			// Slots stand 8 cm apart around the spawner root: slot 0 at y 0.04 and slot 1 at y
			// -0.04.
			var slot = Make("Slot" + i, spawners.transform, new Vector3(0, 0.04f - 0.08f * i, 0));
			// The index is copied so each set callback keeps its own value; a C# for loop shares
			// one i, which reads 2 once the loop ends.
			int n = i;
			// Only slot 1 is an extra food, with ExFoodNum 1, and both slots spawn the Choco
			// blueprint.
			Slots[i] = Add<NangjangEumsikSpawner>(slot, s => { s.EumsikBoksa = Choco; s.isExFood = n == 1; s.ExFoodNum = n; });
			slot.SetActive(true);
		}
		Fridge = Add<NangJangJojulja>(fridge, f =>
		{
			f.SlideOutDist = -0.1f; f.CameraScroll = 0.05f; f.MaxScrollY = 0.1f; f.PlayAdsButton = adButton; f.FoodSpawnerRoot = spawners;
			f.FridgeFoodPrefab = fridgeFood; f.FridgeBody = body;
			// col is the thin 1 cm front face and FridgeArea the full 6 cm deep box.
			// FridgeOpenArea sits on the body, with its centre set in the body's local space.
			f.col = Box(front, new Vector3(0.12f, 0.16f, 0.01f));
			f.FridgeArea = Box(fridge, new Vector3(0.12f, 0.16f, 0.06f));
			f.FridgeOpenArea = Add<BoxCollider>(body, b => { b.center = new Vector3(0, 0.45f, 0); b.size = new Vector3(0.12f, 0.16f, 0.06f); });
		});
		Boot.Activate(fridge);

		// The serving tray along the bottom of the view, 0.4 in front of the camera, turned over so that its shelf hides downward.
		var plate = Prefab("TrayPlate");
		Box(plate, new Vector3(0.04f, 0.01f, 0.04f));
		Add<SunbanJubsi>(plate);
		var trayFood = Prefab("TrayFood");
		Add<MeshFilter>(trayFood);
		Add<BoxCollider>(trayFood);
		Add<SunbanEumsik>(trayFood);
		var trayLiquid = Prefab("TrayLiquid");
		Add<MeshFilter>(trayLiquid, m => m.sharedMesh = Box(0.03f));
		var trayLiquidFood = Prefab("TrayLiquidFood");
		Add<MeshFilter>(trayLiquidFood);
		Add<BoxCollider>(trayLiquidFood);
		Add<TrayLiquidFood>(trayLiquidFood);
		liquid = Prefab("Liquid");
		Box(liquid, new Vector3(0.03f, 0.03f, 0.03f));
		var surface = Make("Surface", liquid.transform);
		Add<MeshRenderer>(surface);
		surface.SetActive(true);
		Add<LiquidFoodGameObject>(liquid);
		Add<LiquidDrag>(liquid);
		var tray = Make("Tray", null, new Vector3(0, 0.45f, -0.6f));
		// A 180° turn about x flips the tray, so its local up points down.
		tray.transform.localRotation = Quaternion.Euler(180, 0, 0);
		var shelf = Make("Shelf", tray.transform);
		var geo = Make("ShelfGeo", shelf.transform); geo.SetActive(true);
		var holder = Make("PlateHolder", shelf.transform, new Vector3(-0.045f, 0, 0)); holder.SetActive(true);
		var stuff = Make("Stuff", shelf.transform); stuff.SetActive(true);
		var item = Make("TrayItem", shelf.transform); item.SetActive(true);
		// TrayItem43 is the only shelf child left inactive.
		var item43 = Make("TrayItem43", shelf.transform);
		shelf.SetActive(true);
		Tray = Add<SunbanJojulja>(tray, t =>
		{
			t.TrayShelf = shelf.transform; t.TrayShelfGeo = geo.transform; t.PlateHolder = holder.transform; t.TrayStuffHolder = stuff.transform;
			t.TrayItem = item.transform; t.TrayItem43 = item43.transform; t.PlatePrefab = plate; t.TrayFoodPrefab = trayFood;
			// The same TrayLiquid prefab also serves as the mixture mesh.
			t.TrayLiquidFoodPrefab = trayLiquidFood; t.TrayLiquid = trayLiquid; t.TrayMixtureMesh = trayLiquid; t.TrayLayer = TrayLayer;
			t.TrayCollider = Box(tray, new Vector3(0.3f, 0.03f, 0.01f)); t.TrayButtonCollider = TrayBtn.col; t.camScrollY = 0.01f;
		});
		Boot.Activate(tray);

		// The kitchen table: plates 0.22 apart leftward from the holder, the trash bin and the tray tool button beside them.
		var jpFood = Prefab("JpFood");
		Add<MeshFilter>(jpFood);
		Add<BoxCollider>(jpFood);
		Add<MeshCollider>(jpFood);
		Add<JubangPlateFood>(jpFood);
		var jpPlate = Prefab("JpPlate");
		Box(jpPlate, new Vector3(0.1f, 0.02f, 0.1f));
		// Both plate lists start empty on the prefab; tests index JpFoods and JpLiquidFoods
		// directly after adding food.
		Add<JubangPlate>(jpPlate, p => { p.JpFoods = new System.Collections.Generic.List<JubangPlateFood>(); p.JpLiquidFoods = new System.Collections.Generic.List<JubangLiquidFood>(); });
		Add<JubangPlateDrag>(jpPlate);
		var table = Make("JubangTable", null, new Vector3(0.22f, 0.4f, 0.5f));
		var jt = Make("JTStuffHolder", table.transform); jt.SetActive(true);
		// DiningTests finds a served plate or cup as the first child of JTStuffHolder.
		Table = Add<JubangTableController>(table, t => { t.JTStuffHolder = jt.transform; t.PlatePrefab = jpPlate; t.JpFoodPrefab = jpFood; t.JTLayer = JTLayer; });
		Boot.Activate(table);
		var bin = Make("TrashBin", null, new Vector3(-0.4f, 0.3f, 0.5f));
		Box(bin, new Vector3(0.1f, 0.1f, 0.1f));
		Anim(bin, "trash", "trashIdle");
		var binAni = Add<JubangGiguAni>(bin);
		Trash = Add<SseuRaeGiButton>(bin, t => { t.jbGiguAni = binAni; t.releaseSound = Boot.Sound("Trash"); });
		Boot.Activate(bin);
		var trayTool = Make("TrayToolButton", null, new Vector3(0.35f, 0.6f, 0.5f));
		Box(trayTool, new Vector3(0.1f, 0.1f, 0.1f));
		var slotA = Make("SlotA", trayTool.transform); slotA.SetActive(true);
		var slotB = Make("SlotB", trayTool.transform); slotB.SetActive(true);
		var hint = Make("Hint", trayTool.transform);
		Add<MeshRenderer>(hint);
		hint.SetActive(true);
		// The 0.3 s trayTool clip is handed to JubangGiguAni, not to the Animation component,
		// which is added with no clips.
		var toolClip = new AnimationClip { name = "trayTool", length = 0.3f };
		Add<Animation>(trayTool);
		var toolAni = Add<JubangGiguAni>(trayTool, a => a.giguAni = toolClip);
		TrayTool = Add<TrayToolButton>(trayTool, t => { t.trayHint = hint.transform; t.slotA = slotA.transform; t.slotB = slotB.transform; t.jbGiguAni = toolAni; });
		Boot.Activate(trayTool);

		// Scene names map to builders that run when the scene is loaded; Jewsergi builds the Gigu
		// tool as well, since Juicer starts from Tool.
		Host.RegisterScene("Gigu", () => Tool());
		Host.RegisterScene("Jewsergi", () => Juicer());
		// beforeStart sees every object but no frame yet, and the single Step after it starts the
		// game.
		beforeStart?.Invoke();
		Host.Step();
	}

	public GiguJojulja Tool()
	{
		var root = Make("Gigu");
		// The tool stands at depth 1.5 and height 0.35, with a ground depth of 2.5 and a radius of
		// 0.2; tool and toolGigu are the same transform.
		var tool = Make("Tool", root.transform, new Vector3(0, 0.35f, 1.5f)); tool.SetActive(true);
		var gigu = Add<GiguJojulja>(root, g => { g.tool = tool.transform; g.toolGigu = tool.transform; g.GroundDepth = 2.5f; g.toolRadius = 0.2f; g.liquid = liquid; });
		Boot.Activate(root);
		return gigu;
	}

	/// <summary>The juicer: the tool and its cup, which rests in a holder at the tool's right.</summary>
	void Juicer()
	{
		var root = Tool().transform;
		// The holder sits 0.08 to the tool's right, at the same height and depth.
		var holder = Make("CupHolder", root, new Vector3(0.08f, 0.35f, 1.5f));
		holder.SetActive(true);
		var cup = Make("Cup", holder.transform);
		Box(cup, new Vector3(0.04f, 0.06f, 0.04f));
		var water = Make("Water", cup.transform);
		var bone = Make("Top", water.transform); bone.SetActive(true);
		var mesh = Box(0.03f);
		// One default BoneWeight per vertex gives the skinned mesh weights that match its vertex
		// count, and normals are recomputed before the mesh is used.
		mesh.boneWeights = new BoneWeight[mesh.vertexCount];
		mesh.RecalculateNormals();
		Add<SkinnedMeshRenderer>(water, r => r.sharedMesh = mesh);
		// The cup and its water point at each other, cw on the cup and jsCup on the water, and
		// both links are set before either object is activated.
		Cup = Add<JewsergiCup>(cup, c => c.cw = Add<CupWater>(water, w => { w.topBone = bone.transform; w.jsCup = c; }));
		water.SetActive(true);
		Boot.Activate(cup);
	}

	/// <summary>A food on the table where the fridge or a tool leaves one (EumsikJojulja.CreateTableFood, as the fridge calls it).</summary>
	public EumsikMulchae TableFood(Vector3 pos)
	{
		// Builds a new Choco instance, places it at pos unrotated, and steps one frame before
		// returning it.
		var fgo = Foods.CreateTableFood(Foods.CreateFoodInstance(Choco), null, pos, Quaternion.identity);
		Host.Step();
		return fgo;
	}

	public Vector2 Screen(Vector3 world) { return Game.WorldToScreenPoint(world); }
	/// <summary>
	/// Projects through the GUI camera for GUI buttons, whereas Screen uses the game camera.
	/// </summary>
	public Vector2 GuiScreen(Vector3 world) { return Gui.WorldToScreenPoint(world); }
	/// <summary>
	/// True when any live AudioSource is playing a clip of that name, such as the Boot.Sound names
	/// given above.
	/// </summary>
	public static bool Played(string clip) { return Host.Live<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip); }
}
