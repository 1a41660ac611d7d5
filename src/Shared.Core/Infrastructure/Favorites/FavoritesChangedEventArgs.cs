using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Favorites
{
    /// <summary>
    /// MarketChanged, SignedIn, SignedOut and ExternalChangeDetected can affect the whole set.
    /// Handlers should reload all favorites for these reasons rather than apply a single change.
    /// </summary>
    public enum FavoritesChangedReason
    {
        /// <summary>
        /// Favorite has been added.
        /// </summary>
        FavoriteAdded,

        /// <summary>
        /// Favorite has been removed.
        /// </summary>
        FavoriteRemoved,

        /// <summary>
        /// Favorite has been reordered.
        /// </summary>
        FavoriteReordered,

        /// <summary>
        /// Local causes all favorites to become invalidated and the favorites manager must be reloaded.
        /// </summary>
        MarketChanged,

        /// <summary>
        /// User signed in and all local favorites have migrated to the roamign account, and we have
        /// loaded the users favorites from their roaming account.
        /// </summary>
        SignedIn,

        /// <summary>
        /// User signed out and their current set of favorites has been replaced with a locally stored
        /// set that reflects the last known state of their rooming account. No favorites were lost.
        /// </summary>
        SignedOut,

        /// <summary>
        /// It was detected that a favorite was added or modified outside the Favorites Manager.
        /// This is a non-normal situation that should only happen when a roaming sync pukes on us.
        /// </summary>
        ExternalChangeDetected
    }
}
