/*
 * Acts as a GUI-camera button that plays a click sound and button animation and loads the GiguDeco
 * scene. This happens only on a press over its collider and only while a JuingongViewJojulja
 * instance exists. Touch rays are cast from the GUI camera, not the default camera.
 */
using UnityEngine;
using System.Collections;

public class ToolButtonUI : MonoBehaviour
{
    protected MTouch touch = null;
    Collider col;

    public Animation anim;

    public void Start()
    {
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);

        // The collider may sit on a child object.
        col = GetComponentInChildren<Collider>();

        Vector2 screenOrigin = new Vector2(0 + Screen.width * 0.15f, Screen.height);
        
        Vector3 normal = Singleton<GUICamera>.Instance.getCam().transform.forward;
        Vector3 posGui = Singleton<GUICamera>.Instance.getCam().transform.position;
        Plane guiPlane = new Plane(normal, posGui + normal * 0.3f);

        Ray guiRay = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(screenOrigin);
        float distance;
        guiPlane.Raycast(guiRay, out distance);
    }

    public void OnTouch(System.Collections.Generic.List<MTouch> touches)
    {
        if (touch == null)
        {
            // A pressed touch passing TouchFilter is picked, checked once more and cleared at
            // once, so each press gives at most one click.
            touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);

            if (touch != null)
            {
                if (TouchFilter(touch))
                {
                    OnRelease();
                }

                touch = null;
            }
        }
    }

    public void OnRelease()
    {
        if (Singleton<JuingongViewJojulja>.Instance != null)
        {
            StartCoroutine(ClickBtn());
        }
    }

    protected bool TouchFilter(MTouch touch)
    {
        RaycastHit hit;
        return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hit, 1000f);
    }

    /// <summary>
    /// The scene load is requested immediately. The wait only lets the click clip finish before the
    /// button goes back to its idle clip.
    /// </summary>
    private IEnumerator ClickBtn()
    {
        Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1f);

        anim.Play("buttonAnimNormal");
        string sceneName = "GiguDeco";
        Singleton<GiguLoader>.Instance.Load(sceneName);
        yield return new WaitForSeconds(anim.GetClip("buttonAnimNormal").length);
        anim.Play("buttonAnimIdle");

        yield return null;
    }

}
