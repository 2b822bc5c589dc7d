// Stand-in for the Unity engine: the ad service (UnityEngine.Advertisements), with no ads behind it.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>How a shown ad ended.</summary>
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    /// <summary>Options for Advertisement.Show; resultCallback hears how the ad ended.</summary>
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>
    /// There is no ad service here. No ad is ready (IsReady answers false for every placement)
    /// unless a test calls SetReadyForTest.
    /// Show, when an ad is ready, plays nothing and calls resultCallback at once, on the caller's
    /// thread, with the result the test chose; the ad stays ready until the test changes it.
    /// Show when no ad is ready calls resultCallback with ShowResult.Failed: MilitaryMenu only
    /// calls Show after IsReady, and its Failed case shows the same popup (sure + adsFailed) as its
    /// not-ready branch, so a caller that skips IsReady still learns the ad did not play.
    /// </summary>
    public static class Advertisement
    {
        private static bool s_Ready;
        private static ShowResult s_Result = ShowResult.Finished;

        public static bool IsReady(string placementId)
        {
            return s_Ready;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = s_Ready ? s_Result : ShowResult.Failed;
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(result);
            }
        }

        /// <summary>
        /// Test hook, not part of the engine's API: makes an ad ready (for every placement) or not,
        /// and chooses the result Show then hands to the callback. SetReadyForTest(false, ...)
        /// restores the default, no ad ready.
        /// </summary>
        public static void SetReadyForTest(bool ready, ShowResult result)
        {
            s_Ready = ready;
            s_Result = result;
        }
    }
}
