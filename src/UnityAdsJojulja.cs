/*
 * Shows Unity Ads rewarded videos on the "rewardedVideo" placement and applies a reward only when
 * the player finishes watching. ShowRewardAdGiftBox pairs with HandleResultGiftBox, which grants
 * food and removes the gift box. ShowRewardAd pairs with HandleResult, which unlocks the item
 * currently selected in GuiJojulja. Each handler is passed through ShowOptions, so it runs only
 * after Advertisement.Show reports a result.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdsJojulja : Singleton<UnityAdsJojulja>
{
    NangjangEumsikSpawner currentNangJangSpawner;

    public void ShowRewardAdGiftBox()
    {
        Debug.Log("view");
        string tmpZoneId = "rewardedVideo";
        // If the placement is not ready, the call does nothing: no ad is shown, no callback fires
        // and no reward is given.
        if (Advertisement.IsReady(tmpZoneId))
        {
            ShowOptions showOption = new ShowOptions();
            showOption.resultCallback = HandleResultGiftBox;

            Advertisement.Show(tmpZoneId, showOption);
        }
    }
    private void HandleResultGiftBox(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Player Gains +5 gems");
                // The food grant, UI swap and gift box removal happen only on a full view.
                LocalDataController.Instance.SetExFood();
                Singleton<GuiJojulja>.Instance.HideAdsUI();
                Singleton<GuiJojulja>.Instance.ShowCongratsUI();
                Singleton<GiftBoxController>.Instance.DeleteGiftBox();
                break;

            case ShowResult.Skipped:
                Debug.Log("player did not fully watch ad");
                break;
            case ShowResult.Failed:
                Debug.Log("player filed to launch the ad");
                break;

        }
    }

    public void ShowRewardAd()
    {
        string tmpZoneId = "rewardedVideo";
        if (Advertisement.IsReady(tmpZoneId))
        {
            ShowOptions showOption = new ShowOptions();
            showOption.resultCallback = HandleResult;

             Advertisement.Show(tmpZoneId, showOption);
        }
    }

    private void HandleResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:

                // Checks the tray component types in this fixed order. Only the first type found
                // on the selected object is unlocked, and that component's play button is then
                // destroyed. If none match, nothing changes.
                var curSelectedItem = Singleton<GuiJojulja>.Instance.curSelectedItem;

                if(curSelectedItem.GetComponent<BottomTrayTopingItem>() != null){
                    curSelectedItem.GetComponent<BottomTrayTopingItem>().UnlockItem();
                    Destroy(curSelectedItem.GetComponent<BottomTrayTopingItem>().playBtn);

                }else if(curSelectedItem.GetComponent<BottomTrayBoxItem>() != null){
                    curSelectedItem.GetComponent<BottomTrayBoxItem>().UnlockItem();
                    Destroy(curSelectedItem.GetComponent<BottomTrayBoxItem>().playBtn);

                }
                else if(curSelectedItem.GetComponent<BottomTrayParticleItem>() != null){
                    curSelectedItem.GetComponent<BottomTrayParticleItem>().UnlockItem();
                    Destroy(curSelectedItem.GetComponent<BottomTrayParticleItem>().playBtn);
                }
                else if(curSelectedItem.GetComponent<BottomTrayItem>() != null){
                    curSelectedItem.GetComponent<BottomTrayItem>().UnlockItem();
                    Destroy(curSelectedItem.GetComponent<BottomTrayItem>().playBtn);
                }
                else if(curSelectedItem.GetComponent<BottomTrayPippingItem>() != null){
                    curSelectedItem.GetComponent<BottomTrayPippingItem>().UnlockItem();
                    Destroy(curSelectedItem.GetComponent<BottomTrayPippingItem>().playBtn);
                }
                else if(curSelectedItem.GetComponent<NangjangEumsikSpawner>() != null){
                    curSelectedItem.GetComponent<NangjangEumsikSpawner>().UnlockItem();
                    Destroy(curSelectedItem.GetComponent<NangjangEumsikSpawner>().playBtn);
                }
                break;
            // A skipped or failed view leaves the selected item locked.
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }
}
