using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Layout
{
    /// <summary>
    /// A class representing a stream that only refers to other streams without ever
    /// changing them. 
    ///
    /// For example, to implement the article storytray cards, the system places
    /// two instances of this class to look at the same underlying category-content stream
    /// except that one looks ahead one card and the other looks ahead two cards.
    /// </summary>
    public class ReferenceCardStream : ICardStream
    {
        /// <summary>
        /// Shared with other holders. Consume and push act on it directly, so every reference sees
        /// the change.
        /// </summary>
        private ICardStream stream;

        public ReferenceCardStream(ICardStream stream)
        {
            ArgumentValidator.ValidateNull(nameof(stream), stream);

            this.stream = stream;
        }

        public bool HasMoreCards()
        {
            return stream.HasMoreCards();
        }

        public IEnumerable<CardInfo> GetCards(AbstractLayout layout, int rowIndex, int columnIndex)
        {
            return stream.GetCards(layout, rowIndex, columnIndex);
        }

        public bool TryConsumeCard(AbstractCard card, AbstractLayout layout)
        {
            return stream.TryConsumeCard(card, layout);
        }

        public bool PushCard(ICard card)
        {
            return stream.PushCard(card);
        }

        public bool IsCardResizable(ICard card)
        {
            return stream.IsCardResizable(card);
        }

        /// <summary>
        /// Resetting, loading and paging are left to whoever owns the underlying stream. Otherwise
        /// each reference would repeat that work on the same stream.
        /// </summary>
        public void Reset(CardLayoutStyleInfo info)
        {
        }

        public Task LoadCardsAsync(bool bypassCache = false)
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Paging is never triggered through a reference.
        /// </summary>
        public bool CanPageMoreCards() => false;

        public Task LoadCardsOfNextPageAsync(bool bypassCache = false) => Task.FromResult(0);

        public void OnDestroy()
        {
        }
    }
}
