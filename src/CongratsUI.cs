using UnityEngine;

/// <summary>
/// Congratulations popup: a press on the hide collider hides it, and a press on the get-it collider
/// hides it and opens the NangJang view.
/// </summary>
public class CongratsUI : MonoBehaviour
{
    public Collider getItCol;
    public Collider hideCol;

    protected MTouch touch = null;

    public void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
    }

    public void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
        MTouch hider = TouchSystem.FilterTouch(MTouchState.Press, HideTouchFilter);
        if (hider != null)
        {
            Singleton<GuiJojulja>.Instance.HideCongratsUI();
        }

        // The get-it touch is kept until release, and the fridge opens on that release: opened on the
        // press, the fridge would close again at once, as it does on any press that misses it.
        if (touch == null)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, GetItTouchFilter);

            if (touch != null)
            {
                Singleton<GuiJojulja>.Instance.HideCongratsUI();
            }
        }
        else
        {
            if (touch.State == MTouchState.Release)
            {
                touch = null;
                Singleton<NangJangJojulja>.Instance.QuickOpen();
            }
        }
    }

    protected bool GetItTouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return getItCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit,1000);
    }

    protected bool HideTouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return hideCol.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000);
    }


}
