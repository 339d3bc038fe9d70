/*
 * Acts as a draggable piping tool in the tray that paints vertex colours onto cream meshes while
 * it is held over them. Start records the resting local pose, registers OnTouch, and calls
 * SpawnPipping. SpawnPipping instantiates a piping or butter prefab, tints it, and takes its third
 * child as the emit point. Touch ownership, the 0.1-second LongTouch promotion to full dragging,
 * and the easing in Update follow the same pattern as the box tray item. While fully dragging with
 * the touch held, Update casts from the emit point onto the "decoCream" layer and calls
 * RootAddSpiceSplat to colour nearby vertices, replaying a sound after every 2 seconds of
 * painting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BottomTrayCream : MonoBehaviour
{
    bool started;

    Transform trans;
    BoxCollider boxCol;
    /// <summary>
    /// The touch this tool currently owns; null sends Update into the return-home branch.
    /// </summary>
    MTouch touch;

    /// <summary>
    /// Resting local position captured in Start; Update eases back to it when no touch is owned.
    /// </summary>
    Vector3 orgPos;

    Quaternion orgRot;
    Quaternion curRot;
    Quaternion upsideDownRot;
    public Vector3 Onrotation;


    Vector3 orgScale;
    Vector3 targetAttachScale;
    Vector3 attachScale;


    Vector3 lastP;
    float lastDiff;
    float lastShake;

    bool waitingForSound;

    bool outsideTray;

    float lastDrip;
    public float SoundEffectDelay;

    enum DragState
    {
        LIMITED,
        FULL,
    }

    DragState dragState;
    Vector2 firstTouchPos;
    bool longPressing;

    /// <summary>
    /// Overwritten by SpawnPipping with the spawned prefab's third child, whose position is where
    /// paint is aimed.
    /// </summary>
    public GameObject emitPos;
    public GameObject pippingMesh;
    /// <summary>
    /// color tints the spawned prefab's first child, and pippingColor is the colour painted onto
    /// the cream vertices.
    /// </summary>
    public Color color;
    public Color pippingColor;
    public float radius;

    public int idx;


    List<Vector3> readMeshVertex;
    public GameObject readMeshVertexObject;
    private float decoRotYVal;
    private GameObject meshComponent;
    public GameObject pippingHolder;
    /// <summary>
    /// Chooses butPrefabs over pippingPrefabs in SpawnPipping.
    /// </summary>
    public bool isBut;

    public GameObject playBtn;

    public bool isExItem;
    public int ExItemNum;

    bool isFirst = true;
    /// <summary>
    /// soundOn keeps the effect from restarting every frame, and stackTime counts painting time so
    /// that the sound can replay after 2 seconds.
    /// </summary>
    private bool soundOn;
    private float stackTime;

    /// <summary>
    /// When false, OnTouch drops presses.
    /// </summary>
    bool isPossible = true;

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

        // Subscriptions are made in Start, so events raised before then are not seen.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;

        // Spawning comes before any touch handling, because Update reads emitPos once a full drag
        // begins.
        SpawnPipping();

        UpdatePossible();
    }



    /// <summary>
    /// When the tray opens and the stored unlock value is 1, the tool becomes usable and any play
    /// button is removed.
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
    /// Empty, so isPossible changes only through OnBottomSunbanOpen and UnlockItem.
    /// </summary>
    void UpdatePossible()
    {
    }

    /// <summary>
    /// The button is placed under the tool's parent; the extra child is what OnTouch checks to
    /// route presses to the button.
    /// </summary>
    public void SpawnPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
            return;

        playBtn = Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent) as GameObject;
        playBtn.layer = 10;
        Vector3 itemTrans = trans.position;
        itemTrans.y += 0.0035f;
        playBtn.transform.localPosition = new Vector3(0.0083f, -0.0002f, 0.0023f);
        playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180f, 90f, 180f));
        playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
    }

    /// <summary>
    /// Only sets the in-memory flag; nothing is stored here.
    /// </summary>
    public void UnlockItem()
    {
        isPossible = true;
    }

    void OnTrayClose()
    {
    }

    /// <summary>
    /// The prefab needs at least three children: child 0 with a MeshRenderer for the tint and child
    /// 2 for the emit point. It is reset to an identity local pose under pippingHolder.
    /// </summary>
    void SpawnPipping()
    {
        GameObject obj;
        if (isBut == true)
        {
            obj = Instantiate(Singleton<BottomDecoSunbanJojulja>.Instance.butPrefabs, pippingHolder.transform) as GameObject;
        }
        else
        {
            obj = Instantiate(Singleton<BottomDecoSunbanJojulja>.Instance.pippingPrefabs, pippingHolder.transform) as GameObject;
        }
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
        obj.transform.localScale = Vector3.one;
        // Setting the colour through .material gives this renderer its own material instance, so
        // other spawned copies keep their own tint.
        obj.transform.GetChild(0).GetComponent<MeshRenderer>().material.SetColor("_Color", color);
        emitPos = obj.transform.GetChild(2).gameObject;
    }

    /// <summary>
    /// A touch counts only if its SunbanCamera ray hits this tool's BoxCollider within 1000 units.
    /// </summary>
    bool CheckTouch(MTouch touch)
    {
        RaycastHit hit;
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000);
    }



    public void OnTouch(List<MTouch> touches)
    {
        if (Singleton<GiguJojulja>.Instance == null)
            return;

        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);

            if (touch == null || longPressing)
                return;

            // A sibling under the parent means the play button exists, so the press is forwarded
            // to it and the tool stays put.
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
            // Started by name so StopLongPress can stop it by name.
            StartCoroutine("LongTouch");
        }
        else if (touch.State == MTouchState.Release)
        {
            isFirst = true;
            touch = null;
            lastP = Vector3.zero;
            // Resetting soundOn lets the next stroke start its sound immediately.
            soundOn = false;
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
        // For example, orgScale (1,1,1) with a down scale of 0.6 gives (0.6,0.6,0.6) while the
        // tool is outside the tray.
        targetAttachScale = new Vector3(orgScale.x * downValue, orgScale.y * downValue, orgScale.z * downValue);


        Quaternion targetRot = trans.localRotation;
        attachScale = trans.localScale;
       

        // At 60 fps this is 0.5 per frame; below 30 fps Lerp and Slerp clamp it to 1, so the tool
        // snaps.
        float lerp = Time.deltaTime * 30f;
        //Slerp: interpolates between 2 quaternians 

        if (touch != null)
        {
            Vector3 finalPos = trans.position;


            if (dragState == DragState.FULL)
            {

                RaycastHit hit;
                Vector3 projOnPlane;

                // The touch leaving the tray collider closes the tray once, then the tool tilts to
                // Onrotation and follows the projected touch.
                if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
                {
                    if (Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed == false)
                    {
                        Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
                        Singleton<GuiJojulja>.Instance.ShowBackBtn();
                    }
                    upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);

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

                    // diff is the per-frame movement along z (parallel) or x, and fastShake marks
                    // a reversal of that movement.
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


                    // Over the tray, the tool follows at a nearer depth and eases back to its
                    // original rotation and scale.
                    projOnPlane = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());
                    finalPos = Vector3.Lerp(finalPos, projOnPlane, lerp);
                    curRot = Quaternion.Slerp(curRot, orgRot, lerp);
                    attachScale = Vector3.Lerp(attachScale, orgScale, lerp);

                    lastP = Vector3.zero;
                }

                // When the touch is not held, this frame ends here, which also skips writing
                // position, rotation and scale below.
                if (touch.State != MTouchState.Hold)
                    return;

                // The emit point is converted to screen space and cast back as a camera ray, so
                // paint lands where the tip appears on screen.
                Ray ray = Singleton<GameCamera>.Instance.getCam().ScreenPointToRay(Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(emitPos.transform.position));
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("decoCream")))
                {
                    EumsikMulchae other = hit.collider.GetComponent<EumsikMulchae>();

                    // Painting happens on every held frame over cream, not only when the sound
                    // starts.
                    RootAddSpiceSplat(hit, pippingColor);

                    stackTime += Time.deltaTime;

                    if (!soundOn)
                    {
                        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.pipping, 3f, -1);
                        soundOn = true;
                    }
                    // After more than 2 seconds of accumulated painting, soundOn is cleared so the
                    // effect plays again on the next painting frame.
                    if (stackTime > 2f)
                    {
                        stackTime = 0f;
                        soundOn = false;
                    }
                }






            }

            trans.position = finalPos;



        }
        else
        {
            // Returns home in local space at deltaTime × 12.5, slower than the drag rate.
            Vector3 attachPos = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);

            
           curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, lerp);


            trans.localPosition = attachPos;
            lastP = Vector3.zero;

        }

        // Reached only when the early return above was not taken.
        trans.localRotation = curRot;
        trans.localScale = attachScale;
    }



    /// <summary>
    /// The colliders hit are assumed to sit on the same object as the MeshFilter, whose transform
    /// defines the mesh's local frame. Changes go to the shared mesh, so every object using that
    /// mesh shows them.
    /// </summary>
    internal void RootAddSpiceSplat(RaycastHit hit, Color32 color)
    {
        // PointOnMesh is in world coordinates; the pmesh coordinate is in local coordinates.
        // Local to world matrix is with respect to the mesh's frame
        Matrix4x4 l2w = hit.collider.transform.localToWorldMatrix;
        Matrix4x4 w2l = l2w.inverse;

        // Takes a point in world frame and converts it to local frame
        Vector3 pointOnMeshWorld = hit.point;
        Vector3 pointOnMeshLocal = w2l.MultiplyPoint(pointOnMeshWorld);

        Vector3[] vertices = hit.collider.GetComponent<MeshFilter>().sharedMesh.vertices;
        // The mesh must already hold one colour per vertex, because colors is indexed in step with
        // vertices.
        Color32[] colors = hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32;

        for (int i = 0; i < vertices.Length; i++)
        {
            // Both points are in the mesh's local frame; 0.0001
            // squared means a 0.01 radius.
            float distance = (pointOnMeshLocal - vertices[i]).sqrMagnitude;
            // Example: a hit at local (0,0,0) with a vertex at (0.005,0.005,0) gives 0.00005 and
            // is painted. A vertex at (0.01,0.001,0) gives 0.000101 and is not.
            if (distance < 0.0001f)
            {
                colors[i].r = color.r;
                colors[i].g = color.g;
                colors[i].b = color.b;
                // Alpha is always forced to fully opaque, whatever the colour passed in.
                colors[i].a = 255;
            }
        }

        // Finally, apply gathered colors to mesh
        hit.collider.GetComponent<MeshFilter>().sharedMesh.colors32 = colors;
    }

    /// <summary>
    /// Only a press still held 0.1 seconds after starting becomes FULL; a quick tap stays LIMITED,
    /// so it neither moves nor paints.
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
