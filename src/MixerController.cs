/*
 * Runs a mixer machine in a Unity scene. The spawn events from EumsikJojulja record liquid and can
 * instances and turn on a flashing alert. A press on the button starts a mix only when the table
 * or liquid group holds food and the bowl sits in the mixer; otherwise the button just bounces
 * back. Update animates the shake, blade spin, button, lid, camera offset and loop sound every
 * frame, and ends a mix after two seconds. The finish step copies textures and cook values into
 * the bowl instance and destroys the food it consumed. MmouseTouch turns the mouse buttons into
 * Press, Hold and Release touches for TouchSystem.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MixerController : Singleton<MixerController>
{
    public enum State
    {
        Default = 0,
        PreMixing = 1,
        Mixing = 2,
        EmptyMixing = 3,
        ClosingLid = 4,
    }

    public float ShakeFrequency = 0.02f;
    public float ShakeRotationAmount = 1.5f;
    /// <summary>
    /// Rotation the machine eases toward every frame. It gets a new random offset each Mixing frame
    /// and is reset to the original rotation in Default.
    /// </summary>
    private Quaternion tragetShakeRotation = Quaternion.identity;

    private Quaternion originalMachineRotation;

    public MixerBowlController mxBowl;
    public GameObject geoPoom;
    public GameObject button;
    public GameObject top;

    public Collider ButtonCollider;

    [HideInInspector] public State state;
    private MTouch touch;
    /// <summary>
    /// X position the button slides toward. It is pressed in to 0.013 on a touch and restored to
    /// buttonOriginX when a mix or empty press ends.
    /// </summary>
    private float buttonTargetX;
    private float buttonOriginX;

    private float lastShakeTime;

    private float mixingTime;
    private float rotatingVal;

    /// <summary>
    /// Current camera offsets ease toward their targets at rate 7. The targets depend only on
    /// whether the bowl is in the mixer.
    /// </summary>
    private float cameraOffset = 0;
    private float cameraTargetOffset = 0;

    private float cameraYOffset = 0;
    private float cameraTargetYOffset = 0;

    /// <summary>
    /// Lid angle around z: topRot is the animated value, targetTopRot the goal, and topRotOrigin
    /// the open angle read in Start. A target of 0 closes the lid.
    /// </summary>
    private float topRot = 0;
    private float targetTopRot = 0;
    private float topRotOrigin = 0;


    private EumsikJojulja EumsikJojulja;

    public BowlMixture Bw;

    /// <summary>
    /// Liquid and can instances collected from spawn events for the current mix. Duplicates are
    /// rejected, and both lists are cleared when a mix finishes.
    /// </summary>
    public List<LiquidFoodInstance> bowlLqdGrp;
    public List<EumsikGakChae> bowlCanGrp;

    public Color curColor;
    public bool liquidFilling = false;

    public Texture emptyTex;
    public Texture mainTex;

    public SpriteRenderer alertRender;
    /// <summary>
    /// While true, Update flashes alertRender; only MixerEmpty turns it off.
    /// </summary>
    public bool alertOn;

    /// <summary>
    /// Seconds accumulated while the alert flashes; reset to 0 when it is off.
    /// </summary>
    private float stackVal;

    /// <summary>
    /// Sound loop handle passed back into PlayLoop each frame so the same loop keeps being updated.
    /// </summary>
    public SoriJeryo jewsergiIng;

    void Start()
    {
        // The lid's starting z angle becomes both the current value and the open position that
        // OnBowlInTable and OnMixFinished return to.
        topRot = top.transform.localRotation.eulerAngles.z;
        targetTopRot = topRot;
        topRotOrigin = topRot;

        bowlLqdGrp = new List<LiquidFoodInstance>();
        bowlCanGrp = new List<EumsikGakChae>();

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);

        originalMachineRotation = transform.localRotation;

        buttonTargetX = button.transform.localPosition.x;
        buttonOriginX = buttonTargetX;

        // A value of -1 means no automatic import. Otherwise tray food is spawned now and placed
        // by SpawnFoodCo at the end of the frame.
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }

        // Resets the shared mixture material: main texture, secondary empty texture and a blend of
        // 0.
        Singleton<EumsikJojulja>.Instance.MixtureMaterial.SetTexture("_MainTex", mainTex);
        Singleton<EumsikJojulja>.Instance.MixtureMaterial.SetTexture("_SecTex", emptyTex);
        Singleton<EumsikJojulja>.Instance.MixtureMaterial.SetFloat("_Blend", 0);

        EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        EumsikJojulja.OnFoodGameObjectSpawned += this.OnFoodGameObjectSpawned;
        EumsikJojulja.OnLiquidObjectSpawned += this.OnLiquidObjectSpawned;

        EumsikJojulja.OnPackObjectSpawned += this.OnPackGameObjectSpawned;
        EumsikJojulja.OnCanObjectSpawned += this.OnCanGameObjectSpawned;
    }


    /// <summary>
    /// Plain food only raises the alert and gets a TuigimgiEumsik component. Unlike liquids and
    /// cans, it is not added to either bowl list.
    /// </summary>
    void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
        alertOn = true;
        fgo.gameObject.AddComponent<TuigimgiEumsik>();
    }

    void OnCanGameObjectSpawned(CanFoodGameObject fgo)
    {
        alertOn = true;
        if (!bowlCanGrp.Contains(fgo.Instance))
        {
            Debug.Log(fgo.Instance);
            bowlCanGrp.Add(fgo.Instance);
        }
    }

    void OnPackGameObjectSpawned(PackedFoodGameObject fgo)
    {
        alertOn = true;
    }

    void OnLiquidObjectSpawned(LiquidFoodGameObject fgo)
    {
        alertOn = true;
        if (!bowlLqdGrp.Contains(fgo.Instance))
        {
            bowlLqdGrp.Add(fgo.Instance);
        }
    }

    /// <summary>
    /// Only one button touch is tracked at a time. It is picked up on its Press frame if the ray
    /// hits ButtonCollider, then marked Used and cleared again within the same call.
    /// </summary>
    void OnTouch(List<MTouch> touches)
    {
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, ButtonTouchFilter);
            if (touch != null)
            {
                touch.Used = true;
                // Presses while the machine is not in Default are swallowed, so a running mix
                // can't be restarted.
                if (state != State.Default)
                {
                    touch = null;
                    return;
                }

                Debug.Log(Singleton<EumsikJojulja>.Instance.tableFood.Count + " " + bowlLqdGrp.Count + " " + mxBowl.isInMixer);

                // A mix needs both something to mix (table food or collected liquid) and the bowl
                // in the mixer. Otherwise MixerEmpty only animates the button.
                if ((Singleton<EumsikJojulja>.Instance.tableFood.Count > 0
                    || bowlLqdGrp.Count > 0) && mxBowl.isInMixer)
                {
                    touch = null;
                    Singleton<GiguJojulja>.Instance.isBackAllowed = false;
                    StartCoroutine(MixerStart());
                    buttonTargetX = 0.013f;
                }
                else
                {
                    touch = null;
                    buttonTargetX = 0.013f;
                    StartCoroutine("MixerEmpty");

                }
            }
        }
    }

    public void OnBowlInMixer()
    {
        targetTopRot = 0;
    }

    public void OnBowlInTable()
    {
        targetTopRot = topRotOrigin;
    }

    /// <summary>
    /// Ends a mix and leaves the machine ready for the next press. Flour and texture state are
    /// written to the bowl instance before the table and liquid food is destroyed, because both
    /// steps read those lists.
    /// </summary>
    void OnMixFinished(EumsikMulchae fgo = null, bool animate = true)
    {
        state = State.Default;
        buttonTargetX = buttonOriginX;
        rotatingVal = 0;
        Bw.StopFilling();
        targetTopRot = topRotOrigin;

        CalculateFlourMixture();
        CopyTexture(mxBowl.Instance);

        StartCoroutine(MixerEnd());

        // The mixed bowl instance is added to tableLiquidFood at most once, even across repeated
        // mixes.
        if (!Singleton<EumsikJojulja>.Instance.tableLiquidFood.Contains(mxBowl.Instance))
            Singleton<EumsikJojulja>.Instance.tableLiquidFood.Add(mxBowl.Instance);

        // Walking from the end keeps indices valid if the destroy or clear calls remove the entry
        // from tableFood.
        for (int i = Singleton<EumsikJojulja>.Instance.tableFood.Count - 1; i >= 0; i--)
        {
            // Destroy all instances and game objects for food in the table
            // because they are now added to the bowl
            EumsikGakChae foodInstance = Singleton<EumsikJojulja>.Instance.tableFood[i];
            if (foodInstance.Object != null)
            {
                Singleton<EumsikJojulja>.Instance.DestroyFoodGameObject(foodInstance.Object);
            }
            else
            {
                Singleton<EumsikJojulja>.Instance.ClearFoodInstance(foodInstance);
            }
        }

        for (int i = bowlLqdGrp.Count - 1; i >= 0; i--)
        {
            LiquidFoodInstance lqdFoodInstance = bowlLqdGrp[i];
            if (lqdFoodInstance.Object != null)
            {
                Singleton<EumsikJojulja>.Instance.DestroyLiquidFoodGameObject(lqdFoodInstance.Object);
            }
            else
            {
                Singleton<EumsikJojulja>.Instance.ClearLiquidInstance(lqdFoodInstance);
            }
        }

        bowlLqdGrp.Clear();
        bowlCanGrp.Clear();
    }

    void OnDestroy()
    {
        Debug.Log("OnDestroy!!");
        if (EumsikJojulja != null)
        {
            EumsikJojulja.OnFoodGameObjectSpawned -= this.OnFoodGameObjectSpawned;
            EumsikJojulja.OnLiquidObjectSpawned -= this.OnLiquidObjectSpawned;
        }

        // Remove touch delegate
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    /// <summary>
    /// Copies the three added-texture slots from Bw's renderer material into the bowl instance's
    /// front material, so the bowl keeps the can textures set by AddTexture.
    /// </summary>
    void CopyTexture(LiquidFoodInstance fdInst)
    {
        Material tempMat = Bw.GetComponent<Renderer>().material;
        Material mat = fdInst.frontMaterial;
        Texture AddTex = tempMat.GetTexture("_AddTex");
        Texture AddTex2 = tempMat.GetTexture("_AddTex2");
        Texture AddTex3 = tempMat.GetTexture("_AddTex3");

        fdInst.frontMaterial.SetTexture("_AddTex", AddTex);
        fdInst.frontMaterial.SetTexture("_AddTex2", AddTex2);
        fdInst.frontMaterial.SetTexture("_AddTex3", AddTex3);
    }

    /// <summary>
    /// Merges every table food and every collected liquid into fdInst, then divides each colour and
    /// taste value by the contributor count. For example, 2 table foods and 1 liquid divide every
    /// field by 3. With nothing to merge it returns before dividing.
    /// </summary>
    void CopyFoodCookValue(LiquidFoodInstance fdInst)
    {
        Debug.Log("copyFoodCook!");
        float num = Singleton<EumsikJojulja>.Instance.tableFood.Count + bowlLqdGrp.Count;
        if (num == 0) return;

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
        {
            foreach (EumsikGakChae inst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                fdInst.AddCookingStateFromFoodinst(inst);
            }
        }

        if (bowlLqdGrp.Count != 0)
        {
            foreach (LiquidFoodInstance instLqd in bowlLqdGrp)
            {
                fdInst.AddCookingStateFromLqdFoodinst(instLqd);
            }
        }

        fdInst.LiquidColor /= num;
        fdInst.LiquidBoiledColor /= num;
        fdInst.LiquidFryedColor /= num;
        fdInst.LiquidBakedColor /= num;
        fdInst.LiquidDeepFryedColor /= num;

        fdInst.foodEvalVal /= num;
        fdInst.Salty /= num;
        fdInst.Peppery /= num;
        fdInst.Hot /= num;
        fdInst.Sour /= num;
        fdInst.Soy /= num;
        fdInst.Ketchup /= num;
        fdInst.Dressing /= num;
        fdInst.Fryed /= num;
        fdInst.Boiled /= num;
        fdInst.Baked /= num;
        fdInst.DeepFryed /= num;
    }

    void Update()
    {

        if (alertOn)
        {
            // The alpha follows sin(t*6) clamped to 0..1, so the alert is visible for about half
            // of each cycle of roughly 1.05 seconds.
            stackVal += Time.deltaTime;
            float flashVal = Mathf.Clamp01(Mathf.Sin(stackVal * 6));
            alertRender.color = new Color(1, 1, 1, flashVal);
        }
        else
        {
            stackVal = 0;
            alertRender.color = new Color(1, 1, 1, 0);
        }
            

        Vector3 buttonPos = button.transform.localPosition;



        switch (state)
        {
            // Outside a mix the timer is held at 0 and the shake target returns to the original
            // rotation, so the machine settles.
            case State.Default:
                mixingTime = 0;
                tragetShakeRotation = originalMachineRotation;
                break;

            case State.Mixing:

                curColor = CalculateColor();
                Singleton<BowlMixture>.Instance.UpdateColor(curColor);

                // A fresh random target each frame, eased at rate 15 below, produces the jitter.
                ShakeTransform(originalMachineRotation, ref tragetShakeRotation);

                // Rotate poom
                geoPoom.transform.localRotation = Quaternion.Euler(0, rotatingVal, 0);
                mxBowl.mixture.transform.localRotation = Quaternion.Euler(0, rotatingVal, 0);
                mxBowl.mixtureHolder.transform.localRotation = Quaternion.Euler(0, rotatingVal, 0);

                // Blades spin at 200 degrees per second. Because the mix ends once mixingTime
                // exceeds 2 seconds, one mix turns them a little over 400 degrees.
                rotatingVal += Time.deltaTime * 200;
                mixingTime += Time.deltaTime;

                if (mixingTime > 2) {
                    OnMixFinished(animate: true);
                }
                break;
            
        }
        // The loop stays registered every frame but is only audible, at 0.6, while Mixing.
        float volume = state == State.Mixing ? 1f : 0f;
        jewsergiIng = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.JewsergiLoop, jewsergiIng, volume * 0.6f, 1);

        // Shift machine randomly
        transform.localRotation = Quaternion.Lerp(transform.localRotation, tragetShakeRotation, Time.deltaTime * 15);

        // Move the button towards its target position
        buttonPos.x = Mathf.Lerp(buttonPos.x, buttonTargetX, Time.deltaTime * 30);
        button.transform.localPosition = buttonPos;

        // Move the lid to target position
        topRot = Mathf.Lerp(topRot, targetTopRot, Time.deltaTime * 10);
        // The lid is driven only by targetTopRot, which OnBowlInMixer, OnBowlInTable and
        // OnMixFinished set.
        top.transform.localRotation = Quaternion.Euler(0, 0, topRot);

        if(mxBowl.isInMixer) {
            if(Singleton<GameCamera>.Instance != null) {
                // With the bowl in the mixer the camera shifts by the tray offset scale and down
                // by 1. Each falls back to 0 when GiguJojulja is absent.
                cameraTargetOffset = Singleton<GiguJojulja>.Instance != null ? Singleton<GiguJojulja>.Instance.trayCamLeftOffsetScale : 0;
                cameraTargetYOffset = Singleton<GiguJojulja>.Instance != null ? - 1 : 0;
            }
        } else {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = 0;
                cameraTargetYOffset = 0;
            }
        }
            
        
        cameraYOffset = Mathf.Lerp(cameraYOffset, cameraTargetYOffset, Time.deltaTime * 7);
        cameraOffset = Mathf.Lerp(cameraOffset, cameraTargetOffset, Time.deltaTime * 7);
        Singleton<GameCamera>.Instance.MoveX(cameraOffset);
        Singleton<GameCamera>.Instance.MoveY(cameraYOffset);
    }

    bool ButtonTouchFilter(MTouch MTouch)
    {
        RaycastHit info;
        // Accepts a touch only if its screen ray hits the button collider within 1000 units.
        return ButtonCollider.Raycast(MTouch.ToRay(), out info, 1000f);
    }

    /// <summary>
    /// Randomly adds a shake to the specified transform
    /// </summary>
    private void ShakeTransform(Quaternion originalRotation, ref Quaternion targetShakeRotation, bool calculateShakeTime = false)
    {
        // Each axis gets an independent offset in the range given by GetShakeRange, applied on top
        // of the original rotation.
        targetShakeRotation = originalRotation * Quaternion.Euler(GetShakeRange(), GetShakeRange(), GetShakeRange());
        if (!calculateShakeTime) return;

        lastShakeTime = Time.time + ShakeFrequency;

    }

    /// <summary>
    /// Returns a random shake value based on Shake Rotation Amount
    /// </summary>
    private float GetShakeRange() {
        // With the default ShakeRotationAmount of 1.5, this returns a value from -1.5 to 1.5
        // degrees.
        return Random.Range(-ShakeRotationAmount, ShakeRotationAmount);
    }

    /// <summary>
    /// Averages the colours of all table food and collected liquids, starting from transparent
    /// black. For example, (1,0,0,1) and (0,0,1,1) give (0.5,0,0.5,1). It is called each Mixing
    /// frame, which MixerStart enters only when at least one contributor exists.
    /// </summary>
    public Color CalculateColor()
    {
        Color color = Color.black;
        color.a = 0;

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
        {
            foreach (EumsikGakChae inst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                color += inst.GetLiquidColor();
            }
        }

        if (bowlLqdGrp.Count != 0)
        {
            foreach (LiquidFoodInstance i in bowlLqdGrp)
            {
                color += i.GetColor();
            }
        }

        color /= Singleton<EumsikJojulja>.Instance.tableFood.Count + bowlLqdGrp.Count;
        return color;
    }

    /// <summary>
    /// Returns whether any table food is a pack. When none is, it also marks the bowl instance as
    /// not mixed and isZup. It runs both when a mix starts (through AddTexture) and when it
    /// finishes.
    /// </summary>
    public bool CalculateFlourMixture()
    {
        int num = 0;

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
        {
            foreach (EumsikGakChae inst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                if (inst.OriginBlueprint.isPack)
                {
                    num++;
                }
            }
        }

        if (num == 0)
        {
            mxBowl.Instance.isMixed = false;
            mxBowl.Instance.isZup = true;
        }

        return num > 0;
    }

    /// <summary>
    /// Rebuilds Bw's material: the main texture, or the empty texture when no pack food is present,
    /// plus up to three can textures. These come from the first three entries of bowlCanGrp, so
    /// extra cans are ignored and missing slots stay empty.
    /// </summary>
    public void AddTexture()
    {
        Material mat = Bw.GetComponent<Renderer>().material;

        mat.SetTexture("_MainTex", mainTex);
        mat.SetTexture("_AddTex", emptyTex);
        mat.SetTexture("_AddTex2", emptyTex);
        mat.SetTexture("_AddTex3", emptyTex);

        if (!CalculateFlourMixture())
        {
            Debug.Log("dddempty");
            mat.SetTexture("_MainTex", emptyTex);
        }

        if (bowlCanGrp.Count > 0)
        {
            mat.SetTexture("_AddTex", bowlCanGrp[0].OriginBlueprint.AddedTexture);
        }
        if (bowlCanGrp.Count > 1)
        {
            mat.SetTexture("_AddTex2", bowlCanGrp[1].OriginBlueprint.AddedTexture);
        }
        if (bowlCanGrp.Count > 2)
        {
            mat.SetTexture("_AddTex3", bowlCanGrp[2].OriginBlueprint.AddedTexture);
        }
    }

    /// <summary>
    /// Applies textures and cook values, then finishes at once, without the two-second Mixing
    /// phase.
    /// </summary>
    public void CalculateMixture()
    {
        AddTexture();

        if ((Singleton<EumsikJojulja>.Instance.tableFood.Count > 0
        || bowlLqdGrp.Count > 0))
        {
            if (mxBowl.isInMixer)
            {
                CopyFoodCookValue(mxBowl.Instance);
            }
        }

        OnMixFinished();
    }

    /// <summary>
    /// After 0.2 seconds the button returns and the alert stops, without changing state.
    /// </summary>
    IEnumerator MixerEmpty()
    {
        yield return new WaitForSeconds(0.2f);
        buttonTargetX = buttonOriginX;
        alertOn = false;
        yield return null;
    }

    /// <summary>
    /// Textures and cook values are applied up front. Setting state to Mixing then hands control to
    /// Update, which finishes the mix after two seconds.
    /// </summary>
    IEnumerator MixerStart()
    {
        Bw.StartFilling();

        AddTexture();

        if ( (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0
        || bowlLqdGrp.Count > 0))
        {
            if (mxBowl.isInMixer)
            {
                CopyFoodCookValue(mxBowl.Instance);
            }
        }
        
        state = State.Mixing;

        yield return null;
    }

    /// <summary>
    /// The bowl becomes draggable again 0.2 seconds after a mix ends.
    /// </summary>
    IEnumerator MixerEnd()
    {
        yield return new WaitForSeconds(0.2f);
        mxBowl.enableDrag = true;
        yield return null;
    }

    IEnumerator SpawnFoodCo()
    {
        // Waits until the end of the frame after SpawnTrayFood ran in Start before touching the
        // spawned objects.
        yield return new WaitForEndOfFrame();

        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
        {
            foreach (EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                // Pack and can foods get their blueprint texture and are moved to the spawn
                // position. Cans are also added to bowlCanGrp so AddTexture can use them.
                if (curInst.OriginBlueprint.isPack)
                {
                    curInst.packedObject.GetComponent<Renderer>().material.SetTexture("_MainTex", (Texture)curInst.OriginBlueprint.Texture.GetTexture());
                    curInst.packedObject.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                    curInst.packedObject.drag.ReleaseTouch(false);
                }
                else if (curInst.OriginBlueprint.isCan)
                {
                    if (!bowlCanGrp.Contains(curInst))
                    {
                        bowlCanGrp.Add(curInst);
                    }
                    curInst.canObject.GetComponent<Renderer>().material.SetTexture("_MainTex", (Texture)curInst.OriginBlueprint.Texture.GetTexture());
                    curInst.canObject.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                    curInst.canObject.drag.ReleaseTouch(false);
                }
                else
                {
                    curInst.Object.drag.ReleaseTouch(false);
                    curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                }
            }
        }
    }



}

/// <summary>
/// Feeds mouse input to TouchSystem as MTouch objects: the left button drives mouseTouch1 and the
/// right button drives mouseTouch2.
/// </summary>
public class MmouseTouch : TouchSystem.TouchProxy
{
    private MTouch mouseTouch1, mouseTouch2, mouseTouch3, holdTouch;
    private Vector3 holdPos;

    private TouchSystem st;

    public MmouseTouch()
    {
        this.st = Singleton<TouchSystem>.Instance;
        mouseTouch1 = new MTouch();
        mouseTouch2 = new MTouch();
        mouseTouch3 = new MTouch();
        holdTouch = new MTouch();
    }

    /// <summary>
    /// Both buttons are processed every frame; the result is true if either touch changed and was
    /// submitted.
    /// </summary>
    public bool Update()
    {
        bool anyChange = false;

        anyChange = processTouch(ref mouseTouch1, Input.GetMouseButton(0), Input.mousePosition);

        if (processTouch(ref mouseTouch2, Input.GetMouseButton(1), Input.mousePosition)) {
            anyChange = true;
        }
            


        return anyChange;
    }

    /// <summary>
    /// Advances one touch through Release to Press to Hold to Release. Press lasts a single frame,
    /// since a button still held on the next frame becomes Hold. The touch is submitted only when
    /// its state or position changed, so a still hold or a repeated Release sends nothing.
    /// </summary>
    private bool processTouch(ref MTouch mouseTouch, bool isDown, Vector2 pos)
    {
        MTouchState previousState = mouseTouch.State;
        Vector2 previousPos = mouseTouch.Position;

        // Update state base on the current state
        switch (mouseTouch.State)
        {
            case MTouchState.Press:
                mouseTouch.State = isDown ? MTouchState.Hold : MTouchState.Release;
                break;
            case MTouchState.Hold:
                mouseTouch.State = isDown ? MTouchState.Hold : MTouchState.Release;
                break;
            case MTouchState.Release:
                mouseTouch.State = isDown ? MTouchState.Press : MTouchState.Release;

                // A new press clears UserData and Used so earlier consumers don't carry over to
                // it.
                if (mouseTouch.State == MTouchState.Press)
                {
                    mouseTouch.UserData = null;
                    mouseTouch.Used = false;
                }

                break;
        }

        if (isDown)
        {
            if (mouseTouch.State == MTouchState.Press)
            {
                // The start and current positions are clamped to the screen, so a drag outside the
                // window stops at the edge.
                mouseTouch.StartPosition.x = Mathf.Clamp(pos.x, 0, Screen.width);
                mouseTouch.StartPosition.y = Mathf.Clamp(pos.y, 0, Screen.height);
            }

            mouseTouch.Position.x = Mathf.Clamp(pos.x, 0, Screen.width);
            mouseTouch.Position.y = Mathf.Clamp(pos.y, 0, Screen.height);

            mouseTouch.FramesDown++;
        }
        else
        {
            mouseTouch.FramesDown = 0;
        }
        // Delta is zero on Press so a new touch doesn't jump from the previous touch's last
        // position.
        mouseTouch.DeltaPosition = mouseTouch.State == MTouchState.Press ? Vector2.zero : mouseTouch.Position - previousPos;




        if (previousState != mouseTouch.State || previousPos != mouseTouch.Position)
        {
            st.SubmitTouch(mouseTouch);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Forces the touches to Release without submitting them. A button that is still held then
    /// registers as a new Press on the next Update.
    /// </summary>
    public void ReleaseAllTouches()
    {
        mouseTouch1.State = MTouchState.Release;
        mouseTouch2.State = MTouchState.Release;
		mouseTouch3.State = MTouchState.Release;		
    }
}
