/*
 * Declares string constants for content data types. Each value equals its own constant name, so
 * callers can compare against one shared spelling.
 */
#nullable disable
namespace Controls.Data.Models
{
    public static class DataTypes
    {
        public const string About = "About";
        public const string Article = "Article";
        public const string Hero = "Hero";
        public const string Cluster = "Cluster";
        public const string Slideshow = "Slideshow";
        public const string StaticSlideshow = "StaticSlideshow";
        public const string Video = "Video";
        public const string WebPage = "WebPage";
        public const string LiveCoverage = "LiveCoverage";
    }
}
