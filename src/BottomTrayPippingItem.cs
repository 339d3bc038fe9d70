/*
 * Lets a piping bag on the tray be dragged by touch and hands its colour and idx to the piping
 * machine's pipper when released over it. Start records the world positions of
 * readMeshVertexObject's children, spawns and tints a piping mesh under pippingHolder, and
 * registers OnTouch. A press on the box collider claims the touch, a 0.1 s coroutine promotes a
 * held touch to a full drag, and Update moves, rotates and scales the bag toward the touch, easing
 * it back to its starting pose once released. When isExItem is set, saved data decides isPossible,
 * and locked items get a play button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BottomTrayPippingItem : MonoBehaviour {

    private bool started = false;

    private Transform trans;
    private BoxCollider boxCol;
    private MTouch touch;

    private Vector3 orgPos;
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
    /// LIMITED keeps the bag in place after a press; FULL, set by LongTouch on a held touch, lets
    /// it follow the finger.
    /// </summary>
    private DragState dragState;
    private Vector2 firstTouchPos;

    private bool longPressing = false;

    /// <summary>
    /// orgScale times TrayItemDownScale, rebuilt each frame; with factor 0.5, a scale of (2,2,2)
    /// becomes (1,1,1) while dragged off the tray.
    /// </summary>
    private Vector3 targetAttachScale;
    private Vector3 attachScale;

    /// <summary>
    /// Euler angles of the pose the bag turns toward outside the tray.
    /// </summary>
    public Vector3 Onrotation = new Vector3(-180 + 80, 90, 150);
    public GameObject emitPos;
    public GameObject pippingMesh;
    public Color color;
    public float radius;
    public int idx;
    List<Vector3> readMeshVertex;
    public GameObject readMeshVertexObject;
    private float decoRotYVal = 0;
    private GameObject meshComponent;
    public GameObject pippingHolder;
    public bool isBut;

    public GameObject playBtn = null;

    public bool isExItem;
    public int ExItemNum;
    /// <summary>
    /// Without an initialiser this starts false unless set in the Inspector; UpdatePossible only
    /// changes it for extra items.
    /// </summary>
    public bool isPossible;

    void Start() {
        started = true;
        boxCol = GetComponent<BoxCollider>();

        trans = transform;

        orgPos = trans.localPosition;
        orgRot = trans.localRotation;
        orgScale = trans.localScale;

        curRot = orgRot;

        this.readMeshVertex = new List<Vector3>();

        // World positions are copied once, so later movement of these children is not seen.
        // readMeshVertexObject must be assigned or Start throws here.
        for (var i = 0; i < this.readMeshVertexObject.transform.childCount; i++) {
            this.readMeshVertex.Add(this.readMeshVertexObject.transform.GetChild(i).transform.position);
        }

        TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        // Spawned before UpdatePossible, so a locked bag still gets its piping mesh.
        this.SpawnPipping();

        UpdatePossible();
    }

    void OnBottomSunbanOpen() {
        // Only an unlock flag of exactly 1 frees the item and destroys its play button.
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
    /// The ExPippingPossible lookup decides the lock. The play button is spawned only while the
    /// unlock flag is not 1.
    /// </summary>
    private void UpdatePossible() {
        if (this.isExItem) {
            if (!LocalDataController.Instance.ExPippingPossible(this.ExItemNum)) {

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
    /// Parented beside the bag at a fixed local offset, which raises the parent's child count that
    /// OnTouch tests.
    /// </summary>
    public void SpawnPlayBtn() {
        if (LocalDataController.Instance.GetUnlockItem() == 1) {
            return;
        }

        playBtn = Instantiate(
            Singleton<GuiJojulja>.Instance.playButton, transform.parent
        ) as GameObject;
        this.playBtn.layer = 10;

        Vector3 pos = this.trans.position;
        pos.y += 0.0035f;
        this.playBtn.transform.localPosition = new Vector3(
            0.0083f, -0.0026f, -0.0045f
        );
        this.playBtn.transform.localScale = new Vector3(
            0.003f, 0.003f, 0.003f
        );
        this.playBtn.transform.rotation = Quaternion.Euler(new Vector3(
            -180f, 90f, 180f
        ));
        playBtn.GetComponent<PlayAdsButton>().curObj = this.gameObject;
    }

    /// <summary>
    /// Frees the item at once and records its ExItemNum through SetPipping.
    /// </summary>
    public void UnlockItem() {
        isPossible = true;
        LocalDataController.Instance.SetPipping(this.ExItemNum);
    }

    private void OnTrayClose() {

    }

    /// <summary>
    /// An identity local pose makes the spawned mesh sit exactly on pippingHolder. Reading
    /// .material gives this renderer its own material copy, so the tint stays on this bag. emitPos
    /// is replaced by the prefab's first child, overriding any Inspector value.
    /// </summary>
    void SpawnPipping() {
        GameObject toInst = Instantiate(
            Singleton<BottomSunbanJojulja>.Instance.pippingPrefabs, pippingHolder.transform
        ) as GameObject;

        toInst.transform.localPosition = Vector3.zero;
        toInst.transform.localRotation = Quaternion.Euler(Vector3.zero);
        toInst.transform.localScale = Vector3.one;

        toInst.transform.GetComponent<MeshRenderer>().material.SetColor("_Color", this.color);

        this.emitPos = toInst.transform.GetChild(0).gameObject;
    }

    /// <summary>
    /// The hit test uses the tray camera and only this bag's box collider, up to 1000 units.
    /// </summary>
    bool CheckTouch(MTouch touch) {
        RaycastHit hit;
        Ray ray = touch.ToRay(Singleton<SunbanCamera>.Instance.Cam);

        return boxCol.Raycast(ray, out hit, 1000f);
    }

    private bool isFirst = true;
    private Collider curCollider;

    public void OnTouch(List<MTouch> touches) {
        if (Singleton<GiguJojulja>.Instance == null) {
            return;
        }

        if (this.touch == null) {  // 처음 터치했을 때
            this.touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(CheckTouch));
            if (this.touch == null || longPressing) {
                return;
            }

            // If the parent has another child, such as the play button, the press is passed to
            // that button's OnRelease and the touch is dropped.
            if (this.transform.parent.childCount > 1) {
                this.playBtn.GetComponent<PlayAdsButton>().OnRelease();
                this.touch = null;
                return;
            }

            dragState = DragState.LIMITED;

            this.touch.Used = true;
            this.touch.UserData = this;
            waitingForSound = true;

            firstTouchPos = this.touch.ScreenPositionAtDepthOnPlane(
                Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam
            );

            // Started by name so that StopLongPress can stop it by the same string.
            StartCoroutine("LongTouch");

            return;
        }

        RaycastHit hit;

        if (this.touch.State == MTouchState.Release) {  // 손을 뗄 때

            // The drop test casts from GameCamera, not the tray camera used for picking, against
            // the pipper's collider; a release elsewhere only resets the drag.
            if (Singleton<PippingMachineController>.Instance != null &&
                Singleton<PippingMachineController>.Instance.pipperController.GetComponent<Collider>().Raycast(
                this.touch.ToRay(Singleton<GameCamera>.Instance.getCam()),
                out hit,
                1000f
            )) {
                Debug.Log("release!!!");
                PipperController pController = Singleton<PippingMachineController>.Instance.pipperController;
                pController.GetComponent<MeshRenderer>().material.color = this.color;
                pController.color = this.color;
                // The pipper takes the bag's colour on its material and its color field, and idx
                // as nextIdx.
                pController.nextIdx = this.idx;
            }

            // Clearing touch sends Update into its return branch on the next frame.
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
    /// dt = deltaTime × 30 is the easing factor: 0.5 at 60 fps halves the gap each frame, and at 30
    /// fps or lower it clamps to 1, so the bag snaps.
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
        this.attachScale = trans.localScale;
        float dt = Time.deltaTime * 30f;

        if (this.touch != null) {
            Vector3 newVec = trans.position;

            if (this.dragState == DragState.FULL) {
                RaycastHit hit;
                // Leaving the tray collider during a full drag lifts the bag; the IsClosed check
                // lets CloseP and ShowBackBtn run once.
                if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(
                    this.touch.ToRay(),
                    out hit,
                    1000f
                )) {
                    if (!Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed) {
                        Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
                        Singleton<GuiJojulja>.Instance.ShowBackBtn();
                    }

                    // IMPORTANT rotation
                    upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);

                    Vector3 t;
                    // TrayParallel follows the touch on a horizontal plane at the tool's height
                    // plus an offset; otherwise the bag follows at a fixed camera depth.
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
                        diffFlag = dist > 0.0f && this.lastDiff < 0f;
                    } else {
                        dist = this.lastP.x - newVec.x;
                        diffFlag = dist < 0.0f && this.lastDiff > 0f;
                    }

                    this.lastDiff = dist;
                    this.lastP = newVec;
                } else {
                    // Back over the tray, the bag tracks at depthLen + 0.3 and its rotation and
                    // scale relax toward the resting values.
                    Vector3 t = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());

                    newVec = Vector3.Lerp(newVec, t, dt);
                    curRot = Quaternion.Slerp(curRot, orgRot, dt);
                    this.attachScale = Vector3.Lerp(this.attachScale, this.orgScale, dt);
                    this.lastP = Vector3.zero;
                }
            }

            trans.position = newVec;
        } else {
            // Released: the local position and rotation ease at deltaTime × 12.5, about 0.21 per
            // frame at 60 fps.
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
    /// Only a touch still in Hold after 0.1 s gives a full drag; a tap is released and cleared
    /// first.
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
