using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
  /// <summary>
  /// LoadAd returns nothing; its outcome arrives only through the events below.
  /// </summary>
  public interface IAdLoaderClient
  {
    // Raised when an ad fails to load.
    event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

    // Raised when a native template ad is received.
    event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

    // Sends a request to load an ad.
    void LoadAd(AdRequest request);
  }
}
