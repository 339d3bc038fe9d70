/*
 * Drives one food object in the scene. It follows a floating target, the drag position, or the
 * tool while it is being dragged, and it draws its EumsikGakChae through RootRender with a scale
 * built from three factors. Init must run with the food data before Render or GetCenter, because
 * both read Instance. Update eases floatPos toward floatPosTarget, and FixedUpdate places the
 * transform from floatPos, so FloatTo, StartFloat and StopFloat steer motion only through these
 * shared fields. playAnim starts Fill, which spawns decoration food near the tool, plays a pour
 * animation and then destroys this object.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TulFoodGameObject : MonoBehaviour
{
    public EumsikGakChae Instance;
	[HideInInspector]
	public Transform trans;
	[HideInInspector]
	public bool floating;
	[HideInInspector]
	public bool eating;
	[HideInInspector]
	public int LastRenderQueue;
	[HideInInspector]
	public Vector3 Scale;
	[HideInInspector]
	public CanFoodDrag drag;
	[HideInInspector]
	public BoxCollider colBox;
	[HideInInspector]
	public float TestRadius;
	[HideInInspector]
	public bool falling;
	[HideInInspector]
	public bool destroying;
	GameObject go;
	[HideInInspector]
	EumsikJojulja EumsikJojulja;
	[HideInInspector]
	public bool attaching;
	[HideInInspector]
	public float zPosition;
	Dictionary<int, EumsikGakChae> colliderToFoodInstance;
	public Vector3 floatPos;
	private Vector3 floatPosTarget;
	private Vector3 floatOffset;
	private Vector3 renderScale;
	public float attachScale = 1;
	public float targetAttachScale;
	bool shrinking;
	bool frozen;
	public bool quickInit;

    void Start()
    {
		floating = false;
		eating = false;
		trans = transform;
		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		drag = GetComponent<CanFoodDrag>();
		colBox = GetComponent<BoxCollider>();
		TestRadius = 1.5f;
		go = gameObject;
		zPosition = 0;
		renderScale = Vector3.one;
        targetAttachScale = 0.5f;
        anim = GetComponent<Animation>();
    }

	/// <summary>
	/// Calls Start by hand so that trans and the cached components exist before trans.position is
	/// read below. Both float positions start at the current position, so the object stays put
	/// until FloatTo sets a new target.
	/// </summary>
	internal void Init(EumsikGakChae instance,  bool quickInit, IntPtr newBody, bool fromKnownPosition = false, int layer = 0)
	{
        Debug.Log("Init!! " + instance.DisplayMesh);
		Start();
		Instance = instance;
		this.quickInit = quickInit;
		this.gameObject.layer = layer;
		
		floatPos = trans.position;
		floatPosTarget = trans.position;
	}

	public void Render(ref int renderQueue)
	{

        // Per-axis product of the three factors. For example, renderScale (1,1,1), attachScale 1
        // and a blueprint scale of 0.5 give (0.5,0.5,0.5).
        var tranformScale = renderScale * attachScale * Instance.OriginBlueprint.Scale;
        var mat = Matrix4x4.TRS(trans.position, trans.rotation, tranformScale);
         
        // Falling or floating food draws against the shared TopRenderQueue instead of the caller's
        // counter, and records the MaxRenderQueue value read before the call. Grounded food uses
        // the caller's counter and records it as it stands after RootRender.
        if (falling || floating)
		{
			int old = EumsikJojulja.MaxRenderQueue;
			Instance.RootRender(ref mat, go.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
			LastRenderQueue = old;
		}
		else
		{
			Instance.RootRender(ref mat, go.layer, ref renderQueue, true);
			LastRenderQueue = renderQueue;
		}
	}


	public void ChangeLayersRecursively(Transform trans, int layer)
	{
		trans.gameObject.layer = layer;
		foreach (Transform child in trans)
		{
			ChangeLayersRecursively(child, layer);
		}
	}

	/// <summary>
	/// A Layer of -1 keeps the current layers. Any other value is applied to this object and to
	/// every descendant.
	/// </summary>
	public void StartFloat(int Layer = -1)
	{
		if (Layer != -1)
		{
			gameObject.layer = Layer;

			ChangeLayersRecursively(trans, Layer);

		}
		floating = true;
		floatOffset = Vector3.zero;
		floatPos = trans.position;
		// Sets a small target attach scale while floating. StopFloat sets it back to 1 and
		// PickLiquid sets it to 0.2.
		targetAttachScale = 0.07f;
	}

    void Update()
    {
		if (floating ||eating)
		{
			// Eases floatPos a fraction 10·deltaTime of the remaining gap toward the target each
			// frame. At 60 fps that is about 0.17 of the gap.
			floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 10);
		}
	}

	public void StopFloat()
	{
		// A frozen object ignores StopFloat and keeps floating.
		if (frozen)
			return;
		floating = false;
		targetAttachScale = 1f;
	}

	public void FloatTo(Vector3 pos)
	{
		floatPosTarget = pos;
	}
	


    void FixedUpdate()
    {

	// Inside FixedUpdate, Time.deltaTime is the fixed step. With a 0.02 s step the factor
	// deltaTime·100 is 2, and Lerp clamps it to 1, so the transform lands on floatPosTarget
	// (floating) or on drag.curDragPos (not floating).
	if (drag.isDragging == false)
        {
            if (floating)
            {
				Vector3 p =	Vector3.Lerp (floatPos, floatPosTarget, Time.deltaTime * 100);
				trans.position = p;
            }
			else
			{
				Vector3 p = Vector3.Lerp (floatPos, drag.curDragPos, Time.deltaTime * 100);
				trans.position = p;
			}
	}
	else
	{
		// Follows ten times faster while ObeunJojulja reports it is moving. If that singleton is
		// absent, the factor stays 1.
		float multVal = 1;
		if(Singleton<ObeunJojulja>.Instance != null)
			 multVal = Singleton<ObeunJojulja>.Instance.isMoving == true ? 10f : 1f;

		Vector3 followPosition;
				var camMad = Singleton<GiguJojulja>.Instance.toolGigu.transform.position;
				// Tracks the tool's x offset by -0.1 and the tool's z, and keeps this object's own
				// height.
				followPosition = new Vector3(camMad.x - 0.1f, trans.position.y, Singleton<GiguJojulja>.Instance.toolGigu.transform.position.z);
		   floatPos = Vector3.Lerp(floatPos, followPosition, Time.deltaTime  * 3f * multVal);

		   // Writes floatPos as well as the position, so the follow resumes from here on the next
		   // step.
		   trans.position = floatPos;
	    }
    }

	public void playAnim(){
		// Started by name. SelectPop stops it along with any other coroutine on this object.
		StartCoroutine("Fill");

		// Runs only with more than one liquid on the table and a frying pan present.
		// GetComponentInChildren also searches this object itself.
		if(Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 1 && Singleton<FryingPanController>.Instance != null){
			transform.GetComponentInChildren<HuraiPanWater>().SetFade();
			// Adds a tenth of this object's colour to the first table liquid. For example, tgColor
			// (1,0,0,1) adds (0.1,0,0,0.1).
			Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0].Object.tgColor + this.tgColor*0.2f/2f;
		}
	}

	public void SelectPop()
	{
		StopAllCoroutines();
	}

    internal void StartAttach()
    {
		attaching = true;

    }

	internal void CancelAttach(bool withSoundFx = true)
	{
		attaching = false;

	}

	internal bool CheckValidObject()
	{
	  return true;
	}

	public void IgnoreAttaching()
	{
		drag.ignoreAttaching = true;
	}


	public delegate void OnPinchDelegate();
	private EumsikMulchae.OnPinchDelegate OnPinch;




	public void OnPinchResolved()
	{
		if (OnPinch == null )
			return;
		OnPinch();
	}
	Animation anim;
    public Color tgColor;
    public float multVal;
    public bool isFilled;

    public Vector3 GetCenter()
	{
		// TransformDirection applies only the rotation, so the result is the rotated local bounds
		// centre, relative to the pivot and not a world point. It is then combined with Scale
		// through Maegae3.UnitaryMul.
		return Maegae3.UnitaryMul(trans.TransformDirection(Instance.rootAABBCenter), Scale);
	}

	/// <summary>
	/// Both branches spawn five copies of spawnInstance at the tool. When neither MixerController
	/// nor TulController exists, nothing is spawned, but the animation still plays and the object
	/// is still destroyed.
	/// </summary>
	IEnumerator Fill(){
		Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FlowLiquid, 0.3f, -1f);

		if(Singleton<MixerController>.Instance != null){
			for (int idx = 0; idx < 5; idx++) {
				// Each copy appears 0.02 above the tool, pushed a further 0.02 in a random
				// direction.
				Vector3 tgPosition = Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0f, 0.02f, 0f) + UnityEngine.Random.onUnitSphere * 0.02f;

				EumsikGakChae decoEumsikGakChae = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(Instance.spawnInstance);

				MTouch touch = null;
				Singleton<EumsikJojulja>.Instance.CreateFood(decoEumsikGakChae, touch, tgPosition, Quaternion.Euler(0,0,0), true, false, 10);
				decoEumsikGakChae.Object.gameObject.layer = 13;
				decoEumsikGakChae.Object.GetComponent<Rigidbody>().detectCollisions = true;
				decoEumsikGakChae.Object.gameObject.AddComponent<ColliderDetection>();
			}
		} else if (Singleton<TulController>.Instance != null)
		{
			 for (int idx = 0; idx < 5; idx++) {
				Vector3 tgPosition = Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0f, 0.02f, 0f) + UnityEngine.Random.onUnitSphere * 0.02f;

				EumsikGakChae decoEumsikGakChae = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(Instance.spawnInstance);

				MTouch touch = null;
				Singleton<EumsikJojulja>.Instance.CreateFood(decoEumsikGakChae, touch, tgPosition, Quaternion.Euler(0,0,0), true, false, 10);
				decoEumsikGakChae.Object.gameObject.layer = 13;
				decoEumsikGakChae.Object.GetComponent<Rigidbody>().detectCollisions = true;
				decoEumsikGakChae.Object.gameObject.AddComponent<ColliderDetection>();
			}
		}
		

		GetComponent<Animation>().Play("flourPack_flow_v01");
		// Waits the full clip length so that the pour animation finishes before the object is
		// destroyed.
		yield return new WaitForSeconds(GetComponent<Animation>().GetClip("flourPack_flow_v01").length);
		Destroy(base.gameObject);
		yield return null;
		
	}

	IEnumerator PickLiquid(){
		
		// After 0.2 s, shrinks the attach target and clears isFilled.
		yield return new WaitForSeconds(0.2f);

		targetAttachScale = 0.2f;
		
		isFilled = false;
		yield return null;
	}
}
