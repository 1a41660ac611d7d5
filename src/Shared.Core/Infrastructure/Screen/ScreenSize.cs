/*
 * Mutable width and height pair that rejects negative values, both in the constructor and in each
 * setter, with ArgumentOutOfRangeException. Zero is allowed.
 */
using System;

namespace Shared.Core.Infrastructure.Screen
{
    /// <summary>
    /// default(ScreenSize) skips the constructor and gives 0 by 0, which still satisfies the
    /// non-negative rule. Because this is a struct, setting a property on a copy leaves the
    /// original unchanged.
    /// </summary>
    public struct ScreenSize
    {
        private double width;
        private double height;

        public ScreenSize(double width, double height)
        {
            // Width is checked before height, so when both are negative the exception names width.
            if (width < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(width), "Must be greater than or equal to zero");
            }

            if (height < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(height), "Must be greater than or equal to zero");
            }

            this.width = width;
            this.height = height;
        }

        public double Width
        {
            get { return width; }
            // Same rule as the constructor; on a throw the stored value stays as it was.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(Width), "Must be greater than or equal to zero");
                }

                width = value;
            }
        }

        public double Height
        {
            get { return height; }
            // Same rule as Width; a negative height throws and the previous value is kept.
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(Height), "Must be greater than or equal to zero");
                }

                height = value;
            }
        }
    }
}
