/*
 * Switches the view between two camera setups and loads the matching scene. A press on col plays a
 * sound and runs DelayCo, which plays the hint animation, resets the GUI after 0.5 s and loads a
 * scene. ChangeCamPosition flips isInJubang, copying the target camera's local position into
 * GameCamera.OrgPos and its rotation onto the game camera. Update replays the hint every 5 seconds
 * of time with table food present.
 */
using UnityEngine;
using System.Collections;

public class MoveToJuBang : Singleton<MoveToJuBang> {

    public delegate void MoveToJuBangHandler();
    public event MoveToJuBangHandler OnToolLoaded;
    public event MoveToJuBangHandler OnToolFinished;

    public Camera jubangCamera;
    public Camera sikDangCamera;
    public Collider col;
    public FadingJojulja FadingJojulja;

    public bool isInJubang;

    Animation anim;

    float t;

    public void Start()
    {
        TouchSystem.Instance.AddTouchDelegate(OnTouch,TouchWoosun.SHELVES);
        anim = transform.GetComponent<Animation>();
    }
    bool TouchFilter(MTouch touch)
    {
        RaycastHit info;

        bool hit = col.Raycast(touch.ToRay(), out info, 1000f);

        return hit;
    }
    public void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
        MTouch filterTouch = TouchSystem.FilterTouch(touches, MTouchState.Press, TouchFilter, true);
        if (filterTouch != null)
        {
			SoriJojulja.Instance.PlayEffect(AlvafenSoriJungsim.Instance.ToolBackButton, 10f);
            StartCoroutine(DelayCo());
        }
    }

    public void Update()
    {
        // t advances only while tableFood is not empty and is not reset when it empties. So 3
        // seconds with food, a pause, then 2 more seconds with food still trigger the hint.
        if(EumsikJojulja.Instance.tableFood.Count >0)
        {
            t += Time.deltaTime;
            if (t > 5f)
            {
                PlayAnimation();
                t = 0f;
            }
        }
    }
    public void PlayAnimation()
    {
        anim.Play("moveToJubangHint");
    }
    public void ChangeCamPosition()
    {
        if (isInJubang == true)
        {
            Movetosikdang();
        }
        else
        {
            Movetojubang();
        }
        // Table food is handed to the tray before EumsikJojulja destroys its table copies.
        SunbanJojulja.Instance.AddTableFood();
        EumsikJojulja.Instance.DestroyTableFood();
    }
    public void Movetojubang()
    {
        
        MoveCameraDirectly(Singleton<GameCamera>.Instance.getCam() , jubangCamera);
        isInJubang = true;
        
        StartCoroutine(DelayCo());
        FadeToClear();
    }

    public void Movetosikdang()
    {
        MoveCameraDirectly(Singleton<GameCamera>.Instance.getCam(), sikDangCamera);
        isInJubang = false;
        StartCoroutine(DelayCo(SceneLoader.SceneList.Sikdang));
        FadeToClear();
    }
    /// <summary>
    /// Only OrgPos receives the target's local position, while rotation is copied in world space.
    /// movingCamera's position is not set here.
    /// </summary>
    public void MoveCameraDirectly(Camera movingCamera , Camera targetCamera)
    {
        Singleton<GameCamera>.Instance.OrgPos = targetCamera.transform.localPosition;

        movingCamera.transform.rotation = targetCamera.transform.rotation;
    }
    /// <summary>
    /// Raises OnToolLoaded only when something has subscribed.
    /// </summary>
    public void ChangeFinished()
    {
        if(OnToolLoaded==null)
        {
            return;
        }
        OnToolLoaded();
    }

    public void FadeToClear()
    {
        FadingJojulja.FadeToClearFromWhite();
    }
    public void FadeToWhite()
    {
        FadingJojulja.FadeToWhite();
    }
    /// <summary>
    /// The 0.5 s delay lets the hint animation and the click start before the GUI is reset and the
    /// scene is swapped to the given one, the kitchen unless told.
    /// </summary>
    IEnumerator DelayCo(SceneLoader.SceneList scene = SceneLoader.SceneList.Jubang)
    {
        anim.Play("moveToJubangHint");
        yield return new WaitForSeconds(0.5f);
        Singleton<GuiJojulja>.Instance.Init();
        SceneLoader.Instance.LoadScene(scene);
        yield return null;

    }
}
