/*
 * Places a GUI button near the top-left of the screen, pulses it while food is on the table, and
 * on a tap or an Android back press plays a click animation, then resets the GUI and loads the
 * Jubang scene. Start registers OnTouch with the touch system and OnRelease with the back-press
 * event, and both paths end in OnRelease, which starts the ClickBtn coroutine. Update polls the
 * table food count every frame to switch between the ping-pong and idle clips.
 */
using System.Collections;
using UnityEngine;

public class MoveToJubangButton : MonoBehaviour
{
    public Animation anim;

    private BackButton.BackButtonHandler onToolLoaded;

    private float moveY = 0.2f;

    protected MTouch touch;

    private Renderer sprite;

    private bool isVisible;

    private Animation animation;

    private Collider col;

    private GiguJojulja curTool;

    private bool isInJubang;

    /// <summary>
    /// Lock-free add and remove: each loop reads the current delegate, builds the combined or
    /// reduced list, and swaps it in with CompareExchange only if no other thread changed the field
    /// in between; otherwise it retries with the newer value.
    /// </summary>
    public event BackButton.BackButtonHandler OnToolLoaded
    {
        add
        {
            BackButton.BackButtonHandler backButtonHandler = onToolLoaded;
            BackButton.BackButtonHandler backButtonHandler2;
            do
            {
                backButtonHandler2 = backButtonHandler;
                backButtonHandler = System.Threading.Interlocked.CompareExchange(ref onToolLoaded, (BackButton.BackButtonHandler)System.Delegate.Combine(backButtonHandler2, value), backButtonHandler);
            }
            while (backButtonHandler != backButtonHandler2);
        }
        remove
        {
            BackButton.BackButtonHandler backButtonHandler = onToolLoaded;
            BackButton.BackButtonHandler backButtonHandler2;
            do
            {
                backButtonHandler2 = backButtonHandler;
                backButtonHandler = System.Threading.Interlocked.CompareExchange(ref onToolLoaded, (BackButton.BackButtonHandler)System.Delegate.Remove(backButtonHandler2, value), backButtonHandler);
            }
            while (backButtonHandler != backButtonHandler2);
        }
    }

    public void Start()
    {
        animation = GetComponentInChildren<Animation>();
        isVisible = false;
        col = GetComponentInChildren<Collider>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
        Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed += OnRelease;
        // Screen point 14% of the width in from the left edge, on the top edge; on a 1000x600
        // screen that is (140, 600).
        Vector2 screenPosition = new Vector2(0f + (float)Screen.width * 0.14f, Screen.height);
        Vector3 forward = Singleton<GUICamera>.Instance.getCam().transform.forward;
        Vector3 position = Singleton<GUICamera>.Instance.getCam().transform.position;
        // Plane facing the GUI camera 0.3 units in front of it, so the ray hit gives the world
        // point under that screen point at a fixed depth.
        Plane plane = new Plane(forward, position + forward * 0.3f);
        Ray ray = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(screenPosition);
        float enter;
        plane.Raycast(ray, out enter);
        // Only x and z come from the hit point; the button keeps its own height.
        base.transform.position = new Vector3(ray.GetPoint(enter).x, base.transform.position.y, ray.GetPoint(enter).z);
    }

    private void OnDestroy()
    {
        // The singleton may already be gone when this object is destroyed, so it is checked before
        // unsubscribing.
        if (Singleton<AlvafenJojulja>.Instance != null)
        {
            Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed -= OnRelease;
        }
    }

    public void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
        // A new press is looked for only when no touch is held; a press whose ray hits the button
        // runs the same path as the back key, and the touch is cleared at once so each press acts
        // only once.
        bool flag = touch == null;
        if (flag)
        {
            touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);
            if (touch != null)
            {
                bool flag2 = TouchFilter(touch);
                if (flag2)
                {
                    OnRelease();
                }
                touch = null;
            }
        }
    }

    public void OnRelease()
    {
        // Does nothing while the button's GameObject is inactive or when no JuingongViewJojulja
        // instance exists.
        bool flag = !base.gameObject.activeSelf;
        if (!flag)
        {
            bool flag2 = Singleton<JuingongViewJojulja>.Instance != null;
            if (flag2)
            {
                StartCoroutine(ClickBtn());
                Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1f, -1f);
            }
        }
    }

    public void Update()
    {
        // Pulses while at least one table food item exists; the IsPlaying checks keep Play from
        // restarting the clip on every frame.
        bool flag = Singleton<EumsikJojulja>.Instance.tableFood.Count > 0;
        if (flag)
        {
            bool flag2 = !anim.IsPlaying("buttonAnimPingPong");
            if (flag2)
            {
                OnPingpongAnim();
            }
        }
        else
        {
            bool flag3 = anim.IsPlaying("buttonAnimPingPong");
            if (flag3)
            {
                OffPingpongAnim();
            }
        }
    }

    private void OnPingpongAnim()
    {
        anim.Play("buttonAnimPingPong");
    }

    private void OffPingpongAnim()
    {
        anim.Play("buttonAnimIdle");
    }

    /// <summary>
    /// True when the touch ray from the GUI camera hits this button's child collider within 1000
    /// units.
    /// </summary>
    protected bool TouchFilter(MTouch touch)
    {
        RaycastHit raycastHit;
        return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out raycastHit, 1000f);
    }

    private IEnumerator ClickBtn()
    {
        // The scene switch waits for the full press clip; the GUI is reset before LoadScene and
        // the Sikdang button hidden right after it.
        anim.Play("buttonAnimNormal");
        yield return new WaitForSeconds(anim.GetClip("buttonAnimNormal").length);
        Singleton<GuiJojulja>.Instance.Init();
        Singleton<SceneLoader>.Instance.LoadScene(SceneLoader.SceneList.Jubang);
        Singleton<GuiJojulja>.Instance.HideSikdangBtn();
        anim.Play("buttonAnimIdle");
        yield return new WaitForSeconds(anim.GetClip("buttonAnimIdle").length);
        yield return null;
    }

    public delegate void BackButtonHandler();
}
