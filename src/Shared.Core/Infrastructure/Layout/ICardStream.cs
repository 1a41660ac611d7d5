using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Layout
{
    public interface ICardStream
    {
        bool HasMoreCards();

        /// <summary>
        /// rowIndex and columnIndex give the grid cell being filled, so a stream can offer
        /// different cards for each cell.
        /// </summary>
        IEnumerable<CardInfo> GetCards(AbstractLayout layout, int rowIndex, int columnIndex);

        /// <summary>
        /// Returns false when this stream does not take the card.
        /// </summary>
        bool TryConsumeCard(AbstractCard card, AbstractLayout layout);

        bool PushCard(ICard card);

        bool IsCardResizable(ICard card);

        /// <summary>
        /// Takes the style info, so streams rebuild when the layout style changes.
        /// </summary>
        void Reset(CardLayoutStyleInfo info);

        /// <summary>
        ///Loads cards asynchronously (within this call we shall call PushCard() and possibly close the push task).
        /// </summary>
        /// <param name="bypassCache">Boolean indcating if async data fetch shall bypass the cache.</param>
        /// <returns></returns>
        Task LoadCardsAsync(bool bypassCache = false);

        /// <summary>
        /// Determines whether more cards can be pushed for paging.
        /// </summary>
        /// <returns>True or False</returns>
        bool CanPageMoreCards();

        /// <summary>
        /// Loads cards asnchonously (usually called while panning sections of a page).
        /// </summary>
        /// <param name="bypassCache">Boolean indcating if async data fetch shall bypass the cache.</param>
        /// <returns></returns>
        Task LoadCardsOfNextPageAsync(bool bypassCache = false);

        void OnDestroy();
    }
}
