/*
 * Reads the width and height resize parameters of an already-parsed image URL into integer
 * properties, and writes changed values back into the URL text. The constructor copies the URL and
 * host and parses each dimension. Callers can then change ImageWidth or ImageHeight and call
 * RebuildUrl to substitute the new values into OriginalUri.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Shared.Core.Infrastructure.Launch;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// The resizer parts of an image URL: its host and the width and height the image cache resizes to
    /// (the resize_w and resize_h parameters of the image proxy that IUrls.GetImageCacheUrl builds).
    /// </summary>
    internal sealed class ImageProtocolParts : IImageProtocalParts
    {
        private const string WidthParameter = "resize_w";
        private const string HeightParameter = "resize_h";

        public ImageProtocolParts(ProtocolParts protocolParts)
        {
            OriginalUri = protocolParts.OriginalUri;
            Controller = protocolParts.Host;
            ImageWidth = GetDimension(protocolParts, WidthParameter);
            ImageHeight = GetDimension(protocolParts, HeightParameter);
        }

        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public string OriginalUri { get; set; }

        public string Controller { get; set; }

        public void RebuildUrl()
        {
            OriginalUri = SetDimension(OriginalUri, WidthParameter, ImageWidth);
            OriginalUri = SetDimension(OriginalUri, HeightParameter, ImageHeight);
        }

        private static int GetDimension(ProtocolParts protocolParts, string parameter)
        {
            // NumberStyles.None accepts digits only, so "300" gives 300, but " 300", "-5", a value
            // beyond int.MaxValue, or an absent parameter all give 0.
            return protocolParts.Parameters.TryGetValue(parameter, out var value) &&
                   int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out var dimension)
                ? dimension
                : 0;
        }

        private static string SetDimension(string url, string parameter, int dimension)
        {
            // A dimension of 0 or less is left out, so a dimension that read as 0 is never written
            // back into the URL.
            if (dimension <= 0)
            {
                return url;
            }

            // The lookbehind replaces only the digits right after "?", "&" or ";" plus the
            // parameter name and "=". Width 320 turns "img?resize_w=800&resize_h=600" into
            // "img?resize_w=320&resize_h=600". A parameter that is absent is not added.
            return Regex.Replace(url, "(?<=[?&;]" + parameter + "=)[0-9]+", dimension.ToString(CultureInfo.InvariantCulture));
        }
    }
}
