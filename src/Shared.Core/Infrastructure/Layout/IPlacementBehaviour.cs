/*
 * Returns placement info for a card at a row and column, is told when a card is placed, and resets
 * from style info.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface IPlacementBehaviour
    {
        CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex);

        void OnCardPlaced(AbstractLayout layout, AbstractCard card);

        void Reset(CardLayoutStyleInfo info);
    }
}
