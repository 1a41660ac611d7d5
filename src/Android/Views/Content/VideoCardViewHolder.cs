/*
 * Creates the holder used for video cards, passing every flag unchanged to ContentCardViewHolder.
 */
using Android.Views;
using Android.Widget;
using Bumptech.Glide;
using Shared.Android.Controls;
using Shared.Android.Infrastructure.Extensions;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views.Content
{
    public class VideoCardViewHolder : ContentCardViewHolder
    {
        /// <summary>
        /// Only the thumbnail and topic flags are required; provider, excerpt, custom data and heat
        /// default to present.
        /// </summary>
        public VideoCardViewHolder(
            View itemView,
            bool hasThumbnail,
            bool hasTopic,
            bool hasProvider = true,
            bool hasExcerpt = true,
            bool hasCustomData = true,
            bool hasHeat = true)
            : base(itemView,
                  hasThumbnail,
                  hasTopic,
                  hasProvider,
                  hasExcerpt,
                  hasCustomData,
                  hasHeat)
        {
        }
    }
}
