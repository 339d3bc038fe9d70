/*
 * A draggable cup that signs up for tray-item touches on its first Start and, only in the Sikdang
 * scene, follows the finger that pressed on it. OnTouch claims the first pressed touch whose
 * camera ray hits the cup's collider and lets it go when that touch reaches Release. While a touch
 * is held, Update eases the cup toward the finger; otherwise, unless isFinished is set, it eases
 * back to just below its parent's origin. Its scale always eases toward targetAttachScale. The
 * Start* drag methods let other code hand the cup a touch directly and set dragState.
 */
using System.Collections.Generic;
using UnityEngine;

public class JubangTableCup : MonoBehaviour
{
    private bool started;
    private MeshFilter mf;
    private Transform trans;
    private NangjangDragable drag;

    protected Collider Col;
    public Collider JewsergiCupHolder;
    public Collider JungsugiCupHolder;

    [HideInInspector]
    public LiquidFoodInstance Instance;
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

    public enum DragState //The different dragstates available
    {
        LIMITED,
        FULL
    }

    public JubangTableCupWater cw;
    
    
    private Vector3 floatPos = Vector3.zero;
    private Vector3 floatPosTarget = Vector3.zero;
    private Vector3 floatOffset;

    private void Start()
    {
        // These resets come before the started guard, so a second Start call still puts the scale
        // back to 1 but skips registering the touch delegate again.
        attachScale = 1f;
        targetAttachScale = 1f;
        if (started)
        {
            return;
        }
        Col = GetComponent<Collider>();
        enableDrag = true;
        started = true;
        // OnTouch is called with touches from the TRAY_ITEMS layer; OnDestroy removes the same
        // delegate.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        trans = transform;
        scale = 1f;
        depthToCam = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
    }

    public void OnTouch(List<MTouch> touches)
    {
        if (Singleton<SceneLoader>.Instance.currentScene != SceneLoader.SceneList.Sikdang)
            return;
        
        // The cup holds at most one touch. A new one is picked only while none is held, and the
        // held one is kept until its state is Release.
        if (touch == null)
        {
            // FilterTouch returns a touch in the Press state that TouchFilter accepts, or null.
            // The chosen touch is marked Used and tagged with this cup as its UserData.
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, true);
            if (touch != null)
            {
                touch.UserData = this;
                touch.Used = true;
            }
        }
        else
        {
            if (touch.State != MTouchState.Release)
                return;
            OnTouchRelease();
            touch = null;
        }
    }

    private void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }
        
    private void OnTouchRelease()
    {
    }
        
    private bool TouchFilter(MTouch filterTouch)
    {
        RaycastHit hit;
        // A touch counts only if the ray from the game camera through it hits this cup's own
        // collider within 1000 units.
        bool consider = Col.Raycast(filterTouch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000f);
        return consider;
    }

    private void Update()
    {
        if (Singleton<SceneLoader>.Instance.currentScene != SceneLoader.SceneList.Sikdang)
            return;
        
        if (touch != null)
        {
            Vector3 origTransform = trans.transform.position;
            // The goal is the touch projected to depth 1.05 on the camera plane and moved down
            // 0.08, so the cup sits below the finger. With a factor of deltaTime·10 at 60 fps, it
            // closes about a sixth of the remaining gap each frame.
            Vector3 goalTransform = touch.ScreenPositionAtDepthOnCameraPlane(1.05f, Singleton<GameCamera>.Instance.getCam());
            trans.position = Vector3.Lerp(origTransform, goalTransform + new Vector3(0f, -0.08f, 0f), Time.deltaTime * 10f);
        }
        else if (!isFinished)
        {
            // When released and not finished, the cup eases back to local (0, -0.01, 0) at
            // deltaTime·20, which is about a third of the gap per frame at 60 fps.
            Vector3 result = Vector3.Lerp(transform.localPosition, Vector3.zero + new Vector3(0f, -0.01f, 0f), Time.deltaTime * 20f);
            transform.localPosition = result;
        }
        
        // A uniform scale eases toward targetAttachScale at deltaTime·10, for example from 1
        // toward a larger attach scale over several frames.
        Vector3 targetScale = new Vector3(targetAttachScale, targetAttachScale, targetAttachScale);
        trans.localScale = Vector3.Lerp(trans.localScale, targetScale, Time.deltaTime * 10f);
    }

    private void SetUpDraging(MTouch touch)
    {
        this.touch = touch;
        // The start point is projected onto a plane 2 units in front of the tray shelf's z, using
        // the Sunban camera. The offset is measured from that point to the touch at depth 0.
        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
        firstTouchPosOffset = (Vector2)touch.ScreenPositionAtDepthOnPlane(0f) - firstTouchPos;
        touch.Used = true;
        touch.UserData = this;
        int val = EumsikJojulja.RenderBase + 90;
    }

    internal void StartFullDrag(MTouch touch)
    {
        SetUpDraging(touch);
        // A full drag first takes the touch away from the tray scroll, then marks the state FULL.
        Singleton<SunbanJojulja>.Instance.LoseScrollTouch();
        dragState = SunbanEumsik.DragState.FULL;
    }

    internal void StartVerticalDrag(MTouch touch)
    {
        SetUpDraging(touch);
        // A vertical drag also records when it began and marks the state LIMITED.
        firstTouchTime = Time.time;
        dragState = SunbanEumsik.DragState.LIMITED;
    }
    
    internal void SwitchPlate(SunbanJijum SunbanJijum)
    {
        this.Spot = SunbanJijum;
    }
    
    internal bool isTouching()
    {
        if (touch == null)
        {
            return false;
        }
        return true;
    }
    
    
    private float attachScale;
    /// <summary>
    /// Update eases the cup's uniform scale toward this value each frame.
    /// </summary>
    public float targetAttachScale;
    /// <summary>
    /// While this is set, a released cup stays where it is instead of easing back to its rest
    /// position.
    /// </summary>
    public bool isFinished;
}
