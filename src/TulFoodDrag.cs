/*
 * Moves a food item with a finger in the tool scene. OnTouchPress claims the first touch as the
 * drag and a second one as a pinch. Update steers curDragPos toward the finger, keeping it within
 * half the tool radius of the tool, and counts a long press. OnTouch waits for the drag touch's
 * Release and calls ReleaseTouch, which drops both touches and moves the object to a touch layer
 * chosen by whether a GiguJojulja exists. TakeTouch hands an existing touch to this item.
 */
using System.Collections.Generic;
using UnityEngine;

public class TulFoodDrag : MonoBehaviour {
    public MTouch touch;
    private MTouch pinchTouch;
    private float timeSinceTouch;

    private Transform trans;
    private CanFoodGameObject foodGo;
    private Collider col;

    private bool attachToCenter = true;

    private int attachFrames;

    [HideInInspector]
    public bool ignoreAttaching;

    private EumsikJojulja EumsikJojulja;
    private float currentLiftOffset;

    private LiquidFoodInstance firstTouchFoodInstance;
    private Vector3 firstTouchPos;
    private bool waitingTouch;
    private bool ignoreLifting;

    public Vector3 curDragPos;

    private float touchToPinchBaseDistance;

    private float DepthToCamera;
    private float toolGroundDepth;

    public bool isDragging;

    public bool cutted;

    private Vector3 longPressStackPos;
    private float longPressTime;
    private bool longPressing;

    public bool isToolFoodDraging = true;

    void Awake() {

    }

    void Start() {
        trans = transform;
        curDragPos = trans.position;

        col = GetComponent<BoxCollider>();
        foodGo = GetComponent<CanFoodGameObject>();
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);

        // The camera distance starts as the item's distance from the game camera. It is replaced
        // by the ground depth when a GiguJojulja exists.
        DepthToCamera = (trans.position - ((Component)Singleton<GameCamera>.Instance).transform.position).magnitude;

