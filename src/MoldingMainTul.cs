/*
 * Moves the six-holder mould tray that MoldingJojulja fills, and MoldingJojulja sets its state and
 * enableDrag. While drag is off, Update eases the tray's local Z toward a fixed value for the
 * current state. Once drag is on, OnTouch claims a touch on the tray's BoxCollider and Update
 * makes the tray follow it at 0.8 scale. On release the tray eases back to its starting local
 * position and scale. StartFloat, FloatTo and StopFloat switch instead to placing it at a given
 * world position at 0.25 scale.
 */
using UnityEngine;
using System.Collections;

public class MoldingMainTul : MonoBehaviour
{
    public enum State
    {
        Default = 0,
        ReadyMolding = 1,
        MoldingA = 2,
        MoldingB = 3,
    }

    [HideInInspector]
    public State state;
    float originPosZ;
    float curPosZ;
    float targetPosZ;

    public Transform holderA;
    public Transform holderB;
    public Transform holderC;
    public Transform holderD;
    public Transform holderE;
    public Transform holderF;

    float attachScale;
    public float targetAttachScale;
    float originScale;

    public bool enableDrag=false;

    public bool floating;
    //====== Reference ======
    protected BoxCollider Col;

    //====== variation ======
    Transform trans;
    MTouch touch;
    Vector3 floatPos;
    Vector3 floatPosTarget;

