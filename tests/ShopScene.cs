// The host's part for the shop and panels: the dining room with its UI as the scene would hold it (one camera serving as game,
// GUI and tray camera; save store, sound, customer view, fridge, GUI buttons, panels that start hidden, the shop behind
// the parents' keypad, ads and share), plus a locked tray item of the deco tool and the glazing tool.
// Layout: the GUI buttons place themselves 0.3 in front of the camera; panel colliders stand at z = 5.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopScene
{
	/// <summary>
	/// One camera carries Camera, GUICamera, GameCamera and SunbanCamera, so every screen point the
	/// tests compute goes through it.
	/// </summary>
	public Camera Cam;
	public GuiJojulja Gui;
	public AlvafenSoriJungsim Bank;
	public SoriJojulja Sound;
	public GradeUI Grade;
	public NangJangJojulja Fridge;
	public GameObject GiftBox;
	/// <summary>
	/// Every object made through Make or Child is recorded here. A repeated name replaces the
	/// earlier entry, so the indexer returns the latest one.
	/// </summary>
	readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

	/// <summary>
	/// An unknown name throws KeyNotFoundException from the dictionary.
	/// </summary>
	public GameObject this[string name] { get { return named[name]; } }

	/// <summary>An inactive top-level object (activated by the caller, or left hidden as a panel).</summary>
	GameObject Make(string name, Vector3 position = default(Vector3))
	{
		return named[name] = Boot.Make(name, null, position);
	}

	/// <summary>A child object, active itself; with box > 0 it carries a box collider of that size.</summary>
	GameObject Child(string name, GameObject parent, Vector3 position, float box = 0f)
	{
		var go = new GameObject(name);
		// Parented with worldPositionStays false before localPosition is set, so the position is
		// relative to the parent.
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = position;
		// The size applies to every axis, so 0.2 gives a 0.2 cube.
		if (box > 0f) go.AddComponent<BoxCollider>().size = Vector3.one * box;
		return named[name] = go;
	}

	T One<T>(string name, Action<T> set = null) where T : Component
	{
		// Settings are applied to the component while the object is still inactive, and only then
		// is it activated.
		var go = Make(name);
		var c = Boot.Add(go, set);
		Boot.Activate(go);
		return c;
	}

	static Animation Clips(GameObject go, params string[] names)
	{
		var anim = go.AddComponent<Animation>();
		// Each clip is 0.1 s long and registered under its own name, so IsPlaying checks on that
		// name find it.
		foreach (var n in names) anim.AddClip(new AnimationClip { name = n, length = 0.1f }, n);
		return anim;
	}

	static SoriHyogwa Effect(string name, params string[] clips)
	{
		// Each effect clip is 0.5 s long. ToolBackButton gets two clips for the tests that check
		// clip choice.
		return Host.CreateAsset<SoriHyogwa>(h => { h.name = name; h.Clips = Array.ConvertAll(clips, c => Boot.Clip(c, 0.5f)); });
	}

	/// <summary>Builds the scene; nothing has started yet (the caller runs the frames).</summary>
	public static ShopScene Build()
	{
		var s = new ShopScene();
		var cam = s.Make("Main Camera");
		// A near plane of 0.01 keeps the GUI buttons 0.3 in front of the camera inside the view.
		s.Cam = Boot.Add<Camera>(cam, c => c.nearClipPlane = 0.01f);
		Boot.Add<GUICamera>(cam);
		Boot.Add<GameCamera>(cam);
		Boot.Add<SunbanCamera>(cam);
		s.One<TouchSystem>("TouchSystem", t => t.MainCamera = s.Cam);
		// The camera is activated only after all four camera components and the TouchSystem
		// referring to it exist.
		Boot.Activate(cam);

		s.One<LocalDataController>("LocalDataController");
		var sound = s.Make("Sound");
		s.Sound = Boot.Add<SoriJojulja>(sound);
		// The bank gets the effects and the glazing loop the sound tests name, with clip names the
		// tests check.
		s.Bank = Boot.Add<AlvafenSoriJungsim>(sound, b =>
		{
			b.ToolBackButton = Effect("ToolBackButton", "back1", "back2");
			b.FridgeOpen = Effect("FridgeOpen", "fridgeOpen");
			b.FridgeClose = Effect("FridgeClose", "fridgeClose");
			b.CameraShot = Effect("CameraShot", "shutter");
			b.glazerGlazingLoop = Host.CreateAsset<SoriBanbok>(l => { l.name = "glazerGlazingLoop"; l.Clips = new[] { Boot.Clip("glazeLoop", 1f) }; });
		});
		Boot.Activate(sound);
		var fadeHolder = s.Make("Fade");
		var fade = Boot.Fade(fadeHolder);
		Boot.Activate(fadeHolder);
		s.One<DataJaryo>("DataJaryo");
		// One fade object is shared by Alvafen and SceneLoader.
		s.One<AlvafenJojulja>("Alvafen", a => a.FadingJojulja = fade);
		s.One<SceneLoader>("SceneLoader", l => l.FadingJojulja = fade);
		s.One<EumsikJojulja>("EumsikJojulja");
		s.One<JuingongJojulja>("Juingong");
		var view = s.Make("JuingongView");
		Boot.Add<JuingongViewJojulja>(view, v =>
		{
			// The tray stands at z = 5, the depth of the panel colliders. The holders sit at the
			// view's origin.
			v.tray = s.Child("Tray", view, new Vector3(0, -3, 5)).transform;
			v.plateHolderCenter = s.Child("HolderCenter", view, Vector3.zero).transform;
			v.plateHolderA = s.Child("HolderA", view, Vector3.zero).transform;
			v.plateHolderB = s.Child("HolderB", view, Vector3.zero).transform;
		});
		Boot.Activate(view);
		s.One<IAPJojulja>("IAP");
		s.One<UnityAdsJojulja>("UnityAds");
		s.GiftBox = s.One<GiftBoxController>("GiftBox").gameObject;

		// GUI buttons (0.008 wide at 0.3 in front of the camera) and the panels they open.
		var shopBtn = s.Make("ShopButton");
		// The 0.008 box matches the size of the GUI buttons 0.3 in front of the camera.
		shopBtn.AddComponent<BoxCollider>().size = Vector3.one * 0.008f;
		Clips(shopBtn, "buttonAnimNormal");
		var shopSprite = s.Child("ShopSprite", shopBtn, Vector3.zero);
		shopSprite.AddComponent<SpriteRenderer>();
		Boot.Add<ShopButton>(shopBtn, b => b.sprite = shopSprite.transform);

		var keypad = s.Make("ParentsLock");
		Clips(keypad, "parentsNoanim");
		// Each key is a child with a 0.2 box collider and a ParentsLockKeypadKey component.
		Func<string, Vector3, ParentsLockKeypadKey> key = (n, p) => s.Child(n, keypad, p, 0.2f).AddComponent<ParentsLockKeypadKey>();
		var digits = new ParentsLockKeypadKey[10];
		// Ten keys sit in a row from x = -1.35 in steps of 0.3. keyValue equals the index, so
		// tapping "Key" plus a digit enters that digit.
		for (int i = 0; i < 10; i++) { digits[i] = key("Key" + i, new Vector3(-1.35f + 0.3f * i, 0.7f, 5)); digits[i].keyValue = i; }
		Boot.Add<ParentsLockKeypad>(keypad, k =>
		{
			k.keypadKeys = digits;
			// The back, ok and close keys are told apart only by their flags.
			k.backKey = key("Back", new Vector3(-0.6f, -0.7f, 5)); k.backKey.isDelBtn = true;
			k.okKey = key("Ok", new Vector3(0, -0.7f, 5)); k.okKey.isOkBtn = true;
			k.closeKey = key("Close", new Vector3(0.6f, -0.7f, 5)); k.closeKey.isCloseBtn = true;
			k.fieldText = s.Child("Field", keypad, new Vector3(0, 0.3f, 5)).AddComponent<TextMesh>();
		});

		var shop = s.Make("Shop");
		// The exit button is a 0.008 box at the shop's origin.
		s.Child("ShopExit", shop, Vector3.zero, 0.008f).AddComponent<ShopExitButton>();
		Boot.Add<ShopUI>(shop, u =>
		{
			u.noAdsCol = s.Child("NoAds", shop, new Vector3(-1, 0.5f, 5), 0.2f).GetComponent<Collider>();
			u.moringSetCol = s.Child("FryShapes", shop, new Vector3(1, 0.5f, 5), 0.2f).GetComponent<Collider>();
		});

		var gradeBtn = s.Make("GradeButton");
		gradeBtn.AddComponent<BoxCollider>().size = Vector3.one * 0.008f;
		var gauge = s.Child("Gauge", gradeBtn, Vector3.zero);
		gauge.AddComponent<SpriteRenderer>();
		var gradeButton = Boot.Add<GradeButton>(gradeBtn, b =>
		{
			b.spriteRen = s.Child("GradeSprite", gradeBtn, Vector3.zero).AddComponent<SpriteRenderer>();
			b.gaugeImg = gauge;
			b.gradeA = new Sprite { name = "A" }; b.gradeB = new Sprite { name = "B" };
			b.gradeC = new Sprite { name = "C" }; b.gradeD = new Sprite { name = "D" };
		});
		var gradeRoot = s.Make("GradeUI");
		var gradePanel = s.Child("GradePanel", gradeRoot, Vector3.zero);
		// The grade panel starts hidden, while its root GradeUI is activated later.
		gradePanel.SetActive(false);
		// Builds Grade plus the letter, with icon and question-mark children and a TextMesh on the
		// same object.
		Func<string, GradeUIIcon> icon = n =>
		{
			var go = s.Child("Grade" + n, gradePanel, Vector3.zero);
			var gi = go.AddComponent<GradeUIIcon>();
			gi.icon = s.Child("Icon" + n, go, Vector3.zero);
			gi.questionMark = s.Child("Question" + n, go, Vector3.zero);
			gi.tm = go.AddComponent<TextMesh>();
			return gi;
		};
		var upgrade = s.Child("Upgrade", gradeRoot, Vector3.zero);
		// The upgrade effect starts hidden under the grade root.
		upgrade.SetActive(false);
		var up = upgrade.AddComponent<UpgradeUI>();
		up.backImg = s.Child("UpgradeBack", upgrade, Vector3.zero);
		up.grade = s.Child("UpgradeGrade", upgrade, Vector3.zero).AddComponent<SpriteRenderer>();
		s.Grade = Boot.Add<GradeUI>(gradeRoot, g =>
		{
			g.gradeA = icon("A"); g.gradeB = icon("B"); g.gradeC = icon("C"); g.gradeD = icon("D");
			g.gradeANum = 5; g.gradeBNum = 10; g.gradeCNum = 15; g.gradeDNum = 20;
			g.exitButton = s.Child("GradeExit", gradePanel, new Vector3(0.5f, -0.5f, 5), 0.2f).GetComponent<Collider>();
			g.gradeButton = gradeButton;
			g.upgradeEffect = upgrade;
		});

		var recipePanel = s.Make("RecipePanel");
		var recipeClose = s.Child("RecipeClose", recipePanel, new Vector3(-0.5f, -0.5f, 5), 0.2f);
		var recipeBtn = s.Make("RecipeButton");
		recipeBtn.AddComponent<BoxCollider>().size = Vector3.one * 0.008f;
		var recipeAnim = Clips(recipeBtn, "buttonAnimNormal", "buttonAnimIdle");
		Boot.Add<RecipeUI>(recipeBtn, r =>
		{
			r.anim = recipeAnim;
			r.spriteRen = s.Child("RecipeSprite", recipeBtn, Vector3.zero).AddComponent<SpriteRenderer>();
			// The recipe panel is never activated here, so it starts hidden and is closed through
			// RecipeClose.
			r.recipeUI = recipePanel;
			r.recipeUIBtnCol = recipeClose.GetComponent<Collider>();
		});

		var congrats = s.Make("Congrats");
		Boot.Add<CongratsUI>(congrats, c =>
		{
			c.getItCol = s.Child("GetIt", congrats, new Vector3(-1.2f, -0.5f, 5), 0.2f).GetComponent<Collider>();
			c.hideCol = s.Child("Hide", congrats, new Vector3(1.2f, -0.5f, 5), 0.2f).GetComponent<Collider>();
		});
		// The reward button sits at panel depth with a 0.2 box collider.
		var reward = s.Make("RewardButton", new Vector3(-1.5f, 0.2f, 5));
		reward.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
		var rewardAnim = Clips(reward, "rewardVid", "rewardVidIdle");
		Boot.Add<RewardUI>(reward, r => r.anim = rewardAnim);

		var shareFadeHolder = s.Make("ShareFade");
		// The share fade is separate from the scene fade that Alvafen and SceneLoader use.
		var shareFade = Boot.Fade(shareFadeHolder);
		Boot.Activate(shareFadeHolder);
		s.One<ShareJojulja>("ShareJojulja", j => j.fadeJojulja = shareFade);
		var shareBtn = s.Make("ShareButton");
		var trayP = s.Child("ShareTrayP", shareBtn, Vector3.zero);
		Clips(trayP, "buttonAnimGlazing");
		var shareCol = shareBtn.AddComponent<BoxCollider>();
		shareCol.size = Vector3.one * 0.008f;
		Boot.Add<ShareButton>(shareBtn, b =>
		{
			b.col = shareCol;
			b.trayP = trayP.transform;
			b.trayOn = s.Child("ShareTrayOn", shareBtn, Vector3.zero).transform;
			b.trayOff = s.Child("ShareTrayOff", shareBtn, Vector3.zero).transform;
		});

		// The play button the locked tray items copy, kept under an inactive holder as a prefab.
		var prefabs = s.Make("Prefabs");
		// Prefabs is never in the activation list, so the play button stays inactive. Locked tray
		// items copy it.
		var play = s.Child("PlayAdsPrefab", prefabs, Vector3.zero, 1f);
		play.AddComponent<PlayAdsButton>();

		var fridge = s.Make("Fridge", new Vector3(0, 0.5f, 0));
		// The fridge collider sits at z = 4.2 under the fridge's 0.5 height offset.
		var fridgeCol = s.Child("FridgeCol", fridge, new Vector3(1.5f, -1.3f, 4.2f), 0.3f).GetComponent<Collider>();
		s.Fridge = Boot.Add<NangJangJojulja>(fridge, n =>
		{
			n.FoodSpawnerRoot = s.Child("FoodSpawnerRoot", fridge, Vector3.zero);
			n.FridgeBody = s.Child("FridgeBody", fridge, Vector3.zero);
			// The chained assignment gives col, FridgeOpenArea and FridgeArea the same single
			// collider.
			n.col = n.FridgeOpenArea = n.FridgeArea = fridgeCol;
			n.CameraScroll = 0f;
		});

		var gui = s.Make("GUI");
		s.Gui = Boot.Add<GuiJojulja>(gui, g =>
		{
			g.shopButton = shopBtn; g.gradeButton = gradeBtn; g.recipeButton = recipeBtn;
			g.gradeUI = gradeRoot; g.shop = shop; g.parentsLock = keypad;
			g.congratsUI = congrats; g.adsUI = reward; g.playButton = play;
			g.trayRootButton = s.Child("TrayRootButton", gui, Vector3.zero);
			g.backButton = s.Child("BackButton", gui, Vector3.zero);
			g.trayBottomDecoButton.Add(s.Child("DecoTrayButton", gui, Vector3.zero));
		});
		// Activated last, after GuiJojulja's fields are filled. ParentsLock, Shop, RecipePanel,
		// Congrats and Prefabs are not in this list and stay hidden.
		foreach (var go in new[] { gui, shopBtn, gradeBtn, gradeRoot, recipeBtn, reward, shareBtn, fridge }) Boot.Activate(go);
		return s;
	}

	/// <summary>The deco tool's settings and one of its tray slots: a locked pattern item (extra item n).</summary>
	public BottomTrayTopingItem LockedPattern(int n)
	{
		// Adds the deco tool's GiguJojulja. Calling this twice would replace the DecoTool and Slot
		// entries in the name table.
		One<GiguJojulja>("DecoTool");
		var slot = Make("Slot", new Vector3(1.5f, -0.2f, 5));
		var item = Child("PatternItem", slot, Vector3.zero, 0.2f);
		item.AddComponent<MeshRenderer>();
		Child("PatternMesh", item, Vector3.zero).AddComponent<MeshRenderer>();
		var t = item.AddComponent<BottomTrayTopingItem>();
		// isExItem and ExItemNum link the item to the saved pattern n that a finished ad unlocks.
		t.isPattern = true; t.isExItem = true; t.ExItemNum = n;
		Boot.Activate(slot);
		return t;
	}

	/// <summary>The glazing tool (its controller sits on the tool's root) over the kitchen's bottom tray.</summary>
	public GlazingController Glazing()
	{
		// Adds the tool loader, then the bottom tray and the tool with its controller on the root.
		One<GiguLoader>("GiguLoader");
		var sunban = Make("BottomSunban");
		Boot.Add<BottomSunbanJojulja>(sunban, b =>
		{
			b.TrayShelf = b.TrayShelfGeo = Child("TrayShelf", sunban, new Vector3(0, -5, 5)).transform;
			b.PlateHolder = Child("PlateHolder", sunban, Vector3.zero).transform;
			b.TrayCollider = Child("TrayCol", sunban, new Vector3(40, -40, 5), 1f).GetComponent<Collider>();
			b.TrayButtonCollider = Child("TrayButtonCol", sunban, new Vector3(40, 40, 5), 1f).GetComponent<Collider>();
			b.tulItems = Child("TulItems", sunban, Vector3.zero);
			b.pippingItems = Child("PippingItems", sunban, Vector3.zero);
		});
		Boot.Activate(sunban);
		var tool = Make("GlazingTool");
		var lqd = Child("GlazingLqd", tool, Vector3.zero);
		var stream = Child("GlazerStream", lqd, Vector3.zero);
		stream.AddComponent<MeshRenderer>();
		stream.AddComponent<GlazerLqd>();
		var glazing = Boot.Add<GlazingController>(tool, g =>
		{
			// Each stick object also serves as its own header.
			g.joyStick = g.joyStickHeader = Child("JoyStick", tool, Vector3.zero);
			g.joyStickB = g.joyStickBHeader = Child("JoyStickB", tool, Vector3.zero);
			g.JoyStickCollider = Child("JoyStickCol", tool, new Vector3(-40, 0, 5), 1f).GetComponent<Collider>();
			g.JoyStickBCollider = Child("JoyStickBCol", tool, new Vector3(40, 0, 5), 1f).GetComponent<Collider>();
			g.glazingSlideCol = Child("Slide", tool, new Vector3(0, -0.2f, 5), 0.2f).GetComponent<Collider>();
			g.glazingRotGeo = Child("RotGeo", tool, Vector3.zero);
			g.glazingSlideGeo = Child("SlideGeo", tool, Vector3.zero);
			g.glazerGeo = Child("GlazerGeo", tool, Vector3.zero);
			g.glazingLqdObj = lqd;
			g.rayPointB = Child("RayPointB", tool, new Vector3(0, -20, 0)).transform;
		});
		// Activated only after the controller's fields, including the stream child with GlazerLqd,
		// are in place.
		Boot.Activate(tool);
		return glazing;
	}
}
