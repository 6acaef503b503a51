/*
 * Wraps a Unity Ads placement in a singleton. It initializes the SDK on Awake when the platform
 * supports it, reports whether placementId is ready, and shows that placement.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UnityAdManager : ZalvovexUtils.Singleton<UnityAdManager> {
    const string ANDROID_ID = "YOUR_ANDROID_GAME_ID";
    const string IOS_ID = "YOUR_IOS_GAME_ID";
    public string placementId = "rewardedVideo";

    public bool isTestMode;
    void Awake () {
        if (Advertisement.isSupported) {
            Advertisement.Initialize (ANDROID_ID);
        }
    }

    private void HandleShowResult (ShowResult result) {
        if (result == ShowResult.Finished) {
            Debug.Log ("Video completed - Offer a reward to the player");

        } else if (result == ShowResult.Skipped) {
            Debug.LogWarning ("Video was skipped - Do NOT reward the player");

        } else if (result == ShowResult.Failed) {
            Debug.LogError ("Video failed to show");
        }
    }

    public bool IsReady()
    {
        return Advertisement.IsReady(placementId);
    }

    public void ShowAd (Action<ShowResult> callback) {
        // A null callback falls back to HandleShowResult, which only logs the outcome and grants
        // nothing.
        var options = new ShowOptions { resultCallback = callback == null ? HandleShowResult : callback };
        Advertisement.Show (placementId, options);
    }
}
