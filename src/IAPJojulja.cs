using UnityEngine;

/// <summary>
/// Buys the shop's products through the store's billing service; only a paid answer unlocks the
/// product in LocalDataController.
/// </summary>
public class IAPJojulja : Singleton<IAPJojulja>
{
    public const string NoAdsProduct = "no_ads";
    public const string FryShapesProduct = "fry_shapes";

    public void BuyNoAds()
    {
        BillingService.Purchase(NoAdsProduct, OnPurchaseResult);
    }

    public void BuyFryShapes()
    {
        BillingService.Purchase(FryShapesProduct, OnPurchaseResult);
    }

    void OnPurchaseResult(string productId, bool paid)
    {
        if (!paid)
        {
            Debug.Log("purchase not paid: " + productId);
            return;
        }
        if (productId == NoAdsProduct)
            LocalDataController.Instance.SetAdsMode(1);
        else if (productId == FryShapesProduct)
            LocalDataController.Instance.SetFryShapeOn();
    }
}
