/*
 * Adds up to two clips to the `Animation` component at start. It crossfades to either one at once
 * over 0.12 s, stops the main clip and reports its length.
 */
using UnityEngine;

public class JubangGiguAni : MonoBehaviour {
    public AnimationClip giguAni;
    public AnimationClip giguAniIdle;

    [HideInInspector]
    public Animation ani;

    /// <summary>
    /// Skips null clips; each clip is registered under its own name, which the play calls use.
    /// </summary>
    void AddClip(AnimationClip clip) {
        if (clip == null)
            return;

        ani.AddClip(clip, clip.name);

    }
    // Use this for initialization
    void Start () {
        ani = GetComponent<Animation>();
        if (giguAni!=null) {
            AddClip(giguAni);
        }
        AddClip(giguAniIdle);
    }

    public void PlayAnimation() {
        if (giguAni!=null)
        {
            ani.CrossFadeQueued(giguAni.name, 0.12f, QueueMode.PlayNow);
        }
    }
    public void StopAnimation() {
        ani.Stop(giguAni.name);
    }

    public void PlayIdleAnimation() {
        if (giguAniIdle != null)
        {
            ani.CrossFadeQueued(giguAniIdle.name, 0.12f, QueueMode.PlayNow);
        }
    }

    /// <summary>
    /// Returns 0 when no main clip is assigned.
    /// </summary>
    public float GetAniLen()
    {
        if (giguAni == null)
        {
            return 0;
        }
        return giguAni.length;
    }
}
