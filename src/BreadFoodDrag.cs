/*
 * Moves a food object under a finger. OnTouchPress claims a first touch for dragging and a second
 * as a pinch touch, and each Update eases curDragPos toward the touch, bounded by a fixed box
 * without a tool or by half the tool radius with one. Holding still for over a second away from
 * the tray runs StartFoolDrag, which opens the tray and gives the same touch to every table food.
 * When the claimed touch is released, ReleaseTouch clears the touch state, returns the body to
 * physics and may destroy the food.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class BreadFoodDrag : MonoBehaviour
{
    public delegate void FoodDragDelegate();

    private MTouch touch;
    private MTouch pinchTouch;
    private MTouch foodTouch;
    private float timeSinceTouch;
    private Transform trans;
    private EumsikMulchae foodGo;

    private Collider col;
    private Collider convxCol;
    private Rigidbody rb;
    private int attachFrames;

    [HideInInspector]
    public bool ignoreAttaching;
    private EumsikJojulja EumsikJojulja;

    private float currentLiftOffset;
    private EumsikGakChae firstTouchFoodInstance;

    private Vector3 firstTouchPos;
    private bool waitingTouch;
    private bool attachToCenter = true;
    private bool ignoreLifting;
    public Vector3 curDragPos;
    private float touchToPinchBaseDistance;

    public FoodDragDelegate OnTouchReleased;
    public FoodDragDelegate OnTouchPressed;

    private float DepthToCamera;
    private float toolGroundDepth;

    private Vector3 longPressStackPos;
    private float longPressTime;
    private bool longPressing;

    /// <summary>
    /// True once the body is handed back to physics, by quickInit or ReleaseTouch, and false while
    /// a touch holds it kinematic.
    /// </summary>
    public bool isDragging;
    public bool cutted;

    /// <summary>
    /// When true, Update projects the touch onto the horizontal plane at the tool's height instead
    /// of the camera-depth plane; ReleaseTouch sets it only while a tool exists, and StartFoolDrag
    /// clears it.
    /// </summary>
    public bool isToolFoodDraging;

    public MTouch Touch
    {
        set
        {
            touch = value;
        }
        get
        {
            return touch;
        }
    }

    void Start()
    {
        trans = transform;
        curDragPos = trans.position;
        col = GetComponent<BoxCollider>();
        convxCol = GetComponent<SphereCollider>();
        foodGo = GetComponent<EumsikMulchae>();
        rb = GetComponent<Rigidbody>();
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;

        longPressTime = 0.0f;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.FOOD);

        // The camera distance is kept only when no tool exists; with a tool the drag depth is the
        // tool's ground depth.
        DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
        if (Singleton<GiguJojulja>.Instance != null)
        {
            float toolDepth = Singleton<GiguJojulja>.Instance.GroundDepth;
            DepthToCamera = toolDepth;
        }

        if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
            rb.constraints = RigidbodyConstraints.FreezePositionX;

        rb.isKinematic = true;
        isDragging = false;
        if (foodGo.quickInit)
        {
            rb.isKinematic = false;
            isDragging = true;
        }
        else
        {
            rb.isKinematic = true;
            isDragging = false;
        }
    }

    public void OnTouch(List<MTouch> touches)
    {

        if (touch == null || touch.State != MTouchState.Release)
            return;

        ignoreAttaching = false;

        StopAttaching();
        ReleaseTouch();
    }

    public void OnTouchPress(MTouch touch, Collider collider)
    {
        if (foodGo == null)
        {
            return;
        }

        // A free slot makes this the drag touch: the timer restarts, the body goes kinematic so
        // physics stops moving it, and curDragPos starts at the current position so Update eases
        // from here instead of jumping.
        if (this.touch == null)
        {
            EumsikGakChae eumsikInstance = foodGo.FindFoodInstanceForCollider(collider);
            this.touch = touch;
            timeSinceTouch = 0;
            touch.Used = true;
            touch.UserData = GetComponent<EumsikMulchae>();

            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(0f);

            Vector3 foodPos = (Vector3)eumsikInstance.GetColliderPos();
            Vector3 planeTouchPos = Maegae3.New(firstTouchPos, foodPos.z);
            EumsikGakChae inst = foodGo.FindFoodInstanceForCollider(collider);

            rb.isKinematic = true;
            rb.detectCollisions = true;
            isDragging = false;
            curDragPos = trans.position;
        }
        else
        {
            if (pinchTouch != null)
            {
                return;
            }
            Vector3 firstTouch = touch.ScreenPositionAtDepthOnPlane(0f);
            this.pinchTouch = touch;
            pinchTouch.Used = true;
            if (Singleton<GiguJojulja>.Instance != null)
                this.touchToPinchBaseDistance = Vector2.Distance(firstTouch, touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth));
        }

        // Fires for both the drag and the pinch touch, but not for an ignored third touch or when
        // no food component exists.
        if (OnTouchPressed != null)
        {
            OnTouchPressed();
        }
    }

    public bool Dragging()
    {
        return touch != null;
    }

    void Update()
    {
        if (touch != null)
        {
            float oldTSF = timeSinceTouch;
            this.timeSinceTouch += Time.deltaTime;
            // True on the frame timeSinceTouch crosses LiftingDelay, e.g. with a delay of 0.3 and
            // 0.016-second frames, the frame it goes from about 0.288 to 0.304; SelectPop then
            // runs.
            if (oldTSF <= this.EumsikJojulja.LiftingDelay && this.timeSinceTouch >= this.EumsikJojulja.LiftingDelay)
            {
                Vector3 firstTouch = this.touch.ScreenPositionAtDepthOnPlane(0f);
                this.currentLiftOffset = 0f;
                this.firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(firstTouch);
                foodGo.SelectPop();
            }

            Vector3 drawPos = this.touch.ScreenPositionAtDepthOnCameraPlane(DepthToCamera, Singleton<SunbanCamera>.Instance.getCam());
            drawPos += foodGo.Instance.rootAABBCenter;
            if (isToolFoodDraging)
            {
                // Reads the tool without a null check, so this branch needs a tool; ReleaseTouch
                // sets the flag only when one exists.
                drawPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position)
                    + new Vector3(0, 0.03f, 0);
            }
            if (Singleton<GiguJojulja>.Instance == null)
            {
                // A factor of 20 per second closes about a third of the gap per frame at 60 fps
                // (0.0167 × 20 ≈ 0.33).
                curDragPos = Vector3.Lerp(curDragPos, drawPos, Time.deltaTime * 20.0f);
                // Without a tool the drag point is clamped to y of at least 0.25 and z between
                // -0.5 and 0.05; x stays free.
                if(curDragPos.y< 0.25)
                {
                    curDragPos.y = 0.25f;
                }
                if(curDragPos.z < -0.5f)
                {
                    curDragPos.z = -0.5f;
                }
                if (curDragPos.z > 0.05f)
                {
                    curDragPos.z = 0.05f;
                }
                // Returning here skips the long-press check, so StartFoolDrag is never reached
                // without a tool.
                return;
            }
            else
            {
                // Works in the horizontal plane; the 2D y holds world z, as the rebuild of drawPos
                // shows.
                Vector2 toolCenter = Maegae2.NewY(Singleton<GiguJojulja>.Instance.tool.position);
                Vector2 foodPos = Maegae2.NewY(drawPos);
                Vector2 toolfoodVec = foodPos - toolCenter;

                float toolRadius = Singleton<GiguJojulja>.Instance.toolRadius;
                float toolfoodDist = toolfoodVec.magnitude;
                float toolRadiusRestric = toolRadius * 0.5f;

                // Pulls the point back onto a circle of half the tool radius: with toolRadius 0.4
                // the limit is 0.2, so a point 0.3 from the centre moves 0.1 back along its
                // direction.
                if (toolfoodDist > toolRadiusRestric)
                {
                    Vector2 toolfoodVecNor = toolfoodVec / toolfoodDist;
                    Vector2 toolFoodVec = toolfoodVecNor * (toolfoodDist - toolRadiusRestric);
                    foodPos -= toolFoodVec;
                    drawPos = new Vector3(foodPos.x, drawPos.y, foodPos.y);
                }

                curDragPos = Vector3.Lerp(curDragPos, drawPos, Time.deltaTime * 20.0f);
            }
            RaycastHit hit;
            // Counts as still when curDragPos moved under 0.005 since the last frame and the touch
            // is not over the tray; more than one second of that starts the group drag, and
            // longPressing blocks a repeat until ReleaseTouch clears it.
            if ((longPressStackPos - curDragPos).magnitude < 0.005f && !longPressing
                && !Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000.0f)
                )
            {
                longPressTime += Time.deltaTime;
                if (longPressTime > 1.0f)
                {
                    longPressing = true;
                    StartFoolDrag();
                }
            }
            else
            {
                longPressTime = 0.0f;
            }
            longPressStackPos = curDragPos;
        }
    }

    void OnPinch()
    {
        ignoreAttaching = true;
    }

    /// <summary>
    /// Hands an already tracked touch to this food without changing the rigidbody or marking the
    /// touch used; with connectToCenter false it also records the first touch on the tool's ground
    /// plane, which needs a tool.
    /// </summary>
    public void TakeTouch(MTouch touch, bool connectToCenter = true)
    {
        if (touch == null)
        {
            return;
        }
        this.touch = touch;
        timeSinceTouch = 0;
        if (foodGo == null)
            foodGo = GetComponent<EumsikMulchae>();
        if (foodGo == null)
        {
            return;
        }
        firstTouchFoodInstance = foodGo.GetFoodInstanceByPosition(touch.ScreenPositionAtDepthOnPlane(0f));
        waitingTouch = true;
        attachToCenter = connectToCenter;
        touch.UserData = foodGo;
        if (connectToCenter)
        {
            return;
        }
        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<GiguJojulja>.Instance.GroundDepth);
        ignoreLifting = true;
    }

    public void ReleaseTouch(bool forget = false)
    {
        // Makes the next drag of this food a tool-plane drag whenever a tool exists.
        if (Singleton<GiguJojulja>.Instance != null)
        {
            isToolFoodDraging = true;
        }
        if (foodGo == null)
        {
            return;
        }

        RaycastHit hit;
        // Destroys the food when released over JuingongLip's inner collider in the Sikdang scene,
        // unless JuingongJojulja says to ignore this food; the rest of the release still runs
        // afterwards.
        if (touch!=null &&
            Singleton<JuingongLip>.Instance.InnerCollider.Raycast(touch.ToRay(), out hit, 1000.0f)
            && Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang
            && !Singleton<JuingongJojulja>.Instance.WillIngoreFood(foodGo.Instance))
        {
            Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(foodGo);
        }

        if (touch != null )
        {
            if (forget)
            {
                touch.UserData = null;
                touch.Used = false;
            }
        }

        touch = null;
        pinchTouch = null;
        firstTouchFoodInstance = null;
        longPressing = false;
        ignoreLifting = false;

        rb.detectCollisions = true;
        rb.isKinematic = false;
        isDragging = true;

        // Clears the shared selection group that StartFoolDrag fills.
        Singleton<SunbanJojulja>.Instance.selFgoGrp.Clear();

        if (Singleton<GiguJojulja>.Instance == null)
        {
            gameObject.layer = 11;
        }
        else
        {
            gameObject.layer = 13;
        }

        if (OnTouchReleased != null)
        {
            OnTouchReleased();
        }
    }

    public bool HasAllTouches()
    {
        return touch != null && pinchTouch != null;
    }

    private void StopAttaching()
    {
        attachFrames = 0;
    }

    public void StartFoolDrag()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FoodLongPress, 0.3f, -1f);
        if (Singleton<SunbanJojulja>.Instance.IsClosed)
        {
            Singleton<SunbanJojulja>.Instance.Open();
            Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
            Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
        }

        isToolFoodDraging = false;

        // Every table food's drag gets this same touch through OnTouchPress with this food's box
        // collider, and the Contains check adds each to the selection group only once.
        foreach (EumsikGakChae f in EumsikJojulja.tableFood)
        {
            f.Object.drag.isToolFoodDraging= false;
            f.Object.drag.OnTouchPress(touch, col);
            if (!Singleton<SunbanJojulja>.Instance.selFgoGrp.Contains(f.Object))
                Singleton<SunbanJojulja>.Instance.selFgoGrp.Add(f.Object);
        }
    }
}
