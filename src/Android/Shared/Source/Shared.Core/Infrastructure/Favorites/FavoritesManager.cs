namespace Shared.Core.Infrastructure.Favorites
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Shared.Core.Infrastructure.Analytics;
    using Shared.Core.Infrastructure.Configuration;
    using Shared.Core.Infrastructure.Features;
    using Shared.Core.Infrastructure.Json;
    using Shared.Core.Infrastructure.Localization;
    using Shared.Core.Infrastructure.Settings;
    using Shared.Core.Infrastructure.Topics;
    using Shared.Core.Models;

    /// <summary>
    /// Favorites feature.
    /// </summary>
    public class FavoritesManager : IFavoritesManager
    {
        /// <summary>
        /// All topic favorites are stored as one JSON string under FavoriteTopicsKey in this
        /// container. Every read deserializes a new list, so a change persists only after it is
        /// serialized back.
        /// </summary>
        private const string FavoritesContainerName = "favorites";

        private const string FavoriteTopicsKey = "favorite_topics";

        public event EventHandler<FavoritesChangedEventArgs> FavoritesChanged;

        private readonly IConfigurationManager configurationManager;

        private readonly IFeatureService featureService;
        private readonly IAnalyticsManager analyticsManager;

        private CrossSettingsContainer favoritesContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="FavoritesManager" /> class.
        /// </summary>
        public FavoritesManager(IMarketization marketization, IConfigurationManager configurationManager, IFeatureService featureService, IAnalyticsManager analyticsManager)
        {
            this.configurationManager = configurationManager;
            this.featureService = featureService;
            this.analyticsManager = analyticsManager;

            this.favoritesContainer = new CrossSettingsContainer(FavoritesContainerName);
        }

        /// <summary>
        /// Adds a favorite.
        /// </summary>
        /// <param name="favorite">A favorite.</param>
        /// <returns>
        /// An awaitable Task.
        /// </returns>
        public async Task AddFavoriteAsync(IFavorite favorite)
        {
            // Only topic favorites are handled; any other type changes nothing and raises no
            // event.
            if (favorite.Type == FavoriteType.Topic)
            {
                FavoriteTopic favoriteTopic = favorite as FavoriteTopic;
                IList<FavoriteTopic> favoriteTopics = this.GetFavoriteTopics();

                // A topic already in the list, or a favorite that is not a FavoriteTopic, leaves
                // the stored list untouched.
                if (favoriteTopic != null && !favoriteTopics.Contains(favoriteTopic))
                {
                    // The insert position follows the global topic order: walk back from the new
                    // topic's place in that order to the nearest earlier topic already favorited,
                    // and insert right after it.
                    string[] topicOrder = (Locator.Instance.Resolve<ITopicsManager>()).GetTopicsOrder();
                    int favoriteTopicIndexInTopicOrder = Array.IndexOf(topicOrder, favoriteTopic.Id);

                    bool hasInsertPosition = false;
                    // Example: order [A,B,C,D], favorites [A,D], adding C: start at 2, check B
                    // (absent), then A at favorites index 0, insert at 1, giving [A,C,D].
                    while (favoriteTopicIndexInTopicOrder > 0 && !hasInsertPosition)
                    {
                        favoriteTopicIndexInTopicOrder--;

                        for (int i = 0; i < favoriteTopics.Count; i++)
                        {
                            if (favoriteTopics[i].Id == topicOrder[favoriteTopicIndexInTopicOrder])
                            {
                                favoriteTopicIndexInTopicOrder = i + 1;
                                hasInsertPosition = true;
                                break;
                            }
                        }
                    }

                    // A topic missing from the order gives -1 from IndexOf and goes to the front;
                    // if no earlier topic is favorited, the loop stops at 0 and it also goes to
                    // the front.
                    if (favoriteTopicIndexInTopicOrder < 0)
                    {
                        favoriteTopicIndexInTopicOrder = 0;
                    }

                    favoriteTopics.Insert(favoriteTopicIndexInTopicOrder, favoriteTopic);

                    // The list is stored before the event fires, so handlers that read the
                    // favorites again see the new state.
                    string serializedFavorites = JsonNetSerializer.SerializeObject(favoriteTopics);
                    this.favoritesContainer.AddOrUpdateValue(FavoriteTopicsKey, serializedFavorites, null);

                    this.FavoritesChanged?.Invoke(this, new FavoritesChangedEventArgs(FavoritesChangedReason.FavoriteAdded, favoriteTopics, favorite));

                    // Analytics runs only when a topic was actually added.
                    this.analyticsManager.TrackFollowTopicEvent(favoriteTopic.Name);
                }
            }
        }

        /// <summary>
        /// Removes a favorite.
        /// </summary>
        /// <param name="favorite">A favorite.</param>
        /// <returns>
        /// An awaitable Task.
        /// </returns>
        public async Task RemoveFavoriteAsync(IFavorite favorite)
        {
            if (favorite.Type == FavoriteType.Topic)
            {
                IList<FavoriteTopic> myTopics = this.GetFavoriteTopics();

                // Remove returns false when the topic is not in the list or the favorite is not a
                // FavoriteTopic; then nothing is stored, no event fires and nothing is tracked.
                if (myTopics.Remove(favorite as FavoriteTopic))
                {
                    string serializedFavorites = JsonNetSerializer.SerializeObject(myTopics);
                    this.favoritesContainer.AddOrUpdateValue(FavoriteTopicsKey, serializedFavorites, null);

                    this.FavoritesChanged?.Invoke(this, new FavoritesChangedEventArgs(FavoritesChangedReason.FavoriteRemoved, myTopics, favorite));

                    this.analyticsManager.TrackUnfollowTopicEvent(favorite.Name);
                }
            }
        }

        /// <summary>
        /// Reorders a specific favorite.
        /// </summary>
        /// <param name="favoriteToMove">The favorite to move.</param>
        /// <param name="favoriteToMoveAfter">The favorite after which the moved favorite will be moved, if null, the moved favorite will be moved to the top.</param>
        /// <returns>
        /// An awaitable Task.
        /// </returns>
        public async Task ReorderFavoriteAsync(IFavorite favoriteToMove, IFavorite favoriteToMoveAfter = null)
        {
            if (favoriteToMove.Type == FavoriteType.Topic)
            {
                IList<FavoriteTopic> topicFavorites = this.GetFavoriteTopics();

                if (topicFavorites.Remove(favoriteToMove as FavoriteTopic))
                {
                    // The index is taken after the removal, so it counts positions without the
                    // moved item. A null target and a target not in the list (IndexOf -1) both put
                    // the item at the top.
                    int moveAfterIndex = favoriteToMoveAfter == null ? -1 : topicFavorites.IndexOf(favoriteToMoveAfter as FavoriteTopic);
                    int moveToIndex = moveAfterIndex + 1;
                    topicFavorites.Insert(moveToIndex, favoriteToMove as FavoriteTopic);

                    string serializedFavorites = JsonNetSerializer.SerializeObject(topicFavorites);
                    this.favoritesContainer.AddOrUpdateValue(FavoriteTopicsKey, serializedFavorites, null);

                    this.FavoritesChanged?.Invoke(this, new FavoritesChangedEventArgs(FavoritesChangedReason.FavoriteReordered, topicFavorites, favoriteToMove));
                }
            }
        }

        /// <summary>
        /// Returns if the specified item is in the list of favorites.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <param name="favoriteType">The type.</param>
        /// <returns>
        /// Boolean depending if it is in favorites.
        /// </returns>
        public bool IsFavorite(string id, FavoriteType favoriteType)
        {
            switch (favoriteType)
            {
                case FavoriteType.Topic:
                    IList<FavoriteTopic> myTopics = this.GetFavoriteTopics();
                    // Matching is by Id only.
                    return myTopics.Any(favoriteTopic => favoriteTopic.Id == id);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Gets the favorite items from memory.
        /// </summary>
        /// <returns>
        /// The list of favorite items.
        /// </returns>
        public IList<IFavorite> GetFavorites()
        {
            return this.GetFavorites(FavoriteType.Topic);
        }


        /// <summary>
        /// Gets the favorite items of a particular type.
        /// </summary>
        /// <param name="favoriteType">Type of favorite we would like to retrieve (e.g. we might only  care about topics).</param>
        /// <returns>
        /// The list of favorite items of a particular type.
        /// </returns>
        public IList<IFavorite> GetFavorites(FavoriteType favoriteType)
        {
            switch (favoriteType)
            {
                case FavoriteType.Topic:
                    IList<FavoriteTopic> myTopics = this.GetFavoriteTopics();
                    // ToList copies into a new list typed as IFavorite.
                    return (myTopics == null) ? new List<IFavorite>() : myTopics.ToList<IFavorite>();

                default:
                    return new List<IFavorite>();
            }
        }

        /// <summary>
        /// Gets the favorite Topic items.
        /// </summary>
        /// <returns>
        /// The list of favorite Topics.
        /// </returns>
        public IList<FavoriteTopic> GetFavoriteTopics()
        {
            // A missing key reads as an empty string.
            string serializedFavorites = this.favoritesContainer.GetValueOrDefault(FavoriteTopicsKey, string.Empty);

            try
            {
                // Whether an empty or malformed stored value makes deserialization return null or
                // throw, the caller gets an empty list, never null.
                return JsonNetSerializer.DeserializeObject<List<FavoriteTopic>>(serializedFavorites) ?? new List<FavoriteTopic>();
            }
            catch
            {
                return new List<FavoriteTopic>();
            }
        }
    }
}
