/*
 * Runs a mixing machine tool: a press on the button closes the lid, then a timed mixing phase
 * shakes two transforms, streams liquid into a cup and hands the blended result to the cup before
 * everything is destroyed and the lid reopens. The `state` field drives `Update`, which sets
 * per-state targets and then eases the button, the shake parts and a collider bone toward them
 * every frame. `Start` subscribes to the food and liquid spawn events of `EumsikJojulja` and
 * `OnDestroy` detaches them. Each spawn disables the button for one second through `DelayLimitCo`.
 * When `GiguLoader` gives an `autoFoodImport` value other than -1, tray food is spawned one second
 * after start and moved to the spawn position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JewsergiJojulja : Singleton<JewsergiJojulja> {
    /// <summary>
    /// Local z the button eases toward in `Update`; 0.08065915 is the resting value set in `Start`,
    /// `OnMixFinished` and `JewsergiCloseEmpty`, and 0.075 is the pressed value set in `OnTouch`.
    /// </summary>
    private float buttonTargetZ;
    public float StartMixingDelay;
    private float preparingTime;

    public Transform MixLimit;
    public Transform JuiceMachineShakePart;
    public Transform JuiceMachineTopShakePart;
    public Transform ButtonTransform;
    public Collider ButtonCollider;
    public Animation LidAnimator;
    public float ShakeFrequency = 0.02f;
    public float ShakeRotationAmount = 1.5f;
    private float lastShakeTime;
    /// <summary>
    /// Rotation targets for the two shake parts; `Default` resets them to the recorded originals,
    /// while `Mixing` picks a new random offset every frame.
    /// </summary>
    private Quaternion tragetShakeRotation = Quaternion.identity;
    private Quaternion targetTopShakeRotation = Quaternion.identity;

    private Quaternion originalTopRotation;
    /// <summary>
    /// Press currently held on the button, or null; while it is set, `OnTouch` ignores new presses
    /// until this one is released.
    /// </summary>
    private MTouch touch;
    private Vector3 originalMixLimitPosition;
    [HideInInspector]
    public State state;
    private float[] originalJuiceColliderAngle;
    private Vector2[] originalJuiceColliderPosition;
    private Quaternion originalJuiceMachineRotation;

    private const float BUTTON_START_Z = 0.0f;
    private const float BUTTON_PUSHED_Z = -0.9f;

    private float colliderRotationValue = 0.1f;
    private List<EumsikGakChae> toolFood;

    private const string LID_OPEN_ANIMATION = "LidOpenAnimation";
    private const string LID_CLOSE_ANIMATION = "LidCloseAnimation";
    private float timeSinceLastSpawn = 5f;
    public float FailSafeTime;
    private int foodPieceIndex;
    private float mixingTime;

    public Transform colTransform;
    public float targetColY;
    public LiquidStream liquidStream;
    public CupWater cW;
    public float SmallStreamArea = 5f;

    private EumsikJojulja EumsikJojulja;
    public JewsergiCup jsCup;
    /// <summary>
    /// Read by `JewsergiWater.Update` to choose the target it eases its slosh amplitude toward.
    /// </summary>
    public bool liquidFilling;

    /// <summary>
    /// Liquid instances reported by spawn events, each kept once; they are averaged with
    /// `tableFood` for color and cooking values, then destroyed and cleared when mixing ends.
    /// </summary>
    public List<LiquidFoodInstance> jewsergiLqdGrp;

    public ParticleSystem ShakeParticle;
    public Color curColor;
    public SoriJeryo jewsergiIng;

    public enum State {
        Default,
        PreMixing,
        Mixing,
        EmptyMixing,
        ClosingLid
    }

    /// <summary>
    /// False during the one-second window after a spawn; a press with contents in that window
    /// starts nothing.
    /// </summary>
    public bool limitButton = true;

    /// <summary>
    /// Records the original positions and rotations before any shaking, so that `Default` can
    /// restore them later.
    /// </summary>
    void Start() {
        jewsergiLqdGrp = new List<LiquidFoodInstance>();
        ShakeParticle.Stop();
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.JuicerOpenLid, 0.8f, -1);
        AnimationState openState = LidAnimator.GetComponent<Animation>()["JewsergiOpen"];
        LidAnimator.Play("JewsergiOpen");
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
        originalMixLimitPosition = MixLimit.position;
        originalJuiceMachineRotation = JuiceMachineShakePart.localRotation;
        originalTopRotation = JuiceMachineTopShakePart.localRotation;
        buttonTargetZ = 0.08065915f;
        targetColY = 0;
        // The cached reference is what `OnDestroy` uses to detach these two handlers.
        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        EumsikJojulja.OnFoodGameObjectSpawned += OnFoodGameObjectSpawned;
        EumsikJojulja.OnLiquidObjectSpawned += OnLiquidObjectSpawned;

        StartCoroutine(DelaySpawnFoodCo());
        Singleton<GiguJojulja>.Instance.isBackAllowed = true;
    }



    private void OnDestroy() {
        if (EumsikJojulja != null) {
            EumsikJojulja.OnFoodGameObjectSpawned -= OnFoodGameObjectSpawned;
            EumsikJojulja.OnLiquidObjectSpawned -= OnLiquidObjectSpawned;
        }

        if (Singleton<TouchSystem>.Instance != null) {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    /// <summary>
    /// Any spawn, food or liquid, blocks the button for one second.
    /// </summary>
    private void OnFoodGameObjectSpawned(EumsikMulchae fgo) {
        StartCoroutine(DelayLimitCo());
    }

    private void OnLiquidObjectSpawned(LiquidFoodGameObject fgo) {
        StartCoroutine(DelayLimitCo());
        // The `Contains` check stops one instance from being counted twice in the averages.
        if (!jewsergiLqdGrp.Contains(fgo.Instance)) {
            jewsergiLqdGrp.Add(fgo.Instance);
        }
    }

    /// <summary>
    /// With no held touch, takes a press whose ray hits `ButtonCollider` and marks it used. In
    /// `Default` with food or liquid present and the cup inside the machine, it starts
    /// `JewsergiClose` only when `limitButton` is true. If the machine is empty or the cup is
    /// absent, it only dips the button briefly. While a touch is held, it clears it only on
    /// release.
    /// </summary>
    private void OnTouch(List<MTouch> touches) {
        if (touch == null) {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter);
            if (touch != null) {
                touch.Used = true;

                // The touch stays stored here, so later calls wait for its release before
                // accepting a new press.
                if (state != State.Default) {
                    return;
                }
                if ((Singleton<EumsikJojulja>.Instance.tableFood.Count > 0 || jewsergiLqdGrp.Count > 0) && jsCup.isInJewSergi) {
                    // If `limitButton` is false, `touch` is kept, so the user must release and
                    // press again after the block ends.
                    if (limitButton) {
                        touch = null;
                        Singleton<GiguJojulja>.Instance.isBackAllowed = false;
                        StartCoroutine(JewsergiClose());
                        buttonTargetZ = 0.075f;
                    }
                } else {
                    touch = null;
                    buttonTargetZ = 0.075f;
                    StartCoroutine("JewsergiCloseEmpty");
                }
            }
        } else {
            if (touch.State != MTouchState.Release) {
                return;
            }
            touch = null;
        }
    }

    /// <summary>
    /// Sets per-state targets first, then eases all the animated parts toward them, so the
    /// `Default` reset also glides back smoothly.
    /// </summary>
    void Update() {
        Vector3 localPosition = ButtonTransform.localPosition;
        Vector3 colBone = colTransform.localPosition;
        switch (state) {
            case State.Default:
                mixingTime = 0;
                tragetShakeRotation = originalJuiceMachineRotation;
                targetTopShakeRotation = originalTopRotation;
                break;
            case State.Mixing:
                Singleton<GiguJojulja>.Instance.isBackAllowed = false;
                curColor = CalculateColor();
                Singleton<CupWater>.Instance.UpdateColor(curColor);
                ShakeTransform(originalJuiceMachineRotation, out tragetShakeRotation, false);
                ShakeTransform(originalTopRotation, out targetTopShakeRotation, true);
                // Lowers the collider bone target by 0.001 per frame until it is no longer above
                // -0.1, about 100 frames from 0.
                if (targetColY > -0.1f) {
                    targetColY -= 0.001f;
                }
                mixingTime += Time.deltaTime;
                // Mixing lasts just over two seconds of accumulated frame time; `OnMixFinished`
                // sets `Default`, so this fires once.
                if (mixingTime > 2) {
                    OnMixFinished(null, true);
                }
                break;
            case State.EmptyMixing:
                break;
        }

        // The loop plays at volume 0.6 only while mixing and at 0 otherwise; the handle in
        // `jewsergiIng` is passed back each frame so the same loop is reused.
        float toggle;
        if (state == State.Mixing) {
            toggle = 1;
        } else {
            toggle = 0;
        }
        
        jewsergiIng = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.JewsergiLoop, jewsergiIng, 0.6f * toggle, 1);

        // The factor `deltaTime * 15` moves about a quarter of the remaining way per frame at 60
        // fps.
        JuiceMachineShakePart.transform.localRotation = Quaternion.Lerp(JuiceMachineShakePart.transform.localRotation, tragetShakeRotation,
            Time.deltaTime * 15);
        JuiceMachineTopShakePart.transform.localRotation = Quaternion.Lerp(JuiceMachineTopShakePart.transform.localRotation, targetTopShakeRotation,
            Time.deltaTime * 15);
        // At 60 fps, `deltaTime * 30` covers about half the remaining distance per frame.
        localPosition.z = Mathf.Lerp(localPosition.z, buttonTargetZ, Time.deltaTime * 30f);
        ButtonTransform.localPosition = localPosition;

        colBone.y = Mathf.Lerp(colBone.y, targetColY, Time.deltaTime * 30f);
        colTransform.localPosition = colBone;
    }

    /// <summary>
    /// Sums the colors of every table food and liquid, starting from black with zero alpha, and
    /// divides by their count. For example, red (1,0,0,1) and blue (0,0,1,1) give (0.5,0,0.5,1).
    /// </summary>
    public Color CalculateColor() {
        Color total = Color.black;
        total.a = 0;
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0) {
            foreach (EumsikGakChae food in Singleton<EumsikJojulja>.Instance.tableFood) {
                total += food.GetLiquidColor();
            }
        }

        if (jewsergiLqdGrp.Count != 0) {
            foreach (LiquidFoodInstance food in jewsergiLqdGrp) {
                total += food.GetColor();
            }
        }

        total = total / (Singleton<EumsikJojulja>.Instance.tableFood.Count + jewsergiLqdGrp.Count);
        return total;
    }

    /// <summary>
    /// Undoes the mixing setup: reopens the lid, returns to `Default`, stops the stream, cup
    /// filling and particles, resets the bone and button targets, then destroys all the mixed
    /// contents.
    /// </summary>
    void OnMixFinished(EumsikMulchae fgo = null, bool animate = true) {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.JuicerOpenLid, 0.8f, -1);
        Singleton<GiguJojulja>.Instance.isBackAllowed = true;
        LidAnimator.Play("JewsergiOpen");
        state = State.Default;
        liquidStream.endStream();
        cW.StopFilling();
        ShakeParticle.Stop();
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.JewsergiOff, 0.4f);

        // Only the first liquid's water child is stopped, matching `JewsergiClose`, which starts
        // only that one.
        if (jewsergiLqdGrp.Count != 0 && jewsergiLqdGrp[0] != null) {
            jewsergiLqdGrp[0].Object.GetComponentInChildren<JewsergiWater>().StopFilling();
        }
        targetColY = 0;
        buttonTargetZ = 0.08065915f;
        // Both loops run from the last index down, so the index stays valid if a destroy call
        // removes the entry from its list.
        for (int i = Singleton<EumsikJojulja>.Instance.tableFood.Count - 1; i >= 0 ; i--) {
            EumsikGakChae food = Singleton<EumsikJojulja>.Instance.tableFood[i];
            Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(food.Object);
        }
        for (int i = jewsergiLqdGrp.Count - 1; i >= 0; i--) {
            LiquidFoodInstance food = jewsergiLqdGrp[i];
            Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(food.Object);
        }
        jewsergiLqdGrp.Clear();
    }

    /// <summary>
    /// Sets `PreMixing` and releases any drag held on the active food.
    /// </summary>
    IEnumerator PrepareForMixing() {
        state = State.PreMixing;

        foreach (EumsikGakChae food in Singleton<EumsikJojulja>.Instance.GetActiveFood()) {
            food.Object.drag.ReleaseTouch(false);
        }

        yield return null;
    }

    /// <summary>
    /// Takes the four x-y corners of `rootAABB` (z = 0), converts each to world space and keeps the
    /// greatest y. It returns the world-space center with y replaced by that height.
    /// </summary>
    private static Vector3 GetHighestPoint(EumsikGakChae EumsikGakChae) {
        Bounds rootAABB = EumsikGakChae.rootAABB;
        Vector3 bottomLeft = rootAABB.min;
        Vector3 topRight = rootAABB.max;
        Vector3 boundPoint = new Vector3(bottomLeft.x, topRight.y);
        Vector3 boundPoint2 = new Vector3(topRight.x, topRight.y);
        Vector3 boundPoint3 = new Vector3(bottomLeft.x, bottomLeft.y);
        Vector3 boundPoint4 = new Vector3(topRight.x, bottomLeft.y);
        float highestY = Mathf.Max(ConvertToWorldSpace(EumsikGakChae, boundPoint).y, ConvertToWorldSpace(EumsikGakChae, boundPoint2).y,
            ConvertToWorldSpace(EumsikGakChae, boundPoint3).y, ConvertToWorldSpace(EumsikGakChae, boundPoint4).y);
        Vector3 center = EumsikGakChae.Object.GetCenter();
        Vector3 result = ConvertToWorldSpace(EumsikGakChae, center);
        result.y = highestY;
        return result;
    }

    private static Vector3 ConvertToWorldSpace(EumsikGakChae EumsikGakChae, Vector3 point) {
        // `objectTransform` is applied to the point first, then the object's local-to-world
        // matrix.
        return (EumsikGakChae.Object.trans.localToWorldMatrix * EumsikGakChae.objectTransform).MultiplyPoint(point);
    }

    private bool ButtonTouchFilter(MTouch MTouch) {
        RaycastHit raycastHit;
        // Accepts a touch whose ray hits the button collider within 1000 units.
        return ButtonCollider.Raycast(MTouch.ToRay(), out raycastHit, 1000f);
    }

    /// <summary>
    /// Composes a random Euler offset after the original rotation. With `ShakeRotationAmount` 1.5,
    /// each axis gets a value in [-1.5, 1.5] degrees. `lastShakeTime` is only set when
    /// `calculateShakeTime` is true.
    /// </summary>
    private void ShakeTransform(Quaternion originalRotation, out Quaternion targetShakeRotation, bool calculateShakeTime = false) {
        targetShakeRotation = originalRotation * Quaternion.Euler(GetShakeRange(), GetShakeRange(), GetShakeRange());
        if (!calculateShakeTime) {
            return;
        }
        lastShakeTime = Time.time + ShakeFrequency;
    }

    private float GetShakeRange() {
        return UnityEngine.Random.Range(-ShakeRotationAmount, ShakeRotationAmount);
    }

    /// <summary>
    /// Adds the cooking state of every table food and liquid into the cup instance, then divides
    /// each color, taste and cooking field by the item count. For example, a `Salty` total of 0.9
    /// over three items becomes 0.3. Nothing is touched when the count is zero.
    /// </summary>
    private void CopyFoodCookValue(LiquidFoodInstance fdInst) {
        // Stored as a float so that the divisions below are floating-point.
        float foodcnt = Singleton<EumsikJojulja>.Instance.tableFood.Count + jewsergiLqdGrp.Count;
        if (foodcnt == 0) {
            return;
        }
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0) {
            foreach (EumsikGakChae Instance in Singleton<EumsikJojulja>.Instance.tableFood) {
                fdInst.AddCookingStateFromFoodinst(Instance);
            }
        }

        if (jewsergiLqdGrp.Count != 0) {
            foreach (LiquidFoodInstance Instance in jewsergiLqdGrp) {
                fdInst.AddCookingStateFromLqdFoodinst(Instance);
            }
        }
        fdInst.LiquidColor = fdInst.LiquidColor / foodcnt;
        fdInst.LiquidBoiledColor = fdInst.LiquidBoiledColor / foodcnt;
        fdInst.LiquidFryedColor = fdInst.LiquidFryedColor / foodcnt;
        fdInst.LiquidBakedColor = fdInst.LiquidBakedColor / foodcnt;
        fdInst.LiquidDeepFryedColor = fdInst.LiquidDeepFryedColor / foodcnt;
        fdInst.foodEvalVal = fdInst.foodEvalVal / foodcnt;
        fdInst.Salty = fdInst.Salty / foodcnt;
        fdInst.Peppery = fdInst.Peppery / foodcnt;
        fdInst.Hot = fdInst.Hot / foodcnt;
        fdInst.Sour = fdInst.Sour / foodcnt;
        fdInst.Soy = fdInst.Soy / foodcnt;
        fdInst.Ketchup = fdInst.Ketchup / foodcnt;
        fdInst.Dressing = fdInst.Dressing / foodcnt;
        fdInst.Fryed = fdInst.Fryed / foodcnt;
        fdInst.Boiled = fdInst.Boiled / foodcnt;
        fdInst.Baked = fdInst.Baked / foodcnt;
        fdInst.DeepFryed = fdInst.DeepFryed / foodcnt;
    }

    /// <summary>
    /// `ClosingLid` blocks presses while the close clip plays; the wait uses the clip's own length.
    /// The cook values are copied into the cup here, before `OnMixFinished` destroys their sources.
    /// </summary>
    IEnumerator JewsergiClose() {
        state = State.ClosingLid;
        LidAnimator.CrossFade("JewsergiClose");
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.JuicerCloseLid, 0.8f, -1);
        yield return new WaitForSeconds(LidAnimator["JewsergiClose"].length);
        state = State.Mixing;
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.JewsergiOn, 0.6f, -1);
        ShakeParticle.Play();
        ShakeParticle.startColor = CalculateColor();
        liquidStream.startStream();
        cW.StartFilling();
        CopyFoodCookValue(jsCup.Instance);
        Singleton<GiguJojulja>.Instance.isBackAllowed = false;

        if (jewsergiLqdGrp.Count != 0 && jewsergiLqdGrp[0] != null) {
            jewsergiLqdGrp[0].Object.GetComponentInChildren<JewsergiWater>().StartFilling();
        }
        yield return null;
    }

    /// <summary>
    /// Only returns the dipped button to rest after 0.2 s; the lid is never closed.
    /// </summary>
    IEnumerator JewsergiCloseEmpty() {
        yield return new WaitForSeconds(0.2f);
        buttonTargetZ = 0.08065915f;
        yield return null;
    }

    /// <summary>
    /// The one-second delay runs before `autoFoodImport` is checked; -1 means nothing is spawned.
    /// </summary>
    IEnumerator DelaySpawnFoodCo() {
        yield return new WaitForSeconds(1f);
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1) {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }
        yield return null;
    }

    /// <summary>
    /// Waits for the end of the frame before reading the table lists. It moves every table food but
    /// only the first table liquid to `spawnPos`, releasing their drags.
    /// </summary>
    IEnumerator SpawnFoodCo() {
        yield return new WaitForEndOfFrame();
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0) {
            foreach (EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood) {
                curInst.Object.drag.ReleaseTouch(false);
                curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            }
        }
        if (Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0) {
            LiquidFoodInstance curLqdInst = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];
            curLqdInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            curLqdInst.Object.drag.ReleaseTouch(false);
        }
        StartCoroutine(DelayLimitCo());
        yield return null;
    }
    /// <summary>
    /// Holds the button disabled for one second.
    /// </summary>
    IEnumerator DelayLimitCo() {
        limitButton = false;
        yield return new WaitForSeconds(1f);
        limitButton = true;
    }
}
