using UnityEngine;

/// <summary>
/// The AdMob banner at the bottom of the screen, requested at start while ads are on (ads mode 0)
/// and removed with this object. Kept across scenes like AdmobJojulja.
/// </summary>
public class AdmobJojuljaBanner : MonoBehaviour
{
    public static AdmobJojuljaBanner Instance;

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

    void Start()
    {
        if (LocalDataController.Instance == null || LocalDataController.Instance.GetAdsMode() == 0)
            AdmobService.RequestBanner();
    }

    void OnDestroy()
    {
        if (Instance == this)
            AdmobService.DestroyBanner();
    }
}
