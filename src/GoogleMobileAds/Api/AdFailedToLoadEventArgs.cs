using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Event payload for an ad load failure; carries only the error message.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Returns the error message.
        /// </summary>
        public string Message { get; set; }
    }
}
