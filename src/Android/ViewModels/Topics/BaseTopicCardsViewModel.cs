/*
 * Loads the ordered topics, paired with the user's favorites, into an observable list of topic
 * card view models, and keeps that list in step with favorite changes. StartAsync marks the view
 * busy, builds cards through GetCardsAsync, replaces the whole list and only then subscribes to
 * FavoritesChanged. A failure is recorded in the error context with a retry that reruns
 * StartAsync. Add, remove and reorder notifications rebuild the cards on the thread pool and pass
 * them to the subclass's UpdateCards, while any other reason reruns the full start. OnDestroy sets
 * a flag that stops a pending start from touching the list, and it unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Collections;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Topics;

namespace Shared.Core.ViewModels.Topics
{
    public abstract class BaseTopicCardsViewModel :
        BaseViewModel
        , ITopicCardsViewModel
        , ITitleProvider
    {
        /// <summary>
        /// Set once by OnDestroy and checked both before and after the await in StartAsync.
        /// </summary>
        private bool isDestroyed;
        
        protected readonly IConfigurationManager configurationManager;
        protected readonly IFavoritesManager favoritesManager;
        protected readonly ITopicsManager topicsManager;

        protected BaseTopicCardsViewModel(
            IConfigurationManager configurationManager,
            IFavoritesManager favoritesManager,
            ITopicsManager topicsManager)
        {
            this.configurationManager = configurationManager;
            this.favoritesManager = favoritesManager;
            this.topicsManager = topicsManager;

            Cards = new ObservableCollectionWithRange<TopicCardViewModel>();
        }

        public string Title { get; protected set; }

        public string Description { get; protected set; }
        
        public ObservableCollectionWithRange<TopicCardViewModel> Cards { get; }

        public bool BlockCardNavigation { get; set; }

        public bool ShouldLogImpressions { get; set; } = true;
        
        public override async Task StartAsync()
        {
            if (isDestroyed)
            {
                return;
            }

            var busyScope = BusyContext.SetBusy();

            try
            {
                // Unsubscribing first keeps a repeated start from attaching the handler twice. The
                // handler is attached again only after a successful load, so a failed load leaves
                // it detached until a retry succeeds.
                favoritesManager.FavoritesChanged -= HandleFavoritesChanged;

                var cards = await GetCardsAsync();
                
                // The view may have been destroyed during the await. Returning here avoids filling
                // the list and re-subscribing after OnDestroy, and the finally block still clears
                // the busy state.
                if (isDestroyed)
                {
                    return;
                }
               
                Cards.ReplaceAll(cards);
                
                favoritesManager.FavoritesChanged += HandleFavoritesChanged;
                
                ErrorContext.Reset();
            }
            catch (Exception e)
            {
                // The retry callback runs StartAsync on the thread pool and logs any fault instead
                // of rethrowing it.
                ErrorContext.SetError(e, () => Task.Run(() => StartAsync()).LogAndContinueOnFaulted());
            }
            finally
            {
                busyScope.Done();
            }
        }

        public override void OnDestroy()
        {
            isDestroyed = true;
            
            favoritesManager.FavoritesChanged -= HandleFavoritesChanged;
            
            base.OnDestroy();
        }

        /// <summary>
        /// Builds a fresh card for each topic in the order the manager returns them, resolving each
        /// card through the locator. A card is marked as followed when its pairing carries a
        /// non-null favorite.
        /// </summary>
        protected async Task<IList<TopicCardViewModel>> GetCardsAsync()
        {
            var topicsWithFavorites = await topicsManager.GetOrderedTopicsWithFavoritesAsync();

            var cards = new List<TopicCardViewModel>();
            foreach (var topicWithFavorite in topicsWithFavorites)
            {
                var topic = topicWithFavorite.Topic;
                var favoriteTopic = topicWithFavorite.FavoriteTopic;

                var cardViewModel = Locator.Instance.Resolve<TopicCardViewModel>();
                cardViewModel.Init(topic);
                cardViewModel.IsUserFollowing = favoriteTopic != null;

                cards.Add(cardViewModel);
            }

            return cards;
        }

        /// <summary>
        /// Subclasses merge freshly built cards into the existing Cards list. It is called from a
        /// thread-pool task after favorites change, not on the caller's thread.
        /// </summary>
        protected abstract void UpdateCards(IList<TopicCardViewModel> newCards);
        
        private void HandleFavoritesChanged(object sender, FavoritesChangedEventArgs e)
        {
            switch (e.Reason)
            {
                // These three reasons change only follow state or order, so the lighter
                // UpdateCards path is used instead of replacing every card.
                case FavoritesChangedReason.FavoriteAdded:
                case FavoritesChangedReason.FavoriteRemoved:
                case FavoritesChangedReason.FavoriteReordered:
                   Task.Run(UpdateCardsAync).LogAndContinueOnFaulted();
                    break;
                
                // Any other reason triggers a full reload through StartAsync, which replaces the
                // whole list.
                default:
                    Task.Run(() => StartAsync()).LogAndContinueOnFaulted();
                    break;
            }
        }

        private async Task UpdateCardsAync()
        {
            var cards = await GetCardsAsync();
            UpdateCards(cards);
        }

        /// <inheritdoc />
        public void OnResume()
        {
        }

        public void OnPause()
        {
        }
    }
}
