/*
 * Makes the mixing bowl draggable once enableDrag is set. A press on its box collider grabs it,
 * shrinks it toward half scale and opens the tray if it was closed. While held, it follows the
 * touch on the plane at the tool's height, and when released it slides back to just above its
 * parent's origin. Between StartFloat and StopFloat, a held bowl sits at the point given to
 * FloatTo, at quarter scale. Its LiquidFoodInstance is marked mixed and uses the mixture material.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MixerBowlController : MonoBehaviour
{
    public Collider TableHolder;
    Transform trans;
    MTouch touch;
    protected BoxCollider Col;
    public BowlMixture Bw;
    public bool isInMixer;
    public bool enableDrag;
    public bool floating;
    private Vector3 floatPos, floatPosTarget, floatOffset;
    private float attachScale;
    public float targetAttachScale;
    [HideInInspector]
    public LiquidFoodInstance Instance;
    public GameObject mixtureHolder;
    public GameObject mixture;
    void Start()
    {
        attachScale = 1;
        targetAttachScale = 1f;
        floating = false; 
        Col = GetComponent<BoxCollider>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);
        // While drag is off, OnTouch and Update both return at once, so the bowl neither grabs
        // touches nor moves nor rescales.
        enableDrag = false;
        trans = this.transform;
        Instance = new LiquidFoodInstance(Color.black);
        Instance.frontMaterial = Singleton<EumsikJojulja>.Instance.MixtureMaterial;
        Instance.isMixed = true;
    }

    public void OnTouch(List<MTouch> touches)
    {
        if (!enableDrag) {
            return;
        }

        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter,true);
            if (touch != null)
            {
                targetAttachScale = 0.5f;
                touch.UserData = this;
                touch.Used = true;
                // The tray and both buttons are switched only when the tray was closed.
                if (Singleton<SunbanJojulja>.Instance.IsClosed)
                {
                    Singleton<SunbanJojulja>.Instance.Open();
                    Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
                    Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
                    
                }
            }
        }
        else if (touch.State == MTouchState.Release)
        {
            targetAttachScale = 1f;
            touch = null;
            
        }
    }


    void Update()
    {
        if (!enableDrag) {
            return;
        }
        Vector3 targetScale = new Vector3(targetAttachScale, targetAttachScale, targetAttachScale);
        if (touch != null) {
            if (floating == true) {
                Vector3 posNow = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100);
                
                // While floating, the bowl jumps straight to floatPosTarget each frame instead of
                // following the finger.
                trans.position = floatPosTarget;
            } else {
                Vector3 prePos = trans.position;
                Vector3 pos = touch.ScreenPositionAtCPosOnPlaneY(Singleton<GiguJojulja>.Instance.tool.position) + new Vector3(0, 0.03f, 0);
                trans.position = Vector3.Lerp(prePos, pos, Time.deltaTime * 10);
            }
        } else {
            // Without a touch it eases back to local (0, 0.008, 0), closing deltaTime*20 of the
            // gap per frame.
            Vector3 zeroPos = Vector3.Lerp(trans.transform.localPosition, enableDrag ? new Vector3(0, 0.008f, 0) : Vector3.zero, Time.deltaTime * 20);
            trans.transform.localPosition = zeroPos;
        }

        // Scale eases toward whichever of 0.5 (grabbed), 0.25 (StartFloat) or 1 (released or
        // StopFloat) was set last.
        trans.localScale = Vector3.Lerp(trans.localScale, targetScale, Time.deltaTime * 10);
    }

    void OnTouchRelease()
    {
        StartCoroutine(DelayReleaseCo());
    }

    public void StartFloat(int Layer = -1)
    {
        // -1 keeps the current layers; StopFloat puts both objects back on layer 13.
        if(Layer != -1)
        {
            gameObject.layer = Layer;
            Bw.gameObject.layer = Layer;
        }
        floating = true;
        targetAttachScale = 0.25f;
    
    }

    public void StopFloat()
    {
        floating = false;
        gameObject.layer = 13;
        Bw.gameObject.layer = 13;
        targetAttachScale = 1;
    }

    public void FloatTo(Vector3 pos)
    {
        floatPosTarget = pos; 
    }

    void OnDestroy()
    {
        if (Singleton<TouchSystem>.Instance != null)
        {
            Singleton<TouchSystem>.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    bool TouchFilter(MTouch filterTouch)
    {
        RaycastHit hitInfo;

        return Col.Raycast(filterTouch.ToRay(Singleton<GameCamera>.Instance.getCam()), out hitInfo, 1000.0f);
    }

    IEnumerator DelayReleaseCo()
    {
        // Drag turns off one second after OnTouchRelease, which freezes position and scale from
        // then on.
        yield return new WaitForSeconds(1f);
        enableDrag = false;
        yield return null;
    }
}
