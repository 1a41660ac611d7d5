/*
 * Turns learning resources into content card view models for a linear card stream.
 * CreateContentCardsAsync drops null resources, converts each one through
 * ConvertLearningResourceToContent, and builds a card whose type and featured message follow from
 * the converted content. The conversion maps the resource's type, links, provider, first image and
 * date into a Content. Learning paths become collections whose top items are converted the same
 * way, recursively. Subclasses supply the stream itself and share the injected configuration,
 * strings, URL, topics and analytics services through protected fields.
 */
using Plugins.Learning.Models;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Converters;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.Infrastructure.URLs;
using Shared.Core.Models;
using Shared.Core.ViewModels.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugins.Learning.Infrastructure.Layout
{
    public abstract class BaseLearningCardStream : LinearCardStream
    {
        /// <summary>
        /// Every Content built here is tagged with this service name.
        /// </summary>
        protected const string ServiceName = "learning";

        protected readonly IConfigurationManager configurationManager;
        protected readonly IStrings strings;
        protected readonly IUrls urls;
        protected readonly ITopicsManager topicsManager;
        protected readonly IAnalyticsManager analyticsManager;

        public BaseLearningCardStream(IConfigurationManager configurationManager, IStrings strings, IUrls urls, ITopicsManager topicsManager, IAnalyticsManager analyticsManager)
        {
            this.configurationManager = configurationManager;
            this.strings = strings;
            this.urls = urls;
            this.topicsManager = topicsManager;
            this.analyticsManager = analyticsManager;
        }

        /// <summary>
        /// Cards keep the order of the input list, minus null resources and any resource whose
        /// conversion gives null, and shouldShowHighlight is set on every card alike.
        /// </summary>
        protected virtual async Task<List<ContentCardViewModel>> CreateContentCardsAsync(List<LearningResource> learningResources, bool shouldShowHighlight)
        {
            var cardsTemp = new List<ContentCardViewModel>();

            var target = learningResources.Where(c => c != null).ToList();

            foreach (var learningResource in target)
            {
                var content = ConvertLearningResourceToContent(learningResource);
                if (content != null)
                {
                    // The card's navigator and strings come from the locator, not from the
                    // injected fields.
                    var card = new ContentCardViewModel(content, strings.GetString("learning_service_name"), Locator.Instance.Resolve<INavigator>(), Locator.Instance.Resolve<IStrings>())
                    {
                        ShouldShowThumbnail = content.Image != null,
                        ShouldShowHighlight = shouldShowHighlight
                    };
                    if (content.ContentType == ContentType.Collection)
                    {
                        card.CardType = ContentCardType.Collection;
                    }
                    // This check runs after the collection check, so a collection with a heat of
                    // at least 1000000000 ends up as featured content rather than a collection
                    // card. Without its own featured message, it gets the localized default.
                    if (content.Heat >= 1000000000)
                    {
                        card.CardType = ContentCardType.FeaturedContent;
                        card.FeaturedMessage = content.FeaturedMessage ?? strings.GetString("learning_service_featured_content_message");
                    }
                    cardsTemp.Add(card);
                }
            }

            return cardsTemp;
        }

        private Content ConvertLearningResourceToContent(LearningResource learningResource)
        {
            // Parsing ignores case, so a Type of "collection" gives ContentType.Collection. A null
            // or unknown type falls back to Custom instead of failing.
            if (!Enum.TryParse<ContentType>(learningResource.Type, true, out var type))
            {
                type = ContentType.Custom;
            }

            var webUrl = learningResource.WebUrl;
            // When parsing fails, TryCreate leaves the Uri null and the content is still built
            // with it, so only a warning is logged. The edit and source links below work the same
            // way.
            if (!Uri.TryCreate(webUrl, UriKind.Absolute, out var webpageUri))
            {
                Logger.Instance.LogMessage("Learning", LoggingLevel.Warning, "Failed to create uri for the learning resource " + webUrl);
            }

            var path = learningResource.Path;
            // The edit link is built from the resource's path by the injected URL service, and the
            // result must parse as an absolute URI.
            if (!Uri.TryCreate(urls.GetGitHubEditUrl(path), UriKind.Absolute, out var editUri))
            {
                Logger.Instance.LogMessage("Learning", LoggingLevel.Warning, "Failed to create edit uri for the learning resource " + path);
            }

            var sourceUrl = learningResource.SourceUrl;
            if (!Uri.TryCreate(sourceUrl, UriKind.Absolute, out var sourceUri))
            {
                Logger.Instance.LogMessage("Learning", LoggingLevel.Warning, "Failed to create source uri for the learning resource " + sourceUrl);
            }

            var attribution = CreateAttributionFromProvider(learningResource.Provider);
            // Only the resource's first image is used, and it shares the provider's attribution.
            var attributedImageData = CreatedAttributedImageData(learningResource.Images?.FirstOrDefault(), attribution);
            // The published date is taken in UTC, and a missing date gives a null PublishedDate.
            var publishedDate = learningResource.PublishedDateTime.HasValue ? new PublishedDate(learningResource.PublishedDateTime.Value.UtcDateTime) : null;
            Content content;
            if (learningResource is LearningPath learningPath)
            {
                var topItems = new List<Content>();
                // Each top item goes through this same conversion, so nested paths are converted
                // in turn, and items whose conversion gives null are skipped.
                if (!learningPath.TopItems.IsNullOrEmpty())
                {
                    foreach (var topItem in learningPath.TopItems)
                    {
                        var item = ConvertLearningResourceToContent(topItem);
                        if (item != null)
                        {
                            topItems.Add(item);
                        }
                    }
                }
                // The subtitle shows the path's size through the localized "n_learning_resources"
                // format string.
                content = new Content(learningPath.Title, HtmlToTextConverter.ToPlainText(learningPath.Excerpt), ContentType.Collection, attributedImageData, attribution, publishedDate, false, sourceUri, webpageUri, editUri, webpageUri, sourceUri, learningPath.Heat, ServiceName, string.Format(strings.GetString("n_learning_resources"), learningPath.Size), learningPath.FeaturedMessage, topItems);
            }
            else
            {
                // Concat skips empty parts: Length "2 h" with Price "$10" gives "2 h • $10", with
                // no price it gives just "2 h", and with both empty it gives an empty string.
                var lengthAndPrice = " • ".Concat(learningResource.Length, learningResource.Price);
                content = new Content(learningResource.Title, HtmlToTextConverter.ToPlainText(learningResource.Excerpt), type, attributedImageData, attribution, publishedDate, false, webpageUri, webpageUri, editUri, webpageUri, sourceUri, learningResource.Heat, ServiceName, lengthAndPrice, learningResource.FeaturedMessage, null);
            }

            return content;
        }

        /// <summary>
        /// The provider's first image becomes the icon, sized 16 by 16 when either its width or its
        /// height is missing.
        /// </summary>
        private static Attribution CreateAttributionFromProvider(LearningProvider provider)
        {
            var iconImage = provider?.Images?.FirstOrDefault();
            var iconImageUrl = iconImage?.Url;
            Image image = null;
            if (!string.IsNullOrWhiteSpace(iconImageUrl))
            {
                var hasSize = iconImage.Width.HasValue && iconImage.Height.HasValue;
                image = new Image(iconImageUrl)
                {
                    Width = hasSize ? iconImage.Width.Value : 16,
                    Height = hasSize ? iconImage.Height.Value : 16
                };
            }

            var name = provider?.Name;
            // A provider with neither a name nor a usable icon, or no provider at all, gives no
            // attribution. With only an icon, the publisher gets a null or blank name.
            if (string.IsNullOrWhiteSpace(name) && image == null)
            {
                return null;
            }
            return new Attribution(new Publisher(name, image));
        }

        private static AttributedImageData CreatedAttributedImageData(LearningImage image, Attribution attribution)
        {
            // An image without a URL or without both dimensions gives null, so the card has no
            // image data.
            if (!string.IsNullOrWhiteSpace(image?.Url) &&
                image.Width.HasValue &&
                image.Height.HasValue)
            {
                return new AttributedImageData(image.Url, string.Empty, string.Empty, attribution, image.Width.Value, image.Height.Value, image.IsCached);
            }
            return null;
        }
    }
}
