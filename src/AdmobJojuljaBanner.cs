using UnityEngine;

/// <summary>
/// The AdMob banner at the bottom of the screen. Kept across scenes like AdmobJojulja.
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
}
