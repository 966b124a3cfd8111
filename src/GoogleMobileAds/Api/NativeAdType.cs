namespace GoogleMobileAds.Api
{
    /// The list of native ad types supported by the Mobile Ads SDK.
    public enum NativeAdType
    {
        // Indicates a custom template ad.
        CustomTemplate
    }
}
