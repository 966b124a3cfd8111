using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
  // The client interface for native express ad views.
  public interface INativeExpressAdClient

  {
    // Raised when an ad request successfully loaded an ad.
    event EventHandler<EventArgs> OnAdLoaded;

    // Raised when an ad request failed to load an ad.
    event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

    // Raised when the native express ad view was opened.
    event EventHandler<EventArgs> OnAdOpening;

    // Raised when the native express ad view was closed.
    event EventHandler<EventArgs> OnAdClosed;

    // Raised when the ad will leave the application;
    event EventHandler<EventArgs> OnAdLeavingApplication;

    /// Creates the native express ad view with the desired AdSize and position on screen.
    void CreateNativeExpressAdView(string adUnitId, AdSize adSize, AdPosition position);

    /// Creates the native express ad view with the desired AdSize and coordinates.
    void CreateNativeExpressAdView(string adUnitId, AdSize adSize, int x, int y);

    /// Fetches and loads an ad in the native express ad view.
    void LoadAd(AdRequest request);

    /// Displays the native express ad view.
    void ShowNativeExpressAdView();

    /// Hides the native express ad view.
    void HideNativeExpressAdView();

    /// Cleans up the memory allocated for the native express ad view.
    void DestroyNativeExpressAdView();
  }
}
