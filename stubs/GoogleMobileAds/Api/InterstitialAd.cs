// Stand-in for AdMob's InterstitialAd: loads on a later frame, and once shown closes on a later frame.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;
        bool destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// Never raised here: every load succeeds.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("AdMob: loading interstitial " + adUnitId);
            ServiceDriver.Later(() =>
            {
                if (destroyed)
                {
                    return;
                }
                loaded = true;
                Debug.Log("AdMob: interstitial loaded");
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        /// <summary>
        /// Closes by itself a frame after showing, whereas the SDK raises OnAdClosed only once the
        /// user dismisses the ad.
        /// </summary>
        public void Show()
        {
            if (!loaded || destroyed)
            {
                return;
            }
            loaded = false;
            Debug.Log("AdMob: showing interstitial");
            ServiceDriver.Later(() =>
            {
                Debug.Log("AdMob: interstitial closed");
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }
    }
}
