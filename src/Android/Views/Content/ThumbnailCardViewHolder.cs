/*
 * Binds a content card whose parts are each optional: thumbnail, title, highlight, and provider
 * name with logo. Each part is looked up only when the constructor flag says the layout has it.
 * Bind stores the card view model. UpdateThumbnail shows or hides the thumbnail and runs the size
 * hook either at once or after the image view is laid out. Clear resets every located part so that
 * a recycled holder shows no stale content, and Dispose unhooks the click navigation and reuses
 * Clear.
 */
using Android.Text;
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
    public class ThumbnailCardViewHolder : Controls.RecylerView.BaseCardViewHolder
    {
        /// <summary>
        /// Views are looked up through the item view's FindViewById.
        /// </summary>
        protected readonly ViewContainer viewContainer;
        /// <summary>
        /// Fields for parts that the flags leave out stay null, so every use checks for null first.
        /// </summary>
        protected readonly TextView highlightTextView;
        protected readonly TextView titleTextView;
        protected readonly TextView providerNameTextView;
        protected readonly GlideImageView providerLogoImageView;
        protected readonly GlideImageView thumbnailImageView;

        public ThumbnailCardViewHolder(
            View itemView,
            bool hasThumbnail,
            bool hasHighlight,
            bool hasProvider,
            bool hasTitle = true)
            : base(itemView)
        {
            viewContainer = new ViewContainer(itemView.FindViewById);

            // Currently, StandardCardLayoutStyle is the only layout style manager
            // that can construct a layout style, but this code needs to be
            // revisited when other layout style managers are implemented.
            Locator.Instance
                .Resolve<ICardLayoutStyleManager>()
                .CreateLayoutStyle();

            if (hasThumbnail)
            {
                thumbnailImageView = viewContainer.FindViewById<GlideImageView>(Resource.Id.thumbnailImageView);
            }

            if (hasTitle)
            {
                titleTextView = viewContainer.FindViewById<TextView>(Resource.Id.titleTextView);
            }

            if (hasHighlight)
            {
                highlightTextView = viewContainer.FindViewById<TextView>(Resource.Id.highlightTextView);
            }

            if (hasProvider)
            {
                providerNameTextView = viewContainer.FindViewById<TextView>(Resource.Id.providerTextView);
                providerLogoImageView = viewContainer.FindViewById<GlideImageView>(Resource.Id.providerImageView);
            }

            // A tap anywhere on the card runs the base class's navigation handler, and Dispose
            // removes it.
            ItemView.Click += TriggerCardNavigation;
        }

        public IContentCardViewModel ViewModel { get; private set; }

        public override void Bind(object viewModel)
        {
            base.Bind(viewModel);

            // A model that is not an IContentCardViewModel leaves ViewModel null.
            ViewModel = viewModel as IContentCardViewModel;
        }

        public override void Clear()
        {
            if (thumbnailImageView != null)
            {
                // Detaching the layout listener stops a later size change from calling the hook
                // for a card that is no longer bound.
                thumbnailImageView.LayoutChange -= OnThumbnailLayoutChange;
                thumbnailImageView.Cleanup();
                // Priority goes back to Normal, so a priority raised for one card does not carry
                // over to the next.
                thumbnailImageView.ImagePriority = Priority.Normal;
            }

            if (titleTextView != null)
            {
                titleTextView.Text = string.Empty;
            }

            if (highlightTextView != null)
            {
                highlightTextView.Text = string.Empty;
            }

            if (providerNameTextView != null)
            {
                providerNameTextView.Text = string.Empty;
            }

            if (providerLogoImageView != null)
            {
                providerLogoImageView.Cleanup();
            }

            ViewModel = null;

            base.Clear();
        }

        protected void UpdateThumbnail()
        {
            if (thumbnailImageView == null)
            {
                return;
            }

            // This reads ViewModel, so it has to run after Bind has stored a model.
            if (ViewModel.HasImage)
            {
                thumbnailImageView.Visibility = ViewStates.Visible;

                // The view might already have been measured, and this card may
                // be getting rebound to a new view model.  If that's the case,
                // the view doesn't need another layout pass, in which case it
                // won't trigger the other path, so just go ahead and trigger
                // the code for that path, if applicable.
                var triggerCodeNow = thumbnailImageView.Width != 0 && thumbnailImageView.Height != 0;
                // For example, an image view already measured at 300 by 200 runs the hook now,
                // while one with zero width waits for the layout listener.
                if (triggerCodeNow)
                {
                    OnThumbnailLayoutChanged();
                }

                // Removing the handler before adding it keeps a single subscription across
                // rebinds.
                thumbnailImageView.LayoutChange -= OnThumbnailLayoutChange;
                thumbnailImageView.LayoutChange += OnThumbnailLayoutChange;
            }
            else
            {
                // Gone lets the card collapse the space the thumbnail would take.
                thumbnailImageView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Subclasses override this to react to the thumbnail's laid-out size; the base
        /// implementation does nothing.
        /// </summary>
        protected virtual void OnThumbnailLayoutChanged()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ItemView.Click -= TriggerCardNavigation;

                // Clear is virtual, so subclass resets also run before the view container is
                // disposed.
                Clear();

                viewContainer.Dispose();
                ViewModel = null;
            }

            base.Dispose(disposing);
        }

        private void OnThumbnailLayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            // Only changes that pass IsNonZeroSizeChange reach the hook.
            if (e.IsNonZeroSizeChange())
            {
                OnThumbnailLayoutChanged();
            }
        }
    }
}
