/*
 * Builds a backdrop image: a blurred, darkened copy of the source is stretched over the whole
 * output, and the sharp source is drawn on top into a horizontally centred band InnerImageWidth
 * wide. The blur is made cheaply: the source is scaled to at most 64x64, shrunk to at most 8x8,
 * then enlarged back with RenderScript bicubic resizing, so detail is lost rather than convolved.
 * Intermediate bitmaps come from and return to the Glide pool, and the RenderScript context is
 * resolved from the shared locator. Cache key and equality depend on InnerImageWidth besides the
 * fixed Id.
 */
using System;
using System.Linq;
using System.Text;
using Android.Graphics;
using Android.Renderscripts;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Shared.Core.Infrastructure;
using Java.Security;

namespace Shared.Android.Controls.Glide
{
    public class GlideBlurCombineTransformation : BitmapTransformationBase
    {
        private const float BlurRadius = 8f;
        /// <summary>
        /// Upper bound on the intermediate bitmap the blur is computed on; the output is filled by
        /// stretching it.
        /// </summary>
        private const int BlurredImageWidth = 64;
        private const int BlurredImageHeight = 64;
        /// <summary>
        /// Size of the tiny bitmap the image passes through; shrinking to it and enlarging back is
        /// what produces the blur.
        /// </summary>
        private const int DownSizedImageWidth = 8;
        private const int DownSizedImageHeight = 8;

        /// <summary>
        /// Width of the centre band for the sharp image. It is read by Transform and is part of the
        /// cache key and equality, so different values cache separately.
        /// </summary>
        public int InnerImageWidth { get; set; }
        public int InnerImageHeight { get; set; }

        private static readonly string Id = "Everyday.Android.Glide.GlideBlurCombineTransformation";
        private static readonly byte[] IdBytes = Encoding.UTF8.GetBytes(Id);

        public override Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            // Given bitmap to be transformed
            // Create bitmap with max size
            var result = pool.GetDirty(outWidth, outHeight, Bitmap.Config.Argb8888);
            // Resolved on each call from the shared locator rather than created here; every
            // allocation below belongs to this context.
            var renderScript = Locator.Instance.Resolve<RenderScript>();
            // Down size image for blurring to improve blurring performance
            using (var resultRect = new Rect())
            using (var innerRect = new Rect())
            using (var paint = new Paint(PaintFlags.FilterBitmap))
            {
                // A 300x200 output gives a 64x64 blur source, while a 40x30 output gives 40x30.
                var down_w = Math.Min(BlurredImageWidth, outWidth);
                var down_h = Math.Min(BlurredImageHeight, outHeight);

                var downSizedBitmap = BlurDownSizeImage(
                    pool, // Bitmap pool
                    toTransform, // Bitmap to be transformed or original image
                    down_w, // Downsized Image Width
                    down_h, // Downsized Image Height
                    renderScript);

                // The first draw maps the whole small blurred bitmap onto the whole result,
                // stretching it, for example 64x64 up to 300x200.
                resultRect.Top = 0;
                resultRect.Left = 0;
                resultRect.Right = downSizedBitmap.Width;
                resultRect.Bottom = downSizedBitmap.Height;

                innerRect.Top = 0;
                innerRect.Left = 0;
                innerRect.Right = result.Width;
                innerRect.Bottom = result.Height;

                using (var resultCanvas = new Canvas(result))
                {
                    // Draw blurred image in full size
                    using (var overlay = new LightingColorFilter(0x7F7F7F, 0))
                    {
                        // LightingColorFilter multiplies each channel by 0x7F, about half, and
                        // adds nothing, which darkens the blurred backdrop.
                        paint.SetColorFilter(overlay);
                        resultCanvas.DrawBitmap(downSizedBitmap, resultRect, innerRect, paint);
                        // The blurred bitmap is needed only for this draw, so it goes back to the
                        // pool straight after.
                        pool.Put(downSizedBitmap);
                    }

                    // Draw original image in middle size
                    resultRect.Top = 0;
                    resultRect.Left = 0;
                    resultRect.Right = toTransform.Width;
                    resultRect.Bottom = toTransform.Height;

                    // Centres the band horizontally. With a result 300 wide and InnerImageWidth
                    // 200, parentX is 50, so the source is drawn into x 50..250 over the full
                    // height. It is stretched to that rectangle whatever its aspect ratio.
                    var parentX = (result.Width - InnerImageWidth) / 2;
                    innerRect.Left = parentX;
                    innerRect.Top = 0;
                    innerRect.Right = result.Width - parentX;
                    innerRect.Bottom = result.Height;

                    // clear paint
                    using (var clearPaint = new Paint(PaintFlags.FilterBitmap))
                    {
                        // A paint without the colour filter keeps the foreground at its original
                        // brightness.
                        resultCanvas.DrawBitmap(toTransform, resultRect, innerRect, clearPaint);
                    }
                }
            }
            // Return revised combined image
            return result;
        }

