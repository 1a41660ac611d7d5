/*
 * Supplies an endless stream of placeholder cards for use while content loads. GetCards offers a
 * single pending card, creating it only when none exists yet. TryConsumeCard accepts only that
 * exact instance and then replaces it with a new one, so each placed placeholder is a distinct
 * object. Loading and paging do nothing, and HasMoreCards always reports true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>An endless stream of placeholder cards to use while content is loading.</summary>
    public class PlaceholderCardStream : IPlaceholderCardStream
    {
        // Placeholders are created on demand, so at the latest point in time, only create a placeholder.
        private ICard nextCard;

        public PlaceholderCardStream()
        {
        }

        public IPlacementBehaviour Behaviour { get; set; }

        public bool TryConsumeCard(AbstractCard card, AbstractLayout layout)
        {
            // The comparison is by reference, so only the card handed out by GetCards is accepted;
            // any other placeholder instance returns false.
            if (card.Card == nextCard)
            {
                Behaviour?.OnCardPlaced(layout, card);
                // Creating the replacement here means the next GetCards call offers a new
                // placeholder rather than the one just placed.
                nextCard = CreatePlaceholderCard();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Nothing is stored and nextCard is unchanged; any placeholder is simply reported as
        /// accepted.
        /// </summary>
        public bool PushCard(ICard card) => card is PlaceHolderCardViewModel;

        public bool IsCardResizable(ICard card) => true;

        public bool HasMoreCards() => true;

        public IEnumerable<CardInfo> GetCards(AbstractLayout layout, int rowIndex, int columnIndex)
        {
            // GetCards is an iterator, so this creation runs only when the result is enumerated,
            // not when GetCards is called.
            if (nextCard == null)
            {
                nextCard = CreatePlaceholderCard();
            }

            var placementInfo = Behaviour?.GetCardPlacementInfo(layout, nextCard, rowIndex, columnIndex) ?? new CardPlacementInfo();
            var info = new CardInfo {Card = nextCard, PlacementInfo = placementInfo};
            yield return info;
        }

        public Task LoadCardsAsync(bool bypassCache = false) => Task.FromResult(0);

        public bool CanPageMoreCards() => false;

        public Task LoadCardsOfNextPageAsync(bool bypassCache = false) => Task.FromResult(0);

        public void Reset(CardLayoutStyleInfo info) => Behaviour?.Reset(info);

        public void OnDestroy() { }

        private IContentCardViewModel CreatePlaceholderCard() => new PlaceHolderCardViewModel();
    }
}
