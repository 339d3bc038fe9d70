/*
 * Drags a liquid food with one touch and, on release, puts it back on its plate or discards it.
 * OnTouch is registered at FOOD priority in Start, removed in OnDestroy, and only watches the held
 * touch for release; the touch itself comes from OnTouchPress or TakeTouch. Update eases
 * curDragPos toward the touch point at the camera distance measured in Start, with no clamping.
 * ReleaseTouch rebuilds the plate's liquid list and destroys this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiquidDragSikdang : MonoBehaviour {

	// 음식의 위치조정 OnTouch에서 함
	MTouch touch;
	MTouch pinchTouch;

	float timeSinceTouch;

	Transform trans;
	LiquidFoodGameObjectSikdang foodGo;
	Collider col;

	int attachFrames = 0;
	[HideInInspector]
	public bool ignoreAttaching = false;

	EumsikJojulja EumsikJojulja;

	bool attachToCenter = true;

	float currentLiftOffset = 0;

	LiquidFoodInstance firstTouchFoodInstance;
	Vector3 firstTouchPos;
	bool waitingTouch = false;
	bool ignoreLifting = false;

	public Vector3 curDragPos;

	float touchToPinchBaseDistance;

	float DepthToCamera;
	float toolGroundDepth;

	public bool isDragging = false;
	public bool cutted = false;

	Vector3 longPressStackPos;
	float longPressTime = 0;
	bool longPressing;

	public bool isToolFoodDraging = true;

	void Start() {
		trans = transform;
		curDragPos = trans.position;
		col = GetComponent<BoxCollider> ();
		foodGo = GetComponent<LiquidFoodGameObjectSikdang> ();

		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);

		DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
	}
	void OnDestroy() {
		if(Singleton<TouchSystem>.Instance != null) {
			Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
		}
	}
	public void OnTouch(List<MTouch> touches) {
		
		if(touch != null && touch.State == MTouchState.Release) {
			ReleaseTouch();
		}
	}

	public void OnTouchPress(MTouch touch, Collider collider){		
		if(foodGo == null) { return; }
		// A touch is taken only when none is held. There is no pinch branch, so later touches are
		// ignored.
		if(this.touch == null){
			LiquidFoodInstance instance = foodGo.FindFoodInstanceForCollider(collider);
			this.touch = touch;
			this.touch.UserData = foodGo;
			Debug.Log(this.touch.UserData);
	
			firstTouchPos = touch.ScreenPositionAtDepthOnPlane(toolGroundDepth);//<터치한 위치의 스크린 좌표를 계산할때 필요한 z 좌표값 
			Vector3 colliderPos = instance.GetColliderPos();
			Vector3 pos = Maegae3.New(firstTouchPos, colliderPos.z);
			foodGo.FindFoodInstanceForCollider(collider);
		
			isDragging = false;
			curDragPos = trans.position;
		}
	}

	public bool Dragging(){
		return (touch == null ? false : true);
	}

	void Update() {
		if(touch != null) {
			Vector3 newCurDragPos = touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera,Singleton<SunbanCamera>.Instance.getCam());
			// With fixedDeltaTime 0.02, t is 0.2, closing a fifth of the gap each frame.
			curDragPos = Vector3.Lerp(curDragPos, newCurDragPos, Time.fixedDeltaTime * 10f);
		}
	}

	void OnPinch() {
		ignoreAttaching = true;
	}

	public void TakeTouch(MTouch touch, bool connectToCenter = true) {
		if(touch == null) {
			return;
		}
		this.touch = touch;
		this.timeSinceTouch = 0f;

		if(foodGo == null) {
			foodGo = GetComponent<LiquidFoodGameObjectSikdang> ();
		}
		if(foodGo == null) { return; }
		firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(touch.ScreenPositionAtDepthOnPlane(toolGroundDepth));
		waitingTouch = true;
		attachToCenter = connectToCenter;

		touch.UserData = foodGo;
		if(!connectToCenter) {
			// Off-center grabs use a fixed depth of 0.2.
			firstTouchPos = touch.ScreenPositionAtDepthOnPlane(0.2f);
			ignoreLifting = true;
		}
	}

	public void ReleaseTouch(bool forget = false) {

		// Needs a held touch and a JubangPlate under foodGo's holder. The plate's liquid list is
		// emptied before anything is added.
		touch.UserData = foodGo;
		JubangPlate jubangPlate = foodGo.holder.GetComponentInChildren<JubangPlate>();
		jubangPlate.JpLiquidFoods.Clear();

		RaycastHit hit;
		// The liquid returns to the plate only when the touch ray misses JuingongLip's
		// InnerCollider. In either case its instance is cleared from EumsikJojulja and the object
		// is destroyed.
		if(!Singleton<JuingongLip>.Instance.InnerCollider.Raycast(touch.ToRay(), out hit, 1000.0f))
		{
			jubangPlate.AddLiquidFood(false, foodGo.Instance, 0f);	
		}
		Singleton<EumsikJojulja>.Instance.ClearLiquidInstance (foodGo.Instance);
		// Destroy takes effect at the end of the frame, so touch is still cleared below.
		Destroy (trans.gameObject);
		touch = null;
	}

	public bool HasAllTouches() {
		return touch != null && pinchTouch != null;
	}

	void StopAttaching() {
		attachFrames = 0;
	}

	public void StartFoolDrag(){
		isToolFoodDraging = true;
		// OnTouchPress does nothing while a touch is held, so with the current touch this call
		// only sets the flag.
		OnTouchPress(touch, col);
	}
}
