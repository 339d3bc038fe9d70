/*
 * Lets a tray item be picked up from the bottom tray and dropped onto a tool holder, where it
 * replaces the holder's first child with a new Tul instance. OnTouch claims a pressed touch on the
 * item's BoxCollider and, on release, performs the drop. LongTouch promotes the drag from LIMITED
 * to FULL after 0.1 s of holding, and Update moves and scales the item each frame from the shared
 * touch field. Extra items (isExItem) start locked behind a lock button unless LocalDataController
 * reports them available; they are unlocked through UnlockItem or the tray-open event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BottomTrayItem : MonoBehaviour {

    public bool UseSplat;

    public Vector3 spawnScale;
    public Vector3 spawnRotation;
    public Vector3 spawnPosition;
    public GameObject playBtn;
    public bool isExItem;
    public int ExItemNum;
    /// <summary>
    /// UpdatePossible changes this only for ex items, so other items keep the value set on the
    /// component.
    /// </summary>
    public bool isPossible = false;
    public Color targetColor;
    public Color subTargetColor;
    public Color subTargetColorB;

    public List<Color> targetColorList;

    public EumsikBoksa spawnCandyBluePrint;
    public Texture targetTex;
    public EumsikBoksa tuigimgiPrint;

    private bool started;

    private Transform trans;
    private BoxCollider boxCol;
    /// <summary>
    /// Touch owned by this item, or null when idle; Update treats non-null as an active drag.
    /// </summary>
    private MTouch touch;
    private Vector3 orgPos;
    private Quaternion orgRot;
    private Quaternion upsideDownRot;
    private Vector3 orgScale;

    private Vector3 lastP;
    private float lastDiff = 0;
    private float lastShake = -1f;
    private bool waitingForSound = false;
    private bool outsideTray = false;
    private float lastDrip = -9999f;

    public float SoundEffectDelay = 0.15f;
    public int ShakeEmitRate = 10;
    public float ShakeIntervalSpeed = 0.1f;
    public float UpsideDownAngle = 120f;

    private DragState dragState;
    private Vector2 firstTouchPos;
    private bool longPressing = false;

    private Vector3 targetAttachScale;
    private Vector3 attachScale;
    public GameObject ItemPrefab;
    public EumsikBoksa jjikgaeBread;

    public GameObject Tul;


    void Start()
    {
        started = true;

        boxCol = GetComponent<BoxCollider>();

        trans = transform;
        orgPos = trans.localPosition;
        // Unlike the position and scale, which are stored as local values, the stored rotation is
        // the world rotation.
        orgRot = trans.rotation;

        orgScale = trans.localScale;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch), TouchWoosun.TRAY_ITEMS);

        Singleton<BottomSunbanJojulja>.Instance.OnBottomSunbanOpen += this.OnBottomSunbanOpen;
        
        UpdatePossible();
    }

    void OnBottomSunbanOpen()
    {
        // Runs on the tray-open event: when the fry-shape value is 1 the item becomes usable and
        // its lock button, if any, is destroyed.
        if (LocalDataController.Instance.GetFryShape() == 1)
        {
            isPossible = true;
            if (playBtn != null)
            {
                Destroy(playBtn);
            }
        }
    }
    void UpdatePossible()
    {
        // Only ex items are checked: a locked one gets a lock button and is marked unavailable,
        // while an available one is marked usable.
        if (isExItem)
        {
            if (!LocalDataController.Instance.ExFryShpaePossible())
            {
                SpawnFryingPlayBtn();
                isPossible = false;
            }
            else
            {
                isPossible = true;
            }
        }
    }
    /// <summary>
    /// Creates the lock button as a sibling under the same parent, so that OnTouch's child-count
    /// test finds it; nothing is created when the unlock value is 1.
    /// </summary>
    public void SpawnFryingPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            return;
        }
        playBtn = Instantiate(Singleton<GuiJojulja>.Instance.lockButton, trans.parent) as GameObject;
        playBtn.layer = 10;
        Vector3 refVec = trans.position;
        playBtn.transform.localPosition = new Vector3(0.01525f, 0.0076f, 0.0054f);
        playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));
    }
    public void UnlockItem()
    {
        // Stores the unlock through LocalDataController before marking the item usable.
        LocalDataController.Instance.SetFryShapeOn();
        isPossible = true;
    }
    void OnTrayClose()
    {
    }

    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            // A new delegate built from the same method and target compares equal to the one added
            // in Start, so this removes that registration.
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(new TouchSystem.OnTouchDelegate(OnTouch));
        }
    }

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
        GameObject tulImage;
        // 트레이에서 들어올렸을 떄
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);
            if (touch == null || longPressing)
                return;
            // A second child under the parent is the lock button from SpawnFryingPlayBtn; the
            // press goes to its PlayLockBtn instead of starting a drag.
            if (transform.parent.childCount > 1)
            {
                transform.parent.GetChild(1).GetComponent<PlayLockBtn>().OnRelease();
                touch = null;
                return;
            }
            // Every drag starts LIMITED, which Update leaves in place, until LongTouch promotes
            // it.
            dragState = DragState.LIMITED;

            touch.Used = true;
            touch.UserData = this;

            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);

            StartCoroutine("LongTouch");
        }
        // Drop
        else
        {
            if (touch.State == MTouchState.Release)
            {
                // Drag state is reset first, so the item returns to its tray pose whether or not
                // the drop lands.
                lastP = Vector3.zero;
                StopLongPress();

                // The drop only has an effect while a MoldingJojulja instance exists, and in that
                // case the drop sound plays on every release, hit or miss.
                if (Singleton<MoldingJojulja>.Instance != null)
                {
                    Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.DropNambi, 0.3f);

                    Ray ray = touch.ToRay(Singleton<GameCamera>.Instance.getCam());
                    // The ray is limited to the toolHolder layer, up to 1000 units.
                    if (Physics.Raycast(ray, out hit, 1000f, 1 << LayerMask.NameToLayer("toolHolder")) && hit.collider != null)
                    {
                        Debug.Log(hit.collider.transform.GetChild(0).GetChild(0).gameObject);
                        // The holder is replaced only when its grandchild at index 0,0 is
                        // inactive; otherwise it is left alone.
                        if (hit.collider.transform.GetChild(0).GetChild(0).gameObject.activeSelf == false)
                        {
                            // The old child is destroyed, and the new Tul is parented under the
                            // holder with identity local rotation, unit scale and zero offset, so
                            // it sits at the holder's own origin.
                            Destroy(hit.collider.transform.GetChild(0).gameObject);
                            tulImage = Instantiate(Tul, hit.collider.transform) as GameObject;
                            tulImage.transform.localRotation = Quaternion.identity;
                            tulImage.transform.localScale = Vector3.one;
                            tulImage.transform.localPosition = Vector3.zero;
                        }
                    }
                }
                touch = null;
            }
        }
    }
    void StopLongPress()
    {
        StopCoroutine("LongTouch");
        longPressing = false;
    }
    void Update()
    {
        if (Singleton<GiguJojulja>.Instance == null)
            return;
        // The drag scale target is orgScale times BottomTrayItemDownScale; for example, a value of
        // 0.8 on (1,1,1) gives (0.8,0.8,0.8).
        float scaleDown = Singleton<GiguJojulja>.Instance.BottomTrayItemDownScale;
        targetAttachScale = new Vector3(orgScale.x * scaleDown, orgScale.y * scaleDown, orgScale.z * scaleDown);
        Quaternion attachRot = trans.localRotation;
        attachScale = trans.localScale;
        // Fraction of the remaining gap closed per frame: 0.5 at 60 fps, clamped to 1 by Lerp and
        // Slerp once a frame exceeds 1/30 s.
        float lerpKey = Time.deltaTime * 30f;

        if (touch != null)
        {
            Vector3 attachPos = trans.position;
            if (dragState == DragState.LIMITED)
            {
            }
            if (dragState == DragState.FULL)
            {
                // OnDrag
                RaycastHit trayHit;
                // Outside the tray collider, the tray button animation plays only while the tray
                // is still open, but Close is called on every frame spent outside.
                if (!Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out trayHit, 1000f))
                {
                    if (!Singleton<SunbanJojulja>.Instance.IsClosed)
                    {
                        Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().trayP.GetComponent<Animation>().Play("buttonAnim");
                    }
                    Singleton<SunbanJojulja>.Instance.Close();

                    // Drag rotation is the stored world rotation tilted by the configured X and Z
                    // angle offsets.
                    upsideDownRot = orgRot * Quaternion.Euler(Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetX, 0f, Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetZ);

                    Vector3 newPos;
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        // 트레이가 90도 회전해 있는 경우
                        newPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0));
                    }
                    else
                    {
                        // When the tray is not parallel, the finger is projected at depth depthLen
                        // + 0.5 plus the configurable offset in front of the tray camera.
                        newPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                    }
                    attachPos = Vector3.Lerp(attachPos, newPos, lerpKey);
                    attachRot = Quaternion.Slerp(attachRot, upsideDownRot, lerpKey);

                    attachScale = Vector3.Lerp(attachScale, targetAttachScale, lerpKey);
                    float currDiff;
                    bool shake;
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        // Movement along the drag axis since last frame; a sign change against
                        // lastDiff marks a shake.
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
                    // Over the tray the item hovers at depthLen + 0.3 and eases back to its
                    // original scale.
                    Vector3 newPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
                    attachPos = Vector3.Lerp(attachPos, newPos, lerpKey);

                    attachRot = Quaternion.Slerp(attachRot, orgRot, lerpKey);
                    attachScale = Vector3.Lerp(attachScale, orgScale, lerpKey);

                    lastP = Vector3.zero;
                }
            }
            // In a LIMITED drag, attachPos is still the current position, so the item stays put
            // until LongTouch promotes it.
            trans.position = attachPos;
        }
        else
        {
            // With no touch held the item eases back in local space at Time.deltaTime * 12.5,
            // about 0.21 of the gap per frame at 60 fps.
            Vector3 newPos = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
            attachRot = Quaternion.Slerp(attachRot, orgRot, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, lerpKey);

            trans.localPosition = newPos;

            // reset
            lastP = Vector3.zero;
        }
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
