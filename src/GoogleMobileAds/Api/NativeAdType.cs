namespace GoogleMobileAds.Api {
  # region Native Express banner

  /// <summary>
  /// Represents the native ad types. Currently CustomTemplate is the only supported type.
  /// </summary>
  public enum NativeAdType {
    /// <summary>
    /// Signifies a native ad type that has a template defined by individual publishers.
    /// </summary>
    CustomTemplate = 0
  }

  # endregion
}
