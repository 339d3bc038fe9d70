/*
 * Represents one mould that the station fills and hands to the player. Init parks it under the
 * controller's holder, reopens the upper group and clears any sub-food children. FillFinished
 * marks the controller filled, swings the group away and clears isInZubGi, which lets OnTouch
 * start capturing touches. Update moves the mould toward the touch or eases it back to initPos. It
 * always eases the scale toward targetAttachScale, which StartFloat and StopFloat switch.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tul : MonoBehaviour {
    public enum DragState { LIMITED, FULL }

    private bool started;

    private MeshFilter mf;
    private Transform trans;
    private NangjangDragable drag;
    protected Collider Col;

    [HideInInspector]
    public LiquidFoodInstance Instance;

    [HideInInspector]
    public EumsikGakChae FoodInstance;

    [HideInInspector]
    public SunbanJijum Spot;

    private MTouch touch;

    private float scale;

    private bool absorbing;
    private float firstTouchTime;
    private Vector2 firstTouchPos;
    private Vector2 firstTouchPosOffset;
    private float currentLerpTime;
    private Vector3 absorbStartPosition;
    private float fgoScaling;

    [HideInInspector]
    public SunbanEumsik.DragState dragState;

    private float depthToCam;

    public bool isJubangFood = false;

    public bool enableDrag;

    public bool floating = false;
    private Vector3 floatPos;
    private Vector3 floatPosTarget;
    Vector3 floatOffset;

    public bool isInZubGi = true;

    void Awake() {
        trans = transform;
    }

    void Start() {


    }

    private float attachScale;

    public float originAttachScale;

    public float targetAttachScale;

    public EumsikBoksa chocoInstance;

    public GameObject subFoodHolder;

    public Vector3 initPos;

    public int tulIdx;

    public void GenerateLqdInstance() {
        Instance = new LiquidFoodInstance(Color.black);
        Singleton<EumsikJojulja>.Instance.addTableLiquid(Instance);
    }

    public void FillFinished() {
        Singleton<TulController>.Instance.tulfillfinished = true;
        Singleton<TulController>.Instance.SetUpGrpOff();
        isInZubGi = false;
    }

    public void Init() {
        trans.SetParent(Singleton<TulController>.Instance.TulItemHolder.transform);
        Singleton<TulController>.Instance.tulfillfinished = false;
        Singleton<TulController>.Instance.SetUpGrpOn();
        Debug.Log(subFoodHolder.transform.childCount);
        isInZubGi = true;
        if (subFoodHolder.transform.childCount != 0) {
            // Counts down from the last child, so with 3 children it destroys index 2, then 1,
            // then 0.
            for(int i=subFoodHolder.transform.childCount;i>0;i--) {
                Destroy(subFoodHolder.transform.GetChild(i - 1).gameObject);
            }
        }

    }

    public void StartFloat(int Layer = -1) {
        if (Layer != -1)
            gameObject.layer = Layer;
        floating = true;
        // While floating, the mould shrinks toward 30% of its normal scale, and Update applies the
        // change gradually.
        targetAttachScale = originAttachScale * 0.3f;
    }

    public void StopFloat() {
        floating = false;
        // Stopping always puts the object on the Egongi touch layer, whatever layer StartFloat
        // set.
        gameObject.layer = (int)TouchType.Egongi;
        targetAttachScale = originAttachScale;
    }

    public void FloatTo(Vector3 pos) {
        floatPosTarget = pos;
    }

    public void OnTouch(List<MTouch> touches) {
        // Touches are ignored while the mould is still inside the station. FillFinished clears
        // this flag.
        if (isInZubGi)
            return;

        if (touch == null) {
            // Claims only a pressed touch whose ray hits Col and marks it used with this mould as
            // its owner. The mould keeps the touch until it reports Release.
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, true);
            if (touch != null) {
                touch.UserData = this;
                touch.Used = true;
            }
        } else if (touch.State == MTouchState.Release) {
            touch = null;
        }
    }

    private void OnDestroy() {
        if (Singleton<TouchSystem>.Instance != null) {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    private bool TouchFilter(MTouch filterTouch) {
        RaycastHit hitInfo;
        // Tests only this collider, up to 1000 units along the game camera's ray.
        return Col.Raycast(filterTouch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000);
    }

    private void Update() {
        if (!enableDrag)
            return;

        if (touch != null) {
            if (floating) {
                floatPos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100f);

                // While floating, the position jumps straight to the target set by FloatTo.
                trans.position = floatPosTarget;
            } else {
                var curPos = trans.transform.position;
                // Follows the point 0.4 in front of the camera under the finger. Each frame it
                // closes 10×deltaTime of the gap, which is about 16% at 60 fps.
                var targetPos = touch.ScreenPositionAtDepthOnCameraPlane(0.4f, Singleton<GameCamera>.Instance.getCam());
                trans.position = Vector3.Lerp(curPos, targetPos, Time.deltaTime * 10f);
            }
        } else {
            // Without a touch, the local position eases back to initPos at 20×deltaTime, about a
            // third of the gap per frame at 60 fps.
            var iniPos = Vector3.Lerp(trans.transform.localPosition, initPos, Time.deltaTime * 20f);
            trans.transform.localPosition = iniPos;
        }

        var scale = new Vector3(targetAttachScale, targetAttachScale, targetAttachScale);
        trans.localScale = Vector3.Lerp(trans.localScale, scale, Time.deltaTime * 10f);
    }

    private void SetUpDraging(MTouch touch) {
        this.touch = touch;
        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
        // The offset is the touch point at depth 0 minus the touch point on a plane at the tray
        // shelf's z minus 2.
        firstTouchPosOffset = (Vector2)touch.ScreenPositionAtDepthOnPlane(0) - firstTouchPos;
        touch.Used = true;
        touch.UserData = this;

        var oldOrder = EumsikJojulja.RenderBase + 90;
    }

    internal void StartFullDrag(MTouch touch) {
        SetUpDraging(touch);
        // A full drag asks the tray to drop its scroll touch, so the tray stops scrolling with
        // this finger.
        Singleton<SunbanJojulja>.Instance.LoseScrollTouch();
        dragState = SunbanEumsik.DragState.FULL;
    }

    internal void StartVerticalDrag(MTouch touch) {
        SetUpDraging(touch);
        // Only the limited mode records the start time.
        firstTouchTime = Time.time;
        dragState = SunbanEumsik.DragState.LIMITED;
    }

    internal void SwitchPlate(SunbanJijum SunbanJijum) {
        Spot = SunbanJijum;
    }

    public void OnRemoved() {
        Destroy(gameObject);
    }
}