    Vector3 originPos;
    /// <summary>
    /// Caches the starting local position and X scale as the rest pose both modes return to, and
    /// registers OnTouch on the TRAY_ITEMS channel. Drag starts off whatever the inspector value.
    /// </summary>
    void Start()
    {
        originPosZ = curPosZ = targetPosZ = transform.localPosition.z;

        originPos = transform.localPosition;
        state = State.Default;

        attachScale = transform.localScale.x;
        targetAttachScale=originScale = transform.localScale.x;
        floating = false;
        Col = GetComponent<BoxCollider>();
        TouchSystem.Instance.AddTouchDelegate(OnTouch, TouchWoosun.TRAY_ITEMS);

        enableDrag = false;

        trans = transform;
    }
    /// <summary>
    /// Ignores touches while drag is off. A Press whose ray hits the collider is claimed, marked
    /// Used with this as UserData, and the scale target drops to 0.8. A closed tray panel is opened
    /// and both GUI buttons are switched. Release restores the rest scale and frees the touch.
    /// </summary>
    public void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
        if(!enableDrag)
        {
            return;
        }
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, true);
            if (touch != null)
            {
                targetAttachScale = 0.8f;
                touch.UserData = this;
                touch.Used = true;

                if (SunbanJojulja.Instance.IsClosed)
                {
                    SunbanJojulja.Instance.Open();
                    Singleton<GuiJojulja>.Instance.trayRootButton.GetComponent<TrayButton>().ChangeButton();
                    Singleton<GuiJojulja>.Instance.backButton.GetComponent<BackButton>().ChangeButton();
                }
            }

        }
        else
        {
            if (touch.State == MTouchState.Release)
            {
                targetAttachScale = originScale;
                touch = null;

            }
        }


    }
    /// <summary>
    /// Hides the grandchild of each holder, the objects MoldingJojulja treats as filled moulds, so
    /// all six read as empty. Each must carry a BbangTul or the lookup throws.
    /// </summary>
    public void InitTul()
    {
        Debug.Log("initTul!"+originScale);
        holderA.GetChild(0).GetChild(0).GetComponent<BbangTul>().gameObject.SetActive(false);
        holderB.GetChild(0).GetChild(0).GetComponent<BbangTul>().gameObject.SetActive(false);
        holderC.GetChild(0).GetChild(0).GetComponent<BbangTul>().gameObject.SetActive(false);
        holderD.GetChild(0).GetChild(0).GetComponent<BbangTul>().gameObject.SetActive(false);
        holderE.GetChild(0).GetChild(0).GetComponent<BbangTul>().gameObject.SetActive(false);
        holderF.GetChild(0).GetChild(0).GetComponent<BbangTul>().gameObject.SetActive(false);
    }

    public void FloatTo(Vector3 pos)
    {

        floatPosTarget = pos;
    }

    void OnTouchRelease()
    {
        StartCoroutine(DelayReleaseCo());
    }


  

 

    /// <summary>
    /// A Layer of -1 leaves layers alone. Otherwise the root takes that layer and
    /// ChangeLayersRecursively is called with "tray". Floating shrinks the tray toward 0.25.
    /// </summary>
    public void StartFloat(int Layer = -1)
    {
        if (Layer != -1)
        {
            gameObject.layer = Layer;
            MathHelperDonut.ChangeLayersRecursively(trans, "tray");
        }
        floating = true;
        targetAttachScale = 0.25f;

    }

    /// <summary>
    /// Puts the root on layer 13, calls ChangeLayersRecursively with "tool", and returns the scale
    /// target to the rest scale.
    /// </summary>
    public void StopFloat()
    {
        floating = false;
        gameObject.layer = 13;
        MathHelperDonut.ChangeLayersRecursively(trans, "tool");

        targetAttachScale = originScale;
    }

    void Update()
    {
        if (!enableDrag)
        {

            // State positions the tray only while drag is off. Default eases back to the starting
            // Z, and ReadyMolding, MoldingA and MoldingB step to -0.022, -0.0122 and -0.002. X and
            // Y are kept.
            switch (state)
            {
                case State.Default:
                    targetPosZ = originPosZ;
                    break;
                case State.ReadyMolding:
                    targetPosZ = -0.022f;
                    break;
                case State.MoldingA:
                    targetPosZ = -0.0122f;
                    break;
                case State.MoldingB:
                    targetPosZ = -0.002f;
                    break;
            }

            curPosZ = Mathf.Lerp(curPosZ, targetPosZ, Time.deltaTime * 3);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, curPosZ);
        }

        else
        {
            if (touch != null)
            {
                // Floating snaps straight to the FloatTo target each frame.
                if (floating)
                {
                    Vector3 pos = Vector3.Lerp(floatPos, floatPosTarget, Time.deltaTime * 100f);
                    trans.position = floatPosTarget;
                }
                else
                {
                    Vector3 currentPos = trans.transform.position;
                    // Follows the point ScreenPositionAtCPosOnPlaneY gives for the tool's
                    // position, lifted 0.03 in Y, at rate 10.
                    Vector3 targetPos = touch.ScreenPositionAtCPosOnPlaneY(GiguJojulja.Instance.tool.position) + new Vector3(0, 0.03f, 0);
                    trans.position = Vector3.Lerp(currentPos, targetPos, Time.deltaTime * 10);
                }
            }

            else
            {
                // With no touch, the tray slides back to its starting local position at rate 20.
                Vector3 Mpos = Vector3.Lerp(trans.transform.localPosition, originPos, Time.deltaTime * 20);
                trans.transform.localPosition = Mpos;
            }

            // Scale eases toward targetAttachScale on all three axes at rate 10, so 0.8, 0.25 and
            // the rest scale blend in over several frames.
            Vector3 toolScale = new Vector3(targetAttachScale, targetAttachScale, targetAttachScale);
            trans.localScale = Vector3.Lerp(trans.localScale, toolScale, Time.deltaTime * 10);
        }
    }
    bool TouchFilter(MTouch filterTouch)
    {
        RaycastHit info;

        bool hit = Col.Raycast(filterTouch.ToRay(Singleton<GameCamera>.Instance.getCam()), out info, 1000f);

        return hit;
    }


    void OnDestroy()
    {
        if (TouchSystem.Instance != null)
        {
            TouchSystem.Instance.RemoveTouchDelegate(OnTouch);
        }
    }

    /// <summary>
    /// Turns drag back off one second after OnTouchRelease starts this.
    /// </summary>
    IEnumerator DelayReleaseCo()
    {
        yield return new WaitForSeconds(1f);
        enableDrag=false;
       
        yield return null;
    }
}
