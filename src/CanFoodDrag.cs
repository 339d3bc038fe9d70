/*
 * Follows the finger that drags a can food item and produces the drag target that
 * CanFoodGameObject moves toward. OnTouchPress takes the first touch as the drag touch and a
 * second one as the pinch touch. OnTouch, registered at FOOD priority, lets go once the drag touch
 * reaches Release. While a touch is held, Update eases curDragPos toward the touch point on the
 * tool's plane, clamped near the tool centre, and times a long press. ReleaseTouch clears the
 * touches, sets isDragging, which makes CanFoodGameObject follow the tool, and plays the pour
 * animation while tool dragging is on.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanFoodDrag : MonoBehaviour
{
    private Transform trans;

    [HideInInspector]
    public bool ignoreAttaching = false;

    public MTouch touch = null;
    private MTouch pinchTouch = null;

    private float timeSinceTouch = 0;

    private CanFoodGameObject foodGo;
    private bool attachToCenter = true;
    private Collider col;

    private int attachFrames = 0;

    private EumsikJojulja EumsikJojulja;
    private float currentLiftOffset = 0;
    private LiquidFoodInstance firstTouchFoodInstance;
    private Vector3 firstTouchPos;

    private bool waitingTouch = false;
    private bool ignoreLifting = false;
    public Vector3 curDragPos;
    private float touchToPinchBaseDistance;

    private float DepthToCamera;
    private float toolGroundDepth;

    public bool isToolFoodDraging = true;

    public bool isDragging = false;

    public bool cutted = false;
    
    Vector3 longPressStackPos = new Vector3();
    float longPressTime = 0f;
    bool longPressing = false;

    void Awake()
    {
    }

    void Start()
    {
        this.trans = this.transform;
        curDragPos = trans.position;
        this.col = GetComponent<BoxCollider>();
        foodGo = GetComponent<CanFoodGameObject>();
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);

        // Falls back to the distance from the camera and is overridden by the ground depth
        // whenever GiguJojulja exists.
        DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
        if (Singleton<GiguJojulja>.Instance != null) 
            DepthToCamera = Singleton<GiguJojulja>.Instance.GroundDepth;
    }


    public void OnTouch(List<MTouch> touches)
    {
        // The touches list is not read here. Only this component's own drag touch reaching Release
        // ends the drag.
        if (touch == null)
            return;
        if (touch.State != MTouchState.Release)
            return;

        if (foodGo.attaching && !ignoreAttaching)
        {
        }

        ignoreAttaching = false;
        this.StopAttaching();
        this.ReleaseTouch();
    }





    public void OnTouchPress(MTouch touch, Collider collider)
    {
        if (foodGo == null)
            return;

        // The first touch becomes the drag touch and a second becomes the pinch touch. A third is
        // ignored while both are held.
        if (this.touch == null)
        {
            this.touch = touch;
            this.timeSinceTouch = 0.0f;
            touch.Used = true;
            // UserData is the EumsikMulchae component here, whereas TakeTouch stores the
            // CanFoodGameObject instead.
            touch.UserData = GetComponent<EumsikMulchae>();

            isDragging = false;

            curDragPos = trans.position;           
        }
        else
        {
            if (pinchTouch != null)
            {
                return;
            }

            Vector3 curPos = touch.ScreenPositionAtDepthOnPlane(0f);

            pinchTouch = touch;
            pinchTouch.Used = true;

            if (Singleton<GiguJojulja>.Instance != null)
                touchToPinchBaseDistance = Vector2.Distance(curPos, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth));
        }
    }

    public bool Dragging()
    {
        return (this.touch != null);
    }

    void Update()
    { 
        if (this.touch != null)
        {
            float prevTime = this.timeSinceTouch;
            this.timeSinceTouch += Time.deltaTime;

            // This is true in just one frame, the one where timeSinceTouch crosses LiftingDelay,
            // so the lift offset is reset once per touch.
            if (prevTime <= EumsikJojulja.LiftingDelay && this.timeSinceTouch >= EumsikJojulja.LiftingDelay)
            {
                Vector3 prevp = touch.ScreenPositionAtDepthOnPlane(0f);
                currentLiftOffset = 0;

            }

            Vector3 dragPos;
            if (isToolFoodDraging == true)
            {   
                // The tool position is read here after the null check, so a missing
                // GiguJojulja returns before it is used.
                if (Singleton<GiguJojulja>.Instance == null)
                    return;

                // The touch is projected onto the horizontal plane through the tool and raised
                // 0.03 so the item sits above it.
                dragPos = (touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0, 0.03f, 0)) ;

                Vector2 toolPosition = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
                Vector2 tgPosition = Maegae2.NewY(dragPos);
                Vector2 tgDirection = tgPosition - toolPosition;

                float toolSize = Singleton<GiguJojulja>.Instance.toolRadius;
                float distance = tgDirection.magnitude;
                float radius = toolSize/2;
                // Keeps the target within half the tool radius of the tool centre. With toolRadius
                // 0.2 and a target 0.3 away, v is 0.2 long, so the target ends 0.1 from the
                // centre.
                if(distance > radius)
                {
                    Vector2 v = tgDirection / distance * (distance - radius);
                    tgPosition = tgPosition - v;
                    
                    
                    dragPos = new Vector3(tgPosition.x, dragPos.y, tgPosition.y);
                }
                // Eases 10 × fixedDeltaTime of the way per frame. With a 0.02 fixed step, that
                // closes 20% of the gap each Update.
                curDragPos = Vector3.Lerp(curDragPos, dragPos, Time.fixedDeltaTime * 10f);
            }

           



            Vector3 target = (trans.position + (Vector3)touch.DeltaPosition);
            Vector3 toolTarget = (touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.tool.position : trans.position) + new Vector3(0, 0.03f, 0));


            RaycastHit hit;
            // A long press counts while the tool-plane point moves less than 0.005 between frames
            // and the touch ray misses the tray collider.
            if ((((longPressStackPos - toolTarget).magnitude) < 0.005f)
                && !longPressing
                && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
            {
                longPressTime += Time.deltaTime;
                // After more than one second of stillness, StartFoolDrag runs once. longPressing
                // blocks repeats until ReleaseTouch clears it.
                if (longPressTime > 1f)
                {
                    longPressing = true;
                    StartFoolDrag();
                }
            }
            else
            {
                longPressTime = 0f;
            }


            // The current point is stored for the next frame's stillness check.
            longPressStackPos = toolTarget;
        }
    }

    void OnPinch()
    {

        ignoreAttaching = true;
    }

    /// <summary>
    /// Hands an existing touch to this item. With connectToCenter false, it records the touch's
    /// ground-plane point and turns lifting off.
    /// </summary>
    public void TakeTouch(MTouch touch, bool connectToCenter = true)
    {
        if (touch == null)
            return;

        this.touch = touch;

        this.timeSinceTouch = 0;

        if (foodGo == null)
        {
            foodGo = GetComponent<CanFoodGameObject>();
        }

        if (foodGo == null)
            return;

        waitingTouch = true;
        attachToCenter = connectToCenter;

        touch.UserData = foodGo;

        if (connectToCenter) return;

        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
        ignoreLifting = true;
    }

    public void ReleaseTouch(bool forget = false)
    {
        if (isToolFoodDraging == true)
        {
             foodGo.playAnim();
        }
        

        // Tool dragging is switched off only in scenes with GiguJojulja, so the pour animation
        // plays on the first release there.
        if(Singleton<GiguJojulja>.Instance!=null)
            isToolFoodDraging = false;
        
        if (foodGo == null)
            return;

        // With forget set, the touch is returned unclaimed so other handlers can take it.
        if ((touch != null) && (forget == true))
        {
            touch.UserData = null;
            touch.Used = false;
        }

        this.touch = null;
        this.pinchTouch = null;
        this.firstTouchFoodInstance = null;

        this.ignoreLifting = false;
        // isDragging true makes CanFoodGameObject.FixedUpdate stop using curDragPos and follow the
        // tool instead.
        isDragging = true;
        
        longPressing = false;

        // floatPos is synced to where the item is now, so the follow lerp starts from the current
        // position without a jump.
        foodGo.floatPos = trans.position;

        Singleton<SunbanJojulja>.Instance.selLiquid = null;

        if(Singleton<GiguJojulja>.Instance == null)
            gameObject.layer = 11;
        else
            gameObject.layer = 13;
    }

    public bool IsTouching()
    {
        return (this.touch != null);
    }

    public bool HasAllTouches()
    {
        // True only while both the drag touch and the pinch touch are held.
        return (this.touch != null && this.pinchTouch != null);
    }


    private void StopAttaching()
    {
        this.attachFrames = 0;
    }



    public void StartFoolDrag()
    {
    }


}
