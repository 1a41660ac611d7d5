/*
 * Turns news entries into content card view models for the derived card streams, which fetch and
 * filter entries and then call CreateContentCardsAsync. Each non-null entry gets a content type, a
 * preferred link, publisher attribution and a lead image from the private helpers, and is wrapped
 * in a ContentCardViewModel. The injected services are kept for the subclasses, and topicsManager
 * is also read here to get the app topic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugins.News.Models;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Converters;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Models;
using Shared.Core.ViewModels.Content;

namespace Plugins.News.Infrastructure.Layout
{
	public abstract class BaseNewsCardStream : LinearCardStream
	{
		/// <summary>
		/// Stamped on every Content and used by subclasses for favourite-topic matching and
		/// load-more analytics.
		/// </summary>
		protected const string ServiceName = "news";

		protected readonly IConfigurationManager configurationManager;
		protected readonly IStrings strings;
		protected readonly ITopicsManager topicsManager;
		protected readonly IAnalyticsManager analyticsManager;

		public BaseNewsCardStream(IConfigurationManager configurationManager, IStrings strings, ITopicsManager topicsManager, IAnalyticsManager analyticsManager)
		{
			this.configurationManager = configurationManager;
			this.strings = strings;
			this.topicsManager = topicsManager;
			this.analyticsManager = analyticsManager;
		}

		/// <summary>
		/// Returns an empty list, never null, when newsEntries is null; null entries are dropped
		/// and the rest keep their order. shouldShowHighlight applies to every card, while each
		/// card's Highlight comes from its own entry.
		/// </summary>
		protected virtual async Task<List<ContentCardViewModel>> CreateContentCardsAsync(List<NewsEntry> newsEntries, bool shouldShowHighlight)
		{
			var contentCards = new List<ContentCardViewModel>();

			var news = newsEntries?.Where(n => n != null).ToList();
			if (news == null)
			{
				return contentCards;
			}

			foreach (var newsEntry in news)
			{
				// The match ignores case; an unknown or missing type becomes Custom instead of
				// dropping the entry.
				if (!Enum.TryParse(newsEntry.Type, true, out ContentType contentType))
				{
					contentType = ContentType.Custom;
				}

				// On failure originalUri stays null and the card is still built.
				if (!Uri.TryCreate(newsEntry.WebUrl, UriKind.Absolute, out var originalUri))
				{
					Logger.Instance.LogMessage("News", LoggingLevel.Warning, $"Failed to create uri for the news content {newsEntry.WebUrl}");
				}

				// Links are preferred in the order CdnAmpWebUrl, then AmpWebUrl, then WebUrl. An
				// entry with only AmpWebUrl and WebUrl set opens the AMP link, while originalUri
				// keeps WebUrl.
				var webUrl = newsEntry.WebUrl;
				if (!string.IsNullOrEmpty(newsEntry.CdnAmpWebUrl))
				{
					webUrl = newsEntry.CdnAmpWebUrl;
				}
				else if (!string.IsNullOrEmpty(newsEntry.AmpWebUrl))
				{
					webUrl = newsEntry.AmpWebUrl;
				}

				if (!Uri.TryCreate(webUrl, UriKind.Absolute, out var uri))
				{
					Logger.Instance.LogMessage("News", LoggingLevel.Warning, $"Failed to create uri for the news content {webUrl}");
				}

				var attribution = CreateAttributionFromProvider(newsEntry.Provider);
				var appTopic = await topicsManager.GetAppTopicAsync();
				// This is the first topic that differs from the app topic's name. It is null when
				// Topics is null or every topic equals that name.
				var mainTopicName = newsEntry.Topics?.FirstOrDefault(t => t != appTopic.Name);
				var mainTopic = string.IsNullOrEmpty(mainTopicName) ? null : await topicsManager.GetTopicByNameAsync(mainTopicName);
				// Only the first image is used. Without a URL or either dimension it yields null,
				// which turns ShouldShowThumbnail off.
				var attributedImageData = CreatedAttributedImageData(newsEntry.Images?.FirstOrDefault(), attribution);
				var publishedDate = newsEntry.PublishedDateTime.HasValue ? new PublishedDate(newsEntry.PublishedDateTime) : null;
				var isFake = newsEntry.Topics?.Contains("Fake") == true;
				var content = new Content(newsEntry.Title, HtmlToTextConverter.ToPlainText(newsEntry.Excerpt), contentType, attributedImageData, attribution, publishedDate, isFake, uri, originalUri, null, uri, null, newsEntry.Heat, ServiceName, publishedDate?.GetDisplayText());
				ContentCardHighlightViewModel highlightViewModel = null;
				if (newsEntry.Highlight != null)
				{
					highlightViewModel = new ContentCardHighlightViewModel
					{
						Text = newsEntry.Highlight.Text,
						BackgroundColorString = newsEntry.Highlight.BackgroundColor,
						TextColorString = newsEntry.Highlight.TextColor
					};
				}

				var contentCard = new ContentCardViewModel(content, strings.GetString("news_service_name"), Locator.Instance.Resolve<INavigator>(), Locator.Instance.Resolve<IStrings>())
				{
					ShouldShowThumbnail = content.Image != null,
					ShouldShowHighlight = shouldShowHighlight,
					Highlight = highlightViewModel
				};

				contentCards.Add(contentCard);
			}
			return contentCards;
		}

		/// <summary>
		/// Returns null only when the name is blank and there is also no icon; either one alone
		/// still produces a publisher.
		/// </summary>
		private static Attribution CreateAttributionFromProvider(NewsProvider provider)
		{
			var iconImage = CreateIconImageFromProvider(provider);
			var name = provider?.Name;
			if (string.IsNullOrWhiteSpace(name) && iconImage == null)
			{
				return null;
			}
			return new Attribution(new Shared.Core.Models.Publisher(name, iconImage));
		}

		/// <summary>
		/// A missing width or height makes both default to 16, so width 32 with no height gives a
		/// 16 by 16 icon.
		/// </summary>
		private static Shared.Core.Models.Image CreateIconImageFromProvider(NewsProvider provider)
		{
			var iconImage = provider?.Images?.FirstOrDefault();
			var iconImageUrl = iconImage?.Url;
			if (!string.IsNullOrWhiteSpace(iconImageUrl))
			{
				var hasSize = iconImage.Width.HasValue && iconImage.Height.HasValue;
				return new Shared.Core.Models.Image(iconImageUrl)
				{
					Width = hasSize ? iconImage.Width.Value : 16,
					Height = hasSize ? iconImage.Height.Value : 16
				};
			}
			return null;
		}

		private static AttributedImageData CreatedAttributedImageData(NewsImage image, Attribution attribution)
		{
			if (!string.IsNullOrWhiteSpace(image?.Url) &&
				image.Width.HasValue && image.Height.HasValue)
			{
				return new AttributedImageData(image.Url, string.Empty, string.Empty, attribution, image.Width.Value, image.Height.Value, image.IsCached);
			}
			return null;
		}
	}
}
