// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialised; a shown video reports Finished on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;

        public static bool isSupported => Application.platform == RuntimePlatform.Android;

        public static void Initialize(string gameId)
        {
            initialized = true;
            Debug.Log("Unity Ads: initialized " + gameId);
        }

        /// <summary>
        /// Any placement is ready right after Initialize; Unity Ads tracks each placement's own
        /// loading.
        /// </summary>
        public static bool IsReady(string placementId)
        {
            return initialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            // Never reports Skipped.
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            Debug.Log("Unity Ads: showing " + placementId);
            ServiceDriver.Later(() =>
            {
                Debug.Log("Unity Ads: " + placementId + " " + result);
                showOptions.resultCallback?.Invoke(result);
            });
        }
    }
}
