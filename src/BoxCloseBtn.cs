/*
 * Positions a GUI button near the top-left of the screen and turns touches on its collider into
 * close and open calls on the togo box held by DecoDishJojulja. Start registers OnTouch with the
 * touch system and routes the Android back event to OnRelease, and OnDestroy unsubscribes it
 * again. OnTouch keeps one touch at a time: a press on the collider closes the box, and the
 * release of that touch opens it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoxCloseBtn : MonoBehaviour
{

    /// <summary>
    /// Touch currently claimed by this button; while it is null, OnTouch looks for a new one.
    /// </summary>
    protected MTouch touch;
    private Renderer sprite;
    private bool isVisible;
    private Animation animation;
    private Collider col;
    private GiguJojulja curTool;
    private bool isInJubang;
    public Animation anim;
    public delegate void BackButtonHandler();

    public event BackButtonHandler OnToolLoaded;
    private float moveY = 0.2f;

    public void Start()
    {
        animation = GetComponentInChildren<Animation>();
        isVisible = false;
        col = GetComponentInChildren<Collider>();

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
        Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed += OnRelease;


        // Screen point at 12% of the width on the top edge, e.g. x 96 on an 800-pixel screen; its
        // ray meets a plane 0.3 units in front of the GUI camera, and only the hit's x and z are
        // used, so the button keeps its own height.
        Vector2 a = new Vector2(0 + Screen.width * 0.12f, Screen.height);
        Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
        Vector3 position = Singleton<GUICamera>.Instance.getCam().transform.position;
        Plane plane = new Plane(forward, position + forward * 0.3f);
        Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(a);
        float distance;
        plane.Raycast(ray, out distance);


        transform.position = new Vector3(ray.GetPoint(distance).x, transform.position.y, ray.GetPoint(distance).z);
    }

    void OnDestroy()
    {
        if (Singleton<AlvafenJojulja>.Instance != null)
        {
            Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed -= OnRelease;
        }
    }


    public void OnTouch(List<MTouch> touches)
    {
        if (touch == null)
        {
            // FilterTouch picks a touch that passes TouchFilter, meaning its ray from the GUI
            // camera hits this button's collider.
            touch = TouchSystem.FilterTouch(new TouchSystem.TouchCondition(TouchFilter), false);
            if (touch != null)
            {
                Singleton<SoriJojulja>.Instance.StopAllEffects();

                if (TouchFilter(touch) && touch.State == MTouchState.Press)
                {
                    OnRelease();
                }
            }
        }
        else
        {
            if (touch.State == MTouchState.Release)
            {
                touch = null;
                Singleton<DecoDishJojulja>.Instance.togoBox.transform.GetComponent<TogoBox>().SetOpen();
            }
        }
    }

    public void OnRelease()
    {
        if (Singleton<DecoDishJojulja>.Instance != null)
        {
            Singleton<DecoDishJojulja>.Instance.togoBox.transform.GetComponent<TogoBox>().SetClose();
        }
    }

    protected bool TouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000.0f);
    }

    IEnumerator ClickBtn()
    {
        anim.Play("buttonAnimNormal");
        // Load is issued only after the press clip's full length has elapsed.
        yield return new WaitForSeconds(anim.GetClip("buttonAnimNormal").length);
        Singleton<GiguLoader>.Instance.Load("JuBang", -1);
        anim.Play("buttonAnimIdle");
        yield return new WaitForSeconds(anim.GetClip("buttonAnimIdle").length);
        yield return null;
    }
}
