using System;
using Android.Content;
using Bumptech.Glide;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Bumptech.Glide.Module;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// The app's Glide configuration, applied by Glide when it first starts: bitmaps are pooled in an
    /// <see cref="LruBitmapPool"/> sized to a few screens of pixels.
    /// </summary>
    public class GlideModule : AppGlideModule
    {
        #region Public API

        /// <summary>
        /// The largest image side requested: GL_MAX_TEXTURE_SIZE is at least 2048 on every OpenGL ES 2.0 device,
        /// and the hardware renderer cannot draw a larger bitmap there.
        /// </summary>
        public static readonly Lazy<int> MaxTextureSize = new Lazy<int>(() => GuaranteedMaxTextureSize);

        /// <summary>
        /// The bitmap pool Glide uses.
        /// </summary>
        public static IBitmapPool BitmapPool { get; set; }

        public override void ApplyOptions(Context context, GlideBuilder builder)
        {
            var metrics = context.Resources.DisplayMetrics;
            var screenBytes = metrics.WidthPixels * metrics.HeightPixels * BytesPerPixel;

            BitmapPool = new LruBitmapPool(screenBytes * BitmapPoolScreens);
            builder.SetBitmapPool(BitmapPool);
        }

        #endregion

        #region Implementation

        private const int GuaranteedMaxTextureSize = 2048;
        private const int BytesPerPixel = 4;
        private const int BitmapPoolScreens = 4;

        #endregion
    }
}
