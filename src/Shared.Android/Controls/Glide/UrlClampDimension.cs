/*
 * Caps a width and height at maximums fixed at construction and passes smaller values through
 * unchanged. With maxWidth 1080, AdjustWidth(2000) gives 1080 and AdjustWidth(640) gives 640.
 */
using System;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Keeps an image URL's dimensions, clamped to their maximums.
    /// </summary>
    internal sealed class UrlClampDimension : IUrlDimensionChanger
    {
        private readonly int maxWidth;
        private readonly int maxHeight;

        public UrlClampDimension(int maxWidth, int maxHeight)
        {
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
        }

        public int AdjustWidth(int dimension)
        {
            return Math.Min(dimension, maxWidth);
        }

        public int AdjustHeight(int dimension)
        {
            return Math.Min(dimension, maxHeight);
        }
    }
}
