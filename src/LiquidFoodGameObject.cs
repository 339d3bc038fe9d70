/*
 * Holds the LiquidFoodInstance behind one liquid object and moves and scales that object each
 * frame. Init supplies the instance, colour and scale, and parents the object under GiguJojulja's
 * toolGigu when it exists. Update eases floatPos toward floatPosTarget while floating or eating,
 * and eases a uniform scale toward targetAttachScale, which StartFloat, StopFloat, Fill and
 * PickLiquid set. FixedUpdate places the object according to the LiquidDrag component's isDragging
 * flag. Fill, started through playAnim, either plays a fill animation for a decoration dish or
 * hands the liquid to a molding mixture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//! @brief FoodInstance 와 1:1 매칭되는 음식의 실제 Mesh 정보를 담고 있는 클래스
public class LiquidFoodGameObject : MonoBehaviour {

	public delegate void OnPinchDelegate();

	public LiquidFoodInstance Instance;
	public LiquidFoodInstance Instance2;

	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public bool floating = false;
	[HideInInspector]
	public bool eating = false;
	[HideInInspector]
	public int LastRenderQueue = 0;
	[HideInInspector]
	public Vector3 Scale;
	[HideInInspector]
	public LiquidDrag drag;
	[HideInInspector]
	public BoxCollider colBox;
	[HideInInspector]
	public float TestRadius;
	[HideInInspector]
	public bool falling = false;
	[HideInInspector]
	public bool destroying = false;
	GameObject go;
	[HideInInspector]
	EumsikJojulja EumsikJojulja;
	[HideInInspector]
	public bool attaching = false;
	[HideInInspector]
	public float zPosition = 0;
	Dictionary<int, EumsikGakChae> colliderToFoodInstance;
	public Vector3 floatPos;
	private Vector3 floatPosTarget;
	private Vector3 floatOffset;
	private Vector3 renderScale;
	public float attachScale = 1f;
	public float targetAttachScale;
	private bool shrinking;
	private bool frozen;
	public bool quickInit = false;

	EumsikMulchae.OnPinchDelegate OnPinch;

	Animation anim;
	public Color tgColor;

	public float multVal;

	public bool isFilled;

	public bool attachScaleDisable;
	public bool dragDisable;

	// Use this for initialization
	void Start () {
		floating = false;
		eating = false;
		trans = transform;
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		drag = GetComponent<LiquidDrag>();
		colBox = GetComponent<BoxCollider>();
		TestRadius = 1.5f;
		go = gameObject;
		zPosition = 0;
		renderScale = Vector3.one;
		targetAttachScale = 0.5f;

		anim = GetComponent<Animation> ();
	}

	internal void Init(Color color, LiquidFoodInstance instance,
		Vector3 scale, bool quickInit, System.IntPtr newBody, bool fromKnownPosition = false, int layer = 0) {

		this.Scale = scale;
		// Start runs here so that trans and the component references are set before the parenting
		// and position reads below.
		Start ();

		if(Singleton<GiguJojulja>.Instance!=null){
		trans.parent = Singleton<GiguJojulja>.Instance.toolGigu;
		}

		this.Instance = instance;
		this.quickInit = quickInit;
		this.tgColor = color;
		this.gameObject.layer = layer;

		// floatPos and its target both start at the current position, so nothing drifts until
		// FloatTo or dragging moves them.
		floatPos = trans.position;
		floatPosTarget = trans.position;
	}

	public void ChangeLayersRecursively(Transform trans, int layer){
		trans.gameObject.layer = layer;
		foreach (Transform child in trans) {
			ChangeLayersRecursively (child, layer);
		}
	}

	public void StartFloat(int Layer = -1) {
		if (Layer != -1) {
			gameObject.layer = Layer;
			ChangeLayersRecursively (trans, Layer);
		}
		floating = true;
		floatOffset = Vector3.zero;
		floatPos = trans.position;
		// Scale targets used in the class are 0.5 after Start, 0.07 while floating, 1 after
		// StopFloat, 0.75 during Fill and 0.2 after PickLiquid.
		targetAttachScale = 0.07f;
	}

	public void StopFloat() {
		// A frozen object ignores StopFloat and keeps floating.
		if(frozen) {
			return;
		}
		floating = false;
		targetAttachScale = 1;
	}

	public void FloatTo(Vector3 pos) {
		floatPosTarget = pos;
	}

	internal bool CheckValidObject() {
		return true;
	}

	public void IgnoreAttaching() {
		drag.ignoreAttaching = true;
	}

	public void Render(ref int renderQueue) {
	}

	void Update () {
		int renderQueue;
		if(falling) {
			renderQueue = 0;
			Render(ref renderQueue);
		}
		if(floating || eating) {
			floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10f);
		}
		if (!attachScaleDisable) {
			// At 60 fps t is about 0.17, so the scale closes about a sixth of the gap per frame.
			// attachScaleDisable leaves localScale untouched.
			attachScale = Mathf.Lerp (attachScale, targetAttachScale, Time.deltaTime * 10);
			trans.localScale = new Vector3 (attachScale, attachScale, attachScale);
		}
	}

	void FixedUpdate() {
		if (dragDisable) {
			return;
		}
		// In FixedUpdate, deltaTime equals the fixed step. At 0.02, t = 2 clamps to 1, so the
		// object lands on floatPosTarget or curDragPos every step.
		if(!drag.isDragging) {
			if(floating) {
				Vector3 newFloatingPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100f);
				trans.position = newFloatingPos;
			} else {
				Vector3 newNormalPos = Vector3.Lerp(floatPos, drag.curDragPos, Time.deltaTime * 100f);
				trans.position = newNormalPos;
			}
		} else {

			// This branch needs GiguJojulja. At a 0.02 step, floatPos moves 6% of the way to
			// toolGigu per step, and the z rotation is zeroed.
			floatPos = Vector3.Lerp(floatPos, Singleton<GiguJojulja>.Instance.toolGigu.transform.position, Time.deltaTime * 3.0f);
			trans.position = floatPos;

			trans.rotation = Quaternion.Euler (trans.rotation.eulerAngles.x, trans.rotation.eulerAngles.y, 0f);
		}
	}

	public void playAnim() {
		StartCoroutine ("Fill");
	}

	//! @fn - (FoodInstance*)findFoodInstanceForCollider:(dGeomID)geom
	public LiquidFoodInstance FindFoodInstanceForCollider(Collider coll) {
		return Instance;
	}

	public LiquidFoodInstance GetFoodInstanceByPosition(Vector2 position) {
		// Casts along +z from 100 units in front of the object at the given x and y. Both outcomes
		// return Instance, since FindFoodInstanceForCollider returns it for any collider.
		Vector3 orig = new Vector3(position.x, position.y, trans.position.z - 100);
		Ray ray = new Ray(orig, Vector3.forward);
		foreach(BoxCollider coll in GetComponents<BoxCollider>()) {
			RaycastHit outhit;
			if(coll.Raycast(ray,out outhit,1000)) {
				return FindFoodInstanceForCollider(coll);
			}
		}
		return Instance;
	}

	public void SelectPop() {
		StopAllCoroutines();
	}

	internal void StartAttach() {
		attaching = true;
	}

	internal void CancelAttach(bool withSoundFx = true) {
		attaching = false;
	}

	public void OnPinchResolved() {
		if(OnPinch == null) {
			return;
		}
		OnPinch();
	}

	public Vector3 GetCenter() {
		// rootAABBCenter is turned into world orientation and combined with Scale.
		return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
	}

	IEnumerator Fill() {
		if (Singleton<DecoDishJojulja>.Instance != null) {
			targetAttachScale = 0.75f;
			Singleton<DecoDishJojulja>.Instance.liquidFilling = true;
			// The dish's liquidFilling flag stays true for the length of the fill clip, after
			// which isFilled is set.
			anim.CrossFadeQueued ("fill", 0.05f, QueueMode.PlayNow);
			yield return new WaitForSeconds(anim.GetClip("fill").length);
			Singleton<DecoDishJojulja>.Instance.liquidFilling = false;
			isFilled = true;
		} else if (Singleton<MoldingJojulja>.Instance != null) {
			Debug.Log("release lqd");
			Singleton<SoriJojulja>.Instance.PlayEffect (Singleton<AlvafenSoriJungsim>.Instance.fallMixtureTul);
			// The mixture, fLqdA and fLqdB each receive this instance's front material and colour
			// before this object is destroyed.
			ZubGiMixture zubgimix = Singleton<MoldingJojulja>.Instance.zubGiMixture;
			zubgimix.instance = Instance;
			zubgimix.StartFilling ();
			zubgimix.GetComponent<SkinnedMeshRenderer>().material = Instance.frontMaterial;
			zubgimix.GetComponent<SkinnedMeshRenderer>().material.color = Instance.GetColor();
			Singleton<MoldingJojulja>.Instance.fLqdA.GetComponent<MeshRenderer>().material = Instance.frontMaterial;
			Singleton<MoldingJojulja>.Instance.fLqdA.GetComponent<MeshRenderer>().material.color = Instance.GetColor();
			Singleton<MoldingJojulja>.Instance.fLqdB.GetComponent<MeshRenderer>().material = Instance.frontMaterial;
			Singleton<MoldingJojulja>.Instance.fLqdB.GetComponent<MeshRenderer>().material.color = Instance.GetColor();
			Singleton<MoldingJojulja>.Instance.DelayMainTulReady ();
			Destroy (gameObject);
		}
		yield return null;
	}

	IEnumerator PickLiquid() {
		// After 0.2 s the liquid shrinks toward 0.2 and is marked unfilled.
		yield return new WaitForSeconds (0.2f);
		targetAttachScale = 0.2f;
		isFilled = false;
		yield return null;
	}
}
