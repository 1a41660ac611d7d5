/*
 * Turns pages of newsletters from a query executor into content cards for a linear card stream.
 * LoadCardsAsync creates a fresh NewslettersQuery and LoadCardsOfNextPageAsync reuses it, so the
 * first has to run before the second. Both fetch through QueryCardsAsync, which records the
 * response's next page in nextPage and maps each non-null newsletter to a ContentCardViewModel.
 * Both keep fetching until they hold at least ten cards or no next page remains. CanPageMoreCards
 * only reports whether nextPage is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Converters;
using Shared.Core.Infrastructure.URLs;
using Plugins.Newsletters.Infrastructure.Queries;
using Plugins.Newsletters.Models;
using Shared.Core.Models;
using Shared.Core.ViewModels.Content;
using Attribution = Shared.Core.Models.Attribution;
using Content = Shared.Core.Models.Content;

namespace Plugins.Newsletters.Infrastructure.Layout
{
    public class NewsletterCardStream : LinearCardStream, INewsletterCardStream
    {
        /// <summary>
        /// Passed as the service name into each card's Content and into the load-more analytics
        /// event.
        /// </summary>
        private const string ServiceName = "newsletters";
        private const string LogTag = nameof(NewsletterCardStream);

        /// <summary>
        /// Created by LoadCardsAsync and reused for later pages; only Page and BypassCache change
        /// after that.
        /// </summary>
        private NewslettersQuery query;
        private readonly IConfigurationManager configurationManager;

		private readonly IStrings strings;
		protected readonly IUrls urls;
		protected readonly IAnalyticsManager analyticsManager;

        private readonly IQueryExecutor<NewslettersQuery, Models.Newsletters> newsletterQueryExecutor;
        /// <summary>
        /// Overwritten by every query with the response's NextPage; null ends paging.
        /// </summary>
        private int? nextPage = 1;

        public NewsletterCardStream(
            IConfigurationManager configurationManager,
            IStrings strings,
            IUrls urls,
            IAnalyticsManager analyticsManager,
            IQueryExecutor<NewslettersQuery, Models.Newsletters> newsletterQueryExecutor)
        {
            this.configurationManager = configurationManager;
            this.strings = strings;
            this.urls = urls;
            this.analyticsManager = analyticsManager;
            this.newsletterQueryExecutor = newsletterQueryExecutor;
        }

        #region LinearCardStream implementation

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            // A new query starts at page 0 with the current market, so a reload restarts from the
            // first page.
            query = new NewslettersQuery(configurationManager);
            query.BypassCache = bypassCache;

            var cards = await QueryCardsAsync(query);

            // Tops up short pages. For example, if page 0 yields 4 cards with NextPage 1 and page
            // 1 yields 7, the loop stops at 11 cards. If NextPage comes back null, the loop ends
            // with whatever was collected.
            while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
            {
                query.Page = nextPage.Value;

                var otherCards = await QueryCardsAsync(query);

                cards.AddRange(otherCards);
            }

            // The whole first batch goes to SetCards, even when it is empty.
            SetCards(cards);
        }

        public override bool CanPageMoreCards()
        {
            return nextPage.HasValue;
        }

        public override async Task LoadCardsOfNextPageAsync(bool bypassCache = false)
        {
            // Also guards the nextPage.Value reads below.
            if (!CanPageMoreCards())
            {
                return;
            }

            // query is only created by LoadCardsAsync, so that method has to have run before this
            // one.
            query.Page = nextPage.Value;
            query.BypassCache = bypassCache;

            var cards = await QueryCardsAsync(query);

            while ((cards.IsNullOrEmpty() || cards.Count < 10) && CanPageMoreCards())
            {
                query.Page = nextPage.Value;

                var otherCards = await QueryCardsAsync(query);

                cards.AddRange(otherCards);
            }

            // Empty batches are not appended, but the analytics event below still fires on every
            // call that gets past the guard.
            if (cards.Any())
            {
                AppendCards(cards);
            }

            analyticsManager.TrackLoadMoreContentEvent(ServiceName);
        }

        #endregion // LinearCardStream implementation

        private async Task<List<ContentCardViewModel>> QueryCardsAsync(NewslettersQuery query)
        {
            var newsletters = await newsletterQueryExecutor.ExecuteAsync(query);

            // Set before mapping, so paging advances even when this page yields no usable cards.
            nextPage = newsletters.NextPage;

			var cards = new List<ContentCardViewModel>();
			
            // A null Value becomes an empty list and null entries are skipped, so a page can map
            // to zero cards.
            foreach (var newsletter in newsletters.Value?.Where((arg) => arg != null).ToList() ?? new List<Newsletter>())
            {
                // A failed parse here, or for the edit and source URIs below, only logs a warning.
                // The Uri is then null and the card is still built with it.
                if (!Uri.TryCreate(newsletter.WebUrl, UriKind.Absolute, out Uri webUrl))
                {
                    Logger.Instance.LogMessage(LogTag, LoggingLevel.Warning, $"Failed to create uri for the newsletter {newsletter.WebUrl}");
                }

                if (!Uri.TryCreate(urls.GetGitHubEditUrl(newsletter.Path), UriKind.Absolute, out Uri editUrl))
                {
                    Logger.Instance.LogMessage(LogTag, LoggingLevel.Warning, $"Failed to create edit uri for the newsletter {newsletter.Path}");
                }

                if (!Uri.TryCreate(newsletter.SourceUrl, UriKind.Absolute, out Uri sourceUrl))
                {
                    Logger.Instance.LogMessage(LogTag, LoggingLevel.Warning, $"Failed to create source uri for the newsletter {newsletter.SourceUrl}");
                }

                // Only the first image is used; a null or empty Images list gives no image.
                var image = newsletter.Images?.FirstOrDefault();

                // No attribution is passed, so card images carry none.
                var imageAttribution = CreatedAttributedImageData(image, null);

                // Without a published time, both the date and its display text below are null.
                var publishedDate = newsletter.PublishedDateTime.HasValue ? new PublishedDate(newsletter.PublishedDateTime) : null;

                // The excerpt is flattened from HTML to plain text, and webUrl fills four of the
                // URI arguments. Thumbnail and highlight are switched off for every newsletter
                // card.
                var cardViewModel = new ContentCardViewModel(
                    new Content(
						newsletter.Title,
						HtmlToTextConverter.ToPlainText(newsletter.Excerpt),
                        ContentType.Article,
						imageAttribution,
						null,
                        publishedDate,
                        false,
                        webUrl,
                        webUrl,
                        editUrl,
                        webUrl,
                        sourceUrl,
                        newsletter.Heat,
                        ServiceName,
                        publishedDate?.GetDisplayText(),
                        null,
                        null
                    ),
                    strings.GetString("newsletters_service_name"),
                    Locator.Instance.Resolve<INavigator>(),
                    Locator.Instance.Resolve<IStrings>())
                { ShouldShowThumbnail = false, ShouldShowHighlight = false };
				
				cards.Add(cardViewModel);
            }

			return cards;
        }

        /// <summary>
        /// Returns image data only when the image has a non-blank Url and both Width and Height.
        /// For example, a 640x360 image with a URL qualifies, while one missing Height gives null.
        /// The two string arguments after the URL are empty.
        /// </summary>
        private static AttributedImageData CreatedAttributedImageData(NewsletterImage image, Attribution attribution)
        {
            if (!string.IsNullOrWhiteSpace(image?.Url))
            {
                if (image.Width.HasValue && image.Height.HasValue)
                {
                    return new AttributedImageData(image.Url, string.Empty, string.Empty, attribution, image.Width.Value, image.Height.Value, image.IsCached);
                }
            }

            return null;
        }
    }
}
