/*
 * Lets a tray item be dragged by touch. A press on its box collider claims the touch, and a
 * coroutine upgrades the drag to full after 0.1 s if the touch is still held. While touched,
 * Update moves, rotates and scales the item toward the touch each frame; once released, it eases
 * the item back to the pose recorded in Start. Dragging off the tray collider closes the bottom
 * panel and shows the back button, and releasing copies targetColor onto the deco dish's shaker.
 * When isExItem is set, saved data decides whether the item is usable; an unusable item gets a
 * play button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BottomTrayParticleItem : MonoBehaviour {

    private bool started = false;

    private Transform trans;
    private BoxCollider boxCol;
    private MTouch touch;

    /// <summary>
    /// The resting pose, recorded once in Start; Update eases the item back to it whenever no touch
    /// is held.
    /// </summary>
    private Vector3 orgPos;
    /// <summary>
    /// curRot is carried from frame to frame and written to the transform, so each Slerp continues
    /// from the previous frame's result.
    /// </summary>
    private Quaternion orgRot, curRot;
    private Quaternion upsideDownRot;

    private Vector3 orgScale;

    private Vector3 lastP;
    private float lastDiff;
    private float lastShake;

    private bool waitingForSound = false;

    private bool outsideTray = false;
    private float lastDrip = 0f;

    public float SoundEffectDelay = 0.2f;

    /// <summary>
    /// LIMITED right after a press, when Update leaves the item in place; FULL once LongTouch finds
    /// the touch still held, which lets it follow the finger.
    /// </summary>
    private DragState dragState;
    private Vector2 firstTouchPos;

    private bool longPressing = false;

    /// <summary>
    /// Rebuilt every frame as orgScale times TrayItemDownScale, for example (2,2,2) with factor 0.5
    /// gives (1,1,1), the scale used while dragged off the tray.
    /// </summary>
    private Vector3 targetAttachScale;
    private Vector3 attachScale;

    /// <summary>
    /// Euler angles of the pose the item turns toward while dragged outside the tray.
    /// </summary>
    public Vector3 Onrotation = new Vector3(-180 + 80, 90, 150);

    public int idx;
    List<Vector3> readMeshVertex;
    public GameObject readMeshVertexObject;
    private float decoRotYVal = 0;
    
    public GameObject playBtn = null;

    public bool isExItem;
    public int ExItemNum;

    private Collider curCollider;

    public Texture boxTexture;

    public Color targetBagColor;
    public Color targetColor;

    private bool isFirst = true;
    /// <summary>
    /// Checked in OnTouch before a drag starts; UpdatePossible, OnBottomSunbanOpen and UnlockItem
    /// change it.
    /// </summary>
    public bool isPossible = true;

    void Start() {
        started = true;
        boxCol = GetComponent<BoxCollider>();

        trans = transform;

        orgPos = trans.localPosition;
        orgRot = trans.localRotation;
        orgScale = trans.localScale;

        curRot = orgRot;

        this.readMeshVertex = new List<Vector3>();

        // The panel open and close events are hooked here, so OnBottomSunbanOpen can clear the
        // lock later.
        TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        BottomDecoSunbanJojulja.Instance.OnBottomSunbanOpen += new BottomDecoSunbanJojulja.BottomSunbanDelegate(
            this.OnBottomSunbanOpen
        );
        BottomDecoSunbanJojulja.Instance.OnBottomSunbanClosed += new BottomDecoSunbanJojulja.BottomSunbanDelegate(
            this.OnBottomSunbanClosed
        );

        // A property block colours each renderer without touching the shared material. The first
        // child must carry a MeshRenderer, or this line throws.
        MaterialPropertyBlock particlesProps = new MaterialPropertyBlock();
        particlesProps.SetColor(Shader.PropertyToID("_Color"), this.targetColor);
        trans.GetChild(0).transform.GetComponent<MeshRenderer>().SetPropertyBlock(particlesProps);

        MaterialPropertyBlock bagProps = new MaterialPropertyBlock();
        bagProps.SetColor(Shader.PropertyToID("_Color"), this.targetBagColor);
        transform.GetComponent<MeshRenderer>().SetPropertyBlock(bagProps);

        UpdatePossible();
    }

    /// <summary>
    /// Only an unlock flag of exactly 1 makes the item usable and removes its play button; any
    /// other value leaves isPossible as it was.
    /// </summary>
    void OnBottomSunbanOpen() {
        if (LocalDataController.Instance.GetUnlockItem() == 1) {
            this.isPossible = true;

            if (this.playBtn != null) {
                Destroy(playBtn);
            }
        }
    }

    void OnBottomSunbanClosed() {

    }

    /// <summary>
    /// Items without isExItem keep whatever isPossible holds. For an extra item, the play button is
    /// spawned only while the unlock flag is not 1.
    /// </summary>
    private void UpdatePossible() {
        if (this.isExItem) {
            if (!LocalDataController.Instance.ExDecoPowderPossible(this.ExItemNum)) {

                if (LocalDataController.Instance.GetUnlockItem() != 1) {
                    this.SpawnPlayBtn();
                }

                this.isPossible = false;
            } else {
                this.isPossible = true;
            }
        }
    }

    /// <summary>
    /// The button is parented to the item's parent, which lifts that parent's child count above
    /// one, the case OnTouch checks. Its local offset and scale are fixed values inside the parent.
    /// </summary>
    public void SpawnPlayBtn() {
        if (LocalDataController.Instance.GetUnlockItem() == 1) {
            return;
        }

        this.playBtn = Instantiate(
            Singleton<GuiJojulja>.Instance.playButton, transform.parent
        ) as GameObject;
        this.playBtn.layer = 10;

        Vector3 pos = this.trans.position;
        pos.y += 0.0035f;
        this.playBtn.transform.localPosition = new Vector3(
            0.015f, 0.0043f, 0.0023f
        );
        this.playBtn.transform.localScale = new Vector3(
            0.003f, 0.003f, 0.003f
        );
        this.playBtn.transform.rotation = Quaternion.Euler(new Vector3(
            -180f, 90f, 180f
        ));
        this.playBtn.GetComponent<PlayAdsButton>().curObj = this.gameObject;
    }

    /// <summary>
    /// Makes the item usable now and stores its ExItemNum through SetDecoPowder.
    /// </summary>
    public void UnlockItem() {
        isPossible = true;

        LocalDataController.Instance.SetDecoPowder(this.ExItemNum);
    }

    private void OnTrayClose() {

    }

    /// <summary>
    /// Casts a ray from the tray camera through the touch against this item's box collider only, up
    /// to 1000 units.
    /// </summary>
    bool CheckTouch(MTouch touch) {
        RaycastHit hit;
        Ray ray = touch.ToRay(Singleton<SunbanCamera>.Instance.Cam);

        return boxCol.Raycast(ray, out hit, 1000f);
    }


    public void OnTouch(List<MTouch> touches) {
        if (Singleton<GiguJojulja>.Instance == null) {
            return;
        }

        if (this.touch == null) {  // 처음 터치했을 때
            // Takes a touch in the Press state whose ray hits this item; it returns null when no
            // press hits it.
            this.touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(CheckTouch));
            if (this.touch == null || longPressing) {
                return;
            }

            // When the parent holds more than this item, such as a spawned play button, the press
            // goes to the button's OnRelease and the drag does not start.
            if (this.transform.parent.childCount > 1) {
                this.playBtn.GetComponent<PlayAdsButton>().OnRelease();
                this.touch = null;
                return;
            }

            // A locked item returns here with the touch still stored but not marked Used; it stays
            // stored until its Release clears it.
            if (!this.isPossible) return;

            dragState = DragState.LIMITED;

            this.touch.Used = true;
            this.touch.UserData = this;
            waitingForSound = true;

            firstTouchPos = this.touch.ScreenPositionAtDepthOnPlane(
                Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam
            );

            // Started by name so that StopLongPress can stop it with the same string.
            StartCoroutine("LongTouch");

            return;
        }

        // On release, the colour goes to the shaker's target, its powder material and its particle
        // start colour; clearing touch then makes Update ease the item home.
        if (this.touch.State == MTouchState.Release) {  // 손을 뗄 때

            if (Singleton<DecoDishJojulja>.Instance != null) {
                Singleton<DecoDishJojulja>.Instance.shakerPressure.targetColor = this.targetColor;
                Singleton<DecoDishJojulja>.Instance.shakerPressure.powderGeo.GetComponent<MeshRenderer>().material.color = this.targetColor;
                Singleton<DecoDishJojulja>.Instance.shakerPressure.particleSystem.startColor = this.targetColor;
            }

            isFirst = true;
            this.touch = null;
            this.lastP = Vector3.zero;
            curCollider = null;

            StopLongPress();
        }
    }

    void StopLongPress() {
        StopCoroutine("LongTouch");
        longPressing = false;
    }


    /// <summary>
    /// dt = deltaTime × 30 is the Lerp/Slerp factor: at 60 fps it is 0.5, so each frame closes half
    /// the remaining gap; at 30 fps or below it reaches 1, the factor is clamped and the item
    /// snaps.
    /// </summary>
    void Update() {
        if (Singleton<GiguJojulja>.Instance == null) {
            return;
        }

        float scaleFactor = Singleton<GiguJojulja>.Instance.TrayItemDownScale;

        this.targetAttachScale = new Vector3(
            orgScale.x * scaleFactor,
            orgScale.y * scaleFactor,
            orgScale.z * scaleFactor
        );

        Quaternion rot = trans.localRotation;
        // Starting from the current scale each frame lets every branch below continue its scale
        // easing from where the last frame left it.
        this.attachScale = trans.localScale;
        float dt = Time.deltaTime * 30f;

        if (this.touch != null) {
            Vector3 newVec = trans.position;

            if (this.dragState == DragState.FULL) {
                RaycastHit hit;
                // A touch that is no longer over the tray collider lifts the item out of the tray.
                if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(
                    this.touch.ToRay(),
                    out hit,
                    1000f
                )) {
                    // The IsClosed check makes CloseP and ShowBackBtn run once per open panel, not
                    // every frame.
                    if (!Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed) {
                        Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
                        Singleton<GuiJojulja>.Instance.ShowBackBtn();
                    }

                    // IMPORTANT rotation
                    upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);

                    Vector3 t;
                    // With TrayParallel the item follows the touch on a horizontal plane at the
                    // tool's height plus TrayItemParallelOffsetY; otherwise it follows at a fixed
                    // depth in front of the camera.
                    if (Singleton<GiguJojulja>.Instance.TrayParallel) {
                        t = this.touch.ScreenPositionAtCPosOnPlaneY(
                            Singleton<GiguJojulja>.Instance.tool.position + new Vector3(
                                0f,
                                Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY,
                                0f
                            )
                        );
                    } else {
                        t = this.touch.ScreenPositionAtDepthOnCameraPlane(
                            Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam()
                        );
                    }

                    newVec = Vector3.Lerp(newVec, t, dt);
                    curRot = Quaternion.Slerp(curRot, upsideDownRot, dt);
                    this.attachScale = Vector3.Lerp(this.attachScale, this.targetAttachScale, dt);

                    float dist;
                    bool diffFlag;

                    if (Singleton<GiguJojulja>.Instance.TrayParallel) {
                        dist = this.lastP.z - newVec.z;
                        diffFlag = dist > 0.0f && this.lastDiff < 0.0f;
                    } else {
                        dist = this.lastP.x - newVec.x;
                        diffFlag = dist < 0.0f && this.lastDiff > 0.0f;
                    }

                    this.lastDiff = dist;
                    this.lastP = newVec;
                } else {
                    // Still over the tray: follow at depthLen + 0.3 while the rotation and scale
                    // ease back to the resting values.
                    Vector3 t = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());

                    newVec = Vector3.Lerp(newVec, t, dt);
                    curRot = Quaternion.Slerp(curRot, orgRot, dt);
                    this.attachScale = Vector3.Lerp(this.attachScale, this.orgScale, dt);
                    this.lastP = Vector3.zero;
                }
            }

            trans.position = newVec;
        } else {
            // The return trip uses deltaTime × 12.5 (about 0.21 at 60 fps), so position and
            // rotation settle more slowly than during a drag; scale keeps the faster dt.
            Vector3 p = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
            curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
            this.attachScale = Vector3.Lerp(this.attachScale, this.orgScale, dt);
            trans.localPosition = p;
            this.lastP = Vector3.zero;
        }

        trans.localRotation = curRot;
        trans.localScale = this.attachScale;
    }

    /// <summary>
    /// A touch released within 0.1 s has already been cleared by OnTouch, so a quick tap never
    /// reaches FULL and the item is not lifted.
    /// </summary>
    IEnumerator LongTouch() {
        yield return new WaitForSeconds(0.1f);

        if (this.touch != null && this.touch.State == MTouchState.Hold) {
            this.dragState = DragState.FULL;
        }

        yield return null;
    }

    enum DragState {
        LIMITED, FULL
    }
}
