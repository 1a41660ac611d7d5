namespace Shared.Core.Infrastructure.Images
{
    /// <summary>
    /// Provides a facade necessary for translating the WxH values of Remote Configuration into the target image request for an Fallback chain.
    /// </summary>
    public interface IImageSizeInfo
    {
        int Width { get; }

        int Height { get; }

        /// <summary>
        /// The thumbnail size is given separately, not derived from Width and Height.
        /// </summary>
        int ThumbnailWidth { get; }

        int ThumbnailHeight { get; }
    }
}
