using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Event data for an ad load failure, carrying the failure reason.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        ///<summary>A constructor for AdFailedToLoadEventArgs.</summary>
        public AdFailedToLoadEventArgs()
        {
        }

        ///<summary> Gets or sets a value describing the reason the native ad failed to load.</summary>
        public string Message { get; set; }
    }
}
