namespace GoogleMobileAds.Common
{
  /// <summary>
  /// Takes the app ID, which is separate from the per-ad unit IDs.
  /// </summary>
  public interface IMobileAdsClient
  {
    // Initialize the GoogleMobileAds SDK.
    void Initialize(string appId);
  }
}
