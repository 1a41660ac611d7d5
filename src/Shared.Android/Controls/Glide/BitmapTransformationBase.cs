/*
 * Adapts Glide's resource-level transformation call to a bitmap-level one. The public Transform
 * validates the requested size, gets the shared bitmap pool, unwraps the bitmap and hands it to
 * the abstract overload that subclasses implement. If the subclass returns the same bitmap, the
 * original resource is passed back unchanged. Otherwise the new bitmap is wrapped in a pooled
 * resource. Subclasses also supply cache key bytes and equality so Glide can tell transformations
 * apart in its caches.
 */
using System;
using Android.Content;
using Android.Graphics;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Bumptech.Glide.Load.Resource.Bitmap;
using Bumptech.Glide.Util;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// A base <see cref="ITransformation"/> for use with a <see cref="BitmapPool"/> that handles recycling
    /// the <see cref="Bitmap"/> returned in <see cref="Transform(Context, IResource, int, int)"/> automatically.
    /// </summary>
    public abstract class BitmapTransformationBase : Java.Lang.Object, IBitmapTransformation
    {
        public IResource Transform(Context context, IResource resource, int outWidth, int outHeight)
        {
            // Valid means positive, or int.MinValue, which is Glide's original-size marker; any
            // other value throws before the pool is touched.
            if (!Util.IsValidDimensions(outWidth, outHeight))
            {
                throw new ArgumentException(string.Format("Cannot apply transformation on width: {0}  or height: {1} less than or equal to zero and not Target.SIZE_ORIGINAL", outWidth, outHeight));
            }

            var pool = Bumptech.Glide.Glide.Get(context).BitmapPool;
            var toTransform = (Bitmap) resource.Get();
            // int.MinValue means keep the source size, so a 640x480 source with both sizes
            // original gives a 640x480 target.
            var targetWidth = outWidth == int.MinValue ? toTransform.Width : outWidth;
            var targetHeight = outHeight == int.MinValue ? toTransform.Height : outHeight;
            var transformed = Transform(pool, toTransform, targetWidth, targetHeight);

            IResource result;

            // Returning the input resource when nothing changed avoids wrapping the same bitmap
            // twice. A new bitmap is wrapped together with the pool so it goes back to the pool
            // when released.
            if (toTransform.Equals(transformed))
                result = resource;
            else
                result = BitmapResource.Obtain(transformed, pool);

            return result;
        }

        /// <summary>
        /// Implementations may return toTransform itself to signal no change; any other bitmap
        /// becomes the new resource.
        /// </summary>
        public abstract Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight);

        public abstract void UpdateDiskCacheKey(Java.Security.MessageDigest messageDigest);

        public abstract override bool Equals(Java.Lang.Object obj);

        public abstract override int GetHashCode();
    }
}
