/*
 * Wraps one Google Mobile Ads interstitial in a singleton and initializes the SDK on Start.
 * ShowInterstitialAd stores the close and failure callbacks. It then shows the held ad if it is
 * loaded, or requests a new one whose load handler shows it. The SDK's loaded, closed and failed
 * events run the handlers below, which invoke the stored callbacks and clear them afterwards.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobManager : ZalvovexUtils.Singleton<AdMobManager> {

    private InterstitialAd interstitial = null;
    private Action currentCloseCallback = null;
    private Action<string> failedCallback = null;
    void Start () {
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);
    }

    /// <summary>
    /// adLoadedCallback : just a callback to show some loading or ad anything else
    /// </summary>
    /// <param name="adLoadedCallback"></param>
    public void RequestInterstitial (Action adLoadedCallback = null) {
        string adId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
        // The previous ad is destroyed before the field is overwritten, since nothing references
        // it afterwards.
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd(adId);
        // The lambda captures adLoadedCallback, so each request carries its own on-loaded action
        // into HandleOnAdLoaded.
        this.interstitial.OnAdLoaded += (object sender, EventArgs args) => { HandleOnAdLoaded (sender, args, adLoadedCallback); };
        this.interstitial.OnAdClosed += (object sender, EventArgs args) => { HandleOnAdClosed (sender, args); };
        this.interstitial.OnAdFailedToLoad += OnAdFailedToLoad;
        AdRequest request = new AdRequest.Builder ().Build ();
        interstitial.LoadAd (request);
    }

    private void OnAdFailedToLoad (object sender, AdFailedToLoadEventArgs e) {
        Debug.LogError("AD load error: " + (e != null ? e.Message : string.Empty));
        // Callbacks are cleared only when a failure callback was set, so a stored close callback
        // survives a failure that has no failure handler.
        if(failedCallback != null)
        {
            failedCallback(e != null ? e.Message : string.Empty);
            ClearCallbacks();
        }
        
    }

    /// <summary>
    /// adClosedCallback: callback to do anything on ad close
    /// </summary>
    /// <param name="adClosedCallback"></param>

    public void ShowInterstitialAd (Action adClosedCallback = null,Action<string> failedCallback = null) {

        // Both fields are overwritten, so a second call before the ad closes replaces the first
        // caller's callbacks.
        this.currentCloseCallback = adClosedCallback;
        this.failedCallback = failedCallback;
        if (this.interstitial != null && interstitial.IsLoaded ()) {
            interstitial.Show ();
        } else {
            // With no loaded ad, a fresh request is made and the ad is shown from its loaded
            // event.
            RequestInterstitial (()=>{
                interstitial.Show();
            });
            
        }
    }

    public void ClearCallbacks()
    {
        failedCallback = null;
        currentCloseCallback = null;
    }

    public void HandleOnAdLoaded (object sender, EventArgs args, Action adLoadedCallback) {
        if (adLoadedCallback != null) {
            adLoadedCallback ();
        }
        
    }

    public void HandleOnAdClosed (object sender, EventArgs args) {
        // The shown ad is destroyed before the close callback runs.
        interstitial.Destroy();
        if (currentCloseCallback != null) {
            currentCloseCallback ();
            ClearCallbacks();
        }
    }
}
