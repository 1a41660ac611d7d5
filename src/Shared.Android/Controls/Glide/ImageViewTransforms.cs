/*
 * Builds the Glide transformation list for an image view: at most one scale transformation, chosen
 * from its scale type, then an optional blur of type T. Each instance creates each transformation
 * lazily on first use and reuses it for later requests.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Bumptech.Glide.Load;
using Bumptech.Glide.Request;

namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// The transformations an image view asks Glide for: the one matching its scale type, then the blur of type
    /// <typeparamref name="T"/> when asked for.
    /// </summary>
    public class ImageViewTransforms<T> where T : BitmapTransformationBase, new()
    {
        private readonly Lazy<GlideCenterCropTransformation> centerCropTransform = new Lazy<GlideCenterCropTransformation>();
        private readonly Lazy<GlideCenterInsideTransformation> centerInsideTransform = new Lazy<GlideCenterInsideTransformation>();
        private readonly Lazy<GlideFitCenterTransformation> fitCenterTransform = new Lazy<GlideFitCenterTransformation>();

        public Lazy<T> BlurTransform { get; } = new Lazy<T>(() => new T());

        /// <summary>
        /// Returns true exactly when ApplyTransforms would add at least one transformation, so
        /// callers can skip that call otherwise.
        /// </summary>
        public static bool RequiresTransform(ImageView.ScaleType scaleType, bool applyBlur)
        {
            return applyBlur ||
                   scaleType == ImageView.ScaleType.CenterCrop ||
                   scaleType == ImageView.ScaleType.CenterInside ||
                   scaleType == ImageView.ScaleType.FitCenter;
        }

        public void ApplyTransforms(RequestOptions requestOptions, ImageView.ScaleType scaleType, bool applyBlur)
        {
            var transforms = new List<ITransformation>();

            if (scaleType == ImageView.ScaleType.CenterCrop)
            {
                transforms.Add(centerCropTransform.Value);
            }
            else if (scaleType == ImageView.ScaleType.CenterInside)
            {
                transforms.Add(centerInsideTransform.Value);
            }
            else if (scaleType == ImageView.ScaleType.FitCenter)
            {
                transforms.Add(fitCenterTransform.Value);
            }

            // The blur is added after the scale transformation, so it works on the already scaled
            // bitmap.
            if (applyBlur)
            {
                transforms.Add(BlurTransform.Value);
            }

            // When there is nothing to add, such as a FitXY view without blur, the request options
            // are left unchanged.
            if (transforms.Count > 0)
            {
                requestOptions.Transform(transforms.ToArray());
            }
        }
    }
}
