/*
 * Card view model that wraps a content item for a card grid. It exposes the item's text, provider
 * and image fields through null-tolerant access and picks a thumbnail URL once the display size is
 * known. It navigates to the content's URL either in an external browser or in-app, passing
 * related URLs along. The thumbnail starts visible only when the content has an image, and layout
 * values such as spans and unit sizes are set by the caller.
 */
using System;
using System.Collections.Generic;
using Shared.Core.Models;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;

namespace Shared.Core.ViewModels.Content
{
    public sealed class ContentCardViewModel : BaseModel, IContentCardViewModel, ICardWithThumbnail, ICardWithProviderLogo, ICardWithUrlNavigation, IVisibilityAware
    {
        private readonly INavigator navigator;
        private readonly IStrings strings;

        private string thumbnailUrl;
        private ImageScaleType thumbnailScaleType;

        private bool shouldShowThumbnail = true;

        public int UnitWidth { get; set; } = 320;

        public int UnitHeight { get; set; } = 120;

        public ContentCardViewModel(Shared.Core.Models.Content content, string referrer, INavigator navigator, IStrings strings)
        {
            Content = content;
            Referrer = referrer;

            this.navigator = navigator;
            this.strings = strings;

            // Starts with the thumbnail hidden when the content has no image.
            shouldShowThumbnail = HasImage;
        }

        public Shared.Core.Models.Content Content { get; }

        public string Title => Content?.Title;

        public string Excerpt => Content?.Excerpt;

        /// <summary>
        /// The publisher name, shortened with TruncateAtWord and a limit of 20.
        /// </summary>
        public string ProviderName => Content?.Attribution?.Publisher?.Name?.TruncateAtWord(20);

        public string ProviderLogoUrl => Content?.Attribution?.Publisher?.Icon?.Url;

        public bool IsFake => Content.IsFake;

        public object CustomData => Content?.CustomData;

        public string FeaturedMessage { get; set; }

        public string Referrer { get; set; }

        public bool ShouldShowThumbnail
        {
            get => shouldShowThumbnail;
            set => SetProperty(ref shouldShowThumbnail, value);
        }

        /// <summary>
        /// The content URL string serves as the card's identity; it is null when there is no
        /// content or URL.
        /// </summary>
        public string CardId => Content?.Url?.ToString();

        public ContentCardType CardType { get; set; }

        public bool HasVideo => (Content?.ContentType == ContentType.Video) || (Content?.Video != null);

        public bool HasImage => Content?.Image != null;

        /// <summary>
        /// Landscape means a width greater than 1.4 times the height. For example, 1500x1000 is
        /// landscape because 1500 &gt; 1400, but 1400x1000 is not. A missing image gives false.
        /// </summary>
        public bool HasLandscapeImage => (Content?.Image?.Width > 1.4 * Content?.Image?.Height);

        public string ThumbnailUrl
        {
            get => thumbnailUrl;
            private set => SetProperty(ref thumbnailUrl, value);
        }

        public ImageScaleType ThumbnailScaleType
        {
            get => thumbnailScaleType;
            set => SetProperty(ref thumbnailScaleType, value);
        }

        public bool IsHighlightEnabled => Highlight != null;

        public ContentCardHighlightViewModel Highlight { get; set; }

        public bool ShouldShowHighlight { get; set; }

        public int RowSpan { get; set; }

        public int ColumnSpan { get; set; }

        public bool ShouldOpenInExternalBrowser { get; set; }

        public void SetThumbnailSize(double width, double height)
        {
            var image = Content?.Image ?? Content?.Image?.Thumbnail;
            var url = Content?.Image?.Url ?? Content?.Image?.Thumbnail?.Url;
            // Nothing changes unless there is an image, a non-blank URL and a positive product of
            // width and height.
            if (image != null && !string.IsNullOrWhiteSpace(url) && width * height > 0)
            {
                // Images without known dimensions, or not cached, use the raw URL. Otherwise the
                // cache URL is requested with the width truncated and capped at 600: 800.7 gives
                // 600 and 320.9 gives 320.
                if (image.Width == 0 || image.Height == 0 || !image.IsCached)
                {
                    ThumbnailUrl = url;
                }
                else
                {
                    ThumbnailUrl = Locator.Instance.Resolve<IUrls>().GetImageCacheUrl(url, Math.Min((int) width, 600));
                }
            }
        }

        public void ClearThumbnail() => ThumbnailUrl = string.Empty;

        /// <summary>
        /// Returns false when there is no content URL. The external-browser route passes only the
        /// URL. The in-app route passes a dictionary of related URLs, title and excerpt, plus this
        /// card; an entry's value is null when that URL is missing.
        /// </summary>
        public bool NavigateToUrl()
        {
            if (Content?.Url != null)
            {
                var url = Content?.Url;
                if (ShouldOpenInExternalBrowser)
                {
                    return navigator.NavigateToExternalBrowser(url, referrer: Referrer);
                }

                var dictionary = new Dictionary<string, string>
                {
                    { "OriginalUrl", Content?.OriginalUrl?.AbsoluteUri },
                    { "EditUrl", Content?.EditUrl?.AbsoluteUri },
                    { "ShareUrl", Content?.ShareUrl?.AbsoluteUri },
                    { "SourceUrl", Content?.SourceUrl?.AbsoluteUri },
                    { "Title", Content.Title },
                    { "Description", Content.Excerpt },
                };
                return navigator.NavigateTo(url, dictionary, this, referrer: Referrer);
            }

            return false;
        }

        /// <summary>
        /// Visibility notices need no action for this card.
        /// </summary>
        public void NotifyVisible()
        {
        }
    }
}
