/*
 * Drags a liquid food object with a touch and, after a long press, starts a group drag with the
 * table food. The touch is handed in by OnTouchPress or TakeTouch. OnTouch, registered at FOOD
 * priority, only watches that touch for release and then calls ReleaseTouch. While a touch is
 * held, Update clamps the drag target around GiguJojulja's tool, eases curDragPos toward it, and
 * times how long the touch stays still. ReleaseTouch sets isDragging, which
 * LiquidFoodGameObject.FixedUpdate reads to choose between following curDragPos and following the
 * tool.
 */
using UnityEngine;
using System.Collections.Generic;

public class LiquidDrag : MonoBehaviour {

	// 음식의 위치조정 OnTouch에서 함
	MTouch touch;
	MTouch pinchTouch;

	float timeSinceTouch;

	Transform trans;
	LiquidFoodGameObject foodGo;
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

	public bool isMixture = false;

	public bool isToolFoodDraging = true;

	void Awake() {
	}

	void Start() {
		trans = transform;
		curDragPos = trans.position;
		col = GetComponent<BoxCollider> ();
		foodGo = GetComponent<LiquidFoodGameObject> ();

		EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);

		DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;

		// The camera distance is only the fallback depth; when GiguJojulja exists, its GroundDepth
		// replaces it.
		float gigu;
		if(Singleton<GiguJojulja>.Instance!=null){
			gigu = Singleton<GiguJojulja>.Instance.GroundDepth;
			DepthToCamera = gigu;
		}
	}
	public void OnTouch(List<MTouch> touches) {
		
		if(touch != null && touch.State == MTouchState.Release) {//touch가 널이 아니고 터치의 스태이트가 release이면

			ignoreAttaching = false;

			StopAttaching();
			ReleaseTouch(false);
		}
	}

	public void OnTouchPress(MTouch touch, Collider collider){		
		if(foodGo == null) { return; }
		// The first touch becomes the drag touch and a second becomes the pinch touch. Any further
		// touch is ignored while both are held.
		if(this.touch == null){
			LiquidFoodInstance instance = foodGo.FindFoodInstanceForCollider(collider);
			this.touch = touch;
			this.timeSinceTouch = 0f;

			touch.Used = true;
			touch.UserData = GetComponent<EumsikMulchae>();

			firstTouchPos = touch.ScreenPositionAtDepthOnPlane(toolGroundDepth);//<터치한 위치의 스크린 좌표를 계산할때 필요한 z 좌표값 
			Vector3 colliderPos = instance.GetColliderPos();
			Vector3 pos = Maegae3.New(firstTouchPos, colliderPos.z);
			foodGo.FindFoodInstanceForCollider(collider);
		
			isDragging = false;
			curDragPos = trans.position;

		} else {
			if(pinchTouch != null) {
				return;
			}
			Vector3 pinchTouchPos = touch.ScreenPositionAtDepthOnPlane(toolGroundDepth);
			pinchTouch = touch;
			pinchTouch.Used = true;

			if (Singleton<GiguJojulja>.Instance != null)
				touchToPinchBaseDistance = Vector2.Distance(pinchTouchPos, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth));//두 터치 사이의 거리를 구함
		}
	}

	public bool Dragging(){ //터치가 널이 아닐때 = 현재 석판 위의 음식을 드래깅 중이면 
		return (touch == null ? false : true);
	}

	void Update() {
		if(touch != null) {
			float previouseTimeSinceTouch = timeSinceTouch;
			timeSinceTouch += Time.deltaTime;//타이머 증가

			// Fires only on the frame the timer crosses LiftingDelay. With a delay of 0.3, a step
			// from 0.28 to 0.31 fires, and later frames fail the first test.
			if(previouseTimeSinceTouch <= EumsikJojulja.LiftingDelay && timeSinceTouch >= EumsikJojulja.LiftingDelay) {
				Vector3 p = touch.ScreenPositionAtDepthOnPlane(toolGroundDepth);
				currentLiftOffset = 0;
				firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(p);
			}

			if (isToolFoodDraging) {
				Vector3 newCurDragPos = touch.ScreenPositionAtDepthOnCameraPlane (DepthToCamera, Singleton<SunbanCamera>.Instance.getCam()) + foodGo.Instance.rootAABBCenter;

				if (Singleton<GiguJojulja>.Instance == null) { //도마 위라면
					// Returning here also skips the long-press check below.
					return;
				}

				Vector2 tr = (Vector2)Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);//컷팅도구의 yzo 좌표
				Vector2 r = (Vector2)Maegae2.NewY(newCurDragPos);//yzo좌표

				Vector2 ofs = r - tr;
				float rad = Singleton<GiguJojulja>.Instance.toolRadius;//도구의 반지름

				// Keeps the target within half the tool radius in the plane whose components are
				// written back as x and z. With a radius of 0.1 the limit is 0.05, so a target
				// 0.08 away is pulled 0.03 back along the same direction.
				float mag = ofs.magnitude;
				float hr = rad * 0.5f; //절반

				if (mag > hr) {
					Vector2 dir = ofs / mag;
					r -= dir * (mag - hr);
					newCurDragPos = new Vector3 (r.x, newCurDragPos.y, r.y);
				}

				// fixedDeltaTime × 10 is 0.2 at a 0.02 step, so curDragPos closes a fifth of the
				// gap each frame whatever the frame rate.
				curDragPos = Vector3.Lerp (curDragPos, newCurDragPos, Time.fixedDeltaTime * 10f);
			}

			// With no GiguJojulja the food's own position stands in for the tool's. It is reached
			// with a missing tool only when isToolFoodDraging is false.
			Vector3 CurrentTouchPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.tool.position : trans.position) + new Vector3(0, 0.03f, 0);

			if (!isMixture) {
				RaycastHit hit;
				// A long press needs the touch point to move less than 0.005 between consecutive
				// frames for over 1 s in total, while off the tray collider. A larger move or a
				// tray hit resets the timer, and longPressing stops it from firing twice before
				// release.
				if((longPressStackPos - CurrentTouchPos).magnitude < 0.005f && longPressing == false && 
					!Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000)) { //5mm
					longPressTime += Time.deltaTime;
					if(longPressTime > 1) {
						longPressing = true;
						StartFoolDrag();	

					}
				} else {
					longPressTime = 0;
				}
				longPressStackPos = CurrentTouchPos;
			}
		}
	}

	void OnPinch() {
		ignoreAttaching = true;
	}

	public void TakeTouch(MTouch touch, bool connectToCenter = true) { //터치 방식
		if(touch == null) {
			return;
		}
		this.touch = touch;
		this.timeSinceTouch = 0f;

		if(foodGo == null) {
			foodGo = GetComponent<LiquidFoodGameObject>();
		}
		if(foodGo == null) { return; }
		firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(touch.ScreenPositionAtDepthOnPlane(toolGroundDepth));
		waitingTouch = true;
		attachToCenter = connectToCenter;

		touch.UserData = foodGo;

		if(!connectToCenter) {
			// GiguJojulja must exist when connectToCenter is false, since its GroundDepth is read
			// here.
			firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth); //gigu에 닿을떈 gigu의 depth 사용
			ignoreLifting = true;
		}
	}

	public void ReleaseTouch(bool forget = false) {
		// The fill animation starts before the flag is cleared, and the flag is only cleared when
		// GiguJojulja exists.
		if (isToolFoodDraging) {
			foodGo.playAnim ();
		}

		if(Singleton<GiguJojulja>.Instance!=null) {
		isToolFoodDraging = false;

		}

		if(foodGo==null) {
			return;
		}
		if(touch != null) {
			// With forget, the touch is marked unused and loses its UserData, so it no longer
			// points at this food.
			if(forget) {
				touch.UserData = null;
				touch.Used = false;
			}
		}
		touch = null;
		pinchTouch = null;
		firstTouchFoodInstance = null;
		ignoreLifting = false;

		isDragging = true;

		longPressing = false;

		// floatPos starts from the current position, so the following FixedUpdate eases from where
		// the object was released.
		foodGo.floatPos = trans.position;
		Singleton<SunbanJojulja>.Instance.selLiquid = null;

		// Layer 11 is used without GiguJojulja and layer 13 with it.
		if (Singleton<GiguJojulja>.Instance == null) {
			this.gameObject.layer = 11;
		} else {
			this.gameObject.layer = 13;
		}
	}

	public bool IsTouching() {
		return touch == null ? false : true;
	}

	public bool HasAllTouches() {
		return touch != null && pinchTouch != null;
	}

	void StopAttaching() {
		attachFrames = 0;
	}

	public void StartFoolDrag(){

		if(Singleton<SunbanJojulja>.Instance.IsClosed)
		{
			Singleton<SunbanJojulja>.Instance.Open();
			Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
			Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
		}

		isToolFoodDraging = true;

		// This object already holds touch, so OnTouchPress takes its pinch branch and, when no
		// pinch is held, stores the same touch as pinchTouch.
		OnTouchPress(touch, col);

		foodGo.StartCoroutine ("PickLiquid");

		// Every table food is set to non-tool dragging and offered the same touch. Each one's
		// object is added to selFgoGrp at most once.
		foreach(EumsikGakChae k in this.EumsikJojulja.tableFood){

			k.Object.drag.isToolFoodDraging = false;
			k.Object.drag.OnTouchPress(touch, col);

			if(!Singleton<SunbanJojulja>.Instance.selFgoGrp.Contains(k.Object))
			{
				Singleton<SunbanJojulja>.Instance.selFgoGrp.Add(k.Object);
			}

		}

		Singleton<SunbanJojulja>.Instance.selLiquid = foodGo;


	}

}
