/*
 * Turns a collider-backed button into a reward-ad trigger. A press on its collider, caught in the
 * GUI touch layer, stops all sound effects and asks UnityAdsJojulja for the gift-box reward ad.
 * ShowRewardBtn plays an intro clip and then an idle clip, and InitRewardBtn stops playback and
 * puts the button back where Start found it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RewardUI : MonoBehaviour {

    public delegate void BackButtonHandler();
    public event BackButton.BackButtonHandler OnToolLoaded;
    protected MTouch touch;
    Animation animation;
    Collider col;

    public Animation anim;
    public Vector3 originPos;
    public GameObject curObj;
    

    public void Start() {
        originPos = transform.position;
        animation = GetComponent<Animation>();
        col = GetComponent<Collider>();
        Singleton<TouchSystem>.Instance.AddTouchDelegate(OnTouch, TouchWoosun.GUI);

    }
    public void OnTouch(List<MTouch> touches) {

        // The touch is cleared within the same call, so each press is handled once and never
        // tracked through release.
        if (touch == null) {
            touch = TouchSystem.FilterTouch(MTouchState.Press, TouchFilter);

            if (touch != null) {
                Singleton<SoriJojulja>.Instance.StopAllEffects();

                if (TouchFilter(touch)) {
                    OnRelease();
                }

                touch = null;
            }
        }

    }

    public void OnRelease() {
        Debug.Log("onRelease");
        StartCoroutine(ClickBtn());
    }

    protected bool TouchFilter(MTouch touch) {
        RaycastHit hit;

        return col.Raycast(touch.ToRay(), out hit, 1000f);
    }


    public void InitRewardBtn() {
        anim.Stop();
        this.transform.position = originPos;
    }


    public void ShowRewardBtn() {
        StartCoroutine(ShowRewardBtnCo());
    }

    /// <summary>
    /// Waits the full length of rewardVid before switching to the idle clip.
    /// </summary>
    IEnumerator ShowRewardBtnCo() {

        Debug.Log("showReward!");
        anim.Play("rewardVid");
        yield return new WaitForSeconds(anim.GetClip("rewardVid").length);
        anim.Play("rewardVidIdle");
        yield return null;

    }


    IEnumerator ClickBtn() {
        Singleton<UnityAdsJojulja>.Instance.ShowRewardAdGiftBox();
        yield return null;
    }

}
