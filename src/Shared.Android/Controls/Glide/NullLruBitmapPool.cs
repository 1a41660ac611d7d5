/*
 * Bitmap pool that keeps nothing: Put recycles a non-null bitmap at once, Get and GetDirty always
 * allocate a new bitmap, and MaxSize is 0 while multipliers and trimming have no effect.
 */
using System;
using Android.Graphics;
using Bumptech.Glide.Load.Engine.BitmapRecycle;

namespace Shared.Android.Controls.Glide
{
    public class NullLruBitmapPool : Java.Lang.Object, IBitmapPool
    {
        public int MaxSize => 0;

        public void SetSizeMultiplier(float sizeMultiplier) { }

        public void Put(Bitmap bitmap)
        {
            if (bitmap != null)
            {
                bitmap.Recycle();
            }
        }

        public Bitmap Get(int width, int height, Bitmap.Config config)
        {
            return Bitmap.CreateBitmap(width, height, config);
        }

        public Bitmap GetDirty(int width, int height, Bitmap.Config config)
        {
            // A new bitmap has no earlier contents to clear, so GetDirty can share Get.
            return Get(width, height, config);
        }

        public void ClearMemory()
        {
        }

        public void TrimMemory(int level)
        {
        }
    }
}
