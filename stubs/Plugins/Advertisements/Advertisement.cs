// Replacement for Unity Ads (stubs/Plugins): always ready; showing an ad draws nothing and reports it finished
// at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public enum PlacementState
    {
        Ready,
        NotAvailable,
        Disabled,
        Waiting,
        NoFill
    }

    public class ShowOptions
    {
        public string gamerSid { get; set; }

        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized
        {
            get { return true; }
        }

        public static bool IsReady(string placementId)
        {
            return true;
        }

        public static PlacementState GetPlacementState(string placementId)
        {
            return PlacementState.Ready;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null)
            {
                // Unity Ads calls this callback only after the ad has closed, not from inside
                // Show.
                options.resultCallback(ShowResult.Finished);
            }
        }
    }
}
