// Stand-in for the mobile ads SDK (Google AdMob): shows nothing; it only counts what is asked of it so tests can read it back.
public static class AdmobService
{
    public static int InterstitialLoads;
    public static int InterstitialShows;
    public static bool InterstitialLoaded;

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

    public static void Reset()
    {
        InterstitialLoads = InterstitialShows = 0;
        InterstitialLoaded = false;
    }
}