        if (Singleton<GiguJojulja>.Instance != null) {
            var toolGroundDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
            DepthToCamera = toolGroundDepth;
        }
    }

    public void OnTouch(List<MTouch> touches) {
        // Work happens only on the frame where the held drag touch reports Release.
        if (touch == null || touch.State != MTouchState.Release) {
            return;
        }

        if (foodGo.attaching && !ignoreAttaching) {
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
            timeSinceTouch = 0.0f;
            touch.Used = true;

            // The owner stored on the touch is the EumsikMulchae component, while TakeTouch stores
            // the food object instead.
            touch.UserData = GetComponent<EumsikMulchae>();
            isDragging = false;

            curDragPos = trans.position;
        } else if (pinchTouch == null) {
            var touchPos = touch.ScreenPositionAtDepthOnPlane(0);
            pinchTouch = touch;

            pinchTouch.Used = true;

            if (Singleton<GiguJojulja>.Instance != null)
                touchToPinchBaseDistance = Vector2.Distance(touchPos, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth));
        }
    }

    public bool Dragging() {
        return touch != null;
    }

    private void Update() {
        if (touch != null) {
            var prevTimeSinceTouch = timeSinceTouch;
            timeSinceTouch += Time.deltaTime;

            // Calculate initial position for lifting
            if (prevTimeSinceTouch <= EumsikJojulja.LiftingDelay && timeSinceTouch >= EumsikJojulja.LiftingDelay) {
                var touchPosition = touch.ScreenPositionAtDepthOnPlane(0);
                // The lift offset resets on the frame where the touch time crosses LiftingDelay.
                currentLiftOffset = 0.0f;
            }

            if(isToolFoodDraging) {
                // This null check runs before the instance is dereferenced.
                if (Singleton<GiguJojulja>.Instance == null) {
                    return;
                }
                // The finger is projected onto a horizontal plane at the tool's height and then
                // raised by 0.03.
                var touchPosition = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0f, 0.03f, 0f);

                Vector2 ToolXZ = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
                Vector2 curDragPosXZ = Maegae2.NewY(touchPosition);
                Vector2 dirToCurDragPos = curDragPosXZ - ToolXZ;

                float toolRadius = Singleton<GiguJojulja>.Instance.toolRadius;

                float distance = dirToCurDragPos.magnitude;
                float distanceToAdd = toolRadius * 0.5f;

                // Keeps the point within half the tool radius of the tool in X/Z. Example: with a
                // toolRadius of 0.2 and the finger 0.25 away, the point is pulled back 0.15 to sit
                // 0.1 from the tool.
                if (distance > distanceToAdd) {
                    Vector2 localPos = dirToCurDragPos / distance;
                    Vector2 dirToPos = localPos * (distance - distanceToAdd);

                    curDragPosXZ -= dirToPos;
                    touchPosition = new Vector3(curDragPosXZ.x, touchPosition.y, curDragPosXZ.y);
                }
                
                // This uses fixedDeltaTime inside Update, so the easing rate does not follow frame
                // time. With a 0.02 s fixed step it closes 20% of the gap per frame.
                curDragPos = Vector3.Lerp(curDragPos, touchPosition, Time.fixedDeltaTime * 10f);
            }

            var longPressAreaPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.tool.position : trans.position) + new Vector3(0f, 0.03f, 0f);
            
            RaycastHit hitInfo;
            // A long press needs the finger to move less than 0.005 between frames while staying
            // off the tray collider. A larger move or a tray hit resets the timer.
            if ((longPressStackPos - longPressAreaPos).magnitude < 0.005f && !longPressing
                && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hitInfo, 1000f)) {
                longPressTime += Time.deltaTime;
                // After more than 1 s held still, longPressing is set so this fires once per
                // touch; ReleaseTouch clears it.
                if(longPressTime > 1f) {
                    longPressing = true;
                    StartFoolDrag();
                    
                }
            } else {
                longPressTime = 0f;
            }

            longPressStackPos = longPressAreaPos;
        }
    }

    private void OnPinch() {
        ignoreAttaching = true;
    }

    public void TakeTouch(MTouch touch, bool connectToCenter = true) {
        // A null touch changes nothing.
        if (touch == null) {
            return;
        }

        this.touch = touch;
        timeSinceTouch = 0.0f;
        if (foodGo == null) {
            foodGo = GetComponent<CanFoodGameObject>();
        }

        if (foodGo == null) {
            return;
        }

        waitingTouch = true;

        attachToCenter = connectToCenter;

        touch.UserData = foodGo;

        // Takes that attach to the centre end here. Otherwise the start point at ground depth is
        // recorded and lifting is skipped.
        if (connectToCenter) {
            return;
        }

        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
        ignoreLifting = true;
    }

    public void ReleaseTouch(bool forget = false) {
        if(isToolFoodDraging)
            foodGo.playAnim();

        // The tool-drag flag is cleared on release only inside the tool scene. After a release
        // there, Update no longer steers this item toward the tool.
        if(Singleton<GiguJojulja>.Instance != null)
            isToolFoodDraging = false;

        if (foodGo == null) {
            return;
        }

        if (touch != null) {
            // With forget set, the touch is handed back as unused and with no owner, so another
            // handler can claim it.
            if (forget) {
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
        foodGo.floatPos = trans.position;

        Singleton<SunbanJojulja>.Instance.selLiquid = null;

        if(Singleton<GiguJojulja>.Instance == null) {
            gameObject.layer = (int)TouchType.NotUI;
        } else {
            gameObject.layer = (int)TouchType.Egongi;
        }
    }

    public bool IsTouching() {
        return touch != null;
    }

    public bool HasAllTouches() {
        return touch != null && pinchTouch != null;
    }

    private void StopAttaching() {
        attachFrames = 0;
    }

    public void StartFoolDrag() {
    }
}
