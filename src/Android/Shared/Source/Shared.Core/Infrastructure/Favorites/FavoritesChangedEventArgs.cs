/*
 * Carries a favorites change to event handlers: the reason, the resulting favorites list, and
 * optionally the single favorite involved.
 */
namespace Shared.Core.Infrastructure.Favorites
{
    using System;
    using System.Collections.Generic;

    public class FavoritesChangedEventArgs : EventArgs
    {
        public FavoritesChangedEventArgs(FavoritesChangedReason reason, IEnumerable<Models.IFavorite> myFavorites, Models.IFavorite favorite = null)
        {
            this.Reason = reason;
            this.MyFavorites = myFavorites;
            // Favorite stays null when the caller passes none.
            this.Favorite = favorite;
        }

        public FavoritesChangedReason Reason { get; }

        public IEnumerable<Models.IFavorite> MyFavorites { get; }

        public Models.IFavorite Favorite { get; }
    }
}
