// Stand-in for the Unity Ads service (UnityEngine.Advertisements): shows nothing; not ready and Failed unless a test sets Ready and Result.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool Ready = false;
        public static ShowResult Result = ShowResult.Failed;

        public static bool IsReady(string zoneId)
        {
            return Ready;
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(Ready ? Result : ShowResult.Failed);
        }
    }
}
