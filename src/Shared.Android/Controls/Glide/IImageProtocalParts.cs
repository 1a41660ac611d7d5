namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Interface exposes image protocol parts of the URL being manipulated in a custom URL Fetcher.
    /// </summary>
    internal interface IImageProtocalParts
    {
        /// <summary>
        /// Changing these values does not alter the URL until RebuildUrl is called.
        /// </summary>
        int ImageWidth { get; set; }

        int ImageHeight { get; set; }

        string OriginalUri { get; set; }

        string Controller { get; set; }


        /// <summary>
        /// Rebuilds the URL based on the current image protocol parameters.
        /// </summary>
        void RebuildUrl();
    }
}
