/*
 * Drives a packed food item from touch input and feeds its target position to
 * PackedFoodGameObject. OnTouchPress claims the first touch as the drag touch and a second as a
 * pinch touch. Update projects the drag touch near the GiguJojulja tool, limits how far it may
 * stray from the tool, eases curDragPos toward it and watches for a one-second long press.
 * OnTouch, registered with the TouchSystem for FOOD touches, ends the drag when the held touch is
 * released. ReleaseTouch then clears the touch state, sets isDragging and moves the object to
 * another layer.
 */
using UnityEngine;
using System.Collections.Generic;


public class PackFoodDrag : MonoBehaviour {
    public MTouch touch;
    private MTouch pinchTouch;

    private float timeSinceTouch; // only valid when touch is not null

    private Transform trans;
    private PackedFoodGameObject foodGo;
    private Collider col;

    private int attachFrames = 0;
    [HideInInspector]
    public bool ignoreAttaching;

    private bool attachToCenter = true;

    private EumsikJojulja EumsikJojulja;
    private float currentLiftOffset;
    private LiquidFoodInstance firstTouchFoodInstance = null;

    private Vector3 firstTouchPos;

    public bool isToolFoodDraging = true;

    bool waitingTouch = false; // waiting until finger(touch) gets set in place for realz
    private bool ignoreLifting = false; // no lifting

    public Vector3 curDragPos;
    private float touchToPinchBaseDistance;
    private float DepthToCamera;
    private float toolGroundDepth;
    public bool isDragging;
    public bool cutted;
    private Vector3 longPressStackPos;
    private float longPressTime;
    private bool longPressing;



    void Awake() {
    }
    private void Start() {
        this.trans = transform;
        curDragPos = trans.position;
        this.col = GetComponent<BoxCollider>();
        this.foodGo = GetComponent<PackedFoodGameObject>();

        this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(this.OnTouch), TouchWoosun.FOOD);

        // Depth defaults to the distance from the camera, but it is replaced by the tool's
        // GroundDepth whenever GiguJojulja exists.
        DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;

