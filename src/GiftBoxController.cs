using UnityEngine;

/// <summary>
/// The gift box in the dining room; it goes once its rewarded ad has been watched.
/// </summary>
public class GiftBoxController : Singleton<GiftBoxController>
{
    public void DeleteGiftBox()
    {
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
