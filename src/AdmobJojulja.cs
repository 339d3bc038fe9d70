using UnityEngine;

/// <summary>
/// Interstitial ads through the AdMob service. Kept across scenes until AlvafenJojulja destroys it
/// before the title scene; a second copy removes itself. No ad loads or shows once ads are bought
/// off (LocalDataController's ads mode is not 0).
/// </summary>
public class AdmobJojulja : MonoBehaviour
{
    public static AdmobJojulja Instance;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LoadAd()
    {
        if (AdsOn())
            AdmobService.LoadInterstitial();
    }

    public void ShowAd()
    {
        if (AdsOn())
            AdmobService.ShowInterstitial();
    }

    static bool AdsOn()
    {
        return LocalDataController.Instance == null || LocalDataController.Instance.GetAdsMode() == 0;
    }
}
