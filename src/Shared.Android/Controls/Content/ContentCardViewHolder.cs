/*
 * Binds a ContentCardViewModel to a regular content card: title, excerpt, provider name and logo,
 * custom data, highlight label, thumbnail and a marker for fake content. Optional views are looked
 * up only when their constructor flag is set and stay null otherwise, so each update method checks
 * for null before touching a view. Bind stores the view model first because all the private update
 * methods read it from the ViewModel property. The thumbnail image itself is set from
 * OnThumbnailLayoutChanged, because SetThumbnailImage passes the thumbnail view's current width
 * and height to the view model. Clear resets the views and drops the view model.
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
	public class ContentCardViewHolder : ThumbnailCardViewHolder, IViewHolderWithParallax
	{
		protected readonly ViewGroup textContainer;
		protected readonly ViewGroup thumbnailContainer;
		protected readonly TextView descriptionTextView;
		protected readonly ImageView fakeIcon;
		protected readonly ImageView contentTypeIcon;
		protected readonly TextView customDataTextView;
		protected readonly TextView customDataSeparator;

		/// <summary>
		/// hasDescription, hasThumbnail and hasCustomData decide which optional views are looked
		/// up; a view that is skipped stays null for the life of the holder.
		/// </summary>
		public ContentCardViewHolder(View itemView, bool hasThumbnail, bool hasHighlight, bool hasProvider = true, bool hasDescription = true, bool hasCustomData = true, bool hasHeat = true)
            : base(itemView, hasThumbnail, hasHighlight, hasProvider, true)
		{
			textContainer = viewContainer.FindViewById<ViewGroup>(Resource.Id.ContentCard_textContainer);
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

				UpdateExcerpt();
				UpdateProviderAndCustomData();
				UpdateHighlight();
				UpdateThumbnail();
				// Without the thumbnail flag the container is null; otherwise it is Gone, taking
				// no layout space, when the view model has no image.
				if (!(thumbnailContainer is null))
				{
					thumbnailContainer.Visibility = ViewModel.HasImage ? ViewStates.Visible : ViewStates.Gone;
				}

				UpdateFakeIcon();
				UpdateContentTypeIcon();
			}
		}

		public override void Clear()
		{
			if (!(contentTypeIcon is null))
            {
				contentTypeIcon.Visibility = ViewStates.Invisible;
				contentTypeIcon.SetImageDrawable(null);
			}
			if (!(descriptionTextView is null))
            {
				descriptionTextView.Text = string.Empty;
			}
			// The thumbnail is cleared through the view model before the reference is dropped;
			// after this, Bind must run again before any update method can be used.
			ViewModel?.ClearThumbnail();
			ViewModel = null;
			base.Clear();
		}

		/// <summary>
		/// Runs after the thumbnail view has a layout, so SetThumbnailImage can read its width and
		/// height.
		/// </summary>
		protected override void OnThumbnailLayoutChanged()
		{
			SetThumbnailImage();
			UpdateContentTypeIcon();
		}

		private void UpdateHighlight()
		{
			if (!(highlightTextView is null))
			{
				// The label shows only when both flags are true; otherwise it is Gone and takes no
				// space.
				if (ViewModel.ShouldShowHighlight && ViewModel.IsHighlightEnabled)
				{
					highlightTextView.Text = ViewModel.Highlight.Text;
					highlightTextView.SetTextColor(ViewModel.Highlight.TextColor);
					highlightTextView.SetBackgroundColor(ViewModel.Highlight.BackgroundColor);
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
				descriptionTextView.Text = ViewModel.Excerpt;

				// The excerpt is shown only when the estimated card width reaches a threshold. A
				// 2x2 card needs 330 dip, a 2x1 card with a title longer than 22 characters needs
				// 390 dip, and every other card has a threshold of 0.
				var minimumWidthToShowParagraphDip = 0;
				if (ViewModel.ColumnSpan == 2 && ViewModel.RowSpan == 2)
                {
					minimumWidthToShowParagraphDip = 330;
				}
				else if (ViewModel.ColumnSpan == 2 && ViewModel.RowSpan == 1 && ViewModel.Title.Length > 22)
				{
					minimumWidthToShowParagraphDip = 390;
				}

				// The width is the column span times the current style's approximate column width.
				// Example: with a 170 dip column a 2x2 card is 340 dip wide, so the excerpt shows;
				// with 160 dip it is 320 dip and the excerpt is Gone.
				var cardWidthDip = ViewModel.ColumnSpan * Locator.Instance.Resolve<ICardLayoutStyleManager>().CurrentStyleInfo.ApproximateColumnWidthDip;
				if (cardWidthDip < minimumWidthToShowParagraphDip)
                {
					descriptionTextView.Visibility = ViewStates.Gone;
				}
				else
                {
					descriptionTextView.Visibility = ViewStates.Visible;
					// Up to 370 dip the excerpt is capped at 2 lines. Wider cards get 3 lines only
					// if the title has at most 22 characters, and otherwise keep whatever max line
					// count the view already had.
					if (cardWidthDip <= 370)
					{
						descriptionTextView.SetMaxLines(2);
					}
					else if (ViewModel.Title.Length <= 22)
					{
						descriptionTextView.SetMaxLines(3);
					}
				}
			}
		}

		private void UpdateProviderAndCustomData()
		{
			// The separator starts visible and is hidden if the provider name is null or empty, or
			// if the custom data is null. Where those views exist, it therefore appears only
			// between two present values.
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
                // A null logo URL collapses the logo view instead of loading an image.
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
				if (ViewModel.CustomData != null)
				{
					customDataTextView.Text = ViewModel.CustomData.ToString();
				}
				else
				{
					customDataTextView.Text = string.Empty;
					if (!(customDataSeparator is null))
					{
						customDataSeparator.Visibility = ViewStates.Gone;
					}
				}
			}
		}

		public void ApplyParallax(double x, double y)
		{

		}

		View IViewHolderWithParallax.ItemView => ItemView;

		private void SetThumbnailImage()
		{
			// The size is handed to the view model before ThumbnailUrl is read two lines below.
			// Cards with equal spans, such as 2x2, load at High priority; others, such as 1x2,
			// load at Normal.
			ViewModel.SetThumbnailSize(thumbnailImageView.Width, thumbnailImageView.Height);
			thumbnailImageView.ImagePriority = ViewModel.RowSpan == ViewModel.ColumnSpan ? Bumptech.Glide.Priority.High : Bumptech.Glide.Priority.Normal;
			thumbnailImageView.ImageUrl = ViewModel.ThumbnailUrl;
			// Scale types other than these two leave the view's current scale type unchanged.
			switch (ViewModel.ThumbnailScaleType)
			{
				case ImageScaleType.CenterCrop:
					thumbnailImageView.SetScaleType(ImageView.ScaleType.CenterCrop);
					break;

				case ImageScaleType.FitCenter:
					thumbnailImageView.SetScaleType(ImageView.ScaleType.FitCenter);
					break;
			}
		}

		private void UpdateFakeIcon()
		{
			if (!(fakeIcon is null))
            {
				fakeIcon.Visibility = ViewModel.IsFake ? ViewStates.Visible : ViewStates.Invisible;
			}
		}
		
		private void UpdateContentTypeIcon()
		{
			if (!(contentTypeIcon is null))
            {
				int resourceId = -1;
				if (resourceId >= 0)
				{
					var drawable = VectorDrawableCompat.Create(ItemView.Context.Resources, resourceId, ItemView.Context.Theme);
					contentTypeIcon.Visibility = ViewStates.Visible;
					contentTypeIcon.SetImageDrawable(drawable);
				}
				else
				{
					contentTypeIcon.Visibility = thumbnailContainer == null ? ViewStates.Gone : ViewStates.Invisible;
				}
			}
		}
	}
}
