namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The positions represent position options for a banner ad.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// The top of the screen.
        /// </summary>
        Top,

        /// <summary>
        /// The bottom of the screen.
        /// </summary>
        Bottom,
    }
}
