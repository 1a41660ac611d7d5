/*
 * Extends the content card with up to three child previews taken from the bound content's Children
 * list, plus a label that appears when there are more than three children. Each preview slot is
 * made of a container, a Glide-backed image view and a caption. The base Bind fills the shared
 * card fields first. This Bind then walks the three fixed slots by index, so the three arrays must
 * keep the same length and order. Clear cleans up the child images before handing off to the base
 * Clear.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Shared.Android.Controls;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Infrastructure;
using Shared.Core.Models;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views.Content
{
	public class CollectionCardViewHolder : ContentCardViewHolder
	{
		/// <summary>
		/// Index i in each of these three arrays belongs to the same child preview slot; Bind reads
		/// them together for i from 0 to 2.
		/// </summary>
		private readonly ConstraintLayout[] childImageContainers;
		private readonly GlideImageView[] childImageViews;
		private readonly TextView[] childTextViews;
		private readonly TextView moreChildrenTextView;

		public CollectionCardViewHolder(View itemView, bool hasThumbnail, bool hasHighlight, bool hasProvider = true, bool hasDescription = true, bool hasCustomData = true, bool hasHeat = true)
			: base(itemView, hasThumbnail, hasHighlight, hasProvider, hasDescription, hasCustomData, hasHeat)
		{
			childImageContainers = new ConstraintLayout[]
			{
				viewContainer.FindViewById<ConstraintLayout>(Resource.Id.CollectionItemContentCard_thumbnailBox0),
				viewContainer.FindViewById<ConstraintLayout>(Resource.Id.CollectionItemContentCard_thumbnailBox1),
				viewContainer.FindViewById<ConstraintLayout>(Resource.Id.CollectionItemContentCard_thumbnailBox2)
			};
			childImageViews = new GlideImageView[]
			{
				viewContainer.FindViewById<GlideImageView>(Resource.Id.CollectionItemContentCard_image0),
				viewContainer.FindViewById<GlideImageView>(Resource.Id.CollectionItemContentCard_image1),
				viewContainer.FindViewById<GlideImageView>(Resource.Id.CollectionItemContentCard_image2)
			};
			childTextViews = new TextView[]
			{
				viewContainer.FindViewById<TextView>(Resource.Id.CollectionItemContentCard_title0),
				viewContainer.FindViewById<TextView>(Resource.Id.CollectionItemContentCard_title1),
				viewContainer.FindViewById<TextView>(Resource.Id.CollectionItemContentCard_title2)
			};
			moreChildrenTextView = viewContainer.FindViewById<TextView>(Resource.Id.CollectionItemContentCard_moreCollectionItems);
		}

		public override void Bind(object viewModel)
		{
			base.Bind(viewModel);
			// A view model of another type, or content with a null or empty Children list, falls
			// to the else branch, which hides every slot and the "more" label.
			if (viewModel is ContentCardViewModel cardViewModel && !cardViewModel.Content.Children.IsNullOrEmpty())
			{
				var urls = Locator.Instance.Resolve<IUrls>();
				for (int i = 0; i < 3; i++)
				{
					var imageContainer = childImageContainers[i];
					var imageView = childImageViews[i];
					var textView = childTextViews[i];
					// Example: with 2 children, slots 0 and 1 show child data and slot 2 takes the
					// empty branch below.
					if (i < cardViewModel.Content.Children.Count)
					{
						var content = cardViewModel.Content.Children[i];
						if (content.Image != null)
						{
							imageContainer.Visibility = ViewStates.Visible;
							imageView.Visibility = ViewStates.Visible;

							string imageUrl = content.Image.Url;
							// Cached images are loaded through the cache URL with a requested size
							// of 600 instead of the raw image URL.
							if (content.Image.IsCached)
							{
								imageUrl = urls.GetImageCacheUrl(content.Image.Url, 600);
							}
							// When the URL is unchanged the assignment is skipped, so rebinding
							// the same child leaves the image already set on the view alone; Low
							// priority is used for these small previews.
							if (imageView.ImageUrl != imageUrl)
							{
								imageView.ImagePriority = Bumptech.Glide.Priority.Low;
								imageView.ImageUrl = imageUrl;
							}
						}
						else
						{
							// A child without an image collapses its container but still shows its
							// caption.
							imageContainer.Visibility = ViewStates.Gone;
							imageView.Visibility = ViewStates.Invisible;
						}
						textView.Visibility = ViewStates.Visible;
						textView.Text = content.Title + ": " + content.Excerpt;
					}
					else
					{
						// Empty space.
						imageContainer.Visibility = ViewStates.Gone;
						imageView.Visibility = ViewStates.Invisible;
						textView.Visibility = ViewStates.Invisible;
					}
				}
				// Example: 5 children fill all three slots and show this label, while exactly 3
				// children fill them and keep it invisible.
				moreChildrenTextView.Visibility = cardViewModel.Content.Children.Count > 3 ? ViewStates.Visible : ViewStates.Invisible;
			}
			else
			{
				for (int i = 0; i < 3; i++)
				{
					childImageContainers[i].Visibility = ViewStates.Gone;
					childImageViews[i].Visibility = ViewStates.Invisible;
					childTextViews[i].Visibility = ViewStates.Invisible;
				}
				moreChildrenTextView.Visibility = ViewStates.Invisible;
			}
		}

		public override void Clear()
		{
			// Child images are cleaned up before base.Clear; the null-conditional skips any slot
			// whose view was not found in the layout.
			foreach (GlideImageView imageView in childImageViews)
			{
				imageView?.Cleanup();
			}
			base.Clear();
		}
	}
}
