namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// The event arguments passed when an native ad failed to load.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs 
    {
        /// <summary>
        /// Gets or sets the message for the ad load failure.
        /// </summary>
        public string Message { get; set; }
    }
}
