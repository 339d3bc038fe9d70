/*
 * Runs a fridge-style cooking station. A dragged lever or a close button shuts the door, then a
 * two-second timer drives a thermometer slide, a glass fade and a louder cooling loop. When the
 * timer ends, the first table food is flipped and given a MainTulShaker with two hidden hand
 * copies. OnTouch only records which touches hit the lever or close collider, and Update turns
 * that into the lever angle, the timer and the eased camera offsets. Open and Close only toggle
 * isClosed and play a sound. The coroutines that move the food share isAnimationRunning, so a
 * second movement skips its motion.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class RefrigerController : Singleton<RefrigerController> {
    public GameObject joyStick;
    public GameObject joyStickHeader;
    /// <summary>
    /// Lever pitch in degrees, applied on the x axis: -70 is the rest angle it eases back to, and
    /// values near 0 mean fully pulled.
    /// </summary>
    float JoyStickRot;
    float JoyStickTargetRot;
    Quaternion JoyStickOriginRot;

    float joyStickLen = 25f;
    public Collider JoyStickCollider;
    public Collider CloseCollider;
    float touchDeltaDist;
    MTouch joystickTouch;
    MTouch closeTouch;
    Vector2 firstPrePos;
    Vector2 prePos;
    public bool isRotaing;
    /// <summary>
    /// Re-arm flag for the lever: a pull past -10 that fires Close sets it, and only dropping below
    /// -50 clears it, so one pull closes once.
    /// </summary>
    bool isRotGeoMoved;
    public bool isClosed;
    /// <summary>
    /// Seconds spent closed in the current cycle; divided by CookingDuration it gives the 0..1
    /// progress.
    /// </summary>
    float CookingTime;
    float CookingDuration = 2f;
    public bool isCookFinished;
    /// <summary>
    /// The targets jump between values, while the eased values approach them each frame and are
    /// what GameCamera receives.
    /// </summary>
    float cameraTargetOffset, cameraOffset;
    float cameraTargetOffsetZ, cameraOffsetZ;
    /// <summary>
    /// Shared by MoveAnimationCo and EmitFinished; while set, the other coroutine skips its
    /// movement loop.
    /// </summary>
    bool isAnimationRunning;


    //Thermometer
    public GameObject theroeometer;
    /// <summary>
    /// Thermometer local x: the origin is read in Start and restored by Open, the target follows
    /// cooking progress, and the current value eases toward the target.
    /// </summary>
    float originPosX;
    float targetPosX;
    float curPosX;
    public SoriJeryo coolingAudio;
    EumsikJojulja EumsikJojulja;
    MainTulShaker mt;
    public GameObject leftHand, rightHand;
    /// <summary>
    /// Hands from the latest SpawnFoodCo pass; MoveAnimationCo gives them to the MainTulShaker it
    /// adds.
    /// </summary>
    GameObject curLeftHand, curRightHand;
    public GameObject refrigerGlass;

    void Start () {
        // Registers OnTouch in the TOOL layer and subscribes to food spawns; OnDestroy undoes
        // both.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
        JoyStickOriginRot = joyStick.transform.localRotation;
        // JoyStickRot starts at 0, which is above -10, so starting disarmed stops Close firing on
        // the first frame before the lever has eased down past -50.
        isRotGeoMoved = true;

        originPosX = targetPosX = curPosX = theroeometer.transform.localPosition.x;

        // A value other than -1 spawns that tray food at startup, then places it on the spawn
        // point with hands, just as a spawned isChocoTul food is placed.
        if(Singleton<GiguLoader>.Instance.autoFoodImport != -1) {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }
    }

    /// <summary>
    /// Only foods whose blueprint has isChocoTul start the placement coroutine; other foods stay
    /// where they spawned.
    /// </summary>
    void OnFoodGameObjectSpawned(EumsikMulchae fgo) {
        if (fgo.Instance.OriginBlueprint.isChocoTul) {
            StartCoroutine(SpawnFoodCo());

        }
    }

    void OnTouch(List<MTouch> touches) {
        // A new lever touch is taken only from presses whose ray hits JoyStickCollider; a press
        // already marked Used is ignored.
        if (joystickTouch == null) {
            joystickTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, JoyStickTouchFilter);

            if (joystickTouch != null) {
                if (joystickTouch.Used) {
                    joystickTouch = null;
                    return;
                }
                // The press position is the origin for the drag distance that Update measures.
                firstPrePos = joystickTouch.Position;
            }
        }
        else {
            // While the lever touch is still down the method returns here, so the close button is
            // not checked in that call; on release the touch is cleared and Update eases the lever
            // back to -70.
            if (joystickTouch.State != MTouchState.Release) {
                return;
            }
            joystickTouch = null;
        }

        // A press on CloseCollider starts Close only when the door is not already closed; the
        // touch is kept until release, so holding it does not retrigger.
        if (closeTouch == null) {
            closeTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, CloseTouchFilter);

            if (closeTouch != null) {
                if (!isClosed) {
                    
                    StartCoroutine(Close());
                }
            }
        }
        else {
            if (closeTouch.State == MTouchState.Release) {
                closeTouch = null;
            }
        }
    }

    /// <summary>
    /// Undoes Start's registrations and sets both camera offsets and the cooling loop volume back
    /// to 0.
    /// </summary>
    void OnDestroy() {
        Debug.Log("destroy");
        if (Singleton<TouchSystem>.Instance != null) {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }

        EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;

        Singleton<GameCamera>.Instance.MoveZ(0f);
        Singleton<GameCamera>.Instance.MoveY3(0f);

        if(coolingAudio != null) {
            coolingAudio.Source.volume = 0f;
        }

    }

    /// <summary>
    /// Collider.Raycast tests the touch ray against this one collider only, up to 1000 units, so
    /// other geometry in front does not block the hit.
    /// </summary>
    bool JoyStickTouchFilter(MTouch MTouch) {
        RaycastHit hit;
        return JoyStickCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    bool CloseTouchFilter(MTouch MTouch) {
        RaycastHit hit;
        return CloseCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hit, 1000f);
    }

    // Update is called once per frame
    void Update() {
        bool isClose = true;
        // Each frame covers deltaTime*5 of the remaining gap, about 8% per frame at 60 fps, so the
        // thermometer glides to its target.
        curPosX = Mathf.Lerp(curPosX, targetPosX, Time.deltaTime * 5f);
        theroeometer.transform.localPosition = new Vector3(curPosX, theroeometer.transform.localPosition.y, theroeometer.transform.localPosition.z);

        #region joystick
        if (joystickTouch == null) {
            JoyStickRot = Mathf.Lerp(JoyStickRot, -70f, Time.deltaTime * 5f);
        }
        else {

            // Only held touches move the lever; in the Press frame the angle keeps its last value.
            if (joystickTouch.State == MTouchState.Hold) {

                Vector2 pos = Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);
               

                // Positive when the finger has moved down since the press; the absolute value is
                // used below, so dragging up pulls the lever too.
                touchDeltaDist = firstPrePos.y - joystickTouch.Position.y;


                Vector2 dir = (joystickTouch.Position - prePos).normalized;

                // The drag distance is remapped from 0..Screen.height/3 onto -70..0 and written
                // directly; for example, on a 1080-pixel-high screen a 360-pixel drag is the top
                // of the input range, paired with 0, fully pulled.
                float x = MathHelperDonut.Remap(Mathf.Abs(touchDeltaDist), 0f, Screen.height / 3f, -70f, 0f);
                JoyStickRot = x;
                

                // True while the finger moved down on screen since the last held frame; moving up
                // or staying still, where the normalized zero vector has y 0, gives false.
                if (dir.y < 0) {
                    isRotaing = true;

                }
                else {
                    isRotaing = false;

                }


                prePos = joystickTouch.Position;
            }
        }
        #endregion




        #region rot check
        if (JoyStickRot > 0) JoyStickRot = -1f;
        // Rising above -10 while armed fires Close once and disarms; only falling below -50
        // re-arms, so a lever held near the top does not keep calling Close.
        if (JoyStickRot > -10 && !isRotGeoMoved) {
            isRotGeoMoved = true;
            StartCoroutine(Close());
        }
        if (JoyStickRot < -50) isRotGeoMoved = false;
        #endregion


        // While closed, the lever is pinned at 0 and the timer runs; at 1 s of the 2 s duration
        // the progress is 0.5, so the glass alpha is 0.5 and the same 0.5 drives the thermometer
        // remap.
        if (isClosed) {
            JoyStickRot = 0f;
            CookingTime += Time.deltaTime;



            targetPosX = MathHelperDonut.Remap01(CookingTime / CookingDuration, 0.003685993f, -0.00371f);

            refrigerGlass.GetComponent<MeshRenderer>().material.color = new Color(1f, 1f, 1f, CookingTime/CookingDuration);

            // CookFinised reopens the door and clears the timer, so this branch fires once per
            // closed cycle.
            if (CookingTime > CookingDuration) {

                CookFinised();

            }
        }

        // Only the x angle is driven; y and z keep the lever's original local rotation.
        joyStick.transform.localRotation = Quaternion.Euler(JoyStickRot, JoyStickOriginRot.eulerAngles.y, JoyStickOriginRot.eulerAngles.z);


        // The returned source replaces coolingAudio so the same loop is reused next frame; isClose
        // is always true, so the volume is 0.2 while closed and 0.02 while open.
        coolingAudio = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.refriCooling, coolingAudio, 
            0.02f * (isClosed == isClose ? 10 : 1), 1f);

        // After a finish, the camera targets come from GiguJojulja's scales, or 0 if it is absent;
        // otherwise both targets go back to 0.
        if (isCookFinished) {
            if (Singleton<GameCamera>.Instance != null) {

                cameraTargetOffset = Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.CamDownOffsetScale : 0f;
                cameraTargetOffsetZ = Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.CamZOffsetScale : 0f;

            }
        }
        else {

            if (Singleton<GameCamera>.Instance != null) {
                cameraTargetOffset = 0f;
                cameraTargetOffsetZ = 0f;
            }
        }

        // Both offsets ease at rate 7 and are pushed to GameCamera every frame, so a jump in the
        // targets becomes a glide.
        cameraOffset = Mathf.Lerp(cameraOffset, cameraTargetOffset, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveY3(cameraOffset);

        cameraOffsetZ = Mathf.Lerp(cameraOffsetZ, cameraTargetOffsetZ, Time.deltaTime * 7f);
        Singleton<GameCamera>.Instance.MoveZ(cameraOffsetZ);
    }

    /// <summary>
    /// Starting Open runs it up to its yield at once, clearing isClosed before the timer reset and
    /// the flip of the first table food start.
    /// </summary>
    void CookFinised() {
        StartCoroutine("Open");
        CookingTime = 0f;
        isCookFinished = true;
        StartCoroutine(CookFinishedCo());
    }
    
    public void SetTulEmitFinished() {

        StartCoroutine("EmitFinished");
    }

    IEnumerator Open() {
        isClosed = false;
        // Returning the target to the Start position lets Update slide the thermometer back.
        targetPosX = originPosX;

        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FridgeOpen, 1f, -1f);
        yield return null;
    }

    IEnumerator Close() {
        // The door only counts as closed with food on the table; the sound plays either way, so a
        // press with no food makes a sound but starts no timer.
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0) {
            isClosed = true;

        }

        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.FridgeOpen, 1f, -1f);

        yield return null;

    }

    IEnumerator CookFinishedCo() {
        // Works on the first table food; its two components are disabled and its body made
        // kinematic without collisions, so physics does not fight the scripted move.
        Transform curTul = Singleton<EumsikJojulja>.Instance.tableFood[0].Object.transform;
        curTul.GetComponent<EumsikMulchae>().enabled = false;
        curTul.GetComponent<EumsikKkulGi>().enabled = false;

        curTul.GetComponent<Rigidbody>().isKinematic = true;
        curTul.GetComponent<Rigidbody>().detectCollisions = false;

        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.refriFinished, 1f, -1f);

        yield return new WaitForSeconds(0.1f);

        // The target is 0.04 units above the current local position; MoveAnimationCo applies the
        // half turn itself, frame by frame.
        Vector3 tgVec = curTul.localPosition + new Vector3(0f, 0.04f, 0f);
        Vector3 tgEuler = curTul.eulerAngles + 180 * new Vector3(1f, 0f, 0f);

        StartCoroutine(MoveAnimationCo(curTul, 1f, tgVec, tgEuler));
        yield return null;
    }

    /// <summary>
    /// Each step lerps from the current position toward tgVec by the growing fraction i, so the
    /// motion eases out and lands on tgVec when i reaches 1; the per-frame x rotation adds up to
    /// about 180 degrees over time seconds. If another animation holds the flag, the move is
    /// skipped but the shaker is still added.
    /// </summary>
    IEnumerator MoveAnimationCo(Transform tg, float time, Vector3 tgVec, Vector3 tgEuler) {
        if (!isAnimationRunning) {
            isAnimationRunning = true;
            float i = 0;
            float rate = (1f / time);
            while (i < 1f) {
                i += Time.deltaTime * rate;
                Vector3 target = Vector3.Lerp(tg.localPosition, tgVec, i);
                tg.localPosition = target;
                tg.transform.Rotate(new Vector3(180f * (Time.deltaTime * rate), 0, 0));
                yield return 0;
            }
            isAnimationRunning = false;
        }

        // The shaker gets the hands from the latest SpawnFoodCo pass, or null if that coroutine
        // has not run.
        mt = tg.gameObject.AddComponent<MainTulShaker>();
        mt.leftHand = curLeftHand;
        mt.rightHand = curRightHand;
        
        yield return 0;
    }

    /// <summary>
    /// Disables the shaker and FSBodyComponent, slides the first table food toward a fixed local
    /// point over about one second, then destroys it through EumsikJojulja; if another animation is
    /// running, the slide is skipped and it is destroyed at once.
    /// </summary>
    public IEnumerator EmitFinished() {
        Transform curTul = Singleton<EumsikJojulja>.Instance.tableFood[0].Object.transform;
        curTul.GetComponent<MainTulShaker>().enabled = false;
        curTul.GetComponent<FSBodyComponent>().enabled = false;
        if (!isAnimationRunning) {
            isAnimationRunning = true;
            float i = 0;
            float rate = (1f / 1f);
            while (i < 1f) {
                i += Time.deltaTime * rate;
                Vector3 target = Vector3.Lerp(curTul.localPosition, new Vector3(-10f, 0.4f, -5f), i);
                curTul.localPosition = target;
                yield return 0;
            }
            isAnimationRunning = false;
        }

        Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(curTul.GetComponent<EumsikMulchae>());

        yield return 0;
    }

    IEnumerator SpawnFoodCo() {

        // Waiting for the end of the frame makes the placement run after that frame's other
        // updates.
        yield return new WaitForEndOfFrame();

        if(Singleton<EumsikJojulja>.Instance.tableFood.Count > 0) {
            // Each table food is released from its drag, moved and parented to the spawn point,
            // and given hand copies as children at fixed local poses with hidden renderers; after
            // the loop the two fields hold the last food's hands.
            foreach (EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood) {
                curInst.Object.drag.ReleaseTouch();
                curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                curInst.Object.trans.SetParent (Singleton<GiguJojulja>.Instance.spawnPos);

                GameObject leftHand = Instantiate(this.leftHand, Vector3.zero, Quaternion.identity, curInst.Object.trans) as GameObject;
                GameObject rightHand = Instantiate(this.rightHand, Vector3.zero, Quaternion.identity, curInst.Object.trans) as GameObject;

                leftHand.transform.localPosition = new Vector3(0.0151f, -0.00074f, -0.01961f);
                leftHand.transform.localRotation = Quaternion.Euler(new Vector3(-105.422f, 7.012f, 8.066986f));
                leftHand.transform.localScale = new Vector3(1.194142f, 1.194142f, 1.194142f);
                leftHand.transform.GetComponent<MeshRenderer>().enabled = false;
                curLeftHand = leftHand;

                rightHand.transform.localPosition = new Vector3(0.0135f, -0.00055f, 0.02162f);
                rightHand.transform.localRotation = Quaternion.Euler(new Vector3(94.013f, 60.76099f, 84.641f));
                rightHand.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
                rightHand.transform.GetComponent<MeshRenderer>().enabled = false;
                curRightHand = rightHand;
            }
           
            
        }
    }
}
