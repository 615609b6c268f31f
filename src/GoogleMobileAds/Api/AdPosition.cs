namespace GoogleMobileAds.Api {
	// Represents the ad positions for banner ads.
	public enum AdPosition {
		/// <summary>
		/// Values are implicit from declaration order, so reordering changes their integers.
		/// </summary>
		Top,
		Bottom,
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight,
		Center,
	};
}
