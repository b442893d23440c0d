// Stands in for the Unity Ads service (UnityEngine.Advertisements): nothing is shown or sent.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode) { isInitialized = true; }

        public static bool IsReady(string placementId) { return isInitialized; }

        public static class Banner
        {
            // The placement last shown, for the host to read; null until then.
            public static string shownPlacement;

            public static void Show(string placementId) { shownPlacement = placementId; }
        }
    }
}
