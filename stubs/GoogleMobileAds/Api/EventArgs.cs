// Stand-in for AdMob's event argument types (CustomNativeEventArgs: declaration only, named by src's IAdLoaderClient).
using System;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
