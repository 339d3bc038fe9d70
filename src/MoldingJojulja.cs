/*
 * Drives a moulding station through a lever the player drags vertically, a six-holder tray held in
 * mainTul, and a camera offset. OnTouch only claims and frees one lever touch. Update turns that
 * touch's vertical travel into a lever pitch, and each pull past -85 degrees advances
 * mainTul.state from ReadyMolding to MoldingA, then MoldingB, then back to Default. Each step runs
 * a coroutine that shows the next holder pair (A/B, then C/D, then E/F) and gives it the mixture
 * material. SetMainTulReady picks the starting state from which pairs already show contents, and
 * SetMainTulFinish copies each holder's index, material and filled flag into EumsikJojulja.
 */
using UnityEngine;
using System.Collections;

public class MoldingJojulja : Singleton<MoldingJojulja> {

    public Collider ButtonCollider;
    MTouch touch;

    public GameObject joyStick;
    public GameObject joyStickHeader;
    /// <summary>
    /// Lever pitch in degrees around local X. Update keeps it between -90 and -0.1. With no finger
    /// on the lever it eases toward JoyStickTargetRot, which nothing here assigns, so it stays 0.
    /// </summary>
    float JoyStickRot;
    float JoyStickTargetRot;
    /// <summary>
    /// Captured in Start so Update can rebuild the lever rotation each frame, changing only the X
    /// angle and keeping the original Y and Z.
    /// </summary>
    Quaternion JoyStickOriginRot;
    float joyStickLen = 25f;
    public Collider JoyStickCollider;

    float touchDeltaDist;

    /// <summary>
    /// The single touch holding the lever. firstPrePos is where it pressed, and prePos is where it
    /// was on the previous Hold frame, used for the drag direction.
    /// </summary>
    MTouch joystickTouch;
    Vector2 firstPrePos;
    Vector2 prePos;
    public bool isRotaing;
    bool isRotGeoMoved;

    /// <summary>
    /// Counts pours. Update caps it at 3, and it goes back to 0 when the third pair (E/F) has been
    /// poured.
    /// </summary>
    public int moldingCnt;

    public ZubGiMixture zubGiMixture;

    /// <summary>
    /// Current and target horizontal offsets, with the vertical pair below. Update eases each
    /// current value toward its target and hands it to GameCamera every frame.
    /// </summary>
    float cameraOffset;
    float cameraTargetOffset;

    float cameraYOffset;
    float cameraTargetYOffset;

    /// <summary>
    /// While true the camera targets GiguJojulja's CamLeftOffsetScale and CamDownOffsetScale; while
    /// false it targets 0 on both axes.
    /// </summary>
    public bool isOnTul;

    public MoldingMainTul mainTul;

    public Transform rayA;
    public Transform rayB;
    public GameObject fLqdA, fLqdB;
    /// <summary>
    /// True only during the 1-second pour inside each molding coroutine. It lowers fLqdA and fLqdB
    /// and keeps Update from starting another pour.
    /// </summary>
    bool fLqdOn;
    /// <summary>
    /// Registers OnTouch on the TOOL channel, records the lever's rest rotation and calls
    /// SetItems(0). When autoFoodImport is not -1, a tray food is spawned for that value and
    /// SpawnFoodCo places the first table liquid food.
    /// </summary>
    void Start()
    {
        TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TOOL);
        JoyStickOriginRot = joyStick.transform.localRotation;

        BottomSunbanJojulja.Instance.SetItems(0);

        if (GiguLoader.Instance.autoFoodImport != -1)
        {
            Debug.Log("autpspawn!!!!" + EumsikJojulja.Instance.tableLiquidFood.Count);
            SunbanJojulja.Instance.SpawnTrayFood(GiguLoader.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }
    }

