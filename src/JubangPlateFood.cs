/*
 * Wraps an EumsikGakChae placed on a plate spot so it can be drawn and handed off for dragging.
 * Init links the food and spot, sizes the collider from the display mesh and marks the food as
 * post-processed. Render scales the food by its blueprint's scene scale and the parent plate's
 * attachScale, and draws a held food in EumsikJojulja's shared top queue. StartFullDrag removes
 * the entry, asks EumsikJojulja to create a free food at this pose and passes the live touch to it
 * before destroying itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 접시 위에서 조리하는 음식
/// JubangPlateSpot에서 AddFood(또는 AddTulFood로 추가됨)
/// </summary>
public class JubangPlateFood : MonoBehaviour
{
    bool started;
    MeshFilter mf;
    Transform trans;
    NangjangDragable drag;
    public BoxCollider boxCol;

    [HideInInspector]
    public EumsikGakChae Instance;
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

    public enum DragState
    {
        LIMITED,
        FULL
    }

    [HideInInspector]
    public JubangPlateFood.DragState dragState;

    float depthToCam;

    public bool isJubangFood;
    public bool enableDrag;
    public float localScale;
    public bool enableRender = true;

    void Start()
    {
        // Init calls Start first. Because of this guard, Unity's later Start call cannot reset
        // enableDrag or localScale after Init.
        if (started)
            return;
        enableDrag = true;
        started = true;
        mf = GetComponent<MeshFilter>();
        boxCol = GetComponent<BoxCollider>();
        drag = GetComponent<NangjangDragable>();
        trans = transform;
        scale = 1;
        StartCoroutine(StartCO());

        depthToCam = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
        localScale = 1f;
    }

    // Step2) Display foods on the plate
    // Set EumsikGakChae that is a food prefab instantiated from EumsikJojulja.
    // And create collider
    public void Init(EumsikGakChae eumsikGakChae, JubangPlateSpot SunbanJijum, float fgoScale = 1f, bool isJubangTableFood = false)
    {
        Start();

        Instance = eumsikGakChae;
        Spot = SunbanJijum;
        // The collider takes the display mesh's bounds size, so it follows the food's shape.
        boxCol.size = eumsikGakChae.DisplayMesh.bounds.size;
        fgoScaling = fgoScale;

        isJubangFood = isJubangTableFood;

        Instance.IsCooked = 2;  // Defaulted as Postprocess Stage

        if (isJubangFood)
        {
            enableDrag = false;
        }
    }

    public void Render(ref int renderQueue, ref int topRenderQueue)
    {
        // With enableRender off, the food is not drawn at all, even while held.
        if (!enableRender) return;

        if (null == trans)
            return;

        // In Sikdang the blueprint's SikdangScale is used on its own. Elsewhere the parent
        // JubangPlateDrag's attachScale scales JubangScale, so at a drag attachScale of 0.6 and a
        // JubangScale of 2 the result is 1.2.
        float PlateSizeScale = (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang) ?
                                    Instance.OriginBlueprint.SikdangScale :
                                    trans.parent.GetComponent<JubangPlateDrag>().attachScale * Instance.OriginBlueprint.JubangScale;
        // Decoration foods are drawn at 70% size; the product is then multiplied by localScale.
        float decoScale = (!Instance.isDecoFood ? 1f : 0.7f);

        Matrix4x4 matrix = Matrix4x4.TRS(trans.position, trans.rotation, Vector3.one * PlateSizeScale * decoScale * localScale);
        // A held food draws into EumsikJojulja's TopRenderQueue. A resting one draws into the
        // caller's running renderQueue.
        if (null != touch)
        {
            Instance.RootRender(ref matrix, gameObject.layer, ref Singleton<EumsikJojulja>.Instance.TopRenderQueue);
        }
        else
        {
            Instance.RootRender(ref matrix, gameObject.layer, ref renderQueue);
        }
    }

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

    /// <summary>자신에게 터치를 건다</summary>
    public void TakeTouch(MTouch touch, bool connectToCenter = true)
    {
        // A null touch leaves any touch already held in place.
        if (null == touch)
            return;
        this.touch = touch;
    }

    void SetUpDraging(MTouch touch)
    {
        this.touch = touch;
        firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
        firstTouchPosOffset = (Vector2)touch.ScreenPositionAtDepthOnPlane(0f) - firstTouchPos;
        touch.Used = true;
        touch.UserData = this;

        int tempTopRenderQ = EumsikJojulja.RenderBase + 90;
    }

    // drop when droped instantiate actual food
    internal void StartFullDrag(MTouch touch)
    {
        // Both lists are cleared before CreateFood. The second Remove below finds nothing left to
        // remove, which List.Remove handles by returning false.
        Spot.JpFoods.Remove(this);
        Singleton<EumsikJojulja>.Instance.RemoveFromTableFood(Instance);

        Singleton<EumsikJojulja>.Instance.CreateFood(Instance, touch, transform.position, transform.rotation, false, false, 10);

        // Giving the live touch to the new object's EumsikKkulGi lets the drag continue without a
        // new press.
        if (null != touch)
            Instance.Object.GetComponent<EumsikKkulGi>().TakeTouch(touch);

        Spot.JpFoods.Remove(this);
        Destroy(transform.gameObject);
    }

    // setup dragging before dropping food.
    internal void StartVerticalDrag(MTouch touch)
    {
        SetUpDraging(touch);
        firstTouchTime = Time.time;
        dragState = DragState.LIMITED;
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
        if (Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }
}
