/*
 * A topic list card showing a follow icon chosen by the view model's IsUserFollowing flag, with
 * taps on the icon sent to the view model's AddRemoveCommand. The base class decides when
 * UpdateAddRemoveControl runs. The constructor builds both icon drawables once per holder, each
 * update swaps one in, and Dispose releases them along with the click subscription.
 */
using System;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.VectorDrawable.Graphics.Drawable;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.ViewModels.Topics;

namespace Shared.Android.Views.Topics
{
    /// <summary>
    /// A card of the topic list, with a follow button and, while reordering, a drag handle.
    /// </summary>
    public class TopicCardViewHolder : BaseTopicCardViewHolder
    {
        private readonly ImageView addRemoveIcon;
        /// <summary>
        /// Shown while the user follows the topic. The constructor creates it with the item's
        /// theme, and Dispose disposes it and sets it to null.
        /// </summary>
        private Drawable addedDrawable;
        private Drawable addDrawable;

        public TopicCardViewHolder(View view, bool blockNavigation, bool showReorder)
            : base(view, blockNavigation)
        {
            addRemoveIcon = ViewContainer.FindViewById<ImageView>(Resource.Id.topicCardAddRemoveIcon);
            // The matching unsubscribe is in Dispose, so a disposed holder stops sending taps to a
            // view model.
            addRemoveIcon.Click += AddRemoveClicked;

            // Gone, not Invisible, so the handle takes no room in the card outside reordering.
            ViewContainer.FindViewById<ImageView>(Resource.Id.topicCardReorderHandle).Visibility = showReorder ? ViewStates.Visible : ViewStates.Gone;

            addedDrawable = VectorDrawableCompat.Create(ItemView.Context.Resources, Resource.Drawable.follow_topic_selected, ItemView.Context.Theme);
            addDrawable = VectorDrawableCompat.Create(ItemView.Context.Resources, Resource.Drawable.follow_topic_deselected, ItemView.Context.Theme);
        }

        public override void Clear()
        {
            // Emptying the image keeps a recycled card from showing the previous topic's state
            // before the next update.
            addRemoveIcon.SetImageDrawable(null);

            base.Clear();
        }

        protected override void UpdateAddRemoveControl()
        {
            // A direct cast, so ViewModel must be a TopicCardViewModel whenever this runs. No new
            // drawable is made per update.
            addRemoveIcon.SetImageDrawable(((TopicCardViewModel)ViewModel).IsUserFollowing ? addedDrawable : addDrawable);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                addRemoveIcon.Click -= AddRemoveClicked;

                // The fields are nulled after disposal, so a second Dispose call skips them
                // through the ?. operator.
                addedDrawable?.Dispose();
                addedDrawable = null;

                addDrawable?.Dispose();
                addDrawable = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// With no TopicCardViewModel bound, the as cast yields null and a tap does nothing.
        /// </summary>
        private void AddRemoveClicked(object sender, EventArgs e)
        {
            (ViewModel as TopicCardViewModel)?.AddRemoveCommand.TryExecute(null);
        }
    }
}