        if (Singleton<GiguJojulja>.Instance != null) {
            var groundDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
            DepthToCamera = groundDepth;
        }
    }

    /// <summary>
    /// Reacts only to the release of the touch this component holds; every other touch or state
    /// leaves the drag running.
    /// </summary>
    public void OnTouch(List<MTouch> touches) {
        if (this.touch == null) {
            return;
        }
        if (touch.State != MTouchState.Release) {
            return;
        }
        ignoreAttaching = false;
        StopAttaching();
        ReleaseTouch();
    }



    public void OnTouchPress(MTouch touch, Collider collider) {
        if (foodGo == null) {
            return;
        }
        if (this.touch == null) {
            this.touch = touch;
            this.timeSinceTouch = 0;
            touch.Used = true;
            // Marking the touch Used and tagging it with this object's EumsikMulchae lets other
            // handlers see that it is taken.
            touch.UserData = this.GetComponent<EumsikMulchae>();
            this.isDragging = false;
            this.curDragPos = trans.position;

        } else {
            // At most two touches are held, so a third press while both are held is ignored.
            if (pinchTouch != null) {
                return;
            }
            var currentPos = touch.ScreenPositionAtDepthOnPlane(0);

            pinchTouch = touch;
            pinchTouch.Used = true;
            // The base distance is measured between the same touch projected at depth 0 and at the
            // tool's GroundDepth.
            if (Singleton<GiguJojulja>.Instance != null)
                touchToPinchBaseDistance = Vector2.Distance(currentPos, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth));
        }
    }

    public bool Dragging() {
        return touch != null;
    }


    private void Update() {
        if (this.touch != null) {

            float prevTimeSinceTouch = this.timeSinceTouch;
            this.timeSinceTouch += Time.deltaTime;
            // The two comparisons catch the single frame in which the held time crosses
            // LiftingDelay, so the lift offset is reset once per touch rather than every frame.
            if (prevTimeSinceTouch <= this.EumsikJojulja.LiftingDelay
                && this.timeSinceTouch >= this.EumsikJojulja.LiftingDelay) {
                this.touch.ScreenPositionAtDepthOnPlane(0);
                currentLiftOffset = 0;
            }

            if (this.isToolFoodDraging) {
                // Checked before Instance is used, so a missing tool returns here.
                if (Singleton<GiguJojulja>.Instance == null) {
                    return;
                }

                // The touch is projected onto the horizontal plane at the tool's height and raised
                // 0.03, so the food hovers above it.
                var newDragPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0, 0.03f, 0);

                var toolPos = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
                var newPos = Maegae2.NewY(newDragPos);
                var toolToNew = newPos - toolPos;
                var radius = Singleton<GiguJojulja>.Instance.toolRadius;

                var dragMagnitude = toolToNew.magnitude;
                var maxDisplacement = radius * 0.3f;

                // The drag point is pulled back along its direction from the tool by the excess,
                // leaving it exactly maxDisplacement away. For example, toolRadius 0.1 gives a
                // limit of 0.03, and a point 0.05 away is moved 0.02 back toward the tool.
                if (dragMagnitude > maxDisplacement) {
                    var dragDir = toolToNew / dragMagnitude;
                    var offset = dragDir * (dragMagnitude - maxDisplacement);
                    newPos = newPos - offset;
                    newDragPos = new Vector3(newPos.x, newDragPos.y, newPos.y);
                }

                // The ease uses the fixed time step, not the frame time. With a 0.02 step,
                // curDragPos covers 20% of the gap each frame.
                curDragPos = Vector3.Lerp(curDragPos, newDragPos, Time.fixedDeltaTime * 10);
            }

            var bodyStackPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.tool.position : trans.position) + new Vector3(0, 0.03f, 0);
            RaycastHit rayHit;
            // The long-press timer runs only while the touch moves less than 0.005 between frames,
            // no long press is active, and the touch ray misses the tray collider. Anything else
            // resets it to zero.
            if ((longPressStackPos - bodyStackPos).magnitude < 0.005f && !longPressing && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out rayHit, 1000.0f)) {
                this.longPressTime += Time.deltaTime;
                // longPressing is set here and checked above, so StartFoolDrag is called once per
                // touch until ReleaseTouch clears the flag.
                if (this.longPressTime > 1.0f) {
                    this.longPressing = true;

                    StartFoolDrag();
                }
            }
            else {
                this.longPressTime = 0;
            }

            this.longPressStackPos = bodyStackPos;
        }
    }

    private void OnPinch() {
        ignoreAttaching = true;
    }

    public void TakeTouch(MTouch touch, bool connectToCenter = true) {
        if (touch == null) {
            return;
        }
        // The touch and timer are taken before the foodGo check, so they stay assigned even when
        // no PackedFoodGameObject is found.
        this.touch = touch;
        this.timeSinceTouch = 0;

        if (foodGo == null) {
            foodGo = GetComponent<PackedFoodGameObject>();
        }

        if (foodGo == null) {
            return;
        }

        waitingTouch = true;
        this.attachToCenter = connectToCenter;
        touch.UserData = this.foodGo;
        // Without centring, the first contact point on the ground plane is kept and lifting is
        // turned off for this touch.
        if (!connectToCenter) {
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
            ignoreLifting = true;
        }

    }

    public void ReleaseTouch(bool forget = false) {
        // The food's fill animation runs before isToolFoodDraging is cleared, so it plays only for
        // a release that ends a tool drag.
        if (this.isToolFoodDraging) {
            this.foodGo.playAnim();
        }

        if (Singleton<GiguJojulja>.Instance != null) {
            this.isToolFoodDraging = false;
        }

        if (foodGo == null) {
            return;
        }


        if (this.touch != null) {
            // With forget, the touch is handed back as unused and untagged; otherwise it stays
            // marked as used.
            if (forget) {
                this.touch.UserData = null;
                this.touch.Used = false;
            }
        }
        this.touch = null;
        this.pinchTouch = null;
        this.firstTouchFoodInstance = null;
        this.ignoreLifting = false;
        // Setting isDragging to true switches PackedFoodGameObject.FixedUpdate to following the
        // toolGigu position. OnTouchPress sets it back to false for the next touch.
        this.isDragging = true;
        this.longPressing = false;

        this.foodGo.floatPos = trans.position;

        Singleton<SunbanJojulja>.Instance.selLiquid = null;

        // The layer depends only on whether GiguJojulja exists: 11 without it, 13 with it.
        if (Singleton<GiguJojulja>.Instance == null) {
            this.gameObject.layer = 11;
        } else {
            this.gameObject.layer = 13;
        }
    }

    public bool IsTouching() {
        return this.touch != null;
    }

    /// <summary>
    /// True only in a two-finger state, with both a drag touch and a pinch touch held.
    /// </summary>
    public bool HasAllTouches() {
        return this.touch != null && this.pinchTouch != null;
    }


    private void StopAttaching() {
        this.attachFrames = 0;
    }

    //==============
    // Gigu add
    //==============
    public void StartFoolDrag() {
    }
}
