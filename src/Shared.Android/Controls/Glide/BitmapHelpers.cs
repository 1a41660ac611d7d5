/*
 * Static helpers that measure bitmap memory and format bitmaps for log lines; the size methods
 * refuse recycled bitmaps, and the pool and trackers use them to keep their byte totals.
 */
using System;
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public static class BitmapHelpers
    {
        #region Public API
        
        /// <summary>
        /// Output shape is hex handle, allocated and used bytes, then dimensions and config, e.g.
        /// [hex][160000, 40000](100x100, ARGB_8888) for a 200x200 ARGB_8888 bitmap reconfigured to
        /// 100x100.
        /// </summary>
        public static string GetBitmapString(Bitmap bitmap)
        {
            var size = GetBitmapAllocatedByteSize(bitmap);
            var used = GetUsedBitmapByteSize(bitmap);
            return String.Format("[{0}][{1}, {2}]({3}x{4}, {5})", HexStringFromHandle(bitmap.Handle), size, used, bitmap.Width, bitmap.Height, bitmap.GetConfig());
        }

        public static string GetBitmapString(int size, Bitmap.Config config)
        {
            return String.Format("[{0}]({1})", size, config);
        }

        /// <summary>
        /// Bytes reserved for the pixel buffer; after reuse at smaller dimensions this keeps the
        /// original allocation, while GetUsedBitmapByteSize reports only what the current pixels
        /// need.
        /// </summary>
        public static int GetBitmapAllocatedByteSize(Bitmap bitmap)
        {
            if (bitmap.IsRecycled)
            {
                throw new ArgumentException("Cannot obtain size for recycled Bitmap: " + bitmap + "[" + bitmap.Width + "x" + bitmap.Height + "] " + bitmap.GetConfig());
            }
            return bitmap.AllocationByteCount;
        }

        public static int GetUsedBitmapByteSize(Bitmap bitmap)
        {
            if (bitmap.IsRecycled)
            {
                throw new ArgumentException("Cannot obtain size for recycled Bitmap: " + bitmap + "[" + bitmap.Width + "x" + bitmap.Height + "] " + bitmap.GetConfig());
            }
            return bitmap.ByteCount;
        }

        /// <summary>
        /// Computes the bytes a bitmap of these dimensions would need, not one that exists: 100x50
        /// with Rgb565 gives 100 * 50 * 2 = 10000.
        /// </summary>
        public static int GetBitmapByteSize(int width, int height, Bitmap.Config config)
        {
            return width * height * GetBytesPerPixel(config);
        }


        /**
         * Returns the number of bytes used to encode a single pixel of Bitmap data for the given config.
         */
        public static int GetBytesPerPixel(Bitmap.Config config)
        {
            if (config == null)
            {
                // A null config is treated like Bitmap.Config::ARGB_8888
                return 4;
            }

            // Alpha8 is 1 byte, Rgb565 and Argb4444 are 2, and every other config falls through to
            // 4.
            if (config == Bitmap.Config.Alpha8)
            {
                return 1;
            }
            else if (config == Bitmap.Config.Rgb565 || config == Bitmap.Config.Argb4444)
            {
                return 2;
            }

            return 4;
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Uppercase hex of the handle lets log lines tell bitmap instances apart.
        /// </summary>
        private static string HexStringFromHandle(IntPtr handle)
        {
            return string.Format("{0:X}", handle.ToInt64());
        }

        #endregion
    }
}
