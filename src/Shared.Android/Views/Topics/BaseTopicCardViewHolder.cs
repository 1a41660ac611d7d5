/*
 * Binds a TopicCardViewModel to a card's views and keeps the follow control current by listening
 * to the topic while it is bound. Bind subscribes and fills the views, and Clear unsubscribes and
 * empties them. Bind does not drop an earlier topic itself, so each Bind needs a Clear before the
 * next one, as Dispose does last. The abstract, services and image views may be absent from a
 * layout and are then skipped, but the title view is used unconditionally. Subclasses draw the
 * follow control and may change how the title is fitted after its layout changes.
 */
using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using Shared.Android.Controls;
using Shared.Android.Controls.RecylerView;
using Shared.Android.Infrastructure.Extensions;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.ViewModels.Topics;

namespace Shared.Android.Views.Topics
{
    /// <summary>
    /// A topic card: title, abstract, the topic's services and image, and a follow control kept in step with the topic.
    /// A tap opens the topic, or, with toggleInterestOnClick, follows or unfollows it.
    /// </summary>
    public abstract class BaseTopicCardViewHolder : BaseCardViewHolder
    {
        private readonly bool toggleInterestOnClick;
        private readonly TextView abstractTextView;
        private readonly TextView servicesTextView;
        private readonly GlideImageView imageView;
        private readonly IAutoSizeTextManager textAutoSizeManager;
        private TopicCardViewModel topic;

        protected BaseTopicCardViewHolder(View itemView, bool toggleInterestOnClick)
            : base(itemView)
        {
            this.toggleInterestOnClick = toggleInterestOnClick;
            // Resolved once per holder and reused for every title it fits.
            textAutoSizeManager = Locator.Instance.Resolve<IAutoSizeTextManager>();

            ViewContainer = new ViewContainer(itemView.FindViewById);
            TitleTextView = ViewContainer.FindViewById<TextView>(Resource.Id.titleTextView);
            abstractTextView = ViewContainer.FindViewById<TextView>(Resource.Id.descriptionTextView);
            servicesTextView = ViewContainer.FindViewById<TextView>(Resource.Id.topicCardServicesTextView);
            imageView = ViewContainer.FindViewById<GlideImageView>(Resource.Id.thumbnailImageView);

            ItemView.Click += OnItemClick;
            // Fires on every layout change of the title, and the handler acts only on size
            // changes.
            TitleTextView.LayoutChange += OnTitleTextLayoutChange;
        }

        protected ViewContainer ViewContainer { get; }

        protected TextView TitleTextView { get; }

        public override void Bind(object viewModel)
        {
            base.Bind(viewModel);

            if (viewModel is TopicCardViewModel topicCard)
            {
                topic = topicCard;
                // Paired with the removal in Clear. Without it, the topic would keep calling this
                // holder after it moved on.
                topic.PropertyChanged += OnTopicPropertyChanged;

                TitleTextView.Text = topic.Title;
                // FindViewById gives null when the layout has no such view, so each optional view
                // is checked before use.
                if (abstractTextView != null)
                {
                    abstractTextView.Text = topic.Abstract;
                }

                if (servicesTextView != null)
                {
                    servicesTextView.Text = topic.ServicesDisplay;
                }

                if (imageView != null)
                {
                    imageView.Visibility = topic.ShowImage ? ViewStates.Visible : ViewStates.Gone;
                    imageView.ImageUrl = topic.ShowImage ? topic.ImageUrl : null;
                }

                UpdateAddRemoveControl();
            }
        }

        public override void Clear()
        {
            if (topic != null)
            {
                topic.PropertyChanged -= OnTopicPropertyChanged;
                topic = null;
            }

            TitleTextView.Text = string.Empty;
            if (abstractTextView != null)
            {
                abstractTextView.Text = string.Empty;
            }

            if (servicesTextView != null)
            {
                servicesTextView.Text = string.Empty;
            }

            imageView?.Cleanup();

            base.Clear();
        }

        /// <summary>
        /// Shows whether the user follows the topic.
        /// </summary>
        protected abstract void UpdateAddRemoveControl();

        /// <summary>
        /// Fits the title's font to the title's new bounds.
        /// </summary>
        protected virtual void OnTitleTextLayoutChanged()
        {
            // After Clear, topic is null and the manager receives a null title.
            textAutoSizeManager.UpdateAutoSizeFont(TitleTextView, topic?.Title);
        }

        /// <summary>
        /// Shrinks the title to the height of its lines, leaving the rest of the card to the abstract.
        /// </summary>
        protected virtual void UpdateTitleTextViewSize()
        {
            var layoutParameters = TitleTextView.LayoutParameters;
            // Assigning LayoutParameters requests a new layout, so it happens only when the height
            // is not already WrapContent. That also keeps the layout-change handler from setting
            // it again on every pass.
            if (layoutParameters != null && layoutParameters.Height != ViewGroup.LayoutParams.WrapContent)
            {
                layoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                TitleTextView.LayoutParameters = layoutParameters;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ItemView.Click -= OnItemClick;
                TitleTextView.LayoutChange -= OnTitleTextLayoutChange;

                // Clear unsubscribes from the topic before the views are disposed.
                Clear();

                ViewContainer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnItemClick(object sender, EventArgs e)
        {
            if (toggleInterestOnClick)
            {
                // A cleared holder has no topic, and then a tap does nothing.
                topic?.AddRemoveCommand.TryExecute(null);
            }
            else
            {
                TriggerCardNavigation(sender, e);
            }
        }

        private void OnTopicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TopicCardViewModel.IsUserFollowing))
            {
                // The property change can arrive on any thread, so the update is posted to the
                // view's thread. By the time it runs, the card may have been cleared, hence the
                // topic check.
                ItemView.Post(() =>
                {
                    if (topic != null)
                    {
                        UpdateAddRemoveControl();
                    }
                });
            }
        }

        private void OnTitleTextLayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            // The font is fitted to the new bounds first, and only then is the height set to
            // WrapContent around the fitted text.
            if (e.IsNonZeroSizeChange())
            {
                OnTitleTextLayoutChanged();
                UpdateTitleTextViewSize();
            }
        }
    }
}
