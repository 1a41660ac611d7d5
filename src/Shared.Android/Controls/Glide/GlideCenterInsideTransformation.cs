/*
 * Shrinks a source that exceeds the requested size in either dimension so it fits inside while
 * keeping its aspect ratio, by delegating to fit-center. A source that already fits is returned
 * unchanged and is never enlarged.
 */
using System.Text;
using Android.Graphics;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Java.Security;

namespace Shared.Android.Controls.Glide
{
    public class GlideCenterInsideTransformation : BitmapTransformationBase
    {
        /// <summary>
        /// One fit-center instance is reused; it keeps no state between calls.
        /// </summary>
        private readonly GlideFitCenterTransformation glideFitCenterTransformation = new GlideFitCenterTransformation();
        private static readonly string Id = "Everyday.Android.Glide.GlideCenterInsideTransformation";
        private static readonly byte[] IdBytes = Encoding.UTF8.GetBytes(Id);

        public override Bitmap Transform(IBitmapPool pool, Bitmap inBitmap, int width, int height)
        {
            // An 80x60 source in a 100x100 box is returned as is, while 150x60 goes to fit-center
            // and comes out about 100x40.
            if (inBitmap.Width <= width && inBitmap.Height <= height)
            {
                return inBitmap;
            }
            return glideFitCenterTransformation.Transform(pool, inBitmap, width, height);
        }

        public override void UpdateDiskCacheKey(MessageDigest messageDigest) => messageDigest.Update(IdBytes);

        public override bool Equals(Java.Lang.Object obj) => obj is GlideCenterInsideTransformation;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
