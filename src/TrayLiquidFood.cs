/*
 * Liquid food item that sits on a tray spot and can be dragged. Init calls Start early, stores the
 * LiquidFoodInstance, the spot and the flags, and touch registration follows one frame end later.
 * StartFullDrag and StartVerticalDrag hand it a touch. While that touch is held, Update moves the
 * item and, when a full drag leaves the tray collider, the spot respawns it and this object is
 * destroyed. A release instead drops the liquid on the closest available plate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TrayLiquidFood : MonoBehaviour 
{
	public enum DragState
	{
		LIMITED,
		FULL
	}

	bool started;

	MeshFilter mf;
	Transform trans;
	
	NangjangDragable drag;
	BoxCollider boxCol;
	
	[HideInInspector]
	public LiquidFoodInstance Instance;
	
	// food spot
	[HideInInspector]
	public SunbanJijum Spot;
	
	MTouch touch;
	
	float scale = 0f;
	
	bool absorbing = false;

	float firstTouchTime;

	Vector2 firstTouchPos;

	Vector2 firstTouchPosOffset;

	float currentLerpTime;

	Vector3 absorbStartPosition;

	float fgoScaling;

	[HideInInspector]
	public SunbanEumsik.DragState dragState;

	float depthToCam;

	public bool isJubangFood = false;
	
	public bool enableDrag;
	
	void Start()
	{
		// The started guard lets Init run Start ahead of Unity without repeating setup when Unity
		// calls Start later.
		if ( started ) return;
		enableDrag = true;
		
		
		started = true;
		mf = GetComponent<MeshFilter>();

		boxCol = GetComponent<BoxCollider>();
		
		drag = GetComponent<NangjangDragable>();
		
		trans = transform;
		scale = 1f;
		
		StartCoroutine(StartCO());		
		
		depthToCam = (trans.position - GameCamera.Instance.transform.position).magnitude;
	}
	
	/// <summary>
	/// Calls Start first so the cached components and transform exist before the fields below are
	/// filled in.
	/// </summary>
	public void Init( LiquidFoodInstance liquidFoodInstance, SunbanJijum SunbanJijum, float fgoScale =1f, bool isJubangTableFood = false)
	{
		Start();
		
		Instance = liquidFoodInstance;
				
		Spot = SunbanJijum;
		
		fgoScaling = fgoScale;
		
		isJubangFood = isJubangTableFood;
		
		// Food from the Jubang table can never be dragged.
		if ( isJubangFood ) enableDrag = false;
	}
	
	public void Render( ref int renderQueue, ref int topRenderQueue)
	{
		if (trans == null ) return;
		// The render matrix uses position and rotation with unit scale, and passes the shared
		// EumsikJojulja TopRenderQueue by reference.
		Matrix4x4 trs = Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one);
		
		if (touch != null)
		{
			Instance.RootRender( ref trs, this.gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
		}
		else
		{
			Instance.RootRender( ref trs, this.gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue, true);
		}
	}
		
	public void OnTouch(List<MTouch> touches)
	{

		// Only a held touch that has reached Release is handled; every other state waits for later
		// frames.
		if (touch == null || touch.State != MTouchState.Release)
			return;
		
		if (touch.State == MTouchState.Release)
		{
			OnTouchRelease();
		}
		touch = null;
		Debug.Log(touch);
	}
	
	void OnTouchRelease()
	{
		Vector3 pos = transform.position;
		
		// The drop target is chosen by distance from the item's current world position.
		SunbanJijum spot = Singleton<SunbanJojulja>.Instance.FindClosestAvailablePlateForLiquid(pos);
		
		spot.AddLiquidFood(this);
	}
	
	void OnDestroy()
	{
		if ( Singleton<TouchSystem>.Instance != null )
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
	}
	
	void Update() 
	{
		Vector3 trayPos;
		
		if (touch != null) 
		{
			Vector3 origPos = transform.transform.position;
			
			// Depth on the SunbanCamera plane is 0.33 outside the Sikdang scene and 1 inside it;
			// the target is then lifted by liftOffset.
			float height = Singleton<SceneLoader>.Instance.currentScene != SceneLoader.SceneList.Sikdang ? 0.33f : 1f;			
			trayPos = touch.ScreenPositionAtDepthOnCameraPlane(height, Singleton<SunbanCamera>.Instance.getCam());
			trayPos.y += Singleton<EumsikJojulja>.Instance.liftOffset;
			
			// A LIMITED drag takes no action in this block, so the item only moves during a FULL
			// drag.
			if (dragState == SunbanEumsik.DragState.FULL) 
			{
				Vector3 tempPos = trans.TransformDirection(Instance.rootAABBCenter);

				trans.position = Vector3.Lerp(origPos, trayPos, Time.deltaTime * 10f);

				// Counts blocking conditions: mixed food while the tool disallows it, and zup
				// food.
				int allowedTypes = 0;
				Debug.Log(Instance.isMixed);
				if (Instance.isMixed && !GiguJojulja.Instance.AllowMixedFood)
				{
					allowedTypes++;
				}
				if (Instance.isZup)
				{
					allowedTypes++;
				}
				
				// Blocked food may not leave the tray; its local x is capped at 0.01 and the code
				// returns before the tray-exit check below.
				if (allowedTypes > 0)
				{
					Vector3 tempIPos = transform.localPosition;
					
					if (trans.localPosition.x > 0.01f)
					{
						tempIPos.x = 0.01f;
						trans.localPosition = tempIPos;
					}
					return;
				}
				RaycastHit hit;				
				// Leaving the tray collider hands the item back to its spot, which spawns a
				// replacement bound to the same touch, and then this object is destroyed; Jubang
				// food never takes this path.
				if (!Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f) && !isJubangFood) 
				{
					Spot.DetachLiquid(this);
				
					Spot.SpawnLiquid(this, touch);

					touch = null;

					Destroy(gameObject);
				}
			}
			
		}
		else
		{
			Vector3 imsiPos = transform.transform.localPosition;
			Vector3 imsiPos2 = new Vector3(0f,0.0025f,0f);
			
			// When idle, the item eases back toward a rest point 0.0025 above its parent unless
			// absorbing.
			if (!absorbing)
			{
				transform.transform.localPosition = Vector3.Lerp(imsiPos, imsiPos2, Time.deltaTime * 10f);	
			}
		}
		
	}
	
	void SetUpDraging(MTouch touch) 
	{

		this.touch = touch;

		// The start position is measured on a plane 2 units in front of the tray shelf, as seen by
		// SunbanCamera.
		firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
		firstTouchPosOffset = ((Vector2)touch.ScreenPositionAtDepthOnPlane(0f) - firstTouchPos);

		// Marks the touch as used and owned by this item.
		touch.Used = true;
		touch.UserData = this;
		
		int topRenderQueue = EumsikJojulja.RenderBase + 90;
	}
	
	internal void StartFullDrag( MTouch touch ) 
	{
		SetUpDraging(touch);

		


		
		// A full drag takes the touch away from tray scrolling.
		Singleton<SunbanJojulja>.Instance.LoseScrollTouch();
		
		dragState = SunbanEumsik.DragState.FULL;
	}

	internal void StartVerticalDrag( MTouch touch ) 
	{
		SetUpDraging(touch);

		// Only the vertical drag records a start time.
		firstTouchTime = Time.time;

		dragState = SunbanEumsik.DragState.LIMITED;
	}

	
	internal void SwitchPlate( SunbanJijum SunbanJijum ) 
	{
		Spot=SunbanJijum;
	}

	IEnumerator StartCO ()
	{
		yield return new WaitForEndOfFrame();
		
		// Registered at the TRAY_ITEMS priority one frame end after Start; OnDestroy removes it.
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
		
		yield return null;
	}
}
