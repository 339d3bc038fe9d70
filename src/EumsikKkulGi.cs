/*
 * Turns touches on one food object into movement. OnTouchPress or TakeTouch adopt an MTouch,
 * Update turns it into curDragPos each frame, and EumsikMulchae.FixedUpdate moves the transform
 * there while isDragging is false. A second touch is kept as pinchTouch. Without GiguJojulja the
 * target is eased and boxed in. With it, the target is kept within half the tool radius, and
 * holding still for a second calls StartFoolDrag, which hands the same touch to every table food.
 * ReleaseTouch, reached from OnTouch once the touch reports Release, snaps the food into
 * controller slots, sets its layer and returns it to physics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EumsikKkulGi : MonoBehaviour
{
	public delegate void FoodDragDelegate();

	/// <summary>
	/// The touch holding this food; null means not held, and Update, OnTouch, Dragging and
	/// HasAllTouches all key off it.
	/// </summary>
	private MTouch touch = null;

	public MTouch Touch
	{
		get
		{
			return touch;
		}
		set
		{
			this.touch = value;
		}
	}

	/// <summary>
	/// Second touch taken while the first is held; only one is kept, and later touches are ignored
	/// until ReleaseTouch clears it.
	/// </summary>
	private MTouch pinchTouch = null;

	private MTouch foodTouch;

	/// <summary>
	/// Seconds since the touch was taken; Update compares it with EumsikJojulja.LiftingDelay.
	/// </summary>
	private float timeSinceTouch = 0f;

	private bool attachToCenter = true;

	private Transform trans;

	/// <summary>
	/// The EumsikMulchae on the same GameObject; its FixedUpdate reads curDragPos and isDragging
	/// from this component.
	/// </summary>
	private EumsikMulchae foodGo;

	private Collider col;

	private Collider convxCol;

	private Rigidbody rb;


	private int attachFrames = 0;


	/// <summary>
	/// Cleared on each release seen by OnTouch; set by OnPinch and EumsikMulchae.IgnoreAttaching.
	/// </summary>
	[HideInInspector]
	public bool ignoreAttaching = false;

	private EumsikJojulja EumsikJojulja;

	private float currentLiftOffset;

	private EumsikGakChae firstTouchFoodInstance;

	private Vector3 firstTouchPos;

	private bool waitingTouch;

	private bool ignoreLifting;

	/// <summary>
	/// World position the food is pulled toward; written by OnTouchPress and Update, read by
	/// EumsikMulchae.FixedUpdate.
	/// </summary>
	public Vector3 curDragPos;

	private float touchToPinchBaseDistance;

	/// <summary>
	/// Depth used to project the touch in Update: camera distance at Start, replaced by GroundDepth
	/// when GiguJojulja exists.
	/// </summary>
	private float DepthToCamera;

	private float toolGroundDepth;

	/// <summary>
	/// curDragPos from the previous tool-mode frame, used to tell whether the finger has stayed
	/// still.
	/// </summary>
	private Vector3 longPressStackPos;

	private float longPressTime;

	/// <summary>
	/// Set when a long press fires and kept until ReleaseTouch, so StartFoolDrag runs at most once
	/// per hold.
	/// </summary>
	private bool longPressing;

	/// <summary>
	/// False while a touch drives the position through a kinematic body; true after release or for
	/// quickInit food, when EumsikMulchae.FixedUpdate stops positioning and the rigidbody moves it.
	/// </summary>
	public bool isDragging = false;

	public bool cutted = false;

	/// <summary>
	/// When true, Update projects the touch through the tool position instead of at DepthToCamera,
	/// so GiguJojulja.Instance must exist.
	/// </summary>
	public bool isToolFoodDraging = false;

	public FoodDragDelegate OnTouchReleased;
	public FoodDragDelegate OnTouchPressed;

    // 초기화용 함수, 공식 wiki에 따르면 Start는 첫 프레임에서만 썼을 때 오브젝트가 켜져있을 때 한 번만 불러와진다.
    //https://docs.unity3d.com/kr/530/ScriptReference/MonoBehaviour.Start.html
    private void Start()
	{
        trans = transform;
		curDragPos = trans.position;
		this.col = base.GetComponent<BoxCollider>();
		this.convxCol = base.GetComponent<SphereCollider>();
		this.foodGo = base.GetComponent<EumsikMulchae>();
		this.rb = base.GetComponent<Rigidbody>();
		this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
		this.longPressTime = 0f;
		Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.FOOD);

        // 카메라와 오브젝트의 거리 구하기
        DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;

		float y;
		// 카메라와 그릴 판판의 거리 구하기
		if (Singleton<GiguJojulja>.Instance != null)
		{
			// Overrides the camera distance computed just above, so with the tool present the
			// touch is projected at the ground depth.
			y = Singleton<GiguJojulja>.Instance.GroundDepth;
			this.DepthToCamera = y;
		}
		// 자릿밥 씬에서는 X축의 이동 값을 고정한다.
		if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			this.rb.constraints = RigidbodyConstraints.FreezePositionX;
		}
		this.rb.isKinematic = true;
		this.isDragging = false;

		// quickInit food starts out released: non-kinematic with isDragging true, so physics moves
		// it from the first frame instead of curDragPos.
		if (foodGo.quickInit)
        {
			this.rb.isKinematic = false;
			this.isDragging = true;
		}
		else
        {
			this.rb.isKinematic = true;
			this.isDragging = false;
		}

	}

    /// <summary>
    /// Called by TouchSystem. It ignores the list and only checks whether the held touch has
    /// reached Release, then releases without forget, so Used and UserData stay on the touch.
    /// </summary>
    public void OnTouch(List<MTouch> touches)
	{
		if (this.touch == null)
		{
			return;
		}
		if (this.touch.State == MTouchState.Release)
		{
			this.ignoreAttaching = false;
			this.StopAttaching();
			this.ReleaseTouch(false);
		}
	}

	/// <summary>
	/// A first touch is adopted and marked Used, the body is made kinematic, and curDragPos is
	/// seeded with the current position so the easing in Update starts without a jump. While a
	/// touch is held, the next one becomes pinchTouch, and any later one returns before
	/// OnTouchPressed. The method does nothing if foodGo has not been cached by Start yet.
	/// </summary>
	public void OnTouchPress(MTouch touch, Collider collider)
	{
		if (foodGo == null)
		{
			return;
		}
		if (this.touch == null)
		{
			EumsikGakChae eumsikGakChae = this.foodGo.FindFoodInstanceForCollider(collider);
			this.touch = touch;
			this.timeSinceTouch = 0f;
			touch.Used = true;
			touch.UserData = base.GetComponent<EumsikMulchae>();

            // 처음 입력 들어온 곳
            this.firstTouchPos = touch.ScreenPositionAtDepthOnPlane(0f);
			Vector3 colliderPos = eumsikGakChae.GetColliderPos();
			Vector3 b = Maegae3.New(this.firstTouchPos, colliderPos.z);
            // 실선 콜라이더를 기준거리 0으로 잡았을 때의
            // 입력 들어온 곳의 x, y값(실선 콜라이더 기준)과, 
            // 콜라이더의 z값을 가져온다.
            this.foodGo.FindFoodInstanceForCollider(collider);
			if (this.rb != null)
			{
				this.rb.isKinematic = true;
				this.rb.detectCollisions = true;
			}
			this.isDragging = false;
			this.curDragPos = this.trans.position;
		}
		else
		{
			if (this.pinchTouch != null)
			{
				return;
			}
			Vector3 vector = touch.ScreenPositionAtDepthOnPlane(0f);
			this.pinchTouch = touch;
			this.pinchTouch.Used = true;
			// Base distance between the touch projected at depth 0 and at GroundDepth; this needs
			// GiguJojulja, so it is only computed when the tool is present.
			if (Singleton<GiguJojulja>.Instance != null)
			{
				this.touchToPinchBaseDistance = Vector2.Distance(vector, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth));
			}
		}
		// Fires for both the first touch and the pinch touch.
		if (OnTouchPressed != null)
		{
			OnTouchPressed();
		}
	}

    public bool Dragging()
	{
		return this.touch != null;
	}

	private void Update()
	{
        if (this.touch != null)
		{
            // While the tool disallows food drag, the timer and curDragPos are frozen, not reset.
            if (Singleton<GiguJojulja>.Instance != null && !Singleton<GiguJojulja>.Instance.AllowFoodDrag)
            {
				return;
            }

            // 입력이 들어왔을 때 world좌표로 변환해서 curDragPos에 담기까지의 과정
            float prevTime = timeSinceTouch;
            timeSinceTouch += Time.deltaTime;
			Vector3 value;

			// 처음 입력 후 LiftingDelay가 지났을 때
			if (prevTime <= this.EumsikJojulja.LiftingDelay && timeSinceTouch >= this.EumsikJojulja.LiftingDelay)
			{
                // 입력이 들어온 위치의 screen 좌표를 가져옴
                value = this.touch.ScreenPositionAtDepthOnPlane(0f);
				this.currentLiftOffset = 0f;
				this.firstTouchFoodInstance = this.foodGo.GetFoodInstanceByPosition(value);
				this.foodGo.SelectPop();
			}

            // 입력된 좌표를 유니티 월드 좌표로 변환 후 음식의 rootAABBCenter만큼 더함
            Vector3 targetPosition = this.touch.ScreenPositionAtDepthOnCameraPlane(this.DepthToCamera, Singleton<SunbanCamera>.Instance.getCam()) + this.foodGo.Instance.rootAABBCenter;
			if(isToolFoodDraging == true)
            {
				// Replaces the camera-plane target entirely, rootAABBCenter offset included.
				targetPosition = this.touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0, 0, 0);
			}
            // 도구가 없으면 목표 좌표로 보간한 뒤 이동 범위를 제한함
            if (Singleton<GiguJojulja>.Instance == null)
			{
                //curDragPos는 현재 x,y,z
				this.curDragPos = Vector3.Lerp(curDragPos, targetPosition, Time.deltaTime * 20f);
                // Clamping happens after easing: y stays at or above 0.25 and z within [-0.5,
                // 0.05]; x is unbounded.
                if (this.curDragPos.y < 0.25)
				{
					this.curDragPos.y = 0.25f;
				}
				if (this.curDragPos.z < -0.5f)
				{
					this.curDragPos.z = -0.5f;
				};
				if (this.curDragPos.z > 0.05f)
				{
					this.curDragPos.z = 0.05f;
				}
			}
			else
			{
                // 국자의 절반 이상 못 나오게 하는 코드
                Vector2 toolCenter = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
				Vector2 botCenter = Maegae2.NewY(targetPosition);
				Vector2 sub = botCenter - toolCenter;
				float m_Radius = Singleton<GiguJojulja>.Instance.toolRadius;
				float d = sub.magnitude;
				float sqr = m_Radius * 0.5f;
				if (d > sqr)
				{
					var ss = sub / d * (d - sqr);
					botCenter = botCenter - ss;
					targetPosition = new Vector3(botCenter.x, targetPosition.y, botCenter.y);
				}
				this.curDragPos = Vector3.Lerp(curDragPos, targetPosition, Time.deltaTime * 20f);
                // if문의 의미:
                // 항상 마지막 월드 좌표와 현재 월드 좌표가 계속 중첩될 때(즉, 오브젝트가 이동하지 않았을 때)
				// && 롱프레스 플래그가 비활성 상태면
				// 터치가 트레이 위가 아닐 때
				RaycastHit raycastHit;
				// Still time builds only when curDragPos moved less than 0.005 since last frame
				// and the touch ray misses the tray collider; any movement or tray hit resets it,
				// and more than 1 s triggers the group drag.
				if ((this.longPressStackPos - this.curDragPos).magnitude < 0.005f && !this.longPressing && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(this.touch.ToRay(), out raycastHit, 1000f))
				{
					this.longPressTime += Time.deltaTime;
					if (this.longPressTime > 1f)
					{
						this.longPressing = true;
                        StartFoolDrag();
					}
                }
				else
				{
					this.longPressTime = 0f;
				}
				// Saved after the check so the next frame compares against this one.
				this.longPressStackPos = this.curDragPos;

            }

		}
	}

	private void OnPinch()
	{
		this.ignoreAttaching = true;
	}

	/// <summary>
	/// Gives this food a touch that is already running. The touch and timer are stored before the
	/// foodGo lookup, so the touch stays held even if no EumsikMulchae is found. Unlike
	/// OnTouchPress, it leaves the rigidbody, isDragging and OnTouchPressed alone.
	/// </summary>
	public void TakeTouch(MTouch touch, bool connectToCenter = true)
	{
        // 터치가 없으면 리턴
		if (touch == null)
		{
			return;
		}
		this.touch = touch;
		this.timeSinceTouch = 0f;

        // foodgo 오브젝트가 없다면 적용
		if (foodGo == null)
		{
			foodGo = base.GetComponent<EumsikMulchae>();
		}
		if (this.foodGo == null)
		{
			return;
		}

        // 터치 위치의 음식 인스턴스를 찾음
        this.firstTouchFoodInstance = this.foodGo.GetFoodInstanceByPosition(touch.ScreenPositionAtDepthOnPlane(0f));
		this.waitingTouch = true;
		this.attachToCenter = connectToCenter;
		touch.UserData = this.foodGo;
        // 중심에 붙이는 경우 이후 처리는 필요 없음
        if (connectToCenter)
		{
			return;
		}
		// Tool mode: needs GiguJojulja for GroundDepth, and isToolFoodDraging switches Update to
		// the tool-plane projection.
		this.firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
		this.ignoreLifting = true;
		isToolFoodDraging = true;
	}

	public void ReleaseTouch(bool forget = false)
	{
        // Three tool-mode blocks run in order (TopingController, PippingMachineController,
        // DecoDishJojulja), so if several controllers exist the last match wins. chocoIdx 1 to 6
        // maps to slots A to F, 0.03 above the slot; other values leave the position as is.
        if (Singleton<GiguJojulja>.Instance != null){
			if (Singleton<TopingController>.Instance != null)
			{
				int i = GetComponent<EumsikMulchae>().Instance.chocoIdx;
				Vector3 savedScale = this.trans.localScale;
			
				switch (i)
				{
					case 1:
						// localRotation is set before SetParent here, and SetParent keeps world
						// pose, so the rotation is relative to the old parent; the DecoDishJojulja
						// block sets it after parenting.
						this.trans.position = Singleton<TopingController>.Instance.SlotA.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<TopingController>.Instance.SlotA.transform);
						break;
					case 2:
						this.trans.position = Singleton<TopingController>.Instance.SlotB.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<TopingController>.Instance.SlotB.transform);
						break;
					case 3:
						this.trans.position = Singleton<TopingController>.Instance.SlotC.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<TopingController>.Instance.SlotC.transform);
						break;
					case 4:
						this.trans.position = Singleton<TopingController>.Instance.SlotD.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<TopingController>.Instance.SlotD.transform);
						break;
					case 5:
						this.trans.position = Singleton<TopingController>.Instance.SlotE.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<TopingController>.Instance.SlotE.transform);
						break;
					case 6:
						this.trans.position = Singleton<TopingController>.Instance.SlotF.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<TopingController>.Instance.SlotF.transform);
						break;
				}

			}
			// Set whenever GiguJojulja exists, with or without a slot controller.
			this.isToolFoodDraging = true;
		}

		if (Singleton<GiguJojulja>.Instance != null)
        {
			if (Singleton<PippingMachineController>.Instance != null)
			{
				int i = GetComponent<EumsikMulchae>().Instance.chocoIdx;
				Vector3 savedScale = this.trans.localScale;
			
				switch (i)
				{
					case 1:
						this.trans.position = Singleton<PippingMachineController>.Instance.SlotA.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<PippingMachineController>.Instance.SlotA.transform);
						break;
					case 2:
						this.trans.position = Singleton<PippingMachineController>.Instance.SlotB.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<PippingMachineController>.Instance.SlotB.transform);
						break;
					case 3:
						this.trans.position = Singleton<PippingMachineController>.Instance.SlotC.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<PippingMachineController>.Instance.SlotC.transform);
						break;
					case 4:
						this.trans.position = Singleton<PippingMachineController>.Instance.SlotD.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<PippingMachineController>.Instance.SlotD.transform);
						break;
					case 5:
						this.trans.position = Singleton<PippingMachineController>.Instance.SlotE.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<PippingMachineController>.Instance.SlotE.transform);
						break;
					case 6:
						this.trans.position = Singleton<PippingMachineController>.Instance.SlotF.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						this.trans.SetParent(Singleton<PippingMachineController>.Instance.SlotF.transform);
						break;
				}
				// Applied after the switch for any chocoIdx; for 1 to 6 it is relative to the new
				// slot parent.
				this.trans.localScale = new Vector3(25, 25, 25);
			}
			this.isToolFoodDraging = true;
		}
		if (Singleton<GiguJojulja>.Instance != null)
        {
			if (Singleton<DecoDishJojulja>.Instance != null)
			{
				int i = this.GetComponent<EumsikMulchae>().Instance.chocoIdx;
				switch (i)
				{
					case 1:
						this.trans.position = Singleton<DecoDishJojulja>.Instance.SlotA.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotA.transform);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						break;
					case 2:
						this.trans.position = Singleton<DecoDishJojulja>.Instance.SlotB.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotB.transform);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						break;
					case 3:
						this.trans.position = Singleton<DecoDishJojulja>.Instance.SlotC.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotC.transform);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						break;
					case 4:
						this.trans.position = Singleton<DecoDishJojulja>.Instance.SlotD.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotD.transform);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						break;
					case 5:
						this.trans.position = Singleton<DecoDishJojulja>.Instance.SlotE.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotE.transform);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						break;
					case 6:
						this.trans.position = Singleton<DecoDishJojulja>.Instance.SlotF.transform.position + new Vector3(0.0f, 0.03f, 0.0f);
						this.trans.SetParent(Singleton<DecoDishJojulja>.Instance.SlotF.transform);
						this.trans.localRotation = Quaternion.Euler(GetComponent<EumsikMulchae>().Instance.OriginBlueprint.localReleaseRot);
						break;
				}
				this.trans.localScale = new Vector3(13.3f, 13.3f, 13.3f);
			}
			this.isToolFoodDraging = true;
		}
		// Returns before the touch fields are cleared, so the touch stays held.
		if (this.foodGo == null)
		{
			return;
		}

		// 터치가 입 안에서 놓이면 그 음식을 없앤다.
        RaycastHit raycastHit;
        // Food is destroyed only in the Sikdang scene when the finger lifts over the inner mouth
        // collider, unless JuingongJojulja says to ignore it.
        if (this.touch != null && Singleton<JuingongLip>.Instance.InnerCollider.Raycast(this.touch.ToRay(), out raycastHit, 1000f) && Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
		{
			// 무시할 음식이 아닌지 체크
			if (!Singleton<JuingongJojulja>.Instance.WillIngoreFood(this.foodGo.Instance))
			{
				// 그 음식 파괴 시켜
				Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(this.foodGo);
			}
		}

        // 터치가 있는 상태면
		if (this.touch != null)
		{
            // 터치 내용 초기화
			if (forget)
			{
				this.touch.UserData = null;
				this.touch.Used = false;
			}
		} 
		this.touch = null;
		this.pinchTouch = null;
		this.firstTouchFoodInstance = null;
		this.longPressing = false;
		this.ignoreLifting = false;
		// Hands the food back to physics; isDragging true also stops EumsikMulchae.FixedUpdate
		// from positioning it.
		if (this.rb != null)
		{
			this.rb.detectCollisions = true;
			this.rb.isKinematic = false;
		}
		this.isDragging = true;
        // Empties the group that StartFoolDrag filled.
        Singleton<SunbanJojulja>.Instance.selFgoGrp.Clear();

		// Layer 11 without the tool, 15 when a slot controller exists, otherwise 13, also set on
		// the first child.
		if (Singleton<GiguJojulja>.Instance == null)
        {
			this.gameObject.layer = 11;
		}
		else if(Singleton<DecoDishJojulja>.Instance != null || Singleton<TopingController>.Instance != null || Singleton<PippingMachineController>.Instance != null)
        {
			this.gameObject.layer = 15;
        }
		else
        {
			this.gameObject.layer = 13;
			if (this.transform.childCount != 0)
            {
				this.transform.GetChild(0).gameObject.layer = 13;
			}
        }
		if (OnTouchReleased != null)
		{
			OnTouchReleased();
		}
	}

	/// <summary>
	/// True only while both a drag touch and a pinch touch are held.
	/// </summary>
	public bool HasAllTouches()
	{
		return this.touch != null && this.pinchTouch != null;
	}

	private void StopAttaching()
	{
		this.attachFrames = 0;
	}

	/// <summary>
	/// Does nothing while MeltingJojulja exists. Otherwise it plays the long-press sound and opens
	/// the tray if closed, updating both GUI buttons. It then passes this same touch to every table
	/// food through OnTouchPress, so foods not already held all follow one finger with the
	/// camera-plane projection, and adds each to selFgoGrp once.
	/// </summary>
	public void StartFoolDrag()
    {
		if (Singleton<MeltingJojulja>.Instance != null)
        {
			return;
        }
		else {
			Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FoodLongPress, 0.3f, -1.0f);
			if (Singleton<SunbanJojulja>.Instance.IsClosed)
			{
				Singleton<SunbanJojulja>.Instance.Open();
				Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
				Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
			}
			this.isToolFoodDraging = false;
			foreach (EumsikGakChae eumsikGakChae in this.EumsikJojulja.tableFood)
			{
				eumsikGakChae.Object.drag.isToolFoodDraging = false;
				eumsikGakChae.Object.drag.OnTouchPress(this.touch, this.col);
                if (!Singleton<SunbanJojulja>.Instance.selFgoGrp.Contains(eumsikGakChae.Object))
                {
                    Singleton<SunbanJojulja>.Instance.selFgoGrp.Add(eumsikGakChae.Object);
                }
            }
		}
    }
}
