/*
 * Drives one sauce item in the bottom deco tray. The item registers with TouchSystem and tracks a
 * press that lands on its box collider. After a 0.1 second hold the press switches from LIMITED to
 * FULL drag. Update then moves the item toward the finger, and once the finger leaves the tray
 * collider it also turns the item to Onrotation and shrinks it to targetScale. With no touch it
 * eases the item back to its resting pose. On release a sliced food built from spawnBluePrint
 * appears at the item's position, and a play ad button can be placed beside it unless the unlock
 * flag reads 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// 하단토핑 아이템  컨트롤.
public class BottomTraySauceItem : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// LIMITED keeps the item still while the finger is down; FULL, set by LongTouch, lets Update
    /// follow the finger.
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
    // 상자위치상태에서의 아이템 로테이션.
    Quaternion orgRot;
    // 상시 아이템 로테이션.
    Quaternion curRot;
    /// <summary>
    /// Target rotation while dragged outside the tray, rebuilt each frame from Onrotation.
    /// </summary>
    Quaternion upsideDownRot;
    /// <summary>
    /// Factor applied to orgScale for the size outside the tray; 0.5 halves every axis.
    /// </summary>
    public float targetScale;

    /// <summary>
    /// 이벤트 관련 코드
    /// </summary>
    /// 
    public Vector3 Onrotation;

    // 원래 크기.
    Vector3 orgScale;

    Vector3 lastP;
    float lastDiff;

    [HideInInspector]
    public int ShakeEmitRate = 10;
    float lastShake;
    [HideInInspector]
    public float ShakeIntervalSpeed = 0.1f;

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
    /// Gate for starting a drag; OnBottomSunbanOpen and UnlockItem set it back to true.
    /// </summary>
    bool isPossible = true;
    public EumsikBoksa spawnBluePrint;
    Vector3 targetAttachScale;
    Vector3 attachScale;

    /// <summary>
    /// Play 버튼 보상형 광고 판떼기
    /// </summary>
    /// 
    public GameObject playBtn;

    public bool isExItem;
    public int ExItemNum;
    #endregion

    #region Methods

    /// <summary>
    /// Caches the resting local pose that Update returns to, then subscribes OnTouch under
    /// TouchWoosun.TRAY_ITEMS and hooks the tray open and close events.
    /// </summary>
    private void Start()
    {
        started = true;

        boxCol = GetComponent<BoxCollider>();
        trans = transform;

        orgPos = trans.localPosition;
        // 원래 회전각 고셩.
        orgRot = trans.localRotation;
        // curRot starts at the resting rotation; Update slerps it and writes it back, so rotation
        // always eases from the last applied value.
        curRot = trans.localRotation;
        
        orgScale = trans.localScale;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);

        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanOpen += OnBottomSunbanOpen;
        Singleton<BottomDecoSunbanJojulja>.Instance.OnBottomSunbanClosed += OnBottomSunbanClosed;

        UpdatePossible();
    }

    /// <summary>
    /// When the unlock flag reads 1 as the tray opens, the item becomes usable and any ad button
    /// spawned for it is destroyed.
    /// </summary>
    void OnBottomSunbanOpen()
    {
        if(LocalDataController.Instance.GetUnlockItem() == 1)
        {
            isPossible = true;
            if(playBtn != null)
            {
                Destroy(playBtn);
            }
        }
    }

    void OnBottomSunbanClosed()
    {

    }
    void UpdatePossible()
    {
        if (isExItem)
        {

        }
    }

    /// <summary>
    /// Skipped entirely when the unlock flag is 1. The button is parented to the item's parent, put
    /// on layer 10, given a fixed local offset and scale, and linked back to this GameObject
    /// through curObj.
    /// </summary>
    public void SpawnPlayBtn()
    {
        if(LocalDataController.Instance.GetUnlockItem() == 1)
        {
            return;
        }
        playBtn = (GameObject)Instantiate(Singleton<GuiJojulja>.Instance.playButton, trans.parent);
        playBtn.layer = 10;
        Vector3 pos = trans.position;
        pos.y += 0.0035f;
        playBtn.transform.localPosition = new Vector3(0.0141f, -0.0002f, 0.00148f);
        playBtn.transform.localScale = new Vector3(0.003f, 0.003f, 0.003f);
        playBtn.transform.rotation = Quaternion.Euler(new Vector3(-180, 90, 180));
        playBtn.GetComponent<PlayAdsButton>().curObj = gameObject;
    }

    public void UnlockItem()
    {
        isPossible = true;
    }

    void OnTrayClose()
    {
        
    }
    /// <summary>
    /// Hit test used by FilterTouch: casts the touch ray from the tray camera against this item's
    /// box collider only, up to 1000 units.
    /// </summary>
    bool CheckTouch(MTouch touch)
    {
        RaycastHit hit;
        return boxCol.Raycast(touch.ToRay(Singleton<SunbanCamera>.Instance.Cam), out hit, 1000f);
    }
    /// <summary>
    /// Tracks at most one touch at a time and ignores all input until a GiguJojulja instance
    /// exists.
    /// </summary>
    public void OnTouch(List<MTouch> touches)
    {

        if (Singleton<GiguJojulja>.Instance == null)
        {
            return;
        }

        // find up touch
        if (touch == null)
        {
            // Picks a press whose ray hits this item's collider; with none, nothing is tracked
            // this call.
            touch = TouchSystem.FilterTouch(MTouchState.Press, CheckTouch);
            if (touch == null)
            {
                return;
            }

            if (longPressing)
            {
                return;
            }

            // With more than one child under the parent, the child at index 1 is taken to be the
            // spawned play button: the press is passed to it as a release and dropped, so taps go
            // to that button instead of starting a drag.
            if (trans.parent.childCount > 1)
            {
                Debug.Log("Dddd");
                trans.parent.GetChild(1).GetComponent<PlayAdsButton>().OnRelease();
                touch = null;
                return;
            }

            // ad 이벤트 대기상태라면 터치되지 않음.
            if (!isPossible)
            {
                return;
            }
            dragState = DragState.LIMITED;
            // Claims the touch for this item and starts the 0.1 second hold check.
            touch.Used = true;
            touch.UserData = this;
            waitingForSound = true;
            firstTouchPos = touch.ScreenPositionAtDepthOnPlane(Singleton<BottomDecoSunbanJojulja>.Instance.TrayShelf.position.z - 2f, Singleton<SunbanCamera>.Instance.Cam);
            StartCoroutine("LongTouch");
        }
        // 업됐으면 터치 지우기.
        else if (touch.State == MTouchState.Release)
        {
            // On release a food is spawned at the item's current world position whether or not the
            // drag reached FULL, then set to layer 13 with collisions on and a
            // DecoColliderDetection added; the item then springs back home.
            Vector3 pos = transform.position;
            EumsikGakChae gakChae = Singleton<EumsikJojulja>.Instance.CreateFoodInstance(spawnBluePrint);
            gakChae.Sliced = true;
            MTouch t = null;
            Singleton<EumsikJojulja>.Instance.CreateFood(gakChae, t, pos, Quaternion.Euler(Onrotation), true);
            gakChae.Object.gameObject.layer = 13;
            gakChae.Object.GetComponent<Rigidbody>().detectCollisions = true;
            gakChae.Object.gameObject.AddComponent<DecoColliderDetection>();
            touch = null;
            lastP = Vector3.zero;
            StopLongPress();
        }
    }

    /// <summary>
    /// Stops the pending hold check so a quick tap cannot turn into FULL after release.
    /// </summary>
    void StopLongPress()
    {
        StopCoroutine("LongTouch");
        longPressing = false;
    }

    /// <summary>
    /// 업데이트 타겟 위치, 회전 구하기
    /// </summary>
    void Update()
    {
        if (Singleton<GiguJojulja>.Instance == null)
        {
            return;
        }

        float trayItemDownScale = Singleton<GiguJojulja>.Instance.TrayItemDownScale;
        // 상자밖의 스케일 구하기.
        targetAttachScale = new Vector3(orgScale.x * targetScale, orgScale.y * targetScale, orgScale.z * targetScale);

        Quaternion targetRot = trans.localRotation;
        // Each lerp starts from the current scale, so the easing carries on across frames.
        attachScale = trans.localScale;
        // At 60 fps this is 0.5, so each frame covers half the remaining distance; below 30 fps it
        // passes 1 and Lerp and Slerp clamp it, snapping to the target.
        float lerpVar = Time.deltaTime * 30f;

        // if there is touch
        if (touch != null)
        {
            Vector3 targetP = trans.position;

            // 플레이어의 터치상태.
            switch (dragState)
            {
                // 토핑상자를 터치/드래그하여 재료위로 올려놔 사용가능하게 하도록 허가되기 전의 상태.
                case DragState.LIMITED:
                    // Item stays put until LongTouch switches the state to FULL.
                    break;

                //고명 자유드래깅 상태.

                case DragState.FULL:
                    {
                        RaycastHit hit;
                        
                        // A miss on the tray collider means the finger is outside the tray: the
                        // tray closes if still open, the back button shows, and the item eases
                        // toward the drop plane at reduced size and Onrotation.
                        if (!Singleton<BottomDecoSunbanJojulja>.Instance.TrayCollider.Raycast(touch.ToRay(), out hit, 1000f))
                        {
                            if (!Singleton<BottomDecoSunbanJojulja>.Instance.IsClosed)
                            {
                                Singleton<BottomDecoSunbanJojulja>.Instance.CloseP();
                                Singleton<GuiJojulja>.Instance.ShowBackBtn();
                            }

                            upsideDownRot = Quaternion.identity * Quaternion.Euler(Onrotation);
                            Vector3 targetPos;
                            if (Singleton<GiguJojulja>.Instance.TrayParallel)
                            {
                                targetPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0));
                            }
                            else
                            {
                                targetPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<BottomDecoSunbanJojulja>.Instance.depthLen + 0.5f + Singleton<GiguJojulja>.Instance.TrayItemDepthOffset, Singleton<SunbanCamera>.Instance.getCam());
                            }

                            targetPos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position + new Vector3(0, Singleton<GiguJojulja>.Instance.TrayItemParallelOffsetY, 0));

                            targetP = Vector3.Lerp(targetP, targetPos, lerpVar);
                            curRot = Quaternion.Slerp(curRot, upsideDownRot, lerpVar);
                            attachScale = Vector3.Lerp(attachScale, targetAttachScale, lerpVar);
                        }
                        else
                        {
                            // Inside the tray the item follows the finger on a camera plane at
                            // depthLen + 0.3 and eases back to its resting rotation and full size.
                            Vector3 targetPos = touch.ScreenPositionAtDepthOnCameraPlane(Singleton<BottomDecoSunbanJojulja>.Instance.depthLen + 0.3f, Singleton<SunbanCamera>.Instance.getCam());

                            targetP = Vector3.Lerp(targetP, targetPos, lerpVar);

                            curRot = Quaternion.Slerp(curRot, orgRot, lerpVar);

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
            // With no touch the item returns to orgPos at deltaTime × 12.5 per frame, about 0.21
            // at 60 fps, slower than the 0.5 used while dragging.
            Vector3 targetLp = Vector3.Lerp(trans.localPosition, orgPos, Time.deltaTime * 12.5f);
            curRot = Quaternion.Slerp(curRot, orgRot, Time.deltaTime * 12.5f);
            attachScale = Vector3.Lerp(attachScale, orgScale, lerpVar);
            trans.localPosition = targetLp;
            lastP = Vector3.zero;
        }

        // Rotation and scale are written every frame in both branches, so they keep easing after
        // release.
        trans.localRotation = curRot;
        trans.localScale = attachScale;
    }

    /// <summary>
    /// Runs once per press: after 0.1 s, if the tracked touch is still in Hold, dragging becomes
    /// FULL; a release before then leaves it LIMITED.
    /// </summary>
    IEnumerator LongTouch()
    {
        yield return new WaitForSeconds(0.1f);
        if(touch != null)
        {
            if (touch.State == MTouchState.Hold)
            {
                // Event Free Drop.
                dragState = DragState.FULL;
            }
        }
        yield return null;
    }
    #endregion
}
