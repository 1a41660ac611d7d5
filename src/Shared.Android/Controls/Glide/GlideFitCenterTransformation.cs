/*
 * Scales the source uniformly by the smaller of the width and height ratios so it fits within the
 * requested box. The output bitmap is exactly the scaled size, not the box size. The static
 * FitCenterTransform holds the logic so other transformations can call it without an instance, and
 * Transform only forwards to it. Cache key and equality are fixed for the type.
 */
using System;
using System.Text;
using Android.Graphics;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Java.Security;

namespace Shared.Android.Controls.Glide
{
    public class GlideFitCenterTransformation : BitmapTransformationBase
    {
        private static readonly string Id = "Everyday.Android.Glide.GlideFitCenterTransformation";
        private static readonly byte[] IdBytes = Encoding.UTF8.GetBytes(Id);

        public static Bitmap FitCenterTransform(IBitmapPool pool, Bitmap inBitmap, int width, int height)
        {
            if (inBitmap.Width == width && inBitmap.Height == height)
            {
                return inBitmap;
            }

            var widthPercentage = (float)width / (float)inBitmap.Width;
            var heightPercentage = (float)height / (float)inBitmap.Height;
            // For 400x200 into 100x100 the ratios are 0.25 and 0.5; 0.25 wins, so the output is
            // 100x50.
            var minPercentage = Math.Min(widthPercentage, heightPercentage);

            var targetWidth = (int)Math.Round((minPercentage * inBitmap.Width));
            var targetHeight = (int)Math.Round((minPercentage * inBitmap.Height));

            // If the rounded scaled size equals the original size, the scale is close enough to 1
            // that the source is returned unchanged.
            if (inBitmap.Width == targetWidth && inBitmap.Height == targetHeight)
            {
                return inBitmap;
            }

            // The allocated size truncates instead of rounding, so the bitmap never exceeds the
            // scaled image; 0.3 x 333 = 99.9 becomes 99.
            targetWidth = (int)(minPercentage * inBitmap.Width);
            targetHeight = (int)(minPercentage * inBitmap.Height);

            // A very small ratio can truncate a dimension to zero, and a zero-size bitmap cannot
            // be created, so the source is returned instead.
            if (targetWidth <= 0 || targetHeight <= 0)
            {
                return inBitmap;
            }

            var config = GlideTransformUtils.GetSafeConfig(inBitmap);
            var result = pool.GetDirty(targetWidth, targetHeight, config);

            if (inBitmap.HasAlpha)
                result.EraseColor(0);

            GlideTransformUtils.SetAlpha(inBitmap, result);

            // The matrix only scales, with no translation; the result is sized to the scaled
            // content, so there is nothing to centre.
            var m = new Matrix();
            m.SetScale(minPercentage, minPercentage);

            GlideTransformUtils.ApplyMatrix(inBitmap, result, m);

            return result;
        }

        public override Bitmap Transform(IBitmapPool pool, Bitmap inBitmap, int width, int height)
        {
            return FitCenterTransform(pool, inBitmap, width, height);
        }

        public override void UpdateDiskCacheKey(MessageDigest messageDigest) => messageDigest.Update(IdBytes);

        public override bool Equals(Java.Lang.Object obj) => obj is GlideFitCenterTransformation;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
