/*
 * Converts deserialized people items into content card view models for the streams that derive
 * from this class. CreateContentCardsAsync drops null items and maps each remaining one to a
 * Content through ConvertPeopleResponseToContent. It then wraps that Content in a card with an
 * optional highlight, collection layout or featured layout. Conversion builds links, image data
 * and labels, recurses into a collection's top items, and logs instead of throwing when a URL will
 * not parse.
 */
using Plugins.People.Models;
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

namespace Plugins.People.Infrastructure.Layout
{
    public abstract class BasePeopleCardStream : LinearCardStream
    {
        /// <summary>
        /// Passed into every Content and into load-more analytics as the service identifier.
        /// </summary>
        protected const string ServiceName = "people";

        protected readonly IConfigurationManager configurationManager;
        protected readonly IStrings strings;
        protected readonly IUrls urls;
        protected readonly ITopicsManager topicsManager;
        protected readonly IAnalyticsManager analyticsManager;

        public BasePeopleCardStream(IConfigurationManager configurationManager, IStrings strings, IUrls urls, ITopicsManager topicsManager, IAnalyticsManager analyticsManager)
        {
            this.configurationManager = configurationManager;
            this.strings = strings;
            this.urls = urls;
            this.topicsManager = topicsManager;
            this.analyticsManager = analyticsManager;
        }

        protected virtual async Task<List<ContentCardViewModel>> CreateContentCardsAsync(List<PeopleResponse> peopleResponses, bool shouldShowHighlight)
        {
            var cardsTemp = new List<ContentCardViewModel>();

            var target = peopleResponses.Where(c => c != null).ToList();

            foreach (var peopleResponse in target)
            {
                var content = ConvertPeopleResponseToContent(peopleResponse);
                // Items that convert to null, meaning any subclass other than profile or
                // collection, produce no card.
                if (content != null)
                {
                    ContentCardHighlightViewModel highlight = null;
                    if (peopleResponse.Highlight != null)
                    {
                        highlight = new ContentCardHighlightViewModel
                        {
                            Text = peopleResponse.Highlight.Text,
                            BackgroundColorString = peopleResponse.Highlight.BackgroundColor,
                            TextColorString = peopleResponse.Highlight.TextColor
                        };
                    }
                    // A thumbnail is shown only when image data was built, which needs a usable
                    // image URL and both dimensions.
                    var card = new ContentCardViewModel(content, strings.GetString("people_service_name"), Locator.Instance.Resolve<INavigator>(), Locator.Instance.Resolve<IStrings>())
                    {
                        ShouldShowThumbnail = content.Image != null,
                        ShouldShowHighlight = shouldShowHighlight,
                        Highlight = highlight
                    };
                    // The featured check runs after the collection check, so a collection with
                    // enough heat ends up as FeaturedContent rather than Collection.
                    if (content.ContentType == ContentType.Collection)
                    {
                        card.CardType = ContentCardType.Collection;
                    }
                    // Example: a heat of 1000000000 makes the card featured and 999999999 does
                    // not; the item's own FeaturedMessage takes precedence over the localized
                    // default.
                    if (content.Heat >= 1000000000)
                    {
                        card.CardType = ContentCardType.FeaturedContent;
                        card.FeaturedMessage = content.FeaturedMessage ?? strings.GetString("people_service_featured_content_message");
                    }
                    cardsTemp.Add(card);
                }
            }

            return cardsTemp;
        }

        private Content ConvertPeopleResponseToContent(PeopleResponse peopleResponse)
        {
            if (!Enum.TryParse<ContentType>(peopleResponse.Type, true, out var type))
            {
                type = ContentType.Custom;
            }

            var webUrl = peopleResponse.WebUrl;
            // A WebUrl that is not absolute only logs a warning; webpageUri is then null and is
            // passed on as null.
            if (!Uri.TryCreate(webUrl, UriKind.Absolute, out var webpageUri))
            {
                Logger.Instance.LogMessage("People", LoggingLevel.Warning, "Failed to create uri for the people profile " + webUrl);
            }

            var path = peopleResponse.Path;
            // The edit link is derived from the item's path by the URL service and checked the
            // same way.
            if (!Uri.TryCreate(urls.GetGitHubEditUrl(path), UriKind.Absolute, out var editUri))
            {
                Logger.Instance.LogMessage("People", LoggingLevel.Warning, "Failed to create edit uri for the people profile " + path);
            }

            var sourceUrl = peopleResponse.SourceUrl;
            if (!Uri.TryCreate(sourceUrl, UriKind.Absolute, out var sourceUri))
            {
                Logger.Instance.LogMessage("People", LoggingLevel.Warning, "Failed to create source uri for the people profile " + sourceUrl);
            }

            // Only the first image is considered, and no attribution is attached.
            var attributedImageData = CreatedAttributedImageData(peopleResponse.Images?.FirstOrDefault(), null);
            Content content = null;
            if (peopleResponse is PeopleProfile profile)
            {
                // Each label is formatted from a localized pattern and a shortened count, and
                // stays null when its source is missing.
                var followersString = profile.Twitter != null ? string.Format(strings.GetString("n_followers"), profile.Twitter.Followers.ToShortString()) : null;
                var citationsString = profile.GoogleScholar != null ? string.Format(strings.GetString("n_scholar_citations"), profile.GoogleScholar.Citations.ToShortString()) : null;
                // The available labels are joined with a bullet separator to form the card's
                // top-right tag.
                var topRightTag = " • ".Concat(followersString, citationsString);
                // A profile's web page URI fills several of the link slots, with the edit and
                // source URIs in their own positions; a profile carries no nested items.
                content = new Content(profile.Name, HtmlToTextConverter.ToPlainText(profile.Bio), ContentType.Profile, attributedImageData, null, null, false, webpageUri, webpageUri, editUri, webpageUri, sourceUri, peopleResponse.Heat, ServiceName, topRightTag, profile.FeaturedMessage, null);
            }
            else if (peopleResponse is PeopleCollectionSnapshot peopleCollectionSnapshotResponse)
            {
                // Top items are converted with this same method, so nested collections recurse;
                // items that convert to null are left out.
                var topItems = new List<Content>();
                if (!peopleCollectionSnapshotResponse.TopItems.IsNullOrEmpty())
                {
                    foreach (var topItem in peopleCollectionSnapshotResponse.TopItems)
                    {
                        var item = ConvertPeopleResponseToContent(topItem);
                        if (item != null)
                        {
                            topItems.Add(item);
                        }
                    }
                }
                // Unlike a profile, a collection puts its source URI in the first link slot; its
                // tag is the "n_people" pattern filled with Size, so a Size of 12 formats the
                // pattern with 12.
                content = new Content(peopleCollectionSnapshotResponse.Title, HtmlToTextConverter.ToPlainText(peopleCollectionSnapshotResponse.Excerpt), ContentType.Collection, attributedImageData, null, null, false, sourceUri, webpageUri, editUri, webpageUri, sourceUri, peopleCollectionSnapshotResponse.Heat, ServiceName, string.Format(strings.GetString("n_people"), peopleCollectionSnapshotResponse.Size), peopleCollectionSnapshotResponse.FeaturedMessage, topItems);
            }

            // Null here means the item was neither a profile nor a collection.
            return content;
        }

        /// <summary>
        /// Example: a URL with Width 400 and no Height returns null. A missing image also returns
        /// null, because image?.Url is then null and counts as blank.
        /// </summary>
        private static AttributedImageData? CreatedAttributedImageData(ProfileImage? image, Attribution? attribution)
        {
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
