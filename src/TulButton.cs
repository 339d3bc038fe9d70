/*
 * A back button shown through the GUI camera. Start places it at the top of the screen, 12% in
 * from the left or right edge. It also subscribes OnTouch and the Android back key. Both paths end
 * in OnRelease, which plays the tool back-button sound while a TulController exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class TulButton : MonoBehaviour {
    protected MTouch touch;

    public delegate void BackButtonHandler();
    public event BackButton.BackButtonHandler OnToolLoaded;

    private Renderer sprite;
    private bool isVisible;
    private Animation animation;

    private Collider col;

    private GiguJojulja curTool;
    private bool isInJubang;

    public Animation anim;

    public bool isLeft;

    public void Start() {
        animation = GetComponentInChildren<Animation>();

        isVisible = false;

        col = GetComponentInChildren<Collider>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);

        Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed += OnRelease;

        Vector2 pos;
        if (isLeft) {
            pos = new Vector2(0 + Screen.width * 0.12f, Screen.height);
        } else {
            // Example: with a screen width of 1000, the right button sits at x = 880 and the left
            // one at x = 120.
            pos = new Vector2(Screen.width - Screen.width * 0.12f, Screen.height);
        }
        var camForward = Singleton<GUICamera>.Instance.getCam().transform.forward;
        var camPos = Singleton<GUICamera>.Instance.getCam().transform.position;
        // The screen point is projected onto a plane 0.3 in front of the GUI camera. Only X and Z
        // are taken from it, so the button keeps its own Y.
        var camPlane = new Plane(camForward, camPos + camForward * 0.3f);
        var camRay = Singleton<GUICamera>.Instance.getCam().ScreenPointToRay(pos);

        float enter;
        camPlane.Raycast(camRay, out enter);
        transform.position = new Vector3(camRay.GetPoint(enter).x, transform.position.y, camRay.GetPoint(enter).z);
    }

    void OnDestroy() {
        if (Singleton<AlvafenJojulja>.Instance != null) {
            Singleton<AlvafenJojulja>.Instance.OnAndroidBackPressed -= OnRelease;
        }
    }

    public void OnTouch(List<MTouch> touches) {
        // A destroyed Unity object compares equal to null, so a callback that outlives the button
        // does nothing.
        if (this == null) {
            return;
        }
        if (touch == null) {
            touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter, false);

            if (touch != null) {
                // Any press found here stops all sound effects before the hit test.
                Singleton<SoriJojulja>.Instance.StopAllEffects();
                if (TouchFilter(touch)) {
                    // When isBackBtnLimit is set, the press counts only if isBackAllowed is true.
                    // TulController clears isBackAllowed when it starts a filled mix and sets it
                    // again when the mix ends.
                    if (Singleton<GiguJojulja>.Instance.isBackBtnLimit) {
                        if (Singleton<GiguJojulja>.Instance.isBackAllowed)
                            OnRelease();
                    } else {
                        OnRelease();
                    }
                }

                // The touch is dropped at once, so each press triggers at most once and no release
                // is tracked.
                touch = null;

            }
        }
    }

    public void OnRelease() {
        if(Singleton<TulController>.Instance != null) {
            Singleton<SoriJojulja>.Instance.PlayEffect(Singleton<AlvafenSoriJungsim>.Instance.ToolBackButton, 1f, -1);
        }
    }

    protected bool TouchFilter(MTouch touch) {
        RaycastHit hitInfo;
        return col.Raycast(touch.ToRay(Singleton<GUICamera>.Instance.getCam()), out hitInfo, 1000);
    }

    private float moveY = 0.2f;
}
