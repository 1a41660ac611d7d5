/*
 * Loads the topic list once through the query executor and keeps it in memory, deriving lookups by
 * name, id and the configured app topic from that cached list. Display order is a JSON array of
 * topic ids kept under the "order" key of a settings container named "topics"; OrderTopics applies
 * it and writes a new one when it is absent or its first id or length disagrees with the list.
 * ReorderTopicsAsync edits that array and then moves the matching favorite so favorites keep the
 * same relative order. Only topics with a non-empty Parent reach the ordered views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Json;
using Shared.Core.Infrastructure.Queries;
using Shared.Core.Infrastructure.Settings;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Models;
using Shared.Core.Infrastructure.Async;

namespace Shared.Core.Infrastructure.Topics
{
    public class TopicsManager : ITopicsManager
    {
        private const string TopicsContainerName = "topics";
        private const string TopicsOrderKey = "order";

        private CrossSettingsContainer topicsContainer;

        private Topic appTopic;

        private readonly IConfigurationManager configurationManager;
        private readonly TopicsQuery topicsQuery;
        private readonly IQueryExecutor<TopicsQuery, Models.Topics> topicsQueryExecutor;
        private readonly IFavoritesManager favoritesManager;

        /// <summary>
        /// Cached topic list; it stays null, and the query is retried on the next call, when the
        /// executor returns null or a null Value.
        /// </summary>
        private IList<Topic> topics;

        public TopicsManager(IConfigurationManager configurationManager, IQueryExecutor<TopicsQuery, Models.Topics> topicsQueryExecutor, IFavoritesManager favoritesManager)
        {
            ArgumentValidator.ValidateNull(nameof(topicsQueryExecutor), topicsQueryExecutor);
            ArgumentValidator.ValidateNull(nameof(favoritesManager), favoritesManager);

            this.configurationManager = configurationManager;
            topicsQuery = new TopicsQuery(this.configurationManager);
            this.topicsQueryExecutor = topicsQueryExecutor;
            this.favoritesManager = favoritesManager;

            topicsContainer = new CrossSettingsContainer(TopicsContainerName);
        }

        public async Task<Topic> GetAppTopicAsync()
        {
            // A name with no matching topic leaves appTopic null, so the lookup repeats on every
            // call until it succeeds.
            if (appTopic == null)
            {
                var appTopicName = configurationManager.Custom.GetString("AppTopic");
                appTopic = await GetTopicByNameAsync(appTopicName);
            }

            return appTopic;
        }

        public async Task<IList<Topic>> GetTopicsAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            if (topics == null)
            {
                var topicsResult = await topicsQueryExecutor.ExecuteAsync(topicsQuery, cancellationToken);
                topics = topicsResult?.Value;
            }

            return topics;
        }

        public async Task<Topic> GetTopicByNameAsync(string topicName, CancellationToken cancellationToken = new CancellationToken()) =>
            (await GetTopicsAsync(cancellationToken))?.FirstOrDefault(topic => topic.Name == topicName);

        public async Task<Topic> GetTopicByIdAsync(string topicId, CancellationToken cancellationToken = new CancellationToken()) =>
            (await GetTopicsAsync(cancellationToken))?.FirstOrDefault(topic => topic.Id == topicId);

        public async Task<IList<Topic>> GetOrderedTopicsAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            var topics = await GetTopicsAsync(cancellationToken);

            if (topics == null)
            {
                return null;
            }

            // Keeps only child topics, those with a non-empty Parent, before ordering.
            topics = topics.Where(x => !x.Parent.IsNullOrEmpty()).ToList();
            return OrderTopics(topics);
        }

        public Task<IList<(Topic Topic, FavoriteTopic FavoriteTopic)>> GetOrderedTopicsWithFavoritesAsync(CancellationToken cancellationToken = new CancellationToken()) =>
            SingletonTasks.GetOrCreate(nameof(TopicsManager), () => InternalGetOrderedTopicsWithFavoritesAsync(cancellationToken));

        public async Task ReorderTopicsAsync(string topicIdToMove, string topicIdToMoveAfter = null)
        {
            // Example: with order [a,b,c,d], moving d after a removes d to give [a,b,c], finds a
            // at index 0 and inserts at 1, giving [a,d,b,c]. A null or unknown topicIdToMoveAfter
            // yields index -1, so the topic goes to the front; an id not yet in the order is
            // simply added.
            var topicsOrder = (GetTopicsOrder() ?? new string[0]).ToList();
            topicsOrder.Remove(topicIdToMove);

            var insertLocation = topicIdToMoveAfter == null ? -1 : topicsOrder.IndexOf(topicIdToMoveAfter);
            insertLocation++;

            topicsOrder.Insert(insertLocation, topicIdToMove);
            await SetTopicsOrderAsync(topicsOrder.ToArray());

            var favoriteTopics = favoritesManager.GetFavoriteTopics();
            var topicToMoveAsFavorite = favoriteTopics.FirstOrDefault(favoriteTopic => favoriteTopic.Id == topicIdToMove);

            if (topicToMoveAsFavorite != null)
            {
                FavoriteTopic previousFavoriteItemEnsureInsertable = null;

                // Walks back from the slot just before the moved topic to find the nearest earlier
                // topic that is also a favorite; the result stays null when none precedes it.
                for (var location = insertLocation - 1; location >= 0; location--)
                {
                    previousFavoriteItemEnsureInsertable = favoriteTopics.FirstOrDefault(favoriteTopic => favoriteTopic.Id == topicsOrder[location]);
                    if (previousFavoriteItemEnsureInsertable != null)
                    {
                        break;
                    }
                }

                await favoritesManager.ReorderFavoriteAsync(topicToMoveAsFavorite, previousFavoriteItemEnsureInsertable);
            }
        }

        public string[] GetTopicsOrder()
        {
            try
            {
                var json = topicsContainer.GetValueOrDefault(TopicsOrderKey, null as string);
                // A missing or empty value, or text that fails to deserialize, yields null, which
                // callers treat as no saved order.
                return CollectionExtensions.IsNullOrEmpty(json) ? null : JsonNetSerializer.DeserializeObject<string[]>(json);
            }
            catch
            {
                return null;
            }
        }

        public async Task SetTopicsOrderAsync(string[] order)
        {
            // The write to the settings container happens synchronously, so the returned task is
            // already complete.
            var json = JsonNetSerializer.SerializeObject(order);
            topicsContainer.AddOrUpdateValue(TopicsOrderKey, json);
        }

        private async Task<IList<(Topic Topic, FavoriteTopic FavoriteTopic)>> InternalGetOrderedTopicsWithFavoritesAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            var topics = await GetTopicsAsync(cancellationToken);

            if (topics == null)
            {
                return null;
            }

            topics = topics.Where(x => !x.Parent.IsNullOrEmpty()).ToList();

            var orderedTopics = OrderTopics(topics);

            var favoriteTopics = favoritesManager.GetFavoriteTopics();
            if (favoriteTopics.IsNullOrEmpty())
            {
                // With no favorites every topic is paired with null; otherwise the left outer join
                // keeps each ordered topic and attaches the favorite whose Id matches its Id, if
                // any.
                return orderedTopics.Select(t => (t, null as FavoriteTopic)).ToList();
            }

            return orderedTopics.LeftOuterJoin(favoriteTopics, topic => topic.Id, favoriteTopic => favoriteTopic.Id).ToList();
        }

        private IList<Topic> OrderTopics(IList<Topic> topics)
        {
            var order = GetTopicsOrder();

            if (order == null)
            {
                // With no saved order, the current sequence is saved in the background and
                // returned unchanged.
                Task.Run(() => SetTopicsOrderAsync(topics.Select(topic => topic.Id).ToArray()));

                return topics;
            }

            // Ids missing from the saved order get index -1 and sort ahead of all known ones;
            // OrderBy is stable, so ties keep their fetched order.
            var orderedTopics = topics.OrderBy(t => Array.IndexOf(order, t.Id));

            // if the order doesn't look right, let's reset it.
            if (orderedTopics.FirstOrDefault()?.Id != order.FirstOrDefault() || order.Length != topics.Count)
            {
                // Example: saved order [b,a] and topics a,b,c give c,b,a because c is unknown; the
                // first id c differs from b, so [c,b,a] is saved. The rewrite runs in the
                // background and re-enumerates the deferred OrderBy query.
                Task.Run(() => SetTopicsOrderAsync(orderedTopics.Select(topic => topic.Id).ToArray()));
            }

            return orderedTopics.ToList();
        }
    }
}
