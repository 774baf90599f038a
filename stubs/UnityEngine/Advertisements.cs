// Stand-in for Unity's ads service. This is not Unity: it was written for this project so the
// game's code can run here. There is no ad network: an ad is always ready, showing one prints a
// line and it counts as watched to the end at once.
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
        public static bool IsReady() => true;

        public static void Show() => Show(null);

        public static void Show(ShowOptions options)
        {
            Console.WriteLine("[ad shown]");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
