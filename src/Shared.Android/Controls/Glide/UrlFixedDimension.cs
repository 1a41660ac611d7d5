using System;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Sets an image URL's dimensions to fixed values (the size of the view showing it), each within its maximum.
    /// </summary>
    internal sealed class UrlFixedDimension : IUrlDimensionChanger
    {
        private readonly int width;
        private readonly int height;
        private readonly int maxWidth;
        private readonly int maxHeight;

        public UrlFixedDimension(int width, int height, int maxWidth, int maxHeight)
        {
            this.width = width;
            this.height = height;
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
        }

        public int AdjustWidth(int dimension)
        {
            return Math.Min(width, maxWidth);
        }

        public int AdjustHeight(int dimension)
        {
            return Math.Min(height, maxHeight);
        }
    }
}
