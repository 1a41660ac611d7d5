/*
 * Contract for managing favorites: async add, remove and reorder, synchronous lookups by key and
 * type, and a FavoritesChanged event for listeners.
 */
using Shared.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Favorites
{
    /// <summary>
    /// Defines the expected publilc contract of a favorites manager.
    /// </summary>
    public interface IFavoritesManager
    {
        event EventHandler<FavoritesChangedEventArgs> FavoritesChanged;

        Task AddFavoriteAsync(IFavorite favorite);

        Task RemoveFavoriteAsync(IFavorite favorite);

        /// <summary>
        /// favoriteToMoveAfter defaults to null, so callers may pass only the favorite to move.
        /// </summary>
        Task ReorderFavoriteAsync(IFavorite favoriteToMove, IFavorite favoriteToMoveAfter = null);

        bool IsFavorite(string keyToFind, FavoriteType favoriteType);

        IList<IFavorite> GetFavorites();

        IList<IFavorite> GetFavorites(FavoriteType favoriteType);

        /// <summary>
        /// Returns the concrete FavoriteTopic type instead of IFavorite.
        /// </summary>
        IList<FavoriteTopic> GetFavoriteTopics();
    }
}