        /// <summary>
        /// Returns a destWidth x destHeight pooled bitmap holding the image reduced to at most 8x8
        /// and scaled back up bicubically. The image is first scaled to the destination size on a
        /// canvas without filtering. RenderScript then resizes it down into a temporary allocation
        /// and back up into the result's allocation.
        /// </summary>
        protected Bitmap BlurDownSizeImage(IBitmapPool pool, Bitmap image, int destWidth, int destHeight, RenderScript rs)
        {
            // A 64x64 destination gives 8x8; a smaller destination such as 5x40 gives 5x8.
            var smallWidth = Math.Min(DownSizedImageWidth, destWidth);
            var smallHeight = Math.Min(DownSizedImageHeight, destHeight);

            var result = pool.GetDirty(destWidth, destHeight, Bitmap.Config.Argb8888);
            var scaled = GlideTransformUtils.ScaleBitmap(pool, image, destWidth, destHeight, Bitmap.Config.Argb8888, false);

            using (var resizeScript = ScriptIntrinsicResize.Create(rs))
            using (var aIn = Allocation.CreateFromBitmap(rs, scaled, Allocation.MipmapControl.MipmapNone, AllocationUsage.Shared))
            using (var aOut = Allocation.CreateFromBitmap(rs, result, Allocation.MipmapControl.MipmapNone, AllocationUsage.Shared))
            using (var t = global::Android.Renderscripts.Type.CreateXY(rs, aIn.Element, smallWidth, smallHeight))
            using (var aTmp = Allocation.CreateTyped(rs, t))
            {
                // Two passes through the same resize script: from the source to the small
                // temporary, then from the temporary to the output.
                resizeScript.SetInput(aIn);
                resizeScript.ForEach_bicubic(aTmp);

                resizeScript.SetInput(aTmp);
                resizeScript.ForEach_bicubic(aOut);
                // Copies the output allocation's pixels back into the result bitmap.
                aOut.CopyTo(result);

                // Destroy frees the native RenderScript memory at once; the using blocks then
                // dispose the managed wrappers.
                aTmp.Destroy();
                t.Destroy();
                aOut.Destroy();
                aIn.Destroy();
                resizeScript.Destroy();
            }

            // The scaled copy only fed the input allocation, so it is pooled once the allocations
            // are destroyed.
            pool.Put(scaled);
            return result;
        }

        /// <summary>
        /// The key is the fixed Id followed by the four bytes of InnerImageWidth, so different band
        /// widths produce different keys.
        /// </summary>
        public override void UpdateDiskCacheKey(MessageDigest messageDigest)
        {
            messageDigest.Update(IdBytes);
            messageDigest.Update(BitConverter.GetBytes(InnerImageWidth));
        }

        public override bool Equals(Java.Lang.Object obj) => obj is GlideBlurCombineTransformation other && other.InnerImageWidth == InnerImageWidth;

        /// <summary>
        /// Combines the Id hash and the width with the usual multiplier of 31; unchecked lets the
        /// multiplication wrap instead of throwing.
        /// </summary>
        public override int GetHashCode() => unchecked(Id.GetHashCode() * 31 + InnerImageWidth.GetHashCode());
    }
}
