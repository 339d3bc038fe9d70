/*
 * Runs the batter station as a singleton. OnTouch tracks a press on the lever collider, and Update
 * turns the drag length into the lever angle. When the lever is pulled down, Update starts a mix
 * if batter is filled, or an empty turn otherwise, and it steps the Default/Mixing state. A mix
 * spins for just over one second, then ZubEnd spawns a filled Tul at the finish point. The
 * controller also eases the upper group between its starting angle and -180 when Tul asks. On an
 * automatic food import it moves the first table liquid to the spawn point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TulController : Singleton<TulController> {
    public enum State { Default, PreMixing, Mixing, EmptyMixing, ClosingLid }

    private Quaternion originalMachineRotation;

    public GameObject TulItemHolder;
    private int curIdx;
    private int maxIdx;

    public float moveDist;
    private Vector3 originHolderPos;
    private Vector3 targetHolderPos;
    private Vector3 HolderPos;

    private Tul currentTul;

    public ZubGiMixture zubGiMixture;

    public GameObject Button;
    public GameObject zubGiRotation;
    public Collider ButtonCollider;

    [HideInInspector]
    public State state;
    private MTouch touch;
    private float zubTime;
    private float rotatingVal;

    private float lastShakeTime;

    private float buttonTargetX;
    private float buttonOriginX;
    
    public float ShakeFrequency = 0.02f;
    public float ShakeRotationAmount = 1.5f;
    private Quaternion tragetShakeRotation = Quaternion.identity;

    public GameObject tulFinishPos;
    private float cameraOffset;
    private float cameraTargetOffset;

    public bool tulfillfinished = false;

    public GameObject tulObj;

    Vector2 firstPrePos;
    private float JjikgaeStickRot;
    private float JjikgaeStickTargetRot;
    private Quaternion JjikgaeStickOriginRot;

    private float touchDeltaDist;

    Vector2 prePos;

    public bool isRotaing;

    #region 업그룹
    public GameObject tulUpGroup;
    private float originUpGroupRotY;
    private float curUpGroupRotY;
    private float targetUpGroupRotY;
    #endregion

    void Start() {
        Singleton<BottomSunbanJojulja>.Instance.SetItems(0);

        maxIdx = TulItemHolder.transform.childCount + 1;
        originHolderPos = TulItemHolder.transform.localPosition;
        targetHolderPos = originHolderPos;
        HolderPos = originHolderPos;

        buttonTargetX = Button.transform.localPosition.x;
        buttonOriginX = buttonTargetX;
        
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);

        JjikgaeStickOriginRot = Button.transform.localRotation;
        JjikgaeStickRot = Button.transform.localRotation.eulerAngles.x;
        // -20 degrees is the lever's rest angle, and it eases back there whenever no touch is
        // held.
        JjikgaeStickTargetRot = -20f;

        // The upper group's starting Y angle in degrees.
        originUpGroupRotY = tulUpGroup.transform.localEulerAngles.y;
        targetUpGroupRotY = originUpGroupRotY;
        curUpGroupRotY = originUpGroupRotY;


        // A value other than -1 spawns a tray food now. At the end of the frame it places the
        // first table liquid at the spawn point.
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1) {
            Debug.Log("autpspawn!!!!" + Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count);
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }
    }

    private void OnTouch(List<MTouch> touches) {
        if (touch == null) {
            // Only a press whose ray hits the lever collider is claimed. Its position becomes the
            // origin for measuring drag distance.
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter, false);
            if(touch != null) {
                touch.Used = true;

                firstPrePos = touch.Position;
            }
        } else if (touch.State == MTouchState.Release) {
            touch = null;
        }
    }

    private void Update() {
        
        if(touch == null) {
            // Easing at 5×deltaTime moves about 8% of the remaining angle per frame at 60 fps.
            JjikgaeStickRot = Mathf.Lerp(JjikgaeStickRot, JjikgaeStickTargetRot, Time.deltaTime * 5f);
        } else if (touch.State == MTouchState.Hold) {
            touchDeltaDist = (touch.Position - firstPrePos).magnitude;

            var tempDirection = (touch.Position - prePos).normalized;

            // A drag distance from the first press of 0 to 500 sets the lever from its rest angle
            // of -20 up to 52 degrees. While the touch is held, the lever follows the finger
            // directly with no easing.
            var targetVal = MathHelperDonut.Remap(touchDeltaDist, 0f, 500f, -20f, 52f);
            JjikgaeStickRot = targetVal;

            // isRotaing is true while this frame's movement goes downward on screen, meaning its Y
            // is negative.
            if(tempDirection.y < 0) {
                isRotaing = true;
            } else {
                isRotaing = false;
            }

            
            prePos = touch.Position;
        }

        // Only the z angle is driven; x and y keep the lever's original values.
        Button.transform.localRotation = Quaternion.Euler(JjikgaeStickOriginRot.eulerAngles.x, JjikgaeStickOriginRot.eulerAngles.y, JjikgaeStickRot);

        // This runs every frame while the lever's z angle is from 0 up to 34 degrees; the resting
        // -20 degrees reads as 340 and does not count. Each such frame starts another coroutine.
        if (Button.transform.localRotation.eulerAngles.z < 34) {
            if(zubGiMixture.IsFilled()) {
                Singleton<GiguJojulja>.Instance.isBackAllowed = false;
                StartCoroutine(ZubStart());
            } else {
                StartCoroutine("ZubEmpty");
            }
        }

        switch (state) {
            case State.Default:
                zubTime = 0f;
                tragetShakeRotation = originalMachineRotation;

                break;

            case State.Mixing:
                
                
                // A new random shake target is drawn on every frame while mixing.
                ShakeTransform(originalMachineRotation, ref tragetShakeRotation);

                zubGiRotation.transform.localRotation = Quaternion.Euler(0, rotatingVal, 0);
                // The drum turns 200 degrees per second. A mix that ends after just over 1 second
                // therefore turns it a little more than 200 degrees.
                rotatingVal += Time.deltaTime * 200;
                zubTime += Time.deltaTime;

                if (zubTime > 1f)
                    OnMixFinished(null, true);
                break;
        }

        curUpGroupRotY = Mathf.Lerp(curUpGroupRotY, targetUpGroupRotY, Time.deltaTime * 3f);
        // The upper group eases toward its target Y angle at 3×deltaTime and keeps its current X
        // and Z angles.
        tulUpGroup.transform.localRotation = Quaternion.Euler(tulUpGroup.transform.localRotation.eulerAngles.x, curUpGroupRotY, tulUpGroup.transform.localRotation.eulerAngles.z);
    }

    public void SetUpGrpOn() {
        targetUpGroupRotY = originUpGroupRotY;
    }

    public void SetUpGrpOff() {
        // -180 degrees swings the upper group away. SetUpGrpOn restores the angle read in Start.
        targetUpGroupRotY = -180;
    }

    private void OnMixFinished(EumsikMulchae fgo = null, bool animate = true) {
        // Returning to Default lets the next lever pull start a new mix through ZubStart.
        state = State.Default;

        buttonTargetX = buttonOriginX;
        rotatingVal = 0f;

        CalculateInst();

        StartCoroutine(ZubEnd());
    }

    void OnDestroy() {
        Debug.Log("destroy");
        if (Singleton<TouchSystem>.Instance != null) {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
        
    }

    public void SetCurrentTul(Tul tul) {
        currentTul = tul;
    }

    public Tul GetCurrentTul() {
        return currentTul;
    }

    private bool ButtonTouchFilter(MTouch MTouch) {
        RaycastHit hitInfo;
        return ButtonCollider.Raycast(MTouch.ToRay(), out hitInfo, 1000);
    }


    private void ShakeTransform(Quaternion originalRotation, ref Quaternion targetShakeRotation, bool calculateShakeTime = false) {
        // Each axis gets its own random angle within ±ShakeRotationAmount. With the default of
        // 1.5, the offset is at most 1.5 degrees per axis.
        targetShakeRotation = originalRotation * Quaternion.Euler(GetShakeRange(), GetShakeRange(), GetShakeRange());

        // Mixing calls this with the default false, so lastShakeTime is set only by callers that
        // pass true.
        if (!calculateShakeTime)
            return;

        lastShakeTime = Time.time + ShakeFrequency;
    }

    private float GetShakeRange() {
        return Random.Range(-ShakeRotationAmount, ShakeRotationAmount);
    }

    private void CalculateInst() {
    }

    IEnumerator ZubEmpty() {
        var i = 0f;
        // With a rate of 1/0.15, i reaches 1 after about 0.15 s, which is around 10 frames at 60
        // fps.
        var rate = 1 / 0.15f;
        while (i < 1f) {
            i += Time.deltaTime * rate;
            // Each frame aims 30 degrees past the current Y angle and moves fraction i of the way
            // there. The turns add up, so the total turn depends on frame rate.
            var targetRot = Quaternion.Lerp(zubGiRotation.transform.localRotation, Quaternion.Euler(new Vector3(0, zubGiRotation.transform.localRotation.eulerAngles.y + 30, 0)), i);
            zubGiRotation.transform.localRotation = targetRot;
            yield return 0;
        }

        yield return new WaitForSeconds(0.2f);

        buttonTargetX = buttonOriginX;

        yield return null;
    }

    public IEnumerator ZubStart() {
        // Update starts this on every frame the lever is down; only a start from rest mixes.
        if (state != State.Default)
            yield break;
        state = State.Mixing;
        zubTime = 0f;
        yield return null;
    }

    private IEnumerator ZubEnd() {
        // The mixed portion of batter comes out as a filled mould at the finish point, and back is
        // allowed again.
        zubGiMixture.StartEmptyFilling();
        // The new Tul is created at the finish point's position and rotation. It becomes the
        // current tul before FillFinished, which flags the fill as done and swings the upper group
        // off.
        SetCurrentTul((Instantiate(tulObj, tulFinishPos.transform.position, tulFinishPos.transform.rotation) as GameObject).GetComponent<Tul>());
        currentTul.FillFinished();
        Singleton<GiguJojulja>.Instance.isBackAllowed = true;
        yield return null;
    }

    private IEnumerator SpawnFoodCo() {
        Debug.Log("spawn!!!!" + Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count);
        // Waiting until the frame's end lets Start and the tray spawn it called finish before the
        // table list is read.
        yield return new WaitForEndOfFrame();
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0) {
            Debug.Log("spawn!!!!");
            // Only the first table liquid is used. It is moved to the spawn point and released
            // without forgetting its touch.
            LiquidFoodInstance curLqdInst = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];
            curLqdInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            curLqdInst.Object.drag.ReleaseTouch(false);
        }
    }
}
