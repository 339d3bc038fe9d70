/*
 * Drives the stamping stage for the dough. The rolling pin spreads the dough, then the player
 * drags a stick down to stamp it into a bread food. OnMixtureReady brings the pin in, and the
 * pin's controller later calls OnMixtureSpreadComplete, which parks the pin, raises the stick to
 * 40 degrees and arms it. While the stick is armed, Update turns a held drag into stick angle.
 * Past 76 degrees, OnStickTriggered builds the bread through OnMixtureJjikCompleteCo and removes
 * the dough. Only the stick's z rotation is ever driven; x and y stay at their start values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MilDaeController : Singleton<MilDaeController>
{
    public GameObject TulItemHolder;
    /// <summary>
    /// Index into TulItemHolder's children, read by GetCurrentBreadTul; the buttons keep it between
    /// 0 and maxIdx.
    /// </summary>
    int curIdx;
    int maxIdx;
    public float moveDist;
    Vector3 originHolderPos, targetHolderPos, HolderPos;
    public MildaeStickController stick;
    bool isAnimationRunning;
    public GameObject liquid;
    public GameObject jjikgae;
    public EumsikBoksa jjikgaeBread;
    public GameObject Holder;
    public GameObject JjikgaeStick;
    /// <summary>
    /// Z angle in degrees that Update writes to the stick every frame; it eases toward
    /// JjikgaeStickTargetRot whenever no touch is held.
    /// </summary>
    private float JjikgaeStickRot;
    /// <summary>
    /// Angle the stick rests at: 40 once armed, 82 right after a stamp, 0 once the dough is gone.
    /// </summary>
    private float JjikgaeStickTargetRot;
    MTouch touch;
    private float rotateVal;
    public bool isRotaing = false;
    public GameObject rotateCenter;
    /// <summary>
    /// prePos is last frame's touch position, used for the drag direction; firstPrePos is where the
    /// press began, used for the drag distance.
    /// </summary>
    Vector2 prePos;
    Vector2 firstPrePos;
    public Collider rotCollider;
    /// <summary>
    /// While false, drags leave the angle alone and OnMixtureJjikCompleteCo creates no bread.
    /// </summary>
    private bool jjikgaeStickPushReady = false;
    private float touchDeltaDist;
    private void Start()
    {
        Singleton<BottomSunbanJojulja>.Instance.SetItems(1);

        // Cached before anything drives the stick, because Update rebuilds the rotation from these
        // x and y angles every frame.
        JjikgaeStickOriginRot = JjikgaeStick.transform.localRotation;
        JjikgaeStickRot = JjikgaeStick.transform.localRotation.eulerAngles.x;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.LAST);

        // A value of -1 means nothing is imported; otherwise the food is spawned and SpawnFoodCo
        // picks it up at the end of the frame.
        if (Singleton<GiguLoader>.Instance.autoFoodImport != -1)
        {
            //자동으로먹거리스폰 구간
            Singleton<SunbanJojulja>.Instance.SpawnTrayFood(Singleton<GiguLoader>.Instance.autoFoodImport);
            StartCoroutine(SpawnFoodCo());
        }
    }

 
    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    public void OnLeftBtnPushed()
    {
        // Presses past either end are ignored, so the index never leaves 0..maxIdx.
        if (curIdx > 0)
        {
            --curIdx;
        }
    }

    public void OnRightBtnPushed()
    {
        if (curIdx < maxIdx)
        {
            ++curIdx;
        }
    }

    public Transform GetCurrentBreadTul()
    {
        // GetChild throws if curIdx is not below the holder's child count.
        return TulItemHolder.transform.GetChild(curIdx);
    }

    public void OnJjikgaeCompleted()
    {
        StartCoroutine(OnMixtureJjikCompleteCo());
    }
    
    void OnTouch(List<MTouch> touches)
    {
        // Only one touch is claimed: the first press whose ray hits rotCollider. It is marked
        // Used, and its position anchors the drag distance.
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, JjikgaeStickTouchFilter);
            if(touch != null)
            {
                touch.Used = true;
                firstPrePos = touch.Position;
            }
        }
        else if (touch.State == MTouchState.Release)
        {
            touch = null;
        }
        
    }

    void ReleaseTouch()
    {
        touch = null;
    }
    private bool isCamOffset = true;
    bool JjikgaeStickTouchFilter(MTouch MTouch)
    {
        RaycastHit hitInfo;
        // Hit test against rotCollider only, out to 1000 units along the touch ray.
        return rotCollider.GetComponent<Collider>().Raycast(MTouch.ToRay(), out hitInfo, 1000.0f);
    }

    void Update()
    {
        // With no touch, each frame closes deltaTime*5 of the gap, about 1/12 at 60 fps, so the
        // stick eases to its target.
        if (touch == null)
        {
            JjikgaeStickRot = Mathf.Lerp(JjikgaeStickRot,JjikgaeStickTargetRot,Time.deltaTime*5);
        }
        else if (touch.State == MTouchState.Hold)
        {
           if (jjikgaeStickPushReady)
            {
                Vector2 centerPos = Singleton<GameCamera>.Instance.getCam().WorldToScreenPoint(rotateCenter.transform.position);
                // Remap takes drag distances from 0 to 500 onto angles from 40 to 80, so the angle
                // follows how far the finger has moved from the press point.
                touchDeltaDist = (touch.Position - firstPrePos).magnitude;

                Vector2 difVec = (touch.Position - prePos).normalized;
                float rotSpeed = MathHelperDonut.Remap(touchDeltaDist, 0, 500, 40, 80);
                JjikgaeStickRot = rotSpeed;

                // True only when this frame's drag moved down the screen (negative y).
                if (difVec.y < 0f)
                {
                    isRotaing = true;
                }
                else
                {
                    isRotaing = false;
                }
                    prePos = touch.Position;
                // These checks read the rotation written in the previous frame, because the
                // assignment at the end of Update overwrites whatever they set.
                if (JjikgaeStick.transform.localRotation.eulerAngles.z < JjikgaeStickTargetRot-1f)
                {
                    JjikgaeStick.transform.localRotation = Quaternion.Euler(JjikgaeStickOriginRot.eulerAngles.x, JjikgaeStickOriginRot.eulerAngles.y, JjikgaeStickTargetRot);
                }

                // StartCoroutine runs OnMixtureJjikCompleteCo up to its first yield at once, and
                // that clears jjikgaeStickPushReady, so this stamp fires once per arming.
                if (JjikgaeStick.transform.localRotation.eulerAngles.z > 76f)
                {
                    JjikgaeStick.transform.localRotation = Quaternion.Euler(JjikgaeStickOriginRot.eulerAngles.x, JjikgaeStickOriginRot.eulerAngles.y, 75);
                    StartCoroutine(OnStickTriggered());
                }
            }

        }
        // The rotation is rebuilt from the cached x and y plus JjikgaeStickRot, so the stick turns
        // only about z.
        JjikgaeStick.transform.localRotation = Quaternion.Euler(JjikgaeStickOriginRot.eulerAngles.x, JjikgaeStickOriginRot.eulerAngles.y, JjikgaeStickRot);
    }
    public void OnMixtureReady()
    {
        isCamOffset = false;
        stick.SetStickReady();
    }

    public void OnMixtureSpreadComplete()
    {
        StartCoroutine(OnMixtureSpreadCompleteCo());
    }

    IEnumerator OnMixtureSpreadCompleteCo()
    {
        stick.SetStickOut();
        
        // Any touch held on the stick is dropped, so arming starts from a fresh press.
        ReleaseTouch();
        // After one second, the same time the pin's move takes, the stick rises to 40 degrees and
        // is armed.
        yield return new WaitForSeconds(1f);
        SetStickJjikgae();
        SetJjikgaeStickPushReady();
        // The bottom tray and its button are switched only when the tray was closed.
        if (Singleton<BottomSunbanJojulja>.Instance.IsClosed)
        {
            Singleton<BottomSunbanJojulja>.Instance.Open();
            Singleton<GuiJojulja>.Instance.trayBottomButton.GetComponent<TrayBottomButton>().ChangeButton();
        }
        yield return 0;
    }

    IEnumerator OnMixtureJjikCompleteCo()
    {

        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.lever, 1f, -1);
        // Bread is built only while armed; otherwise this just plays the sound and clears the
        // table liquid.
        if (jjikgaeStickPushReady)
        {
            EumsikGakChae decoEumsikGakChae = Singleton<EumsikJojulja>.Instance.CreateFoodInstance( jjikgaeBread);
            LiquidFoodInstance lqdInst = liquid.GetComponent<LiquidFoodGameObject>().Instance;
            MTouch touch = null;
            decoEumsikGakChae.isMixed = true;

            // Created at the tool position with a null touch, then put on layer 13 with its drag
            // released and collisions on.
            Singleton<EumsikJojulja>.Instance.CreateFood(decoEumsikGakChae, touch, Singleton<GiguJojulja>.Instance.tool.position, Quaternion.Euler(0, 0, 0), true);
            decoEumsikGakChae.Object.gameObject.layer = 13;
            decoEumsikGakChae.Object.gameObject.GetComponent<EumsikKkulGi>().ReleaseTouch(false);
            decoEumsikGakChae.Object.gameObject.GetComponent<Rigidbody>().detectCollisions = true;
            decoEumsikGakChae.Object.Instance.isMildaeFood = true; 

            // Takes MildaeBreadMaterial and copies the dough's colour and textures onto it;
            // _SecTex receives the dough's _MainTex.
            decoEumsikGakChae.frontMaterial = Singleton<EumsikJojulja>.Instance.MildaeBreadMaterial;

            decoEumsikGakChae.frontMaterial.SetColor("_Color", lqdInst.frontMaterial.GetColor("_Color"));
            decoEumsikGakChae.frontMaterial.SetTexture("_MainTex", lqdInst.frontMaterial.GetTexture("_MainTex"));
            decoEumsikGakChae.frontMaterial.SetTexture("_SecTex", lqdInst.frontMaterial.GetTexture("_MainTex"));
            decoEumsikGakChae.frontMaterial.SetTexture("_AddTex", lqdInst.frontMaterial.GetTexture("_AddTex"));
            decoEumsikGakChae.frontMaterial.SetTexture("_AddTex2", lqdInst.frontMaterial.GetTexture("_AddTex2"));
            decoEumsikGakChae.frontMaterial.SetTexture("_AddTex3", lqdInst.frontMaterial.GetTexture("_AddTex3"));
        }
        jjikgaeStickPushReady = false;
        yield return new WaitForSeconds(1f);
        // Emptied one second after the stamp; OnStickTriggered destroys the dough object a second
        // after that.
        Singleton<EumsikJojulja>.Instance.tableLiquidFood.Clear();
        yield return 0;
    }

    IEnumerator OnStickTriggered()
    {

        OnJjikgaeCompleted();
        // The dough plays its exit animation while the stick swings to 82; the object is destroyed
        // only after the two-second wait.
        Singleton<MilDaeController>.Instance.liquid.GetComponent<Animator>().SetBool("outting", true);
        JjikgaeStickTargetRot = 82f;
        yield return new WaitForSeconds(2f);
        JjikgaeStickTargetRot = 0f;

        Destroy(liquid.gameObject);
        yield return 0;
        

    }
    private void SetStickJjikgae()
    {
        JjikgaeStickTargetRot = 40;
    }
    public void SetJjikgaeStickPushReady()
    {
        jjikgaeStickPushReady = true;
    }

    private Quaternion JjikgaeStickOriginRot;

    IEnumerator SpawnFoodCo()
    {
        // Waiting to the end of the frame lets the food spawned in Start appear in
        // tableLiquidFood; only the first entry is used.
        yield return new WaitForEndOfFrame();
        if(Singleton<EumsikJojulja>.Instance.tableLiquidFood.Count > 0)
        {
            LiquidFoodInstance curLqdInst = Singleton<EumsikJojulja>.Instance.tableLiquidFood[0];

            curLqdInst.Object.trans.position = Singleton<GiguJojulja>.Instance.spawnPos.position;
            curLqdInst.Object.drag.ReleaseTouch(false);
            // The imported dough is the liquid the pin spreads and the press stamps.
            liquid = curLqdInst.Object.gameObject;
        }
    }
}
