/*
 * Places a GUI button near the top-right of the screen and opens or closes a bottom panel when it
 * is pressed. Start positions the button and registers OnTouch at GUI priority. A press on col
 * calls OnRelease, which plays sounds, opens or closes BottomSunbanJojulja according to isTrayOn,
 * and replays the button animation. isTrayOn changes only through ChangeButton, which swaps the
 * trayOn and trayOff visuals, while Update eases trayP toward its raised or original height.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// menu > back button script
/// </summary>
public class TrayBottomButton : MonoBehaviour
{
    protected MTouch touch;

    public Collider col;
    bool isVisible = false;

    public Transform trayOn;
    public Transform trayOff;
    public Transform trayP;
    Vector3 orgP;
    Vector3 downP;
    Vector3 targetP;

    public bool isBottom;

    float moveY = 0.2f;

    bool isTrayOn = true;

    public Sprite moldingButton;
    public Sprite pippingButton;

    public Sprite tuigimgiButton;

    Animation animation;
    void Start()
    {
        animation = GetComponentInChildren<Animation>();
        this.isVisible = false;
        isTrayOn = false;

        orgP = trayP.localPosition;
        // downP is 0.3 higher in local y, and Update moves trayP there while isTrayOn is true.
        downP = orgP + new Vector3(0, 0.3f, 0);
        targetP = orgP;

        // Screen point at 90% of the width on the top edge, such as x 972 on a 1080-wide screen.
        // Its ray meets a plane 0.3 units in front of the GUI camera, and the button takes that
        // point's x and z while keeping its own y.
        Vector2 nearPoint = new Vector2(Screen.width - Screen.width * 0.1f, Screen.height);

        Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
        Vector3 guiPos = Singleton<GUICamera>.Instance.getCam().transform.position;
        Plane plane = new Plane(forward, guiPos + forward * 0.3f);
        Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(nearPoint);
        float distance;

        plane.Raycast(ray, out distance);
        transform.position = new Vector3(ray.GetPoint(distance).x, transform.position.y, ray.GetPoint(distance).z);

        // GUI priority 10 is the highest in TouchWoosun, so this button sees touches before TOOL
        // and FOOD handlers.
        Singleton<TouchSystem>.Instance.AddTouchDelegate(this.OnTouch, TouchWoosun.GUI);
    }

    public void OnTouch(List<MTouch> touches)
    {
        if (this.touch == null)
        {
            // Reads the singleton's activeTouch rather than the touches argument, and acts on a
            // matching press at once instead of waiting for release.
            this.touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);
            if (this.touch != null && TouchFilter(touch))
            {
                OnRelease();
            }
        }
    }

    public void OnRelease()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton,1f,-1f);
        if (!isTrayOn)
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TrayOpen, 0.3f, -1f);
            Singleton<BottomSunbanJojulja>.Instance.Open();
            trayP.transform.GetComponent<Animation>().Play("buttonAnim");
        }
        else
        {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.TrayClose, 0.3f, -1f);
            Singleton<BottomSunbanJojulja>.Instance.Close();
            trayP.transform.GetComponent<Animation>().Play("buttonAnim");
        }
        // Clearing the touch at once lets the next press act again; isTrayOn is left unchanged
        // here.
        touch = null;
    }

    public void Update()
    {
        var pos = trayP.localPosition;
        // Lerp by deltaTime*10 closes a fixed share of the gap each frame, about 0.167 at 60 fps,
        // easing toward the target while that factor stays below 1.
        pos.y = Mathf.Lerp(pos.y, isTrayOn ? downP.y : orgP.y, Time.deltaTime * 10);
        trayP.localPosition = pos;
    }

    public void ChangeButton()
    {
        if (isTrayOn) trayOffF();
        else trayOnF();
    }

    void trayOnF()
    {
        trayOff.gameObject.SetActive(false);
        trayOn.gameObject.SetActive(true);
        isTrayOn = true;
    }

    void OnEnable()
    {
        // The sprite follows whichever scene singleton exists, checking MoldingJojulja first; with
        // neither, the sprite is left as it is.
        if(Singleton<MoldingJojulja>.Instance!=null)
        {
            trayOff.GetComponent<SpriteRenderer>().sprite = moldingButton;
        }
        else if(Singleton<PippingMachineController>.Instance!=null)
        {
            trayOff.GetComponent<SpriteRenderer>().sprite = pippingButton;
        }
    }

    void trayOffF()
    {
        trayOff.gameObject.SetActive(true);
        trayOn.gameObject.SetActive(false);
        if(Singleton<MoldingJojulja>.Instance!=null)
        {
            trayOff.GetComponent<SpriteRenderer>().sprite = moldingButton;
        }
        else if (Singleton<PippingMachineController>.Instance != null)
        {
            trayOff.GetComponent<SpriteRenderer>().sprite = pippingButton;
        }
        isTrayOn = false;
    }


    protected bool TouchFilter(MTouch touch)
    {
        RaycastHit hit;
        // Uses the GUI camera's ray so the hit test matches where the button is drawn.
        return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
    }

    public void Show()
    {
        // Returns early only when already visible and the panel is closed. Either way the flag
        // ends true, and nothing else changes.
        if (this.isVisible && Singleton<BottomSunbanJojulja>.Instance.IsClosed)
        {
            // already show
            return;
        }
        this.isVisible = true;
    }

    public void Hide()
    {
        // Either path leaves the flag false; only the flag is touched.
        if (!this.isVisible && !Singleton<BottomSunbanJojulja>.Instance.IsClosed)
        {
            // already hide
            return;
        }
        this.isVisible = false;
    }

    public bool IsVisible()
    {
        return this.isVisible;
    }
}
