// Stand-in for AdMob's MobileAds (Google Mobile Ads SDK).
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class MobileAds
    {
        public static void Initialize(string appId)
        {
            Debug.Log("AdMob: initialized " + appId);
        }
    }
}
