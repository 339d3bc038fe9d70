/*
 * Lets the player lift a plate from its shelf and drag it. A press inside the collider claims the
 * touch. InitPlate then detaches the plate from TrayToolButton's list and reparents it under
 * JTStuffHolder, and the LongPress coroutine starts. Holding switches the drag to FULL, and Update
 * then eases the plate toward the finger while shrinking it. After release the plate eases back to
 * OrgPos and full scale. attachScale is public because the food components read it in Render to
 * scale what the plate holds. A smoke effect fires each frame while any item on the plate has
 * Fryed above zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JubangPlateDrag : MonoBehaviour
{
    Collider col;

    private enum DragState
    {
        LIMITED,
        FULL
    }

    [HideInInspector]
    public MTouch touch;

    Vector3 prevPos;
    [HideInInspector]
    public Vector3 OrgPos;
    public Vector3 OrgPosTemp;
    Vector3 OrgScale;

    Transform trans;

    float tapTime;

    NangJangJojulja NangJangJojulja;
    int normalRenderQueue;

    Transform originalParentTransform;
    Vector3 orgTouchPos;

    DragState dragState;

    bool longPressing;
    float prevDistanceToOrigin;
    float DepthToCamera;

    public float attachScale;   // jubang target scale when drag to tray
    private float targetAttachScale;

    public bool isAnimIng;
    public bool isInTray;
    public int jplateIdx;
    public bool isCup;
    public JubangPlateCupWater jpCupWater;

    void Start()
    {
        col = GetComponent<Collider>();
        trans = transform;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.SHELVES_FOOD);

        this.NangJangJojulja = Singleton<NangJangJojulja>.Instance;

        DepthToCamera = (trans.position - Singleton<GameCamera>.Instance.transform.position).magnitude;
        originalParentTransform = (Transform)trans.parent;
        // A cup's rest target sits 0.02 lower than where it starts.
        OrgPos = (isCup) ? trans.position + new Vector3(0f, -0.02f, 0f) : trans.position;
        // OrgPosTemp keeps the unshifted start position, and InitPlate copies it into OrgPos, so a
        // lifted cup returns without the 0.02 drop.
        OrgPosTemp = trans.position;
        OrgScale = trans.localScale;
        attachScale = 1f;
        targetAttachScale = 1f;
    }

    private void OnDestroy()
    {
        if (null == Singleton<TouchSystem>.Instance) return;
        Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
    }

    void OnTouch(List<MTouch> touches)
    {
        // Plates cannot be picked up in the Sikdang scene.
        if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Sikdang)
            return;

        if (null == touch)
        {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, (TouchSystem.TouchCondition)this.TouchFilter);
            if (null == touch)
                return;

            // The touch stays assigned even on this early return, so later calls go straight to
            // the release and hold branch and skip InitPlate.
            if (longPressing)
                return;

            touch.Used = true;
            this.touch.UserData = GetComponent<JubangPlate>();

            InitPlate();    // for left shift animation.

            tapTime = Time.time;
            orgTouchPos = prevPos = touch.ScreenPositionAtDepthOnPlane(0f);
            dragState = DragState.LIMITED;
            // The coroutine is started by name so that StopLongPress can stop it with
            // StopCoroutine using the same string.
            StartCoroutine("LongPress");

            if (Singleton<SceneLoader>.Instance.currentScene == SceneLoader.SceneList.Jubang)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.PlateTouch, 0.3f);
            }
        }
        else
        {
            if (touch.State == MTouchState.Release)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.PlateTouch, 0.3f);
                Release();
            }
            else
            {
                // Any Hold report that arrives while LongPress is running switches to FULL at once
                // and cancels the coroutine, so FULL can start before the 0.1 s wait ends.
                if (touch.State == MTouchState.Hold)
                {
                    if (longPressing)
                    {
                        SetFullDrag();
                        StopLongPress();
                    }
                }
            }
        }
    }

    // Then, the plate is now separated from plate shelf. set parent as jtStuffHolder and remove from TrayToolButton.jplate.
    // TrayToolButton.jplate list is used for check touch to change plate.
    void InitPlate()
    {
        Singleton<TrayToolButton>.Instance.jplate.Remove(GetComponent<JubangPlate>());
        isInTray = false;
        trans.parent = Singleton<JubangTableController>.Instance.JTStuffHolder;
        OrgPos = OrgPosTemp;
    }

    bool IsHot()
    {
        // An empty plate is never hot, whatever else it holds.
        if (0 == GetComponent<JubangPlate>().JpFoods.Count && 0 == GetComponent<JubangPlate>().JpLiquidFoods.Count)
        {
            return false;
        }

        int JubangHot = 0;
        foreach (JubangPlateFood jpFood in GetComponent<JubangPlate>().JpFoods)
        {
            // Only Fryed values above zero count; Heat is not considered here, unlike
            // JubangPlateSmoke.
            if (jpFood.Instance.Fryed > 0)
            {
                JubangHot++;
            }
        }
        foreach (JubangLiquidFood jplFood in GetComponent<JubangPlate>().JpLiquidFoods)
        {
            if (jplFood.Instance.Fryed > 0)
            {
                JubangHot++;
            }
        }
        if (JubangHot > 0)
        {
            return true;
        }
        else { return false; }
    }

    void Update()
    {
        if (IsHot())
        {
            Singleton<ParticleHub>.Instance.FireEffect(
                    ref Singleton<ParticleHub>.Instance.JubangpplateFoodSmoke,
                    trans.position
                );           
        }

        // While animating, the plate only shrinks toward 0.3 of OrgScale. Its position is not
        // touched and touch handling does not move it.
        if (isAnimIng)
        {
            targetAttachScale = 0.3f;
            attachScale = Mathf.Lerp(attachScale, targetAttachScale, Time.deltaTime * 10f);
            trans.localScale = OrgScale * attachScale;
        }
        else
        {
            if (null != touch)
            {
                Vector3 startPoint = ((Transform)trans).transform.position;
                Vector3 touchPos = touch.ScreenPositionAtDepthOnCameraPlane(1.5f, Singleton<GameCamera>.Instance.getCam());
                // This return is taken while the drag is still LIMITED, so a touched plate neither
                // moves nor rescales until it goes FULL.
                if (dragState != DragState.FULL)
                    return;

                // In ads mode 0 the target is clamped to z at most -0.08 and y at least 0.25.
                if (LocalDataController.Instance.GetAdsMode() == 0)
                { 
                    if (touchPos.z > -0.08f)
                        touchPos.z = -0.08f;

                    if (touchPos.y < 0.25f)
                        touchPos.y = 0.25f;
                }

                Vector3 pos = Vector3.Lerp(startPoint, touchPos, Time.deltaTime * 10f);

                ((Transform)trans).transform.position = pos;
                // While dragged, the plate shrinks toward 0.8 if it is a cup and 0.6 otherwise;
                // the easing happens below.
                targetAttachScale = isCup ? 0.8f : 0.6f;
            }
            else
            {

                // Returning uses twice the drag speed: deltaTime*20 of the remaining gap per
                // frame.
                Vector3 pos = Vector3.Lerp(((Transform)trans).transform.position, OrgPos, Time.deltaTime * 20f);

                ((Transform)trans).transform.position = pos;
                targetAttachScale = 1f;  // to go back to initial state.
            }

            // Scale eases only outside the tray. Inside the tray, scale is left as it is and the
            // plate is pinned to its parent's origin every frame.
            if (!isInTray)
            {
                attachScale = Mathf.Lerp(attachScale, targetAttachScale, Time.deltaTime * 10f);
                trans.localScale = OrgScale * attachScale;
            }

            if (isInTray)
            {
                trans.localPosition = Vector3.zero;
            }
        }
    }
    
    void SetFullDrag()
    {
        dragState = DragState.FULL;
    }

    public void Release()
    {
        // Without a held touch, Release does nothing, and it does not restart or stop the
        // coroutine.
        if (null == touch)
            return;
        StopLongPress();
        touch = null;
    }

    void StopLongPress()
    {
        StopCoroutine("LongPress");
        longPressing = false;
    }
    
    private bool TouchFilter(MTouch touch)
    {
        RaycastHit hit;
        // This ray is built without a camera argument, unlike JubangPlateButton's, which passes
        // GameCamera's camera.
        bool ret = col.Raycast(touch.ToRay(), out hit, 1000.0f);

        return ret;
    }

    internal bool IsDraging()
    {
        // Returns true only while a touch is held and the long press has switched the drag to
        // FULL.
        return null != touch && dragState == DragState.FULL;
    }

    IEnumerator LongPress()
    {
        this.longPressing = true;
        // The press must still be in Hold after 0.1 s to turn into a full drag; a release within
        // that time leaves the drag LIMITED.
        yield return new WaitForSeconds(0.1f);

        if (null != touch)
        {
            if (touch.State == MTouchState.Hold)
            {
                SetFullDrag();
            }
        }
        yield return null;
    }
}
