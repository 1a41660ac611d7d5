/*
 * Binds a ContentCardViewModel to the featured card layout, which adds a featured message to the
 * title, excerpt, provider, custom data and highlight fields also used by regular content cards.
 * Unlike the regular card, it shows the excerpt without width-based rules and does not change the
 * thumbnail container's visibility. Optional views are looked up only when their constructor flag
 * is set, so the update methods null-check them. Bind stores the view model before calling those
 * methods because they read it from the ViewModel property. The thumbnail image is set from
 * OnThumbnailLayoutChanged, once the thumbnail view's size can be passed to the view model.
 */
using AndroidX.VectorDrawable.Graphics.Drawable;
using Android.Views;
using Android.Widget;
using Shared.Android.Controls;
using Shared.Android.Controls.RecylerView;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Infrastructure;
using Shared.Core.ViewModels.Content;
using static Android.Widget.Space;
using Shared.Core.ViewModels;
using Android.Content.Res;

namespace Shared.Android.Views.Content
{
	public class FeaturedContentCardViewHolder : ThumbnailCardViewHolder, IViewHolderWithParallax
	{
		protected readonly ViewGroup textContainer;
		protected readonly ViewGroup thumbnailContainer;
		protected readonly TextView featuredMessageTextView;
		protected readonly TextView descriptionTextView;
		protected readonly ImageView fakeIcon;
		protected readonly ImageView contentTypeIcon;
		protected readonly TextView customDataTextView;
		protected readonly TextView customDataSeparator;

		public FeaturedContentCardViewHolder(View itemView, bool hasThumbnail, bool hasHighlight, bool hasProvider = true, bool hasDescription = true, bool hasCustomData = true, bool hasHeat = true)
            : base(itemView, hasThumbnail, hasHighlight, hasProvider, true)
		{
			textContainer = viewContainer.FindViewById<ViewGroup>(Resource.Id.ContentCard_textContainer);
			// The featured message view is looked up unconditionally, and Bind writes to it
			// without a null check, so the layout must contain it.
			featuredMessageTextView = viewContainer.FindViewById<TextView>(Resource.Id.ContentCard_featuredMessage);
			if (hasDescription)
			{
				descriptionTextView = viewContainer.FindViewById<TextView>(Resource.Id.ContentCard_description);
			}
			if (hasThumbnail)
            {
				thumbnailContainer = viewContainer.FindViewById<ViewGroup>(Resource.Id.ContentCard_thumbnailContainer);
			}
			fakeIcon = viewContainer.FindViewById<ImageView>(Resource.Id.ContentCard_fakeIcon);

			if (hasCustomData)
			{
				customDataTextView = viewContainer.FindViewById<TextView>(Resource.Id.ContentCard_customData);
				customDataSeparator = viewContainer.FindViewById<TextView>(Resource.Id.ContentCard_customDataSeparator);
			}
		}

		/// <summary>
		/// Set only by Bind and reset to null by Clear; the private update methods assume it is
		/// non-null.
		/// </summary>
		public ContentCardViewModel ViewModel { get; private set; }

		public override void Bind(object viewModel)
		{
			base.Bind(viewModel);
			if (viewModel is ContentCardViewModel contentCardViewModel)
			{
				ViewModel = contentCardViewModel;

				titleTextView.Text = ViewModel.Title;
				featuredMessageTextView.Text = ViewModel.FeaturedMessage;

				UpdateExcerpt();
				UpdateProviderAndCustomData();
				UpdateTopicKicker();
				UpdateThumbnail();
				UpdateFakeIcon();
			}
		}

		public override void Clear()
		{
			// Clear hides the fake-content marker and drops its drawable; UpdateFakeIcon makes it
			// visible again on a later bind or layout if the view model is fake.
			if (!(fakeIcon is null))
            {
				fakeIcon.Visibility = ViewStates.Invisible;
				fakeIcon.SetImageDrawable(null);
			}
			if (!(descriptionTextView is null))
            {
				descriptionTextView.Text = string.Empty;
			}
			// The thumbnail is cleared through the view model before the reference is dropped and
			// base.Clear runs.
			ViewModel?.ClearThumbnail();
			ViewModel = null;
			base.Clear();
		}

		protected override void OnThumbnailLayoutChanged()
		{
			SetThumbnailImage();
			// The fake marker is refreshed again here, after the thumbnail has been laid out and
			// set.
			UpdateFakeIcon();
		}

		private void UpdateTopicKicker()
		{
			if (!(highlightTextView is null))
			{
				// The label shows only when both flags are true; otherwise it is Gone and takes no
				// space.
				if (ViewModel.ShouldShowHighlight && ViewModel.IsHighlightEnabled)
				{
					highlightTextView.Text = ViewModel.Highlight.Text;
					highlightTextView.SetBackgroundColor(ViewModel.Highlight.BackgroundColor);
					highlightTextView.SetTextColor(ViewModel.Highlight.TextColor);
					highlightTextView.Visibility = ViewStates.Visible;
				}
				else
				{
					highlightTextView.Visibility = ViewStates.Gone;
				}
			}
		}

		private void UpdateExcerpt()
		{
			if (!(descriptionTextView is null))
			{
				// Featured cards always take the excerpt as is, without the width-based visibility
				// or line limits used on regular cards.
				descriptionTextView.Text = ViewModel.Excerpt;
			}
		}

		private void UpdateProviderAndCustomData()
		{
			// The separator starts visible and is hidden when the provider name is null or empty,
			// or when there is no custom data.
			if (!(customDataSeparator is null))
            {
				customDataSeparator.Visibility = ViewStates.Visible;
			}
			if (!(providerNameTextView is null))
			{
				providerNameTextView.Text = ViewModel.ProviderName;
				if (ViewModel.ProviderName.IsNullOrEmpty() && !(customDataSeparator is null))
                {
					customDataSeparator.Visibility = ViewStates.Gone;
				}
			}
			if (!(providerLogoImageView is null))
			{
                if (ViewModel.ProviderLogoUrl != null)
				{
					providerLogoImageView.Visibility = ViewStates.Visible;
					providerLogoImageView.ImageUrl = ViewModel.ProviderLogoUrl;
				}
				else
				{
					providerLogoImageView.Visibility = ViewStates.Gone;
				}
			}
			if (!(customDataTextView is null))
			{
				// The text is blanked first and replaced only when custom data exists; a missing
				// value also hides the separator.
				customDataTextView.Text = string.Empty;
				if (ViewModel.CustomData != null)
				{
					customDataTextView.Text = ViewModel.CustomData.ToString();
				}
				else if (!(customDataSeparator is null))
				{
					customDataSeparator.Visibility = ViewStates.Gone;
				}
			}
		}

		public void ApplyParallax(double x, double y)
		{

		}

		View IViewHolderWithParallax.ItemView => ItemView;

		private void SetThumbnailImage()
		{
			// The size is handed to the view model before ThumbnailUrl is read. Cards with equal
			// row and column spans load at High priority, others at Normal.
			ViewModel.SetThumbnailSize(thumbnailImageView.Width, thumbnailImageView.Height);
			thumbnailImageView.ImagePriority = ViewModel.RowSpan == ViewModel.ColumnSpan ? Bumptech.Glide.Priority.High : Bumptech.Glide.Priority.Normal;
			thumbnailImageView.ImageUrl = ViewModel.ThumbnailUrl;
		}

		private void UpdateFakeIcon()
		{
			if (!(fakeIcon is null))
            {
				fakeIcon.Visibility = ViewModel.IsFake ? ViewStates.Visible : ViewStates.Invisible;
			}
		}
	}
}
