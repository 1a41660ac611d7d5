namespace Shared.Core.Models 
{
    /// <summary>
    /// Image data that is usually paired with a user submitted image, like a photo on unsplash.com
    /// </summary>
    public interface IAttributedImageData : IImage
    {
        /// <summary>
        /// Accessibility bubble text
        /// </summary>
        string AltText { get; }
        
        /// <summary>
        /// User attributed to this image
        /// </summary>
        IAttribution Attribution { get; }
        
        /// <summary>
        /// User attributed caption
        /// </summary>
        string Caption { get; }
        
        /// <summary>
        /// Full text combining attribution and caption
        /// </summary>
        string FullText { get; }
        
        /// <summary>
        /// A smaller version of the image
        /// </summary>
        IImage Thumbnail { get; }
    }
}
