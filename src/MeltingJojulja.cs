/*
 * Runs a singleton melting machine: a stick the player spins by dragging and a button that starts
 * melting. Chocolate and almond cans are collected from the spawn event and from SpawnFoodCo. A
 * button press in the Default state runs MeltingStart when chocolate cans are present, and
 * MeltingEmpty otherwise. MeltingStart averages the table food's cooking values into the mixer
 * bowl's liquid, copies the almond textures to it and sets the state to Melting. While in Melting,
 * Update applies the melting effect, updates the bowl color from the chocolate cans, and goes back
 * to Default once the bowl is more than 0.8 full. After that, OnMeltingFinished enables dragging
 * of the bowl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MeltingJojulja : Singleton<MeltingJojulja>
{
    [HideInInspector]
    public MeltingJojulja.State state;
    /// <summary>
    /// Seconds that ApplyCookiingEffect's rate is based on; the effect runs four times faster than
    /// this, so 3 gives about 0.75 s.
    /// </summary>
    public float CookingDuration = 3f;
    private GiguHyogwa CookingEffect = GiguHyogwa.MELTING;
    private EumsikJojulja EumsikJojulja;

    // 터치
    private MTouch touch;
    private MTouch buttonTouch;

    public UnityEngine.Collider stickCol;
    public UnityEngine.Collider buttonCol;

    // 막대단
    public GameObject Rotater;
    // 기존 터치 포지션
    private Vector2 prePos;

    // 회전하는 각도
    public float rotateVal = 0;
    //돌아가는지?
    public bool isRotaing;

    // 서브 거리
    private float subLen;

    // 벡터 각도
    private float dotVal;

    // 그릇
    public BowlMixture Bw;
    /// <summary>
    /// Placeholder for the bowl shader's added-texture slots that no almond can fills.
    /// </summary>
    public Texture emptyTex;
    public Texture mainTex;
    public MixerBowlController mxBowl;

    // 그릇 cangrp, 갈기통들
    public List<EumsikGakChae> bowlCanGrp;
    public List<EumsikGakChae> bowlAlmondCanGrp;
    public List<LiquidFoodInstance> bowlLqdGrp;

    // 냄비의 컬러
    public UnityEngine.Color curColor;

    // 버튼에 들어가는 것들
    private float buttonTargetY;
    private float buttonOriginY;
    public GameObject button;
    /// <summary>
    /// Drives the button's pressed dip in Update; set on press, cleared on release.
    /// </summary>
    private bool isButtonPshd = false;
    public GameObject gear;

    // 오디오
    public SoriJeryo meltingAudio;
    public SoriJeryo meltingMotorAudio;

    // food에 쓰이는 spawn point
    public Transform spawnHolder;

    // 상태
    public enum State
    {
        /// <summary>
        /// Only Default and Melting are set by this class; Update acts only on Melting.
        /// </summary>
        Default,
        PreMelting,
        Melting,
        EmptyMelting,
        ClosingLid
    }

    private void Start()
    {
        this.EumsikJojulja = Singleton<EumsikJojulja>.Instance;
        // 그릇 eumsik object들 등록
        this.bowlLqdGrp = new List<LiquidFoodInstance>();
        this.bowlCanGrp = new List<EumsikGakChae>();
        this.bowlAlmondCanGrp = new List<EumsikGakChae>();

        this.buttonTargetY = button.transform.localPosition.y;
        this.buttonOriginY = this.buttonTargetY;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
        Singleton<EumsikJojulja>.Instance.OnCanObjectSpawned += this.OnCanGameObjectSpawned;
        Singleton<EumsikJojulja>.Instance.OnFoodGameObjectSpawned += this.OnFoodGameObjectSpawned;

        // 재료 준비되어 있네요
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            // food가 갯수가 항상 1개라는 가정
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            // The food is spawned first and SpawnFoodCo waits until the end of the frame before
            // sorting it. An autoFoodImport of -1 means there is nothing to import.
            StartCoroutine(SpawnFoodCo());
        }
    }

    private void OnFoodGameObjectSpawned(EumsikMulchae fgo)
    {
    }
    private void OnCanGameObjectSpawned(CanFoodGameObject fgo)
    {
        // A can's instance is kept once in the chocolate group and once in the almond group,
        // depending on its blueprint flags.
        if (!this.bowlCanGrp.Contains(fgo.Instance) && fgo.Instance.OriginBlueprint.isChocoCan)
        {
            this.bowlCanGrp.Add(fgo.Instance);
        }
        if (!this.bowlAlmondCanGrp.Contains(fgo.Instance) && fgo.Instance.OriginBlueprint.isAlmondCan)
        {
            this.bowlAlmondCanGrp.Add(fgo.Instance);
        }
    }

    private void OnTouch(List<MTouch> touches)
    {
        if (this.touch == null)
        {
            // 스틱 잡으면
            this.touch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(this.StickTouchFilter), false);
        }
        else
        {
            // While the stick is held, nothing else is checked, so the button cannot be pressed
            // until the stick is released.
            if (this.touch.State != MTouchState.Release)
            {
                return;
            }
            this.isRotaing = false;
            this.subLen = 0;
            this.touch = null;
        }

        if (buttonTouch == null)
        {
            this.buttonTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, new TouchSystem.TouchCondition(this.ButtonTouchFilter), false);
            if (this.buttonTouch != null) 
            {
                // The button touch is marked used, and the press sinks the button even when the
                // machine is busy; the melting logic itself runs only in the Default state.
                this.buttonTouch.Used = true;
                isButtonPshd = true;
                if (this.state != State.Default) return;
               
                // 버튼 클릭하면 갈아주세요
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.DeepFryerButtonClick, 1f, -1f);
                // Melting needs at least one chocolate can; back navigation is blocked from this
                // point.
                if (bowlCanGrp.Count > 0)
                {
                    Debug.Log(bowlCanGrp.Count);
                    Singleton<GiguJojulja>.Instance.isBackAllowed = false;
                    StartCoroutine(MeltingStart());
                }
                else
                {
                    StartCoroutine("MeltingEmpty");
                }

                
            }

        }
        else if (this.buttonTouch.State == MTouchState.Release)
        {
            isButtonPshd = false;
            this.buttonTouch = null;
        }
    }

    // 갈면서 서서히 재료가 가진 속성을 뽑아냄
    protected void ApplyCookiingEffect()
    {
        // Each frame's share of the effect. For example, with a 60 fps frame and a duration of 3,
        // pnt is about 0.0056 and 0.022 is applied.
        float pnt = Time.deltaTime / this.CookingDuration;
        // Walks backwards and skips null entries.
        for (int i = this.EumsikJojulja.tableFood.Count; i > 0; i--)
        {
            EumsikGakChae comp = this.EumsikJojulja.tableFood[i - 1];
            if (comp == null)
            {
                continue;
            }
            // Only foods carrying a MeltingEumsik component are affected.
            if (comp.Object.trans.GetComponent<MeltingEumsik>() != null)
            {
                comp.RootApplyToolEffect(pnt * 4f, this.CookingEffect);
            }
        }
    }

    private void Update()
    {
        bool isMelting = this.state == State.Melting;
        // The melting loop plays at 0.2 while melting and 0.02 otherwise; the motor loop plays at
        // 0.5 only while the stick turns.
        meltingAudio = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.DeepFryingLoop, this.meltingAudio, 0.02f * (isMelting ? 10.0f : 1.0f), 1.0f);

        bool isRotating = this.isRotaing;
        meltingMotorAudio = Singleton<SoriJojulja>.Instance.PlayLoop(Singleton<AlvafenSoriJungsim>.Instance.DeepFryerMotorIngLoop, this.meltingMotorAudio, isRotating ? 0.5f : 0.0f, 1.0f);

        Vector3 t = this.button.transform.localPosition;
        // The button eases 0.002 units below its rest height while pressed, and back up when
        // released.
        t.y = Mathf.Lerp(t.y, isButtonPshd? this.buttonOriginY -0.002f : this.buttonOriginY, Time.deltaTime * 30);
        this.button.transform.localPosition = t;

        // The spin speed eases toward 1% of the finger's screen distance from the rotator. For
        // example, 200 px gives 2 degrees per frame, with the sign set by the direction of the
        // drag.
        this.rotateVal = Mathf.Lerp(rotateVal, isRotaing ? subLen * 0.01f : 0, Time.deltaTime * 4f);
        this.Rotater.transform.Rotate(new Vector3(0, this.rotateVal, 0));
        this.gear.transform.Rotate(new Vector3(0, this.rotateVal, 0));

        switch (this.state)
        {
            case State.Melting:


                this.ApplyCookiingEffect();
                if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
                {
                    // Only the chocolate cans feed the color; tableFood being non-empty just gates
                    // the update.
                    this.curColor = this.CalculateColor();
                    Singleton<BowlMixture>.Instance.UpdateColor(this.curColor);
                }
                if(Singleton<BowlMixture>.Instance.curHeight > .8f)
                {
                    // OnMeltingFinished sets state to Default before its first yield, so this is
                    // started only once.
                    StartCoroutine(this.OnMeltingFinished());
                }

                break;
            default:
                break;

        }

        if (touch == null)
        {
            return;
        }

        if (touch.State == MTouchState.Hold)
        {
            // The rotator's screen position is the center that the finger circles around.
            Vector2 origin = Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(this.Rotater.transform.position);
            Vector2 presub = this.touch.Position - this.prePos;
            Vector2 preDir = presub.normalized;
            Vector2 sub = this.touch.Position - origin;
            Vector2 curDir = sub.normalized;
            // The cross product with -z gives a tangent at right angles to the radius. The sign of
            // its dot product with the finger's movement tells the direction of the turn, and any
            // nonzero dot counts as turning.
            Vector3 fVec = Vector3.Cross(curDir, new Vector3(0, 0, -1));
            this.dotVal = Vector3.Dot(preDir, fVec);
            // The distance to the center sets the speed; it is made negative when the movement
            // runs along the tangent.
            this.subLen = (this.touch.Position - origin).magnitude;
            if (this.dotVal > 0)
            {
                this.subLen *= -1;
            }
            // diff check
            if (Mathf.Abs(this.dotVal)> 0)
            {
                this.isRotaing = true;
            }
            else
            {
                this.isRotaing = false;
            }
            this.prePos = touch.Position;
        }

        
    }

    private void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            TouchSystem instance = Singleton<TouchSystem>.Instance;
            TouchSystem.OnTouchDelegate c = new TouchSystem.OnTouchDelegate(this.OnTouch);
            instance.RemoveTouchDelegate(c);
        }
        if (this.meltingAudio != null)
        {
            this.meltingAudio.Source.volume = 0;
        }
    }

    private bool StickTouchFilter(MTouch MTouch)
    {
        RaycastHit raycasthit;
        return this.stickCol.Raycast(MTouch.ToRay(), out raycasthit, 1000f);
    }
    private bool ButtonTouchFilter(MTouch MTouch)
    {
        RaycastHit raycasthit;
        return this.buttonCol.Raycast(MTouch.ToRay(), out raycasthit, 1000f);
    }

    /// <summary>
    /// Flags the mixer bowl's liquid as mixed and not zup, and always returns true.
    /// </summary>
    public bool CalculateFlourMixture()
    {

        this.mxBowl.Instance.isMixed = true;
        this.mxBowl.Instance.isZup = false;

        return true;
    }

    /// <summary>
    /// Averages the liquid colors of the chocolate cans, alpha included. For example, one red and
    /// one blue can give (0.5, 0, 0.5).
    /// </summary>
    public Color CalculateColor()
    {
        Color color = Color.black;
        color.a = 0;
        if (this.bowlCanGrp.Count != 0)
        {
            for (int j = 0; j < this.bowlCanGrp.Count; j++)
            {
                EumsikGakChae foodInstace = this.bowlCanGrp[j] as EumsikGakChae;
                color += foodInstace.GetLiquidColor();
            }
        }
        color /= (float)this.bowlCanGrp.Count;
        return color;
    }

    // calc avg eval value for bowl.
    private void CopyFoodCookValue(LiquidFoodInstance fdInst)
    {
        Debug.Log("copyFoodCook!");
        // Counts every table food and every bowl liquid; the early return avoids dividing by zero.
        float val = Singleton<EumsikJojulja>.Instance.tableFood.Count + this.bowlLqdGrp.Count;
        if (val == 0)
        {
            return;
        }
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count != 0)
        {
            foreach (EumsikGakChae curinst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                fdInst.AddCookingStateFromFoodinst(curinst);
            }
        }
        if (this.bowlLqdGrp.Count != 0)
        {
            foreach (LiquidFoodInstance curinst2 in this.bowlLqdGrp)
            {
                fdInst.AddCookingStateFromLqdFoodinst(curinst2);
            }
        }

        // Each summed field is divided by the number of contributors. For example, two table foods
        // plus one bowl liquid divide everything by 3.
        fdInst.LiquidColor = fdInst.LiquidColor / val;
        fdInst.LiquidBoiledColor = fdInst.LiquidBoiledColor / val;
        fdInst.LiquidFryedColor = fdInst.LiquidFryedColor / val;
        fdInst.LiquidBakedColor = fdInst.LiquidBakedColor / val;
        fdInst.LiquidDeepFryedColor = fdInst.LiquidDeepFryedColor / val;
        fdInst.foodEvalVal = fdInst.foodEvalVal / val;
        fdInst.Salty = fdInst.Salty / val;
        fdInst.Peppery = fdInst.Peppery / val;
        fdInst.Hot = fdInst.Hot / val;
        fdInst.Sour = fdInst.Sour / val;
        fdInst.Soy = fdInst.Soy / val;
        fdInst.Ketchup = fdInst.Ketchup / val;
        fdInst.Dressing = fdInst.Dressing / val;
        fdInst.Fryed = fdInst.Fryed / val;
        fdInst.Boiled = fdInst.Boiled / val;
        fdInst.Baked = fdInst.Baked / val;
        fdInst.DeepFryed = fdInst.DeepFryed / val;
    }
    /// <summary>
    /// Resets all three added-texture slots to the empty texture, then fills them in order from the
    /// first three almond cans; any further cans are ignored.
    /// </summary>
    public void AddTexture()
    {
        Debug.Log("addTex!");
        Material bwMat = this.Bw.GetComponent<Renderer>().material;
        bwMat.SetTexture("_MainTex", this.mainTex);
        bwMat.SetTexture("_AddTex", this.emptyTex);
        bwMat.SetTexture("_AddTex2", this.emptyTex);
        bwMat.SetTexture("_AddTex3", this.emptyTex);
        if (this.bowlAlmondCanGrp.Count > 0)
        {
            Debug.Log("addTex!!");
            bwMat.SetTexture("_AddTex", this.bowlAlmondCanGrp[0].OriginBlueprint.AddedTexture);
        }
        if (this.bowlAlmondCanGrp.Count > 1)
        {
            bwMat.SetTexture("_AddTex2", this.bowlAlmondCanGrp[1].OriginBlueprint.AddedTexture);
        }
        if (this.bowlAlmondCanGrp.Count > 2)
        {
            bwMat.SetTexture("_AddTex3", this.bowlAlmondCanGrp[2].OriginBlueprint.AddedTexture);
        }
    }

    /// <summary>
    /// Copies the bowl's three added-texture slots to the liquid's front material, so AddTexture
    /// must run first.
    /// </summary>
    private void CopyTexture(LiquidFoodInstance fdInst)
    {
        Material bwMat = this.Bw.GetComponent<Renderer>().material;
        Material fdMat = fdInst.frontMaterial;
        Texture t1 = bwMat.GetTexture("_AddTex");
        Texture t2 = bwMat.GetTexture("_AddTex2");
        Texture t3 = bwMat.GetTexture("_AddTex3");
        fdInst.frontMaterial.SetTexture("_AddTex", t1);
        fdInst.frontMaterial.SetTexture("_AddTex2", t2);
        fdInst.frontMaterial.SetTexture("_AddTex3", t3);
    }

    /// <summary>
    /// After 0.2 s the mixer bowl can be dragged.
    /// </summary>
    private IEnumerator OnMeltingFinished(EumsikMulchae fgo = null, bool animate = true)
    {
        this.state = State.Default;
        yield return new WaitForSeconds(0.2f);
        this.mxBowl.enableDrag = true;

        yield return null;
    }

    /// <summary>
    /// Filling starts and the state becomes Melting before the liquid's values and textures are
    /// set. The bowl liquid is added to tableLiquidFood only if it is not already there.
    /// </summary>
    private IEnumerator MeltingStart()
    {
        this.Bw.StartFilling();
        this.state = State.Melting;
        if (this.bowlCanGrp.Count > 0)
        {
            this.CopyFoodCookValue(this.mxBowl.Instance);
        }
        this.AddTexture();
        this.CopyTexture(this.mxBowl.Instance);
        if (!Singleton<EumsikJojulja>.Instance.tableLiquidFood.Contains(this.mxBowl.Instance))
        {
            Singleton<EumsikJojulja>.Instance.tableLiquidFood.Add(this.mxBowl.Instance);
        }
        yield return null;
    }

    /// <summary>
    /// Started by name when the button is pressed with no chocolate can; the machine stays in
    /// Default.
    /// </summary>
    private IEnumerator MeltingEmpty()
    {
        this.state = State.Default;
        yield return new WaitForSeconds(0.2f);
        this.buttonTargetY = this.buttonOriginY;

        yield return null;
    }

    private IEnumerator SpawnFoodCo()
    {
        // Waiting until the end of the frame lets the tray food spawned in Start exist before it
        // is sorted.
        yield return new WaitForEndOfFrame();
        if (Singleton<EumsikJojulja>.Instance.tableFood.Count > 0)
        {
            foreach (EumsikGakChae curInst in Singleton<EumsikJojulja>.Instance.tableFood)
            {
                // Packs and cans get their blueprint texture, move to the spawn point and are
                // released. Cans are also sorted into the chocolate and almond groups. Any other
                // food is released first and then placed 0.3 units above the spawn point.
                if (curInst.OriginBlueprint.isPack)
                {
                    curInst.packedObject.GetComponent<Renderer>().material.SetTexture("_MainTex", curInst.OriginBlueprint.Texture.GetTexture());
                    curInst.packedObject.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                    curInst.packedObject.drag.ReleaseTouch(false);
                }
                else if (curInst.OriginBlueprint.isCan)
                {
                    if (!this.bowlCanGrp.Contains(curInst)&&curInst.OriginBlueprint.isChocoCan)
                    {
                        this.bowlCanGrp.Add(curInst);
                    }
                    if (curInst.OriginBlueprint.isAlmondCan)
                    {
                        this.bowlAlmondCanGrp.Add(curInst);
                    }
                    curInst.canObject.GetComponent<Renderer>().material.SetTexture("_MainTex", curInst.OriginBlueprint.Texture.GetTexture());
                    curInst.canObject.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
                    curInst.canObject.drag.ReleaseTouch(false);
                }
                else
                {
                    curInst.Object.drag.ReleaseTouch(false);
                    curInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position + new Vector3(0f, 0.3f, 0f);

                }
            }
        }
    }

}
