namespace Shared.Core.Models 
{
    /// <summary>
    /// Basic wrapper around an image URL
    /// </summary>
    public interface IImage
    {
        /// <summary>
        /// Image height in pixels if known
        /// </summary>
        int Height { get; }
        
        /// <summary>
        /// Absolute image URL (http or https)
        /// </summary>
        string Url { get; set; }
        
        /// <summary>
        /// Image width in pixels if known
        /// </summary>
        int Width { get; }
        
        /// <summary>
        /// Is the image cached in the Image cache?
        /// </summary>
        bool IsCached { get; set; }
    }
}
