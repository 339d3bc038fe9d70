/*
 * Lets the user press a tray item and drag it onto the dish to apply the item's box texture to the
 * dish's box. Start records the item's resting local pose, registers OnTouch with the touch system
 * and checks whether the item is locked. OnTouch claims a press that hits the item and starts
 * LongTouch, which allows full dragging only if the press is still held after 0.1 seconds. On
 * release, OnTouch copies the texture if the touch ends over the dish. Each frame, Update eases
 * position, rotation and scale toward the touch while one is owned, and back to the resting pose
 * otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BottomTrayBoxItem : MonoBehaviour
{
    bool started;

    Transform trans;
    BoxCollider boxCol;
    /// <summary>
    /// The touch this item currently owns; null means no drag is in progress, and Update uses that
    /// to choose between following the touch and returning home.
    /// </summary>
    MTouch touch;

    /// <summary>
    /// Resting local position, captured in Start and eased back to whenever no touch is owned.
    /// </summary>
    Vector3 orgPos;

    Quaternion orgRot;
    /// <summary>
    /// Rotation that Update slerps each frame and then writes to localRotation, so the
    /// interpolation continues from its own value across frames.
    /// </summary>
    Quaternion curRot;
    Quaternion upsideDownRot;
    public Vector3 Onrotation;


    Vector3 orgScale;
    /// <summary>
    /// Rebuilt every frame as orgScale times the shared TrayItemDownScale; for example, orgScale
    /// (2,2,2) with a factor of 0.5 gives (1,1,1).
    /// </summary>
    Vector3 targetAttachScale;
    Vector3 attachScale;


    /// <summary>
    /// Previous frame's dragged position, reset to zero whenever the item is not being dragged
    /// outside the tray.
    /// </summary>
    Vector3 lastP;
    float lastDiff;
    float lastShake;

    bool waitingForSound;

    bool outsideTray;

    float lastDrip;
    public float SoundEffectDelay;

    /// <summary>
    /// LIMITED until LongTouch confirms a hold; only FULL lets Update move the item.
    /// </summary>
    enum DragState
    {
        LIMITED,
        FULL,
    }

    DragState dragState;
    Vector2 firstTouchPos;
    bool longPressing;

    public int idx;


    List<Vector3> readMeshVertex;
    public GameObject readMeshVertexObject;
    private float decoRotYVal;

    public GameObject playBtn;

    /// <summary>
    /// When isExItem is set, UpdatePossible asks stored data whether box number ExItemNum is
    /// available.
    /// </summary>
    public bool isExItem;
    public int ExItemNum;

    bool isFirst = true;
    /// <summary>
    /// When false, OnTouch drops presses, so the item cannot be dragged.
    /// </summary>
    public bool isPossible = true;

    // Use this for initialization
    void Start()
    {
        started = true;

        boxCol = GetComponent<BoxCollider>();

        trans = transform;
        orgPos = trans.localPosition;
        orgRot = trans.localRotation;
        orgScale = trans.localScale;

        curRot = orgRot;

        readMeshVertex = new List<Vector3>();

 

        // Subscriptions happen here in Start, so events raised before Start runs are not seen by
        // this item.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;

        // A property block overrides the texture on the first two child renderers without creating
        // material instances; the object needs at least two children with a MeshRenderer.
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        block.SetTexture(Shader.PropertyToID("_MainTex"), boxTexture);
        trans.GetChild(0).transform.GetComponent<MeshRenderer>().SetPropertyBlock(block);
        trans.GetChild(1).transform.GetComponent<MeshRenderer>().SetPropertyBlock(block);
        UpdatePossible();
    }

    /// <summary>
    /// When the tray opens and the stored unlock value is 1, the item becomes usable and any play
    /// button is destroyed.
    /// </summary>
    void OnBottomSunbanOpen()
    {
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

    /// <summary>
    /// Only ex-items are checked: a box that stored data reports as unavailable is locked, and it
    /// gets a play button unless the unlock value is 1. Items that are not ex-items keep their
    /// current isPossible.
    /// </summary>
    void UpdatePossible()
    {
        if (isExItem)
        {
            if (!LocalDataController.Instance.ExDecoBoxPossible(ExItemNum))
            {
                if (LocalDataController.Instance.GetUnlockItem() != 1)
                {
                    SpawnPlayBtn();
                }
                isPossible = false;
            }
            else
            {
                isPossible = true;
            }
        }
    }


    /// <summary>
    /// The button is created under the item's parent, so the parent then has more than one child,
    /// which OnTouch reads as the button being present. Its position is in the parent's local
    /// space, and curObj links the button back to this item.
    /// </summary>
    public void SpawnPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
            return;

        playBtn = Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent) as GameObject;
        playBtn.layer = 10;
        Vector3 itemTrans = trans.position;
        itemTrans.y += 0.0035f;
        playBtn.transform.localPosition = new Vector3(0.015f, 0.0043f, 0.0023f);
        playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180f, 90f, 180f));
        playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
    }

    /// <summary>
    /// Marks the item usable and stores ExItemNum through SetDecoBox.
    /// </summary>
    public void UnlockItem()
    {
        isPossible = true;
        LocalDataController.Instance.SetDecoBox(ExItemNum);
    }

    void OnTrayClose()
    {
    }


    /// <summary>
    /// Predicate for FilterTouch: a touch counts only if its ray from the SunbanCamera hits this
    /// item's own BoxCollider within 1000 units.
    /// </summary>
    bool CheckTouch(MTouch touch)
    {
        RaycastHit hit;
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000);
    }


    public Texture boxTexture;

    public void OnTouch(List<MTouch> touches)
    {
        if (Singleton<GiguJojulja>.Instance == null)
            return;

        RaycastHit hit;

        // With no owned touch, try to claim a new press that hits this item; otherwise, only a
        // release is handled.
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);

            if (touch == null || longPressing)
                return;
           

            // A sibling under the parent means the play button was spawned, so the press goes to
            // the button and the item is not picked up.
            if (transform.parent.childCount > 1)
            {
                playBtn.GetComponent<PlayAdsButton>().OnRelease();
                touch = null;
                return;
            }

            if (isPossible == false)
                return;

            dragState = DragState.LIMITED;

            touch.Used = true;
            touch.UserData = this;

            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
            // The coroutine is started by name so that StopLongPress can stop it by name; Unity
            // stops string-started coroutines only through the string overload.
            StartCoroutine("LongTouch");
        }
        else if (touch.State == MTouchState.Release)
        {
            
            // On release, a ray from the GameCamera is tested against the dish's collider. On a
            // hit, the texture is set on five children of togoBox through .material, which gives
            // each renderer its own material instance, and the choice is stored as
            // curTogoBoxTexture.
            if (Singleton<DecoDishJojulja>.Instance != null && Singleton<DecoDishJojulja>.Instance.boxCollider.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000))
            {
                Transform trans = Singleton<DecoDishJojulja>.Instance.togoBox.transform;
                trans.GetChild(0).transform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", boxTexture);
                trans.GetChild(1).transform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", boxTexture);
                trans.GetChild(2).transform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", boxTexture);
                trans.GetChild(3).transform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", boxTexture);
                trans.GetChild(4).transform.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", boxTexture);
                Singleton<EumsikJojulja>.Instance.curTogoBoxTexture = boxTexture;

            }

            // Clearing touch sends Update back to its return-home branch on the next frame.
            isFirst = true;
            touch = null;
            lastP = Vector3.zero;
            curCollider = null;
            StopLongPress();
        }

    }


    void StopLongPress()
    {
        StopCoroutine("LongTouch");
        longPressing = false;
    }




    // Update is called once per frame
    void Update()
    {
        if (Singleton<GiguJojulja>.Instance == null)
            return;

        float downValue = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
        targetAttachScale = new Vector3(orgScale.x * downValue, orgScale.y * downValue, orgScale.z * downValue);


        Quaternion targetRot = trans.localRotation;
        attachScale = trans.localScale;

        // For example, at 60 fps this is 0.5, so the item covers half the remaining gap each
        // frame. Below 30 fps it exceeds 1, and Lerp and Slerp clamp it, so the item snaps.
        float lerp = Time.deltaTime * 30f;
        

        //Slerp: interpolates between 2 quaternians 
        if (touch != null)
        {
            Vector3 finalPos = trans.position;


            // In LIMITED, finalPos stays at the current position, so the item holds still until
            // LongTouch promotes the drag.
            if (dragState == DragState.FULL)
            {
               
                RaycastHit hit;
                if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
                {
                    // The first time the touch leaves the tray collider, the tray is closed and
                    // the back button shown; the IsClosed check keeps this to once.
                    if (Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed == false)
                    {
                        Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
                        Singleton<GuiJojulja>.Instance.ShowBackBtn();
                    }
                    upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);

                    Vector3 projOnPlane;
                    // TrayParallel chooses the plane the touch is projected onto: a horizontal
                    // plane at the tool's height plus an offset, or a plane at a fixed depth in
                    // front of the SunbanCamera.
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        projOnPlane = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0));
                    }
                    else
                    {
                        projOnPlane = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                    }
                    finalPos = Vector3.Lerp(finalPos, projOnPlane, lerp);
                    curRot = Quaternion.Slerp(curRot, upsideDownRot, lerp);
                    attachScale = Vector3.Lerp(attachScale, targetAttachScale, lerp);

                    float diff;
                    bool fastShake;

                    // diff is the movement along z (parallel) or x since the last frame, and
                    // fastShake marks a frame where that movement reverses direction.
                    if (Singleton<GiguJojulja>.Instance.TrayParallel)
                    {
                        diff = lastP.z - finalPos.z;
                        fastShake = diff > 0 && lastDiff < 0;
                    }
                    else
                    {
                        diff = lastP.x - finalPos.x;
                        fastShake = diff < 0 && lastDiff > 0;
                    }

                    



                    lastDiff = diff;
                    lastP = finalPos;
                }
                else
                {


                    // While the touch is still over the tray, the item follows at a nearer depth
                    // (0.3 instead of 0.5) and eases back to its original rotation and scale.
                    Vector3 projOnPlane = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
                    finalPos = Vector3.Lerp(finalPos, projOnPlane, lerp);
                    curRot = Quaternion.Slerp(curRot, orgRot, lerp);
                    attachScale = Vector3.Lerp(attachScale, orgScale, lerp);

                    lastP = Vector3.zero;
                }
            }

            trans.position = finalPos;


        }
        else
        {
            // Returning home works in local space at deltaTime × 12.5, slower than the drag's rate
            // of 30; scale still uses the faster rate.
            Vector3 attachPos = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);


            curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, lerp);


            trans.localPosition = attachPos;
            lastP = Vector3.zero;

        }

        // Both branches reach here, so rotation and scale are written every frame.
        trans.localRotation = curRot;
        trans.localScale = attachScale;
    }


    Collider curCollider;

    /// <summary>
    /// Only a press still held 0.1 seconds after starting switches to FULL; a quick tap stays
    /// LIMITED and never moves the item.
    /// </summary>
    IEnumerator LongTouch()
    {
        yield return new WaitForSeconds(0.1f);

        if (touch != null && touch.State == MTouchState.Hold)
        {
            dragState = DragState.FULL;
        }

        yield return null;
    }

}
