/*
 * Tracker that remembers each bitmap and its JNI handle, throws on adding a handle twice or
 * removing one never added, and otherwise keeps the base class totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public class ThrowingBitmapTracker : SimpleBitmapTracker
    {
        #region Public API

        public override void Add(Bitmap bitmap)
        {
            // Identity is by JNI handle; the List lookups are linear in the number of tracked
            // bitmaps.
            if (jnihandles.Contains(bitmap.Handle))
            {
                throw new ArgumentException($"Can't add already added bitmap: {bitmap}" + " [" + bitmap.Width + "x" + bitmap.Height + "]");
            }

            jnihandles.Add(bitmap.Handle);
            bitmaps.Add(bitmap);
            base.Add(bitmap);
        }

        public override void Remove(Bitmap bitmap)
        {
            if (!jnihandles.Contains(bitmap.Handle))
            {
                throw new ArgumentException($"Cannot remove bitmap not in tracker");
            }

            jnihandles.Remove(bitmap.Handle);
            bitmaps.Remove(bitmap);
            base.Remove(bitmap);
        }

        public override void Dump(string poolName)
        {
            var dumpStr = $"Dump - {poolName} Count {Count}, Allocated Size {AllocatedSize}, Used Size {UsedSize} : ";

            // Lists every tracked bitmap with allocated and used bytes and dimensions; a tracked
            // bitmap that was recycled makes the size helpers throw.
            foreach (var bitmap in bitmaps)
            {
                var size = BitmapHelpers.GetBitmapAllocatedByteSize(bitmap);
                var used = BitmapHelpers.GetUsedBitmapByteSize(bitmap);

                dumpStr += $"[{size}, {used}]({bitmap.Width}, {bitmap.Height}, {bitmap.GetConfig()}) ";
            }
            GlideLogger.D(dumpStr);
        }

        /// <summary>
        /// Sums the current ByteCount of tracked bitmaps, so it falls below AllocatedSize when
        /// bitmaps were reconfigured smaller.
        /// </summary>
        public override int UsedSize => bitmaps.Sum(x => BitmapHelpers.GetUsedBitmapByteSize(x));

        #endregion

        #region Implementation

        private readonly List<Bitmap> bitmaps = new List<Bitmap>();
        private readonly List<IntPtr> jnihandles = new List<IntPtr>();

        #endregion
    }
}
