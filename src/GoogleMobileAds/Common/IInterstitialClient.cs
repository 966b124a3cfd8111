using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
  /// <summary>
  /// LoadAd takes no ad unit ID, so it relies on the one given to CreateInterstitialAd. Check
  /// IsLoaded before ShowInterstitial. The load outcome comes through OnAdLoaded or
  /// OnAdFailedToLoad.
  /// </summary>
  public interface IInterstitialClient
  {
    // Raised when an ad is loaded.
    event EventHandler<EventArgs> OnAdLoaded;

    // Raised when an ad fails to load.
    event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

    // Raised when an ad is opened.
    event EventHandler<EventArgs> OnAdOpening;

    // Raised when an ad is closed.
    event EventHandler<EventArgs> OnAdClosed;

    // Raised when the ad will leave the application.
    event EventHandler<EventArgs> OnAdLeavingApplication; 

    // Creates an interstitial ad using the specified ad unit ID.
    void CreateInterstitialAd(string adUnitId);

    // Sends a request to load an ad.
    void LoadAd(AdRequest request);

    // Returns true if ad is ready to be shown.
    bool IsLoaded();

    // Shows an interstitial ad.
    void ShowInterstitial();

    // Destroys an interstitial ad.
    void DestroyInterstitial();
  }
}
