/*
 * Represents a liquid sitting on a plate spot and lets it be drawn and dragged. Init links it to a
 * LiquidFoodInstance and a JubangPlateSpot. Render builds a transform matrix whose scale comes
 * from the parent JubangPlateDrag and passes it to the instance's RootRender. A touch reaches this
 * object through StartVerticalDrag, which stores it and sets LIMITED. OnTouch, registered a frame
 * late by StartCO, drops the touch on release. StartFullDrag asks EumsikJojulja to recreate the
 * liquid, removes this object from the spot's JpLiquidFoods and destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JubangLiquidFood : MonoBehaviour
{
    bool started;
    MeshFilter mf;
    Transform trans;
    NangjangDragable drag;
    BoxCollider boxCol;

    [HideInInspector]
    public LiquidFoodInstance Instance;
    [HideInInspector]
    public JubangPlateSpot Spot;

    MTouch touch;
    float scale;
    bool absorbing;
    float firstTouchTime;
    Vector2 firstTouchPos;
    Vector2 firstTouchPosOffset;

    float currentLerpTime;
    Vector3 absorbStartPosition;

    private float fgoScaling;
    public float attachScaleAdd = 1f;

    [HideInInspector]
    public SunbanEumsik.DragState dragState;

    public enum DragState
    {
        LIMITED,
        FULL
    }

    float depthToCam;

    public bool isJubangFood;
    public bool enableDrag;

    void Start()
    {
        // Init calls Start directly so the components are cached before boxCol is resized. The
        // flag turns Unity's later Start call into a no-op, so it cannot reset enableDrag to true
        // after Init has set it false.
        if (started)
            return;
        enableDrag = true;
        started = true;
        mf = GetComponent<MeshFilter>();
        boxCol = GetComponent<BoxCollider>();
        drag = GetComponent<NangjangDragable>();
        trans = transform;
        scale = 1;
        // Registration with TouchSystem is deferred to the end of the frame through StartCO, so
        // OnTouch is not called during the first frame.
        StartCoroutine(StartCO());

        depthToCam = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
    }

    public void Init(LiquidFoodInstance liquidFoodInstance, JubangPlateSpot SunbanJijum, float fgoScale = 1f, bool isJubangTableFood = false)
    {
        Start();

        Instance = liquidFoodInstance;
        Spot = SunbanJijum;
        fgoScaling = fgoScale;

        // Liquids get a fixed collider size, while JubangPlateFood sizes its collider from the
        // mesh bounds.
        boxCol.size = new Vector3(0.17f, 0.03f, 0.17f);

        isJubangFood = isJubangTableFood;
        // Table liquids never drag, because Update returns at once while enableDrag is false.
        if (isJubangFood)
        {
            enableDrag = false;
        }
    }

    public void Render(ref int renderQueue, ref int topRenderQueue)
    {
        // trans is set only by Start, so a Render call that comes before Start or Init draws
        // nothing.
        if (null == trans)
            return;

        // The parent must carry a JubangPlateDrag. The base factor is 6 for cups and 10 otherwise.
        float containerScale = trans.parent.GetComponent<JubangPlateDrag>().isCup ? 6f : 10f;
        // While the parent animates, its x local scale is remapped from 0..1 to 0.4..1.1, so 0.5
        // gives 0.75. Otherwise the scale is attachScale times the base factor, so a cup dragged
        // at attachScale 0.8 gives 4.8.
        float jpScale = (trans.parent.GetComponent<JubangPlateDrag>().isAnimIng) ? 
            MathHelperDonut.Remap(trans.parent.GetComponent<JubangPlateDrag>().transform.localScale.x, 0f, 1f, 0.4f, 1.1f) :
            trans.parent.GetComponent<JubangPlateDrag>().attachScale * containerScale;
        // In the Sikdang scene the scale is a fixed 9, whatever the parent's state.
        float scale = (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang) ? 
            9f : jpScale;
        Matrix4x4 matrix = Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one * scale);

        // Both branches pass topRenderQueue, so a held liquid and a resting one are drawn in the
        // same queue.
        if (null != touch)
        {
            Instance.RootRender(ref matrix, gameObject.layer, ref topRenderQueue);
        }
        else
        {
            Instance.RootRender(ref matrix, gameObject.layer, ref topRenderQueue);
        }
    }

    /// <summary>
    /// OnTouch never picks up a new touch. It only clears the touch handed over by
    /// StartVerticalDrag once that touch reaches Release.
    /// </summary>
    public void OnTouch(List<MTouch> touches)
    {
        if (null == touch)
        {
            return;
        }

        if (touch.State != MTouchState.Release)
        {
            return;
        }

        touch = null;
    }

    private void Update()
    {
        if (!enableDrag) return;

        if (null != touch)
        {
            Vector3 startPoint = transform.transform.position;
            // The touch is projected at depth 1 in Sikdang and 0.33 elsewhere, then raised by
            // EumsikJojulja's liftOffset.
            float touchDepthToCam = (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang) ? 1f : 0.33f;
            Vector3 touchPos = touch.ScreenPositionAtDepthOnCameraPlane(touchDepthToCam, Singleton<SunbanCamera>.Instance.getCam());
            touchPos.y += Singleton<EumsikJojulja>.Instance.liftOffset;
            // In LIMITED state the liquid stays where it is; only FULL moves it.
            if (dragState == SunbanEumsik.DragState.LIMITED)
            {
            }
            else
            {
                if (dragState != SunbanEumsik.DragState.FULL)
                    return;

                // refer to JubangPlateDrag.cs for dragging jubang itself
                Vector3 extent = trans.TransformDirection(Instance.rootAABBCenter);

                // Each frame covers deltaTime*10 of the remaining distance, which is about a sixth
                // of the gap per frame at 60 fps.
                trans.position = Vector3.Lerp(startPoint, touchPos, Time.deltaTime * 10f);
            }
        }
    }

    /// <summary>
    /// Claims the touch by marking it Used and tagging it with this component as UserData.
    /// </summary>
    void SetUpDraging(MTouch touch)
    {
        this.touch = touch;
        // The first position is projected onto a plane 2 units short of the TrayShelf z. The
        // offset is the gap between that point and the touch projected at depth 0.
        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
        firstTouchPosOffset = (Vector2)touch.ScreenPositionAtDepthOnPlane(0f) - firstTouchPos;
        touch.Used = true;
        touch.UserData = this;

        int tempTopRenderQ = EumsikJojulja.RenderBase + 90;
    }

    internal void StartFullDrag(MTouch touch)
    {
        // The replacement is created from this object's parent, instance and pose before the entry
        // is removed and the object destroyed, so Spot must already be set.
        Singleton<EumsikJojulja>.Instance.CreateLiquidInSikdang(trans.parent, Instance, touch, trans.position, trans.rotation, false, false);
        Spot.JpLiquidFoods.Remove(this);

        Destroy(gameObject);
    }

    // touch begins
    internal void StartVerticalDrag(MTouch touch)
    {
        SetUpDraging(touch);
        firstTouchTime = Time.time;
        dragState = SunbanEumsik.DragState.LIMITED;
    }

    internal void SwitchPlate(JubangPlateSpot SunbanJijum)
    {
        Spot = SunbanJijum;
    }

    IEnumerator StartCO()
    {
        yield return new WaitForEndOfFrame();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        yield return null;
    }

    void OnDestroy()
    {
        // The singleton can already be gone during shutdown, so it is checked before
        // unregistering.
        if (Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }
}
