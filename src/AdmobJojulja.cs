using UnityEngine;

/// <summary>
/// Interstitial ads through the AdMob service. Kept across scenes until AlvafenJojulja destroys it
/// before the title scene; a second copy removes itself.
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
        AdmobService.LoadInterstitial();
    }

    public void ShowAd()
    {
        AdmobService.ShowInterstitial();
    }
}
