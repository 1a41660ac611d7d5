/*
 * Keeps a running count and allocated-byte total for bitmaps added and removed, without
 * remembering which bitmaps they were; Dump logs those totals.
 */
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    public class SimpleBitmapTracker : IBitmapTracker
    {
        #region Public API

        public virtual void Add(Bitmap bitmap)
        {
            count++;
            allocatedSize += BitmapHelpers.GetBitmapAllocatedByteSize(bitmap);
        }

        public virtual void Remove(Bitmap bitmap)
        {
            count--;
            // Subtracts the bitmap's allocation at call time, so totals return to earlier values
            // only when the same bitmaps come back out; a recycled bitmap makes the size lookup
            // throw.
            allocatedSize -= BitmapHelpers.GetBitmapAllocatedByteSize(bitmap);
        }

        public virtual void Dump(string poolName)
        {
            GlideLogger.D("== " + poolName + " Count=" + Count + " AllocatedSize=" + AllocatedSize + " UsedSize=" + UsedSize);
        }

        public int Count => count;

        public int AllocatedSize => allocatedSize;

        public virtual int UsedSize => 0;

        #endregion

        #region Implementation

        private int count;
        private int allocatedSize;

        #endregion
    }
}
