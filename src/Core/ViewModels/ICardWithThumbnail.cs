namespace Shared.Core.ViewModels 
{
    /**
     * A card with a thumbnail
     */
    public interface ICardWithThumbnail
    {
        string ThumbnailUrl { get; }

        /// <summary>
        /// Width and height are doubles, so fractional sizes pass through without rounding.
        /// </summary>
        void SetThumbnailSize(double width, double height);
    }
}
