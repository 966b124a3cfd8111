// Stand-in for the Unity Ads service (UnityEngine.Advertisements): no ad is shown and nothing goes
// over the network. A placement is ready while Application.internetReachability is reachable; a
// show is logged and answered on a later frame with Finished, or Failed when not reachable.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId)
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("[UnityAds] show " + placementId + ": " + result);
            Engine.Later(() =>
            {
                if (options != null && options.resultCallback != null)
                {
                    options.resultCallback(result);
                }
            });
        }
    }
}
