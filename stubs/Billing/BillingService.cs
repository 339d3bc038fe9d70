// Stand-in for the app store's billing service (in-app purchases): charges nothing and answers every purchase unpaid, unless a test itself calls PayNext for that product.
using System;
using System.Collections.Generic;

public static class BillingService
{
    public static List<string> Requests = new List<string>();
    static readonly HashSet<string> payNext = new HashSet<string>();

    // Test-only: the next purchase of productId answers paid, once.
    public static void PayNext(string productId)
    {
        payNext.Add(productId);
    }

    // Answers at once through onResult(productId, paid).
    public static void Purchase(string productId, Action<string, bool> onResult)
    {
        Requests.Add(productId);
        bool paid = payNext.Remove(productId);
        if (onResult != null)
            onResult(productId, paid);
    }

    public static void Reset()
    {
        Requests.Clear();
        payNext.Clear();
    }
}
