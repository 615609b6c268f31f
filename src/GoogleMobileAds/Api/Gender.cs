namespace GoogleMobileAds.Api
{
    // Represents a gender attribute that can be set on an ad request.
	public enum Gender {
		/// <summary>
		/// Unknown comes first, so it is the default value.
		/// </summary>
		Unknown,
		Male,
		Female,
	}
}
