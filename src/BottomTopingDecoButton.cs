/*
 * Runs one tab button of the bottom topping tray, tied to the BottomTopingSunbanJojulja manager by
 * its idx. A press on its collider, seen through the GUI camera, reports idx to the manager
 * through OnItemChange. That call raises OnButtonClicked on every subscribed button, this one
 * included, so each plays its tab animation with an open or close sound. The isTrayOn flag,
 * flipped by ChangeButton or ChangePos, sets where the tab slides in Update. On the button
 * matching the manager's currentIdx, it also picks whether trayOn or trayOff is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottomTopingDecoButton : MonoBehaviour {

    protected MTouch touch;
    private bool isVisible = false;
    private Animation animation;
    public Collider col;


    public Transform trayOn;
    public Transform trayOff;

    public Transform trayP;
    private Vector3 orgP;
    private Vector3 downP;
    private float moveY = 0.2f;
    private Vector3 targetP;
    private bool isTrayOn = true;

    public bool isBottom = false;
    public int idx;

    // Use this for initialization
    void Start () {
        // Subscribes first, so the manager singleton must exist by this Start.
        Singleton<BottomTopingSunbanJojulja>.Instance.OnButtonClicked += new BottomTopingSunbanJojulja.OnButtonClickedHandler(OnOtherButtonClicked);
        this.animation = this.GetComponentInChildren<Animation>();
        this.isVisible = false;
        isTrayOn = false;

        orgP = trayP.localPosition;
        // The target while isTrayOn is 0.3 above orgP on local y.
        downP = orgP + new Vector3(0, 0.3f, 0);
        targetP = orgP;

        
        // Point at 90% of the screen width on the top edge, e.g. x 972 on a 1080-wide screen; cast
        // onto a plane 0.3 in front of the GUI camera, its x and z place the button while the
        // button keeps its own y.
        Vector2 p = new Vector2(Screen.width - Screen.width * 0.1f, Screen.height);

        Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
        Vector3 cp = Singleton<GUICamera>.Instance.getCam().transform.position;
        Plane plane = new Plane(forward, cp + forward * 0.3f );
        Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(p);
        float distance;

        plane.Raycast(ray, out distance);

        transform.position = new Vector3(ray.GetPoint(distance).x, transform.position.y, ray.GetPoint(distance).z);



        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
    }

    public void OnTouch(List<MTouch> touches)
    {
        if (touch == null)
        {
            // Acts only on the press frame and clears touch at once, so each press is handled
            // once.
            touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(TouchFilter), false);

            if (touch != null)
            {
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1.0f, -1);
                OnRelease();

                touch = null;
            }
        }    
    }


    public void OnRelease()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1.0f, -1);
        // The manager decides whether to close, open or switch items, and broadcasts the click to
        // all buttons.
        Singleton<BottomTopingSunbanJojulja>.Instance.OnItemChange(idx);

        // Both branches play the same animation; only the sound differs, TrayOpen while isTrayOn
        // is false and TrayClose otherwise.
        if (isTrayOn == false)
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TrayOpen, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");

        }
        else
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TrayClose, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");
        }





        touch = null;
    }


    public void OnOtherButtonClicked(int idx)
    {
        

        // Runs on every button for each click; the idx argument is not consulted.
        if (isTrayOn == false)
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TrayOpen, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");

        }
        else
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TrayClose, 0.3f, -1);
            trayP.transform.GetComponent<Animation>().Play("buttonAnimDeco");
        }

    }





    public void Update()
    {
        Vector3 trayPos = trayP.localPosition;
        // Eases toward the raised target while isTrayOn, or back to orgP otherwise, by
        // Time.deltaTime*10 of the gap per frame.
        trayPos.y = Mathf.Lerp(trayPos.y, isTrayOn ? downP.y : orgP.y, Time.deltaTime * 10);
        trayP.localPosition = trayPos;
    }



    public void ChangeButton()
    {
        // Toggles isTrayOn; the trayOn/trayOff swap happens only on the button whose idx equals
        // the manager's currentIdx.
        if (isTrayOn == true)
        {
            trayOffF();
        }
        else
        {
            trayOnF();
        }
    }







    /// <summary>
    /// Flips isTrayOn without touching trayOn or trayOff.
    /// </summary>
    public void ChangePos()
    {
        if (isTrayOn == true)
            isTrayOn = false;
        else
            isTrayOn = true;
    }


    private void trayOnF()
    {
        if (Singleton<BottomTopingSunbanJojulja>.Instance.currentIdx == idx)
        {
            trayOff.gameObject.SetActive(false);
            trayOn.gameObject.SetActive(true);
        }

        isTrayOn = true;

    }
    
    
    private void trayOffF()
    {
        if (Singleton<BottomTopingSunbanJojulja>.Instance.currentIdx == idx)
        {
            trayOff.gameObject.SetActive(true);
            trayOn.gameObject.SetActive(false);
        }

        isTrayOn = false;
    }

    protected bool TouchFilter(MTouch touch)
    {
        RaycastHit hitInfo;
        return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hitInfo, 1000f);
    }











    public void Show()
    {
        // Returns early only when already visible and the manager is closed; every other case sets
        // the flag.
        if (isVisible == true && Singleton<BottomTopingSunbanJojulja>.Instance.IsClosed == true)
            return;


        isVisible = true;
    }

    public void Hide()
    {
        // Mirror of Show: it skips only when already hidden and the manager is open.
        if (isVisible == false && Singleton<BottomTopingSunbanJojulja>.Instance.IsClosed == false)
            return;


        isVisible = false;
    }
    
    
    public bool IsVisible()
    {
        return isVisible;
    }
}
