/*
 * Helpers the transformations share for preparing pooled destination bitmaps and drawing into
 * them: picking a usable config, copying alpha state, drawing through a matrix, copying and
 * scaling. Pooled bitmaps come from GetDirty and may hold old pixels, so they are cleared when the
 * source has transparency.
 */
using Android.Graphics;
using Bumptech.Glide.Load.Engine.BitmapRecycle;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// A class for various utility methods for transformations
    /// </summary>
    public static class GlideTransformUtils
    {
        /// <summary>
        /// One paint with filtering and dithering, shared by all matrix draws; it is never changed
        /// after creation here.
        /// </summary>
        private static readonly Paint DefaultPaint = new Paint(PaintFlags.FilterBitmap | PaintFlags.Dither);

        public static void SetAlpha(Bitmap inBitmap, Bitmap outBitmap)
        {
            outBitmap.HasAlpha = inBitmap.HasAlpha;
        }

        public static Bitmap.Config GetSafeConfig(Bitmap bitmap)
        {
            // GetConfig returns null when the bitmap's format is not one of the public configs;
            // ARGB_8888 is used then so the pool has a config to allocate with.
            if (bitmap.GetConfig() == null)
            {
                return Bitmap.Config.Argb8888;
            }

            return bitmap.GetConfig();
        }

        public static void ApplyMatrix(Bitmap inBitmap, Bitmap targetBitmap, Matrix matrix)
        {
            using (var canvas = new Canvas(targetBitmap))
            {
                canvas.DrawBitmap(inBitmap, matrix, DefaultPaint);
                // Detaches the target so the canvas no longer refers to the pooled bitmap when it
                // is disposed.
                canvas.SetBitmap(null);
            }
        }

        /// <summary>
        /// Same size as the source in the given config; a null paint draws without filtering, since
        /// nothing is scaled.
        /// </summary>
        public static Bitmap CopyBitmap(IBitmapPool pool, Bitmap srcBitmap, Bitmap.Config config)
        {
            var copy = pool.GetDirty(srcBitmap.Width, srcBitmap.Height, config);
            if (srcBitmap.HasAlpha)
                copy.EraseColor(0);

            using (var canvas = new Canvas(copy))
                canvas.DrawBitmap(srcBitmap, 0, 0, null);

            return copy;
        }

        public static Bitmap ScaleBitmap(IBitmapPool pool, Bitmap srcBitmap, int destWidth, int destHeight, Bitmap.Config config, bool filter)
        {
            var result = pool.GetDirty(destWidth, destHeight, config);
            if (srcBitmap.HasAlpha)
                result.EraseColor(0);

            // A null source rectangle means the whole source, stretched to fill destWidth x
            // destHeight, with bilinear filtering only when filter is true.
            using (var rect = new Rect(0, 0, destWidth, destHeight))
            using (var canvas = new Canvas(result))
            using (var paint = new Paint(PaintFlags.FilterBitmap))
                canvas.DrawBitmap(srcBitmap, null, rect, filter ? paint : null);

            return result;
        }
    }
}