    /// <summary>
    /// Claims the first Press touch whose ray hits JoyStickCollider and keeps it until it reports
    /// Release, so only one finger steers the lever and other touches are ignored meanwhile.
    /// </summary>
    void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
        if (joystickTouch == null)
        {
            joystickTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, JoyStickTouchFilter);
            if (joystickTouch != null)
            {
                // The press point is the zero for touchDeltaDist, so pitch follows total travel
                // since the press, not motion per frame.
                firstPrePos = joystickTouch.Position;
            }
        }

        else
        {
            if (joystickTouch.State == MTouchState.Release)
            {
                joystickTouch = null;
                return;
            }
        }



    }
    void OnDestroy()
    {
        // The null check covers TouchSystem having been destroyed before this object.
        if (TouchSystem.Instance != null)
        {
            TouchSystem.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    /// <summary>
    /// Same effect as SetMainTulDefault: the camera goes to the tray offset and the tray eases to
    /// its Default Z.
    /// </summary>
    public void SetMainTulStart()
    {
        isOnTul = true;
        mainTul.state = MoldingMainTul.State.Default;
    }
    /// <summary>
    /// For each holder A to F, in slots 0 to 5, this stores three things: the Tul index of the
    /// holder's first child, the material of renderer child 1 under its grandchild, and a filled
    /// flag when that grandchild is active. Each holder needs this child chain or the lookups
    /// throw. tulFilled entries are only set true here, so slots of empty holders keep whatever
    /// they held.
    /// </summary>
    public void SetMainTulFinish()
    {
        Debug.Log("tuldataOut!");
        MoldingMainTul mT = Singleton<MoldingJojulja>.Instance.mainTul;
        EumsikJojulja eInst = EumsikJojulja.Instance;

        eInst.tulIdx[0] = mT.holderA.GetChild(0).GetComponent<Tul>().tulIdx;
        eInst.tulIdx[1] = mT.holderB.GetChild(0).GetComponent<Tul>().tulIdx;
        eInst.tulIdx[2] = mT.holderC.GetChild(0).GetComponent<Tul>().tulIdx;
        eInst.tulIdx[3] = mT.holderD.GetChild(0).GetComponent<Tul>().tulIdx;
        eInst.tulIdx[4] = mT.holderE.GetChild(0).GetComponent<Tul>().tulIdx;
        EumsikJojulja.Instance.tulIdx[5] = mT.holderF.GetChild(0).GetComponent<Tul>().tulIdx;

        eInst.tulMat[0] = mT.holderA.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
        eInst.tulMat[1] = mT.holderB.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
        eInst.tulMat[2] = mT.holderC.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
        eInst.tulMat[3] = mT.holderD.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
        eInst.tulMat[4] = mT.holderE.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
        eInst.tulMat[5] = mT.holderF.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material;
        Debug.Log("dddd  "+ mT.holderE.transform.GetChild(0).transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material.color);
        int y = 0;
        if (mT.holderA.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            eInst.tulFilled[0] = true;
            y++;
        }
        if (mT.holderB.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            eInst.tulFilled[1] = true;
            y++;
        }
        if (mT.holderC.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            eInst.tulFilled[2] = true;
            y++;
        }
        if (mT.holderD.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            eInst.tulFilled[3] = true;
            y++;
        }
        if (mT.holderE.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            eInst.tulFilled[4] = true;
            y++;
        }
        if (mT.holderF.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            eInst.tulFilled[5] = true;
            y++;
        }


        // One food entry, built from tulPrint and marked isTulFood, is added only if at least one
        // holder is filled. Six filled holders still add a single entry.
        if(y>0)
        {
            EumsikGakChae newFood = new EumsikGakChae(EumsikJojulja.Instance.tulPrint,0 , true);
            newFood.isTulFood = true;
            EumsikJojulja.Instance.tableFood.Add(newFood);
            Debug.Log("backButton!!!   " + newFood.isTulFood);
        }
    }
    public void SetMainTulDefault()
    {
        isOnTul = true;
        mainTul.state = MoldingMainTul.State.Default;
    }
    /// <summary>
    /// Checks E first, then C, then A, since pours fill A/B, C/D and E/F in that order. E filled
    /// means the tray is complete: Default with drag enabled. C filled gives MoldingB, so the next
    /// pull pours E/F. A filled gives MoldingA, so the next pull pours C/D. If none is filled,
    /// ReadyMolding makes the next pull pour A/B.
    /// </summary>
    public void SetMainTulReady()
    {
   
        MoldingMainTul mT = Singleton<MoldingJojulja>.Instance.mainTul;

        if(mT.holderE.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            mainTul.state = MoldingMainTul.State.Default;
            mainTul.enableDrag = true;
        }
        else if(mT.holderC.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            mainTul.state = MoldingMainTul.State.MoldingB;
            isOnTul = false;
        }
        else if (mT.holderA.transform.GetChild(0).transform.GetChild(0).gameObject.activeSelf)
        {
            mainTul.state = MoldingMainTul.State.MoldingA;
            isOnTul = false;
            Debug.Log("holderA");
        }
        else
        {
            StartCoroutine(MoldingReadyStartCo());
        
        }

    }
    public void SetMainTulMoldingA()
    {
        StartCoroutine(MoldingAStartCo());
    }
    public void SetMainTulMoldingB()
    {
        StartCoroutine(MoldingBStartCo());
    }
    public void SetMainTulMoldingC()
    {
        StartCoroutine(MoldingCStartCo());
    }



    void Update()
    {
        if (joystickTouch == null)
        {
            JoyStickRot = Mathf.Lerp(JoyStickRot, JoyStickTargetRot, Time.deltaTime * 5);
        }
        else if (joystickTouch.State == MTouchState.Hold)
        {


            Vector2 screenPos = Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(joyStickHeader.transform.position);
           
            // Vertical travel in pixels since the press. Its sign is dropped below, so dragging up
            // or down tilts the lever the same way.
            touchDeltaDist = joystickTouch.Position.y - firstPrePos.y;

            Vector2 direction = (joystickTouch.Position - prePos).normalized;

            // Maps travel onto 0 to -90 degrees across a third of the screen height. On a
            // 1080-pixel screen, 360 pixels of travel gives -90 and no travel gives 0.
            float target = MathHelperDonut.Remap(Mathf.Abs(touchDeltaDist), 0f, Screen.height / 3f, 0f, -90f);

            JoyStickRot = target;
        
            // isRotaing is true while the finger moves downward between frames, whatever the total
            // travel.
            if (direction.y < 0)
            {
                isRotaing = true;
              
            }
            else
            { 
                isRotaing = false;

            }
            prePos = joystickTouch.Position;

        }

        // Anything above 0 becomes -0.1 and anything below -90 becomes -89, so the lever never
        // passes its rest angle or goes beyond -90.
        if (JoyStickRot > 0)
        {
            JoyStickRot = -0.1f;
        }
        if (JoyStickRot < -90)
        {
            JoyStickRot = -89f;
        }

        


        // Pulling past -85 degrees pours once. isRotGeoMoved blocks more pours until the lever
        // comes back above -3 degrees, and fLqdOn while a pour runs, so one long pull fills only
        // one pair of moulds.
        if(JoyStickRot<-85 && !isRotGeoMoved && !fLqdOn)
        {

            // Each pour advances one step: ReadyMolding pours A/B, MoldingA pours C/D, and
            // MoldingB pours E/F. In Default no coroutine starts, but the counter and
            // StartEmptyFilling below still run.
            if(mainTul.state == MoldingMainTul.State.MoldingB)
            {
                SetMainTulMoldingC();
            }
            else if (mainTul.state == MoldingMainTul.State.MoldingA)
            {
                SetMainTulMoldingB();
            }
            else if (mainTul.state == MoldingMainTul.State.ReadyMolding)
            {
                SetMainTulMoldingA();
                
            }
            if(moldingCnt<3)
            {
                moldingCnt++;
            }
            zubGiMixture.StartEmptyFilling();
            isRotGeoMoved = true;

        }
        // Pouring is re-armed only after the lever comes back above -3. The gap to the -85 trigger
        // keeps a lever hovering near -85 from firing repeatedly.
        if(JoyStickRot>-3)
        {
            isRotGeoMoved = false;
        }

        joyStick.transform.localRotation = Quaternion.Euler(JoyStickRot, JoyStickOriginRot.eulerAngles.y, JoyStickOriginRot.eulerAngles.z);

        // Camera targets are refreshed only while GameCamera exists. Without GiguJojulja the tray
        // offsets fall back to 0.
        if (isOnTul == true)
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = Singleton<GiguJojulja>.Instance == null ? 0f : Singleton<GiguJojulja>.Instance.CamLeftOffsetScale;
                cameraTargetYOffset = Singleton<GiguJojulja>.Instance == null ? 0f : Singleton<GiguJojulja>.Instance.CamDownOffsetScale;
            }
        }
        else
        {
            if (Singleton<GameCamera>.Instance != null)
            {
                cameraTargetOffset = 0f;
                cameraTargetYOffset = 0f;
            }
        }

        // Frame-time-scaled easing at rate 7, reapplied every frame through MoveX and MoveY3.
        cameraYOffset = Mathf.Lerp(cameraYOffset, cameraTargetYOffset, Time.deltaTime * 7);
        cameraOffset = Mathf.Lerp(cameraOffset, cameraTargetOffset, Time.deltaTime * 7);
        Singleton<GameCamera>.Instance.MoveX(cameraOffset);
        Singleton<GameCamera>.Instance.MoveY3(cameraYOffset);

        // Eases both liquid objects' local Y toward -0.01114 while fLqdOn is true and back to
        // -0.00483 afterwards, keeping their X and Z.
        fLqdA.transform.localPosition = Vector3.Lerp(fLqdA.transform.localPosition, new Vector3(fLqdA.transform.localPosition.x, fLqdOn? -0.01114f: -0.00483f,fLqdA.transform.localPosition.z),Time.deltaTime*10);
        fLqdB.transform.localPosition = Vector3.Lerp(fLqdB.transform.localPosition, new Vector3(fLqdB.transform.localPosition.x, fLqdOn ? -0.01114f : -0.00483f, fLqdB.transform.localPosition.z), Time.deltaTime * 10);
    }






    bool ButtonTouchFilter(MTouch filterTouch)
    {
        RaycastHit info;

        bool hit = ButtonCollider.Raycast(filterTouch.ToRay(), out info, 1000f);


        return hit;

    } 

    /// <summary>
    /// Accepts a touch only when its ray hits JoyStickCollider within 1000 units.
    /// </summary>
    bool JoyStickTouchFilter(MTouch filterTouch)
    {
        RaycastHit info;

        bool hit = JoyStickCollider.GetComponent<Collider>().Raycast(filterTouch.ToRay(), out info, 1000f);


        return hit;

    }

    /// <summary>
    /// Runs SetMainTulReady after 0.5 seconds.
    /// </summary>
    public void DelayMainTulReady()
    {
        StartCoroutine(DelayMainTulReadyCo());
    }



    /// <summary>
    /// Writes the mixture's current colour and its front material's _AddTex, _AddTex2 and _AddTex3
    /// into the EumsikJojulja.MixtureMaterial object itself, then assigns that object to the
    /// renderer. The object is changed in place, not copied first.
    /// </summary>
    void SetChocoMat(GameObject go)
    {
        Material changeMat = EumsikJojulja.Instance.MixtureMaterial;
        
        changeMat.color = zubGiMixture.instance.GetColor();
        changeMat.SetTexture("_AddTex",zubGiMixture.instance.frontMaterial.GetTexture("_AddTex"));
        changeMat.SetTexture("_AddTex2", zubGiMixture.instance.frontMaterial.GetTexture("_AddTex2"));
        changeMat.SetTexture("_AddTex3", zubGiMixture.instance.frontMaterial.GetTexture("_AddTex3"));


        go.GetComponent<SkinnedMeshRenderer>().material = changeMat;
    }

    /// <summary>
    /// Centres the camera and sets ReadyMolding so the next lever pull pours the first pair.
    /// </summary>
    IEnumerator MoldingReadyStartCo()
    {
        isOnTul = false;
        mainTul.state = MoldingMainTul.State.ReadyMolding;
       
        
        yield return null;
    }
    /// <summary>
    /// Shows holders A and B, gives both the mixture material, and keeps fLqdOn true for 1 second.
    /// Only then does the state become MoldingA.
    /// </summary>
    IEnumerator MoldingAStartCo()
    {
        mainTul.holderA.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
        mainTul.holderB.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);

        SetChocoMat(mainTul.holderA.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject);
        SetChocoMat(mainTul.holderB.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject);
        fLqdOn = true;
        yield return new WaitForSeconds(1f);
        fLqdOn = false;
        isOnTul = false;
        mainTul.state = MoldingMainTul.State.MoldingA;
        // Removes the first table liquid food, so tableLiquidFood must hold at least one entry
        // when A/B is poured.
        EumsikJojulja.Instance.ClearLiquidInstance(EumsikJojulja.Instance.tableLiquidFood[0]);
     
        yield return null;
    }
    IEnumerator MoldingBStartCo()
    {
        mainTul.holderC.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
        mainTul.holderD.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
        SetChocoMat(mainTul.holderC.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject);
        SetChocoMat(mainTul.holderD.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject);
        fLqdOn = true;
        yield return new WaitForSeconds(1f);
        fLqdOn = false;
        isOnTul = false;
        mainTul.state = MoldingMainTul.State.MoldingB;
       
        yield return null;
    }
    /// <summary>
    /// Last pair: after the pour the tray returns to Default, the camera moves to the tray offset
    /// and moldingCnt goes back to 0. One more second passes before enableDrag lets the player pick
    /// the tray up.
    /// </summary>
    IEnumerator MoldingCStartCo()
    {
        mainTul.holderE.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
        mainTul.holderF.transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
        SetChocoMat(mainTul.holderE.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject);
        SetChocoMat(mainTul.holderF.transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject);
        fLqdOn = true;
        yield return new WaitForSeconds(1f);
        fLqdOn = false;
        isOnTul = true;
        mainTul.state = MoldingMainTul.State.Default;
        
       
        moldingCnt = 0;
        yield return new WaitForSeconds(1f);
        mainTul.enableDrag = true;

        yield return null;
    }
    /// <summary>
    /// At the end of the frame, if any table liquid food exists, this puts the first one at
    /// GiguJojulja's spawnPos and calls ReleaseTouch(false) on its drag.
    /// </summary>
    IEnumerator SpawnFoodCo()
    {
        Debug.Log("spawn!!!!"+EumsikJojulja.Instance.tableLiquidFood.Count);
        yield return new WaitForEndOfFrame();
        if (EumsikJojulja.Instance.tableLiquidFood.Count > 0)
        {
            Debug.Log("spawn!!!!");
            LiquidFoodInstance lqdInst = EumsikJojulja.Instance.tableLiquidFood[0];
            lqdInst.Object.trans.position = GiguJojulja.Instance.spawnPos.position;
            lqdInst.Object.drag.ReleaseTouch(false);
        }
       

    }
    IEnumerator DelayMainTulReadyCo()
    {
        yield return new WaitForSeconds(0.5f);
        Singleton<MoldingJojulja>.Instance.SetMainTulReady();
        yield return 0;
    }
}
