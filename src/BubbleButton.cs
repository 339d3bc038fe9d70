/*
 * A GUI button whose two sprite renderers fade in while isTrayOn is set and out while it is clear,
 * with buttonOn and buttonOff switching the flag. SetSprite swaps the inner sprite by index. Start
 * registers OnTouch with the touch system and the Android back event, and OnDestroy unsubscribes
 * that event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BubbleButton : MonoBehaviour
{

    protected MTouch touch;
    private Renderer sprite;
    private bool isVisible;
    private Animation animation;
    private Collider col;
    private GiguJojulja curTool;
    private bool isInJubang;
    public Animation anim;

    public List<Sprite> bubbleSpriteList;

    public delegate void BackButtonHandler();

    public event BackButton.BackButtonHandler OnToolLoaded;
    private float moveY = 0.2f;
    private float tgScale;

    public Transform spriteImg;
    public bool isTrayOn;

    public void Start()
    {
        animation = GetComponentInChildren<Animation>();
        isVisible = false;
        col = GetComponentInChildren<Collider>();
        tgScale = 0f;

        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);
        Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed += OnRelease;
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
            // Takes a pressed touch whose ray hits this button and lets it go again in the same
            // call, so no touch is held across frames.
            touch = TouchSystem.FilterTouch(MTouchState.Press, new TouchSystem.TouchCondition(TouchFilter), false);
            if (touch != null)
            {
                Singleton<SoriJojulja>.Instance.StopAllEffects();
                if (TouchFilter(touch))
                {
                    OnRelease();


                }
                touch = null;
            }
        }
    }

    public void SetSprite(int next)
    {
        // Any index past the end of the list falls back to the first sprite, e.g. with three
        // sprites 5 becomes 0.
        if (bubbleSpriteList.Count - 1 < next)
        {
            next = 0;
        }
        transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().sprite = bubbleSpriteList[next];
    }

    public void OnRelease()
    {
    }

    protected bool TouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000.0f);
    }

    public void Update()
    {
        // tgScale serves as alpha: it eases toward 1 or 0 at a factor of 10 per second, about a
        // sixth of the gap per frame at 60 fps, and tints both the child sprite and that child's
        // own child.
        tgScale = Mathf.Lerp(tgScale, isTrayOn ? 1f : 0f, Time.deltaTime * 10f);
        transform.GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1,1,1, tgScale);
        transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, tgScale);
    }

    public void buttonOn()
    {
        isTrayOn = true;        
        Debug.Log(isTrayOn);
    }
    public void buttonOff()
    {
        isTrayOn = false;
    }

    IEnumerator ClickBtn()
    {
        anim.Play("buttonAnimNormal");
        yield return new WaitForSeconds(anim.GetClip("buttonAnimNormal").length);
        // Load is issued only after the press clip's full length has elapsed.
        Singleton<GiguLoader>.Instance.Load("JuBang", -1);
        anim.Play("buttonAnimIdle");
        yield return new WaitForSeconds(anim.GetClip("buttonAnimIdle").length);
        yield return null;
    }
}
