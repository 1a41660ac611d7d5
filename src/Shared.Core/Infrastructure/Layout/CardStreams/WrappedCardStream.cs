/*
 * Wraps another stream and applies its own placement behaviour on top of the inner stream's.
 * GetCards takes each card the inner stream offers and asks this behaviour for placement info. It
 * merges the inner info into that result, so sizes are intersected and a non-None inner placement
 * type wins. Cards whose combined sizes come to None are dropped. Consuming, pushing, loading,
 * paging and destruction are forwarded, and this behaviour is notified only after the inner stream
 * accepts a card.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A stream that wraps another stream and modifies the card placement info to account for constraints
    /// specified along with the card stream or derived classes.
    /// </summary>
    public class WrappedCardStream : ICardStreamWithBehaviour
    {
        private ICardStream stream;

        public WrappedCardStream(ICardStream stream)
        {
            ArgumentValidator.ValidateNull(nameof(stream), stream);
            this.stream = stream;
        }

        public IPlacementBehaviour Behaviour { get; set; }

        public bool HasMoreCards() => stream.HasMoreCards();

        public IEnumerable<CardInfo> GetCards(AbstractLayout layout, int rowIndex, int columnIndex)
        {
            foreach (var info in stream.GetCards(layout, rowIndex, columnIndex))
            {
                var placementInfo = Behaviour?.GetCardPlacementInfo(layout, info.Card, rowIndex, columnIndex) ?? new CardPlacementInfo();
                // Merge changes the object returned by the behaviour, or a fresh default that
                // allows all sizes when there is no behaviour. If the two size sets share no flag,
                // the result is None and the card is skipped below.
                placementInfo.Merge(info.PlacementInfo);

                // Only return the card if it's placeable.
                if (placementInfo.CardSizes != CardSizes.None)
                {
                    yield return new CardInfo { Card = info.Card, PlacementInfo = placementInfo };
                }
            }
        }

        public bool TryConsumeCard(AbstractCard card, AbstractLayout layout)
        {
            var ret = stream.TryConsumeCard(card, layout);
            if (ret)
            {
                // Both the inner stream's behaviour, if it has one, and this one see the placed
                // card, the inner one first.
                Behaviour?.OnCardPlaced(layout, card);
            }

            return ret;
        }

        public bool PushCard(ICard card) => stream.PushCard(card);

        public bool IsCardResizable(ICard card) => stream.IsCardResizable(card);

        public void Reset(CardLayoutStyleInfo info)
        {
            // The wrapper's behaviour is reset before the inner stream resets.
            Behaviour?.Reset(info);
            stream.Reset(info);
        }

        public Task LoadCardsAsync(bool bypassCache = false) => stream.LoadCardsAsync(bypassCache);

        public bool CanPageMoreCards() => stream.CanPageMoreCards();

        public Task LoadCardsOfNextPageAsync(bool bypassCache = false) => stream.LoadCardsOfNextPageAsync(bypassCache);

        public void OnDestroy() => stream.OnDestroy();
    }
}
