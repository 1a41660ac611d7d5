using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Comparers;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Topics;
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A class representing a card-stream listing users favorite or popular topics for
    /// the user to follow/unfollow.
    ///
    /// The cards shorten this into two sets of topic-promo-cards (either an "unfollow me" card
    /// if the topic is followed or a "follow me" card if the topic is not yet followed).
    /// </summary>
    public class TopicPromoCardStream : LinearCardStream, ITopicPromoCardStream
    {
        private readonly IConfigurationManager configurationManager;
        private readonly IFavoritesManager favoritesManager;
        private readonly ITopicsManager topicsManager;

        private string mainTopicId;

        public TopicPromoCardStream(
            IConfigurationManager configurationManager,
            IFavoritesManager favoritesManager,
            ITopicsManager topicsManager)
        {
            this.configurationManager = configurationManager;
            this.favoritesManager = favoritesManager;
            this.topicsManager = topicsManager;

            // We only need one card prefetched.
            MaxCardLookAhead = 1;
        }

        public string ExcludeTopicId { get; set; }

        public override async Task LoadCardsAsync(bool bypassCache = false)
        {
            // The config read and the event subscription run only while mainTopicId is unset.
            if (mainTopicId == null)
            {
                mainTopicId = configurationManager.Custom.GetString("MainTopicId");

                // This stream is immortal, so no worries about hooking up the event.
                favoritesManager.FavoritesChanged += HandleFavoritesChanged;
            }

            await SetTopicCardsAsync().ConfigureAwait(false);
        }

        public override bool CanPageMoreCards() => false;

        public override Task LoadCardsOfNextPageAsync(bool bypassCache = false) => Task.FromResult(0);

        public override void OnDestroy()
        {
            favoritesManager.FavoritesChanged -= HandleFavoritesChanged;
        }

        private async Task SetTopicCardsAsync()
        {
            var cardsOrdered = await GetTopicCardsAsync().ConfigureAwait(false);

            // All followed topics come before all unfollowed ones. The shuffle mixes the order
            // only within each group.
            var followedCards = cardsOrdered.Where(card => card.IsUserFollowing);
            var unfollowedCards = cardsOrdered.Where(card => !card.IsUserFollowing);

            var adjustedList = new List<IContentCardViewModel>();
            adjustedList.AddRange(followedCards.Shuffle());
            adjustedList.AddRange(unfollowedCards.Shuffle());

            // Replaces both the current list and the OrigCards snapshot.
            SetCards(adjustedList);
        }

        /// <summary>
        /// Given the current list of user-followed-topics, return an ordered-list of topic-cards.
        /// </summary>
        /// <returns>The topic cards.</returns>
        private async Task<List<TopicPromoCardViewModel>> GetTopicCardsAsync()
        {
            // Topics matching ExcludeTopicId are left out of the result.
            var orderedTopics = await topicsManager.GetOrderedTopicsWithFavoritesAsync().ConfigureAwait(false);

            var cards = new List<TopicPromoCardViewModel>();
            foreach (var (topic, favorite) in orderedTopics)
            {
                // Ignore the excluded topic
                if (ExcludeTopicId != null && topic.Id == ExcludeTopicId)
                    continue;

                var card = Locator.Instance.Resolve<TopicPromoCardViewModel>();
                card.Init(topic);
                card.IsUserFollowing = (favorite != null);

                cards.Add(card);
            }

            return cards;
        }

        private async Task UpdateFavoriteTopicsAsync()
        {
            // Distinct by topic id comes first because ToDictionary throws on duplicate keys.
            var compareCard = new LambdaEqualityComparer<TopicPromoCardViewModel>((first,second) => string.Equals(first?.Topic.Id, second?.Topic.Id));
            // Create a dictionary of id -> TopicPromoCardViewModel from the existing cards.
            var existingCardsMap = OrigCards.OfType<TopicPromoCardViewModel>().Distinct(compareCard).ToDictionary(card => card.Topic.Id, card => card);

            // Get the new ones and update the existing cards as needed.
            var newCards = await GetTopicCardsAsync().ConfigureAwait(false);
            // Only existing cards are updated in place. Topics not already present are not added,
            // and neither the card list nor its order changes.
            foreach (var newCard in newCards)
            {
                // If an existing card has the same id as the new one, its not
                // new, so we need to identify the change.
                if (existingCardsMap.TryGetValue(newCard.Topic.Id, out var card))
                {
                    // This may or may not be a change to the user following.
                    // Update that property so that the topic view updates.
                    if (card.IsUserFollowing != newCard.IsUserFollowing)
                    {
                        card.IsUserFollowing = newCard.IsUserFollowing;
                    }
                }
            }
        }

        private void HandleFavoritesChanged(object sender, FavoritesChangedEventArgs e)
        {
            if (e.Reason == FavoritesChangedReason.MarketChanged)
            {
                // Clear the main topic id to trigger a reload -- the main topic could be different with different market ids.
                mainTopicId = null;
            }

            // An event handler cannot await, so the refresh runs in the background. The task is
            // not awaited, and its faults go to LogAndContinueOnFaulted.
            Task.Run(() => UpdateFavoriteTopicsAsync())
                .LogAndContinueOnFaulted();
        }
    }
}
