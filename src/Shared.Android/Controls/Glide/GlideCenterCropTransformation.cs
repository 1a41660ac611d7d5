/*
 * Scales the source uniformly so it covers the requested size, crops the overflow equally from
 * both sides, and draws into a pooled bitmap of exactly the requested size. The cache key is the
 * fixed Id and any two instances compare equal.
 */
using System.Text;
using Android.Graphics;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Java.Security;

namespace Shared.Android.Controls.Glide
{
    public class GlideCenterCropTransformation : BitmapTransformationBase
    {
        private static readonly string Id = "Everyday.Android.Glide.GlideCenterCropTransformation";
        private static readonly byte[] IdBytes = Encoding.UTF8.GetBytes(Id);

        public override Bitmap Transform(IBitmapPool pool, Bitmap inBitmap, int width, int height)
        {
            // A source already at the target size is returned as is, which the base class treats
            // as no change.
            if (inBitmap.Width == width && inBitmap.Height == height)
            {
                return inBitmap;
            }

            float left = 0;
            float top = 0;
            var m = new Matrix();
            float scale;
            // Cross-multiplying compares aspect ratios without division; the test is true when the
            // source is relatively wider than the target. For 400x200 into 100x100, 40000 > 20000,
            // so scale is 0.5 from the height. The scaled width is then 200 and left is -50,
            // cropping 50 pixels from each side.
            if (inBitmap.Width * height > width * inBitmap.Height)
            {
                scale = (float)height / (float)inBitmap.Height;
                left = (width - inBitmap.Width * scale) * 0.5f;
            }
            else
            {
                scale = (float)width / (float)inBitmap.Width;
                top = (height - inBitmap.Height * scale) * 0.5f;
            }
            m.SetScale(scale, scale);
            // Offsets become whole pixels by adding 0.5 and truncating.
            m.PostTranslate((int)(left + 0.5f), (int)(top + 0.5f));

            // Pooled bitmaps may hold old pixels, so they are cleared when the source has
            // transparency. An opaque source overdraws the whole target anyway.
            var result = pool.GetDirty(width, height, GlideTransformUtils.GetSafeConfig(inBitmap));
            if (inBitmap.HasAlpha)
                result.EraseColor(0);

            GlideTransformUtils.SetAlpha(inBitmap, result);
            GlideTransformUtils.ApplyMatrix(inBitmap, result, m);

            return result;
        }

        public override void UpdateDiskCacheKey(MessageDigest messageDigest) => messageDigest.Update(IdBytes);

        public override bool Equals(Java.Lang.Object obj) => obj is GlideCenterCropTransformation;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
