using System;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Launch;

namespace Shared.Core.Infrastructure.Navigation
{
    /// <summary>
    /// Class for checking if a url points to something in the app
    /// </summary>
    public sealed class AppUrlHandler
    {
        static readonly string[] supportedSchemes = { "launch", "chrome" };

        /// <summary>
        /// Checks if the given url can be handled as an app protocol link.
        /// </summary>
        /// <returns>True if the url is a supported app protocol link</returns>
        /// <param name="url">Url</param>
        public static bool CanHandleUrlAsProtocol(string url, out ProtocolParts deeplink)
        {
            // Set before any early return, so callers get a non-null value even when the result is
            // false.
            deeplink = new ProtocolParts();

            // The url is HTML-decoded only for this check, so "&amp;" counts as "&" here. The
            // parser below still receives the raw string.
            if (string.IsNullOrWhiteSpace(url) || !Uri.TryCreate(System.Net.WebUtility.HtmlDecode(url), UriKind.Absolute, out var appAttemptUri))
            {
                return false;
            }

            // An appwebview query parameter, with any value, rules the url out as a protocol link.
            if (appAttemptUri.GetQueryParameters().ContainsKey("appwebview"))
            {
                return false;
            }

            // The comparison ignores case, so videoformat=FLASH is rejected too.
            if (appAttemptUri.GetQueryParameters().TryGetValue("videoformat", out string videoFormat) && videoFormat.Equals("flash", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            deeplink = ProtocolUriUtil.ParseCustomProtocolUri(url);
            if (deeplink.IsValid(supportedSchemes))
            {
                return true;
            }

            return false;
        }
    }
}
