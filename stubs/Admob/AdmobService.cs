// Stand-in for the mobile ads SDK (Google AdMob): shows nothing; it only counts what is asked of it so tests can read it back.
public static class AdmobService
{
    public static int InterstitialLoads;
    public static int InterstitialShows;
    public static bool InterstitialLoaded;
    public static int BannerRequests;
    public static bool BannerShown;

    public static void LoadInterstitial()
    {
        InterstitialLoads++;
        InterstitialLoaded = true;
    }

    // Shows (counts) the loaded interstitial; without one loaded it shows nothing.
    public static void ShowInterstitial()
    {
        if (!InterstitialLoaded)
            return;
        InterstitialShows++;
        InterstitialLoaded = false;
    }

    public static void RequestBanner()
    {
        BannerRequests++;
        BannerShown = true;
    }

    public static void DestroyBanner()
    {
        BannerShown = false;
    }

    public static void Reset()
    {
        InterstitialLoads = InterstitialShows = BannerRequests = 0;
        InterstitialLoaded = BannerShown = false;
    }
}
