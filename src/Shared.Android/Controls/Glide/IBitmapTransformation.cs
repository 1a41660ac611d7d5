using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Android.Graphics;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Interface extends Glide's ITransformation interface with an additional method that provides access to a bitmap pool during bitmap transformation.
    /// Transformations can then use this pool to obtain spare bitmaps.
    /// </summary>
    public interface IBitmapTransformation : Bumptech.Glide.Load.ITransformation
    {
        /// <summary>
        /// The returned bitmap may be a different object from toTransform, so callers must use the
        /// return value.
        /// </summary>
        Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight);
    }
}
