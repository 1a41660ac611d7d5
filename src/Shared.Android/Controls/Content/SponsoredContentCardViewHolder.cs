/*
 * Binds a SponsoredContentCardViewModel to a card whose data loads asynchronously, showing a
 * theme-dependent sponsor logo, a title, a description and a thumbnail. Bind calls Set, which
 * starts the view model's LoadAsync and hooks the card's on-screen event so the view model is told
 * when the card becomes visible. While loading, SetBusy hides the card body. An error hides the
 * body and the progress bar and removes tap navigation. Any property change refreshes the text.
 * The thumbnail URL is followed through a property-change subscriber created after layout and
 * disposed in Clear, which also detaches the visibility handler.
 */
using System;
using System.ComponentModel;
using System.Threading;
using Android.Views;
using Android.Widget;
using Shared.Android.Controls;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Infrastructure;
using Shared.Core.ViewModels.Content;
using Shared.Core.ViewModels;

namespace Shared.Android.Views.Content
{
	public class SponsoredContentCardViewHolder : AsyncThumbnailCardViewHolder
	{
		/// <summary>
		/// Created in SetThumbnailImage only while it is null, and disposed and reset in Clear, so
		/// each new binding starts without a subscriber.
		/// </summary>
		protected NotifyPropertyChangedSubscriber subscriber;

		protected readonly VisibilityAwareCardView visibilityAwareCardView;
		protected readonly TextView descriptionTextView;
		protected readonly GlideImageView sponsorLogoImageView;

		public SponsoredContentCardViewHolder(View itemView, bool hasThumbnail, bool hasHighlight = false, bool hasDescription = true) : base(itemView, hasThumbnail, hasHighlight)
		{
			// Searches the item view tree for the first VisibilityAwareCardView; the field stays
			// null if there is none, and each use checks for that.
			visibilityAwareCardView = FindVisibilityAwareChildView(itemView);

			sponsorLogoImageView = viewContainer.FindViewById<GlideImageView>(Resource.Id.SponsoredContent_logo);
			sponsorLogoImageView.ImagePriority = Bumptech.Glide.Priority.Immediate;
			if (hasDescription)
            {
				descriptionTextView = viewContainer.FindViewById<TextView>(Resource.Id.ContentCard_description);
			}
		}

		private void Set(SponsoredContentCardViewModel sponsoredContentViewModel)
		{
			// A new CancellationTokenSource is stored in the base class's cancellationToken field
			// for this binding before base.Set runs.
			cancellationToken = new CancellationTokenSource();

			base.Set(sponsoredContentViewModel);
			// The light theme uses LogoForLightTheme; any other theme uses LogoForDarkTheme.
			sponsorLogoImageView.ImageUrl = Locator.Instance.Resolve<IThemeSettings>().CurrentTheme == Themes.Light ? sponsoredContentViewModel.Sponsor.LogoForLightTheme : sponsoredContentViewModel.Sponsor.LogoForDarkTheme;
			SetText(sponsoredContentViewModel);
			
			UpdateThumbnail();

			// LoadAsync is started and not awaited, so Set returns before loading finishes.
			sponsoredContentViewModel.LoadAsync();

			if (visibilityAwareCardView != null)
			{
				// Removing before adding keeps a single handler even when the holder is bound
				// again without Clear in between.
				visibilityAwareCardView.VisibleOnScreen -= OnVisibleOnScreen;
				visibilityAwareCardView.VisibleOnScreen += OnVisibleOnScreen;
			}
		}

		public override void Clear()
        {
			subscriber?.Dispose();
			subscriber = null;

			if (visibilityAwareCardView != null)
            {
				visibilityAwareCardView.VisibleOnScreen -= OnVisibleOnScreen;
            }

            sponsorLogoImageView?.Cleanup();
            base.Clear();
        }

        protected override void OnThumbnailLayoutChanged()
        {
            SetThumbnailImage();
        }

        public override void Bind(object viewModel)
		{
			base.Bind(viewModel);
			if (viewModel is SponsoredContentCardViewModel sponsoredContentViewModel)
			{
				Set(sponsoredContentViewModel);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
            {
				if (visibilityAwareCardView != null)
				{
					visibilityAwareCardView.VisibleOnScreen -= OnVisibleOnScreen;
				}
			}
			base.Dispose(disposing);
		}

		private void SetText(ISponsoredContentCardViewModel sponsoredContentCard)
		{
			titleTextView.Text = sponsoredContentCard.Title;
			if (!(descriptionTextView is null))
            {
				descriptionTextView.Text = sponsoredContentCard.Description;
			}
		}

		protected override void SetBusy()
		{
			// An error takes precedence over the busy state. While busy the body is Invisible,
			// keeping its space, and it becomes Visible again once loading is done.
			if (viewModel.ErrorContext.Error != null)
			{
				SetError();
			}
			else if (viewModel.BusyContext.IsBusy)
			{
				cardBody.Visibility = ViewStates.Invisible;
			}
			else
			{
				cardBody.Visibility = ViewStates.Visible;
			}
		}

		protected override void SetError()
		{
			if (cardBody != null)
            {
				cardBody.Visibility = ViewStates.Gone;
			}
			if (progressBar != null)
            {
				progressBar.Visibility = ViewStates.Gone;
			}
			// With the navigation handler removed, tapping a failed card does nothing.
			ItemView.Click -= TriggerCardNavigation;
		}

		protected override void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Title and description are rewritten on every property change, whichever property
			// changed.
			SetText(viewModel as ISponsoredContentCardViewModel);
		}
		
		private void SetThumbnailImage()
		{
			var sponsoredContentViewModel = viewModel as ISponsoredContentCardViewModel;
			sponsoredContentViewModel.SetThumbnailSize(thumbnailImageView.Width, thumbnailImageView.Height);
			// Only the first layout pass without a subscriber subscribes to ThumbnailUrl changes;
			// later passes only update the size. The image is set in the change callback, at
			// Normal priority.
			if (subscriber == null)
			{
				subscriber = new NotifyPropertyChangedSubscriber(viewModel);
				subscriber.Subscribe(nameof(ICardWithThumbnail.ThumbnailUrl), () =>
				{
                    thumbnailImageView.ImagePriority = Bumptech.Glide.Priority.Normal;
                    thumbnailImageView.ImageUrl = sponsoredContentViewModel.ThumbnailUrl;
				});
			}
		}
		
		private void OnVisibleOnScreen(object sender, EventArgs args)
		{
			(viewModel as IVisibilityAware)?.NotifyVisible();
		}

		/// <summary>
		/// Depth-first search: returns parent itself if it matches, otherwise the first match among
		/// its children in index order, or null if none is found.
		/// </summary>
		private VisibilityAwareCardView FindVisibilityAwareChildView(View parent)
        {
			if (parent is VisibilityAwareCardView visibilityAwareCardView)
			{
				return visibilityAwareCardView;
			}
			else if (parent is ViewGroup viewGroup)
			{
				for (int i = 0; i < viewGroup.ChildCount; i++)
				{
					var result = FindVisibilityAwareChildView(viewGroup.GetChildAt(i));
					if (result != null)
					{
						return result;
					}
				}
			}
            return null;
        }
	}
}
