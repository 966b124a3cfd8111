namespace GoogleMobileAds.Api
{
  // Options to indicate ad targeting gender
  public enum Gender
  {
    // Unknown
    Unknown,

    // Male gender
    Male,

    // Female gender
    Female,
  }
}
