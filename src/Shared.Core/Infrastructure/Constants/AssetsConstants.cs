/*
 * Asset path constants; the RSS icon is an ms-appx URI into the app package's Assets folder.
 */
namespace Shared.Core.Infrastructure.Constants
{
    public static class AssetsConstants
    {
        public const string RssIcon = "ms-appx:///Assets/rss_icon_1.4.png";
    }
}
