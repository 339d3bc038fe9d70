/*
 * Lets a decoration be picked up from the bottom tray and stuck onto a surface on the decoObj
 * layer. OnTouch claims a pressed touch that hits the item's BoxCollider and starts LongTouch. If
 * the touch is still held 0.1 s later, LongTouch upgrades the drag from LIMITED to FULL. While a
 * touch is held, Update moves, turns and scales the item toward the finger each frame and snaps it
 * flat against any decoObj surface under the finger; once the touch is cleared, it eases the item
 * back to its stored local pose. On release over a decoObj surface, OnTouch spawns a copy of
 * decoPrefab there, and a non-null touch field is what both methods treat as a drag in progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BottomTrayDecoItem : MonoBehaviour {

    /// <summary>
    /// Euler angles, in degrees, that the item turns toward while it is dragged outside the tray
    /// collider.
    /// </summary>
    public Vector3 Onrotation;
    public GameObject emitPos;
    /// <summary>
    /// Multiplier on the starting local scale used while the item is dragged outside the tray; for
    /// example orgScale (1,1,1) with targetScale 0.5 gives a target of (0.5,0.5,0.5).
    /// </summary>
    public float targetScale;
    private bool started;

    private Transform trans;
    private BoxCollider boxCol;
    /// <summary>
    /// Touch currently owned by this item, or null when idle; OnTouch sets it on press and clears
    /// it on release, and Update branches on it.
    /// </summary>
    private MTouch touch;
    /// <summary>
    /// Local pose captured in Start; Update eases the item back to it whenever no touch is held.
    /// </summary>
    private Vector3 orgPos;
    private Quaternion orgRot;
    /// <summary>
    /// Running local rotation that Update writes back every frame; it is slerped toward a target or
    /// overwritten by a surface hit.
    /// </summary>
    private Quaternion curRot;
    private Quaternion upsideDownRot;
    private Vector3 orgScale;

    RaycastHit currentHit;

    private Vector3 lastP;
    private float lastDiff = 0;
    private float lastShake = -1f;
    private bool waitingForSound = false;
    private bool outsideTray = false;
    private float lastDrip = -9999f;

    public float SoundEffectDelay = 0.15f;

    private DragState dragState;
    private Vector2 firstTouchPos;
    private bool longPressing = false;
    public GameObject decoPrefab;

    private Vector3 targetAttachScale;
    private Vector3 attachScale;

    public GameObject playBtn;
    public bool isExItem;
    public int ExItemNum;
    /// <summary>
    /// Checked in OnTouch before a drag starts; set true by UnlockItem, or when the tray opens with
    /// the unlock value at 1.
    /// </summary>
    bool isPossible = true;
    void Start()
    {
        started = true;

        boxCol = GetComponent<BoxCollider>();

        trans = transform;
        orgPos = trans.localPosition;
        orgRot = trans.localRotation;

        orgScale = trans.localScale;
        curRot = trans.localRotation;

        // Registers OnTouch under TouchWoosun.TRAY_ITEMS; OnDestroy removes it and the two tray
        // event handlers.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.TRAY_ITEMS);

        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen += this.OnBottomSunbanOpen;
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed += this.OnBottomSunbanClosed;

        trans = transform;
        UpdatePossible();
    }
    void OnBottomSunbanOpen()
    {
        // Runs on the tray-open event: when the unlock value is 1 the item becomes usable and its
        // play button, if any, is destroyed.
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            isPossible = true;
            if (playBtn != null)
            {
                Destroy(playBtn);
            }
        }
    }
    void OnBottomSunbanClosed()
    {
    }
    void OnDestroy()
    {
        // The null checks let teardown proceed when the singletons no longer exist.
        if (Singleton<TouchSystem>.Instance != null)
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        if (Singleton<BottomDecoSunbanJojulja>.Instance != null)
        {
            Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen -= this.OnBottomSunbanOpen;
            Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed -= this.OnBottomSunbanClosed;
        }
    }
    void UpdatePossible()
    {
        if (isExItem)
        {
        }
    }

    void OnTrayClose()
    {
    }

    /// <summary>
    /// Filter passed to TouchSystem.FilterTouch: true only when the touch ray from the tray camera
    /// hits this item's own BoxCollider within 1000 units.
    /// </summary>
    private bool CheckTouch(MTouch touch)
    {
        RaycastHit info;
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out info, 1000f);
    }

    public void OnTouch(List<MTouch> touches)
    {
        if (Singleton<GiguJojulja>.Instance == null)
            return;

        RaycastHit hit;
        Ray ray;
        GameObject decoObject;
        // 트레이에서 들어올렸을 떄
        if (touch == null)
        {
            // Asks TouchSystem for a pressed touch that passes CheckTouch; touches on other
            // objects are rejected.
            touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);
            if (touch == null || longPressing)
                return;

            // A second child under the parent is the play button created by SpawnPlayBtn, so while
            // it exists the press is forwarded to that button instead of lifting the item, and
            // clearing touch keeps Update from treating it as a drag.
            if (transform.parent.childCount > 1)
            {
                Debug.Log("Dddd");
                transform.parent.GetChild(1).GetComponent<PlayAdsButton>().OnRelease();
                touch = null;
                return;
            }
            if(isPossible == false)
            {
                return;
            }
            // Every drag starts LIMITED, where Update leaves the position unchanged; only
            // LongTouch can promote it to FULL, so a quick tap never moves the item.
            dragState = DragState.LIMITED;

            touch.Used = true;
            touch.UserData = this;
            
            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
            
            // Started by name so that StopLongPress can stop it with the same string.
            StartCoroutine("LongTouch");
        }
        // Drop
        else
        {
            // Only the release ends the drag; while the touch is pressed or held, Update does the
            // moving.
            if (touch.State == MTouchState.Release)
            {
                ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(touch.Position);
                // The mask 1 << layer limits the ray to the decoObj layer alone.
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoObj")))
                {
                    // The new decoration becomes a child of the surface that was hit and copies
                    // this item's current world pose, which Update has already snapped to the hit
                    // point and normal.
                    decoObject = Instantiate(decoPrefab, hit.collider.transform) as GameObject;
                    decoObject.transform.position = transform.position;
                    decoObject.transform.rotation = transform.rotation;
                    StopLongPress();
                }
                // Clearing touch on every release, hit or miss, makes Update ease the tray item
                // back to its stored pose.
                touch = null;
                lastP = Vector3.zero;
            }
        }
    }
    void StopLongPress()
    {
        StopCoroutine("LongTouch");
        longPressing = false;
    }
    /// <summary>
    /// Creates the play button as a sibling under the same parent, which is what the child-count
    /// test in OnTouch detects; nothing is created when the unlock value is already 1. The button
    /// gets layer 10, a fixed local offset, scale and rotation, and a reference back to this item
    /// in curObj.
    /// </summary>
    public void SpawnPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            return;
        }
        playBtn = Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent) as GameObject;
        playBtn.layer = 10;
        Vector3 refVec = trans.position;
        refVec.y += 0.0035f;
        playBtn.transform.localPosition = new Vector3(0.0006f, -0.0002f, 0.0023f);
        playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));
        playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
    }
    public void UnlockItem()
    {
        isPossible = true;
    }

    void Update() 
    {
        if (Singleton<GiguJojulja>.Instance == null)
            return;
        float scaleDown = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
        targetAttachScale = new Vector3(orgScale.x * targetScale, orgScale.y * targetScale, orgScale.z * targetScale);
        Quaternion attachRot = trans.localRotation;
        attachScale = trans.localScale;
        // Fraction of the remaining gap closed this frame: at 60 fps it is 1/60 * 30 = 0.5, so
        // half the distance is covered each frame, and Lerp and Slerp clamp it to 1 once a frame
        // takes longer than 1/30 s.
        float lerpKey = Time.deltaTime * 30f;

        if (touch != null)
        {
            // Starting from the current world position means a LIMITED drag leaves the item where
            // it is.
            Vector3 attachPos = trans.position;
            if (dragState == DragState.LIMITED)
            {
            }
            if (dragState == DragState.FULL)
            {
                // OnDrag
                RaycastHit trayHit;
                // Outside the tray collider the item follows the finger in its drag pose; over the
                // tray it hovers with its original rotation and scale.
                if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out trayHit, 1000f))
                {
                    // Guarded by IsClosed, so the tray is closed and the back button shown only
                    // while the tray is still open.
                    if (!Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed)
                    {
                        Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
                        Singleton<GuiJojulja>.Instance.ShowBackBtn();
                    }

                    upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);
                    Vector3 newPos;
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        // 트레이가 90도 회전해 있는 경우
                        newPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0));                        
                    }
                    else
                    {
                        // Otherwise the finger is projected in front of the tray camera at depth
                        // depthLen + 0.5 plus the configurable offset.
                        newPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                    }
                    attachPos = Vector3.Lerp(attachPos, newPos, lerpKey);
                    curRot = Quaternion.Slerp(curRot, upsideDownRot, lerpKey);

                    attachScale = Vector3.Lerp(attachScale, targetAttachScale, lerpKey);
                    float currDiff;
                    bool shake;
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        // Movement along the drag axis since last frame (z when the tray is
                        // parallel, x otherwise); a sign change against lastDiff marks a shake.
                        currDiff = lastP.z - attachPos.z;
                        shake = (currDiff > 0f && lastDiff < 0f);
                    }
                    else
                    {
                        currDiff = lastP.x - attachPos.x;
                        shake = (currDiff < 0f && lastDiff > 0f);
                    }
                    lastDiff = currDiff;
                    lastP = attachPos;
                }
                else
                {
                    // Over the tray the item sits at depthLen + 0.3, nearer than the 0.5 used
                    // outside, and eases back to its original rotation and scale.
                    Vector3 newPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
                    attachPos = Vector3.Lerp(attachPos, newPos, lerpKey);

                    curRot = Quaternion.Slerp(curRot, orgRot, lerpKey);
                    attachScale = Vector3.Lerp(attachScale, orgScale, lerpKey);

                    lastP = Vector3.zero;
                }
                RaycastHit hit2;
                Ray ray2 = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(touch.Position);
                // Runs after the position logic so that a decoObj surface under the finger
                // overrides it, moving the item straight to the hit point with its -Z axis along
                // the surface normal.
                if (Physics.Raycast(ray2, out hit2, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoObj")))
                {
                    // Sets world rotation directly and stores the matching local rotation in
                    // curRot, which is applied at the end of this method.
                    transform.rotation = Quaternion.FromToRotation(new Vector3(0, 0, -1), hit2.normal);
                    curRot = trans.localRotation;
                    attachPos = hit2.point;
                    currentHit = hit2;
                }
            }
            trans.position = attachPos;
           
        }
        else
        {
            // With no touch held the item eases back in local space at Time.deltaTime * 12.5,
            // about 0.21 of the gap per frame at 60 fps.
            Vector3 newPos = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
            curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, lerpKey);

            trans.localPosition = newPos;

            // reset
            lastP = Vector3.zero;
        }
        // curRot and attachScale are updated in both branches, so the rotation and scale written
        // here apply whether or not a touch is held.
        trans.localRotation = curRot;
        trans.localScale = attachScale;
    }

    IEnumerator LongTouch()
    {
        // The 0.1 s threshold separates a tap from a hold; the touch state is checked once, not
        // polled.
        yield return new WaitForSeconds(0.1f);
        if (touch != null && touch.State == MTouchState.Hold)
        {
            dragState = DragState.FULL;
        }
        yield return null;
    }

    private enum DragState
    {
        LIMITED,
        FULL
    }
}
