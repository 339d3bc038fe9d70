/*
 * Drives a topping color or pattern item in the bottom tray that changes what the topping tools
 * apply instead of spawning food. Start registers OnTouch, puts targetTex on the child renderers
 * through a MaterialPropertyBlock, and lets UpdatePossible lock ex items behind a play ad button
 * until UnlockItem saves the unlock. A press held 0.1 s lets Update drag the item, and leaving the
 * tray collider closes the tray and shrinks the item. On release over TopingController's topping
 * or pattern collider the matching pressure tool receives the new pack or pattern, and the item
 * eases back to its slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 토핑 상자 넘어가기 상자.
public class BottomTrayTopingItem : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// LIMITED holds the item still during a press; FULL, set by LongTouch after the hold, lets
    /// Update follow the finger.
    /// </summary>
    private enum DragState
    {
        LIMITED,
        FULL
    }

    bool started;

    Transform trans;
    BoxCollider boxCol;

    public bool UseSplat;

    MTouch touch;

    Vector3 orgPos;
    Quaternion orgRot;
    Quaternion upsideDownRot;
    public Vector3 spawnScale;
    public Vector3 spawnRotation;
    public Vector3 spawnPosition;

    Vector3 orgScale;

    Vector3 lastP;
    float lastDiff;

    float lastShake;

    [HideInInspector]
    public float UpsideDownAngle = 120;

    bool waitingForSound;
    bool outsideTray;
    float lastDrip;
    public float SoundEffectDelay;

    DragState dragState;

    Vector2 firstTouchPos;
    bool longPressing;
    /// <summary>
    /// Cleared for locked ex items by UpdatePossible and set again by UnlockItem or
    /// OnBottomSunbanOpen; a drag cannot start while it is false.
    /// </summary>
    public bool isPossible = true;

    Vector3 targetAttachScale;
    Vector3 attachScale;

    /// <summary>
    /// toping Check
    /// </summary>
    public bool isToping;
    /// <summary>
    /// Pattern mode; wherever both flags are tested, isPattern is checked first, so it wins if both
    /// are set.
    /// </summary>
    public bool isPattern;

    /// <summary>
    /// Play 버튼 보상형 광고 판떼기
    /// </summary>
    /// 
    public GameObject playBtn;

    /// <summary>
    /// Ex아이템 갱쎆 설정
    /// </summary>
    /// 
    public bool isExItem;
    public int ExItemNum;
    /// <summary>
    /// Colors handed to the topping pressure tool together with spawnCandyBluePrint and targetTex
    /// when the item is dropped on the topping collider.
    /// </summary>
    public List<Color> targetColorList;
    /// <summary>
    /// 카라멜 프리팹 생성 블루프린트 설정.
    /// </summary>
    /// 
    public EumsikBoksa spawnCandyBluePrint;
    /// <summary>
    /// Texture shown on the item itself in Start and passed to the pressure tool on drop.
    /// </summary>
    public Texture targetTex;
    #endregion

    #region Methods

    /// <summary>
    /// Caches the resting pose; orgRot here is the world rotation, while position and scale are
    /// local.
    /// </summary>
    private void Start()
    {
        started = true;

        boxCol = GetComponent<BoxCollider>();
        trans = transform;

        orgPos = trans.localPosition;
        // 원래 회전각 고셩.
        orgRot = trans.rotation;
        orgScale = trans.localScale;

        // Registered here and removed again in OnDestroy.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);

        // Lock state is evaluated once here, not every frame.
        UpdatePossible();

        // A pattern item textures only its first child, a topping item its first two children with
        // the same block, so the prefab needs MeshRenderers on those children; the per-renderer
        // block leaves the shared material unchanged.
        if (isPattern)
        {
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetTexture(Shader.PropertyToID("_MainTex"), targetTex);
            trans.GetChild(0).transform.GetComponent<MeshRenderer>().SetPropertyBlock(block);
        }
        else if (isToping)
        {
            // 10.17 속성블록 생성.
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            block.SetTexture(Shader.PropertyToID("_MainTex"), targetTex);
            // 머터리얼 프류퍼티 블록 값 셋.
            trans.GetChild(0).transform.GetComponent<MeshRenderer>().SetPropertyBlock(block);
            trans.GetChild(1).transform.GetComponent<MeshRenderer>().SetPropertyBlock(block);

        }

    }

    /// <summary>
    /// Clears the lock and destroys any ad button once the unlock flag reads 1.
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

    /// <summary>
    /// Only ex items can be locked: a pattern checks ExPatternPossible and a topping
    /// ExTopingColorPossible for ExItemNum. When not yet allowed, the item is marked unusable and
    /// gets an ad button unless the unlock flag is 1. Non-ex items keep their current isPossible,
    /// true by default.
    /// </summary>
    void UpdatePossible()
    {
        if (isExItem)
        {
            if (isPattern)
            {
                if (!LocalDataController.Instance.ExPatternPossible(ExItemNum))
                {
                    if (LocalDataController.Instance.GetUnlockItem() != 1)
                        SpawnPatternPlayBtn();
                    isPossible = false;
                }
                else
                {
                    isPossible = true;
                }
            }
            else if (isToping)
            {
                if (!LocalDataController.Instance.ExTopingColorPossible(ExItemNum))
                {
                    if (LocalDataController.Instance.GetUnlockItem() != 1)
                        SpawnTopingPlayBtn();
                    isPossible = false;
                }
                else
                {
                    isPossible = true;
                }
            }
        }
    }

    /// <summary>
    /// Parented to the item's parent on layer 10 with a fixed local offset, scale and world
    /// rotation, and linked back to this GameObject through curObj; nothing is spawned when the
    /// unlock flag is 1.
    /// </summary>
    public void SpawnTopingPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            return;
        }
        playBtn = (GameObject)Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent);
        playBtn.layer = 10;
        Vector3 pos = trans.position;
        playBtn.transform.localPosition = new Vector3(0.0075f, 0.0055f, 0.0003f);
        playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));
        playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
    }

    /// <summary>
    /// Builds the same button as SpawnTopingPlayBtn for pattern items, including the early return
    /// when the unlock flag is 1.
    /// </summary>
    public void SpawnPatternPlayBtn()
    {
        if (LocalDataController.Instance.GetUnlockItem() == 1)
        {
            return;
        }
        playBtn = (GameObject)Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent);
        playBtn.layer = 10;
        Vector3 pos = trans.position;
        playBtn.transform.localPosition = new Vector3(0.0075f, 0.0055f, 0.0003f);
        playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));
        playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
    }

    /// <summary>
    /// Saves the unlock under ExItemNum in the store matching the item kind, then enables dragging;
    /// the ad button is not removed here.
    /// </summary>
    public void UnlockItem()
    {
        if (isPattern)
        {
            LocalDataController.Instance.SetPattern(ExItemNum);
        }
        else if (isToping)
        {
            LocalDataController.Instance.SetTopingColor(ExItemNum);
        }
        isPossible = true;
    }

    void OnTrayClose()
    {
    }

    /// <summary>
    /// Skips removal when no TouchSystem instance exists.
    /// </summary>
    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    /// <summary>
    /// Hit test for FilterTouch against this item's box collider, using the tray camera's ray up to
    /// 1000 units.
    /// </summary>
    bool CheckTouch(MTouch touch)
    {
        RaycastHit hit;
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000f);
    }
    public void OnTouch(List<MTouch> touches)
    {


        if (Singleton<GiguJojulja>.Instance == null)
        {
            return;
        }

        // find up touch
        if (touch == null)
        {
            // Claims a press that hits this item; at most one touch is tracked per item.
            touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);
            if (touch == null)
            {
                return;
            }
            if (longPressing)
            {
                return;
            }

            // A second child under the parent is taken to be the ad button; the press is forwarded
            // to its OnRelease and dropped instead of starting a drag.
            if (trans.parent.childCount > 1)
            {
                trans.parent.GetChild(1).GetComponent<PlayAdsButton>().OnRelease();
                touch = null;
                return;
            }

            if (!isPossible)
            {
                return;
            }
            dragState = DragState.LIMITED;
            touch.Used = true;
            touch.UserData = this;
            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<SunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
            // Hold check that can promote the drag to FULL after 0.1 s.
            StartCoroutine("LongTouch");
        }
        // 업/롱터치상태 지우기.
        else if (touch.State == MTouchState.Release)
        {
            // Release ends the hold check first, so a tap that never reached FULL is still handled
            // below.
            lastP = Vector3.zero;
            StopLongPress();

            // Changes apply only when a TopingController exists and the item is unlocked; the
            // sound plays on every such release, even when the drop misses both colliders.
            if (Singleton<TopingController>.Instance != null)
            {
                if (!isPossible)
                {
                    return;
                }
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TrashFood, 1f, -1f);
    
                if (isToping)
                {
                    RaycastHit hit;
                    // The drop test casts from the game camera, not the tray camera used for
                    // picking, against the controller's topping collider.
                    if (Singleton<TopingController>.Instance.topingCol.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000f))
                    {
                        // 11.30 업 시 노즐 머터리얼 체인지.
                        Singleton<TopingController>.Instance.tpPressure.ChangePack(spawnCandyBluePrint, targetColorList, targetTex);
                    }
                }
                else if (isPattern)
                {
                    RaycastHit hit;
                    // Pattern items are tested against patternCol and change only the texture on
                    // glPressure.
                    if (Singleton<TopingController>.Instance.patternCol.Raycast(touch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hit, 1000f)) 
                    {
                        // 11.30 업 시 노즐 머터리얼 패턴으로 체인지.
                        Singleton<TopingController>.Instance.glPressure.ChangePattern(targetTex);
                    }
                }

            }
            // Clearing the touch lets Update return the item to orgPos.
            touch = null;
        }
    }

    /// <summary>
    /// Stops the hold check and clears the long press flag.
    /// </summary>
    void StopLongPress()
    {
        StopCoroutine("LongTouch");
        longPressing = false;
    }

    void Update()
    {
        if (Singleton<GiguJojulja>.Instance == null)
        {
            return;
        }

        // Outside the tray the item shrinks to orgScale × BottomTrayItemDownScale; with 0.5 each
        // axis halves.
        float trayItemDownScale = Singleton<GiguJojulja>.Instance.BottomTrayItemDownScale;
        targetAttachScale = new Vector3(orgScale.x * trayItemDownScale, orgScale.y * trayItemDownScale, orgScale.z * trayItemDownScale);

        Quaternion targetRot = trans.localRotation;
        attachScale = trans.localScale;
        // Per-frame easing factor, 0.5 at 60 fps; Lerp clamps it to 1 below 30 fps, snapping to
        // the target.
        float lerpVar = Time.deltaTime * 30f;

        // if there is touch
        if (touch != null)
        {
            Vector3 targetP = trans.position;

            switch (dragState)
            {
                case DragState.LIMITED:
                    break;
                // 무한 드랍&드래그
                case DragState.FULL:
                    {
                        RaycastHit hit;
                        // A miss on the tray collider means the finger has left the tray.
                        if (!Singleton<SunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
                        {
                            // ray로 목표물의 충돌체가 존재하지 않으면 상자를 닫음.
                            if (!Singleton<SunbanJojulja>.Instance.IsClosed)
                            {
                                // The tray button animation plays only while the tray is still
                                // open, so it runs once per exit; Close is then called on every
                                // frame spent outside.
                                Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().trayP.transform.GetComponent<Animation>().Play("buttonAnim");
                            }
                            // 상자로부터 상자 밖으로 토핑을 가져올 때, 상자를 닫음.
                            Singleton<SunbanJojulja>.Instance.Close();
                            // Horizontal Angle Adapted.
                            upsideDownRot = orgRot * Quaternion.Euler(Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetX, 0, Singleton<GiguJojulja>.Instance.TrayItemAngleOffsetZ);
                            Vector3 targetPos;
                            // TrayParallel puts the item on a horizontal plane at the tool's
                            // height plus TrayItemParallelOffsetY; otherwise it sits on a
                            // camera-facing plane at depthLen + 0.5 + TrayItemDepthOffset.
                            if (Singleton<GiguJojulja>.Instance.TrayParallel)
                            {
                                // 평평한 파우더 매트 생성 좌표.
                                targetPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0));
                            }
                            else
                            {
                                targetPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                            }

                            attachScale = Vector3.Lerp(attachScale, targetAttachScale, lerpVar);

                            targetP = Vector3.Lerp(targetP, targetPos, lerpVar);

                            float diff;
                            bool shaking;

                            if (Singleton<GiguJojulja>.Instance.TrayParallel)
                            {
                                diff = lastP.z - targetP.z;
                                shaking = diff > 0 && lastDiff < 0;
                            }
                            else
                            {
                                diff = lastP.x - targetP.x;
                                shaking = diff < 0 && lastDiff > 0;
                            }

                            lastDiff = diff;
                            lastP = targetP;
                        }
                        else
                        {
                            // Inside the tray the item follows on a closer camera plane, depthLen
                            // + 0.3, and grows back to full size.
                            Vector3 targetPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<SunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());

                            targetP = Vector3.Lerp(targetP, targetPos, lerpVar);

                            attachScale = Vector3.Lerp(attachScale, orgScale, lerpVar);
                            lastP = Vector3.zero;
                        }
                        break;
                    }
            }

            trans.position = targetP;
        }
        else
        {
            // Without a touch the item returns at deltaTime × 12.5, about 0.21 per frame at 60
            // fps.
            Vector3 targetLp = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, lerpVar);
            trans.localPosition = targetLp;
            lastP = Vector3.zero;
        }

        // Only scale is written here; the item's rotation is left unchanged throughout.
        trans.localScale = attachScale;
    }

    /// <summary>
    /// After 0.1 s a touch still in Hold switches to FULL; a release before then leaves the drag
    /// LIMITED.
    /// </summary>
    IEnumerator LongTouch()
    {
        yield return new WaitForSeconds(0.1f);
        if (touch != null)
        {
            if (touch.State == MTouchState.Hold)
            {
                dragState = DragState.FULL;
            }
        }
        yield return null;
    }
    #endregion
}
