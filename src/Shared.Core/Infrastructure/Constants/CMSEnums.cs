namespace Shared.Core.Infrastructure.Constants
{
    public static class CMSEnums
    {
        /// <summary>
        /// Neither enum has explicit values, so inserting a member renumbers every member after it.
        /// </summary>
        public enum EmbeddedTypes
        {
            Image,
            Slideshow,
            Video
        }

        public enum ProviderLogos
        {
            // Logo needs to be opaque
            MainLogo,

            // Also known as Tiny
            SmallFavicon,

            // Also Known as Medium
            LargeFavicon,

            ArticleLogo,
            MastheadLogo
        }
    }
}
