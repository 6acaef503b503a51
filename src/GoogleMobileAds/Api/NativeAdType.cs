/*
 * Native ad types; CustomTemplate is the only member, at zero.
 */
namespace GoogleMobileAds.Api
{
    public enum NativeAdType
    {
        CustomTemplate = 0,
    }
}
