using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
  // The client interface for custom native templates.
  public interface ICustomNativeTemplateClient
  {
    // Returns the custom template's ID as a string.
    string GetTemplateId();

    // Returns the image with the given key as a byte array. These images are downloaded by the
    // Google Mobile Ads SDK and sent down to the client.
    byte[] GetImageByteArray(string key);

    // Returns the names of all the available assets defined in the custom template.
    List<string> GetAvailableAssetNames();

    // Gets the text value associated with the given key. This function should only be used
    // with keys in the dictionary of asset names. Calling this function for an image asset will
    // result in a crash.
    string GetText(string key);

    // Called when an interaction with the ad is initiated, e.g. tapping on the ad.
    void PerformClick(string assetName);

    // Called when the app determines that the user has viewed the ad.
    void RecordImpression();
  }
}
