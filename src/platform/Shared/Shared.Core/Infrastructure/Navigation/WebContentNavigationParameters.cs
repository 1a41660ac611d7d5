/*
 * Parameters for showing content in a web view. They add original, edit, share and source
 * addresses, a user agent string and custom CSS to the shared content fields.
 */
namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Parameters for viewing content inside a WebView
    /// </summary>
    public sealed class WebContentNavigationParameters : ContentNavigationParameters
    {
        public string OriginalUrl { get; set; }
        public string EditUrl { get; set; }
        public string ShareUrl { get; set; }
        public string SourceUrl { get; set; }
        public string UserAgent { get; set; }

        public string CustomCSS { get; set; }
    }
}
