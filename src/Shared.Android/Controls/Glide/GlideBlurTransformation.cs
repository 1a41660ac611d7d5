/*
 * Applies a Gaussian blur of radius 8 to a pooled copy of the source using RenderScript's
 * intrinsic blur, keeping the size and leaving the source bitmap untouched. Every instance is
 * interchangeable: the cache key is the fixed Id and any two instances compare equal.
 */
using System.Text;
using Android.Graphics;
using Android.Renderscripts;
using Bumptech.Glide.Load.Engine.BitmapRecycle;
using Java.Security;
using Shared.Core.Infrastructure;

namespace Shared.Android.Controls.Glide
{
    public class GlideBlurTransformation : BitmapTransformationBase
    {
        private const float BlurRadius = 8f;

        private static readonly string Id = "Everyday.Android.Glide.GlideBlurTransformation";
        private static readonly byte[] IdBytes = Encoding.UTF8.GetBytes(Id);

        public override Bitmap Transform(IBitmapPool pool, Bitmap toTransform, int outWidth, int outHeight)
        {
            var renderScript = Locator.Instance.Resolve<RenderScript>();
            // The copy is forced to ARGB_8888 to match the U8_4 element the blur script is created
            // with; the blur reads from its allocation and writes to a separate one.
            var result = GlideTransformUtils.CopyBitmap(pool, toTransform, Bitmap.Config.Argb8888); // Create new bitmap that's a copy of the image we are about to blur.
            
            using (var blurScript = ScriptIntrinsicBlur.Create(renderScript, Element.U8_4(renderScript)))
            using (var resultAllocation = Allocation.CreateFromBitmap(renderScript, result, Allocation.MipmapControl.MipmapNone, AllocationUsage.Shared))
            using (var tmpOut = Allocation.CreateTyped(renderScript, resultAllocation.Type))
            {
                blurScript.SetInput(resultAllocation);
                // The intrinsic accepts radii above 0 up to 25.
                blurScript.SetRadius(BlurRadius);
                blurScript.ForEach(tmpOut);
                tmpOut.CopyTo(result);

                // Destroy frees native memory immediately instead of waiting for finalization.
                tmpOut.Destroy();
                resultAllocation.Destroy();
                blurScript.Destroy();
            }
            return result;
        }

        public override void UpdateDiskCacheKey(MessageDigest messageDigest) => messageDigest.Update(IdBytes);

        public override bool Equals(Java.Lang.Object obj) => obj is GlideBlurTransformation;

        public override int GetHashCode() => Id.GetHashCode();
    }
}
