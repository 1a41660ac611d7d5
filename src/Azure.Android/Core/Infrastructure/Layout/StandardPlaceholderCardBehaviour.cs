/*
 * Lets placeholder cards take any size and, once one is placed, sets its view model's card type to
 * regular content.
 */
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
	public class StandardPlaceholderCardBehaviour : IPlacementBehaviour
	{
		private StandardCardLayoutType layoutType;

		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			return new CardPlacementInfo()
			{
				CardSizes = CardSizes.All
			};
		}

		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
			var viewModel = card.Card as IContentCardViewModel;
			// Whatever card type the view model held before placement is overwritten here.
			viewModel.CardType = ContentCardType.RegularContent;
		}

		public void Reset(CardLayoutStyleInfo info)
		{
			this.layoutType = StandardCardLayoutTypeExtensions.Create(info.LayoutType);
		}

		private bool IsHeroSize(AbstractLayout layout, int width, int height)
		{
			return height == 2 && width == 2;
		}
	}
}
