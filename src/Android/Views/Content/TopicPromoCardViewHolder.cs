/*
 * Extends the topic card holder with a follow toggle: an icon inside a clickable frame that runs
 * the view model's add/remove command when tapped. Bind stores the promo view model and shows the
 * frame only when the model says the follow button should be shown. UpdateAddRemoveControl picks
 * between two vector drawables that are created once per holder, and the title's font size is
 * derived from its laid-out width. Dispose unhooks the frame click and releases both drawables.
 */
using System;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.VectorDrawable.Graphics.Drawable;
using Shared.Android.Controls;
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views.Content
{
    public class TopicPromoCardViewHolder : Topics.BaseTopicCardViewHolder
    {
        private readonly ImageView addRemoveImage;
        private readonly FrameLayout addRemoveHolder;
        /// <summary>
        /// Both drawables are built once in the constructor from the item's theme and reused on
        /// every bind.
        /// </summary>
        private Drawable addedDrawable;
        private Drawable addDrawable;

        private IStrings strings;
        private IAutoSizeTextManager textAutoSizeManager;

        public TopicPromoCardViewHolder(View view, bool toggleInterestOnClick)
            : base(view, toggleInterestOnClick)
        {
            strings = Locator.Instance.Resolve<IStrings>();
            textAutoSizeManager = Locator.Instance.Resolve<IAutoSizeTextManager>();

            addRemoveImage = ViewContainer.FindViewById<ImageView>(Resource.Id.topicPromoCardAddRemoveIcon);
            addRemoveHolder = ViewContainer.FindViewById<FrameLayout>(Resource.Id.topicPromoCardAddRemoveContainer);
            addRemoveHolder.Click += AddRemoveClicked;

            addedDrawable = VectorDrawableCompat.Create(ItemView.Context.Resources, Resource.Drawable.follow_topic_selected, ItemView.Context.Theme);
            addDrawable = VectorDrawableCompat.Create(ItemView.Context.Resources, Resource.Drawable.follow_topic_deselected, ItemView.Context.Theme);
        }

        public TopicPromoCardViewModel ViewModel { get; private set; }

        public override void Bind(object viewModel)
        {
            // ViewModel is set before base.Bind, so any override that the base reaches while
            // binding reads the new model. A different model type leaves the previous ViewModel in
            // place.
            if (viewModel is TopicPromoCardViewModel vm)
            {
                ViewModel = vm;
                addRemoveHolder.Visibility = ViewModel.ShouldShowFollowButton() ? ViewStates.Visible : ViewStates.Gone;
            }

            base.Bind(viewModel);
        }

        public override void Clear()
        {
            // Removing the drawable clears the icon on recycle, while the drawables themselves
            // stay alive for reuse.
            addRemoveImage.SetImageDrawable(null);
            ViewModel = null;

            base.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                addRemoveHolder.Click -= AddRemoveClicked;

                addedDrawable?.Dispose();
                addedDrawable = null;

                addDrawable?.Dispose();
                addDrawable = null;
            }

            base.Dispose(disposing);
        }

        protected override void UpdateAddRemoveControl()
        {
            // Shows the "add" icon while following is possible, and the "added" icon otherwise.
            addRemoveImage.SetImageDrawable(ViewModel.ShouldShowFollowButton()
                ? addDrawable
                : addedDrawable);
        }

        private void AddRemoveClicked(object sender, EventArgs e)
        {
            // The command runs with a null parameter.
            ViewModel.AddRemoveCommand.TryExecute(null);
        }

        protected override void OnTitleTextLayoutChanged()
        {
            // The size comes from the title's current width and the context, and is applied in
            // scaled-pixel units.
            var fontSize = textAutoSizeManager.GetTopicCardFontSizeDp(TitleTextView.Width, ItemView.Context);
            TitleTextView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, fontSize);
        }

        protected override void UpdateTitleTextViewSize()
        {
            // since we expand the title to fill all the space, don't shrink it when the layout is known
        }
    }
}
