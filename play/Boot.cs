// The host's part for the game's boot: what the intro, title ("Doip") and loading ("DaeGi") scenes would hold.
// Scenes are not written; this builds their objects with the project's own components and the fields a scene sets.
// Shared by play/ (the start) and the tests.
using System;
using UnityEngine;

public static class Boot
{
	public const int InputLayer = 8;

	/// <summary>Registers the boot scenes and the layer the title's buttons use.</summary>
	public static void Register()
	{
		Host.layers["unityinputreceiver"] = InputLayer;
		Host.RegisterScene("Doip", () => Title());
		Host.RegisterScene("DaeGi", () => Loading());
	}

	/// <summary>An inactive object: components are added and their fields set, then Activate sends Awake as a loaded scene does.</summary>
	public static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3))
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.SetParent(parent, false);
		go.transform.localPosition = position;
		return go;
	}

	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
	{
		var c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	public static GameObject Activate(GameObject go) { go.SetActive(true); return go; }

	/// <summary>An Animation holding clips of one length under their names.</summary>
	public static Animation Animation(GameObject go, float length, params string[] clips)
	{
		var a = Add<Animation>(go);
		foreach (var c in clips) a.AddClip(new AnimationClip { name = c, length = length }, c);
		return a;
	}

	public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }
	public static SoriHyogwa Sound(string name) { return Host.CreateAsset<SoriHyogwa>(s => { s.name = name; s.Clips = new[] { Clip(name, 0.5f) }; }); }

	/// <summary>The objects kept across scenes: the save store, the sound pool and bank, the camera.</summary>
	public static void Persistent()
	{
		var data = Make("LocalDataController");
		Add<LocalDataController>(data);
		Activate(data);
		var sound = Make("Sound");
		Add<StaticObject>(sound);
		Add<SoriJojulja>(sound);
		Add<AlvafenSoriJungsim>(sound, bank => bank.Start = Sound("Start"));
		Activate(sound);
		var camera = Make("Main Camera");
		Add<Camera>(camera);
		Activate(camera);
		UnityEngine.Object.DontDestroyOnLoad(camera);
	}

	/// <summary>A white quad in front of the camera that FadingJojulja fades.</summary>
	public static FadingJojulja Fade(GameObject holder)
	{
		var quad = Make("FadeQuad", holder.transform, new Vector3(0, 0, 1));
		Add<MeshRenderer>(quad);
		Add<SpriteRenderer>(holder);
		Activate(quad);
		return Add<FadingJojulja>(holder, f => { f.FadeTransforms = new[] { quad.transform }; f.LerpTime = 0.5f; f.StartWhite = true; });
	}

	/// <summary>The first scene: LoadDoipScene with its fade.</summary>
	public static LoadDoipScene Intro()
	{
		var root = Make("Intro");
		var fade = Fade(root);
		var intro = Add<LoadDoipScene>(root, l => l.FadingJojulja = fade);
		Activate(root);
		return intro;
	}

	/// <summary>A button the title's UnityInputDetectorBehaviour finds by raycast.</summary>
	static GameObject Button(string name, Transform parent, Vector3 position)
	{
		var go = Make(name, parent, position);
		Add<BoxCollider>(go, b => b.size = new Vector3(1, 1, 0.1f));
		Add<UnityInputDetectorBehaviour>(go);
		return Activate(go);
	}

	/// <summary>The title scene "Doip". Buttons stand 10 units in front of the camera.</summary>
	public static Scene__SeonTak Title()
	{
		var root = Make("Title");
		var fade = Fade(root);
		var start = Button("StartButton", null, new Vector3(0, -2, 10));
		var play = Make("PlayButton", null, new Vector3(0, -2, 10));
		Animation(play, 0.5f, "introPlay");
		Activate(play);
		var promo = Button("CrossPromotion", null, new Vector3(3, 2, 10));
		Button("ExitButton", promo.transform, new Vector3(1.5f, 0, -0.5f));
		promo.SetActive(false);
		var icon = Button("CrossPromotionIcon", null, new Vector3(-3, 2, 10));
		var list = Make("CrossPromotionList", null, new Vector3(-3, 0, 10));
		Button("ExitButton", list.transform, new Vector3(0, 3, 0));
		var buttons = Activate(Make("Buttons", list.transform));
		for (int i = 0; i < 7; i++) Button("Button" + (char)('A' + i), buttons.transform, new Vector3(i - 3, 0, 0));
		var rate = Button("RateUs", null, new Vector3(-3, -2, 10));
		var music = Add<AudioSource>(Make("Music"), a => a.clip = Clip("title", 30f));
		Activate(music.gameObject);
		var title = Add<Scene__SeonTak>(root, s =>
		{
			typeof(Scene__SeonTak).GetField("startButton", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(s, start);
			s.playButton = play; s.crossPromotion = promo; s.crossPromotionIcon = icon; s.crossPromotionList = list;
			s.rateUsIcon = rate; s.FadingJojulja = fade; s.audiosource = music;
		});
		Activate(root);
		return title;
	}

	/// <summary>The loading scene "DaeGi": Loading with its fade on one object.</summary>
	public static Loading Loading()
	{
		var root = Make("Loading");
		Fade(root);
		var loading = Add<Loading>(root);
		Activate(root);
		return loading;
	}
}
