/*
 * Sizes text-only cards: content cards with no excerpt are limited to 1x1, and each placed card's
 * view model gets its spans, a pixel unit size chosen from the text layout type and the kicker
 * setting, and a hidden thumbnail. Reset sets the layout type that OnCardPlaced depends on, and an
 * unhandled type throws LayoutException at placement.
 */
using Shared.Core.ViewModels.Content;

namespace Shared.Core.Infrastructure.Layout
{
	public class TextCardBehaviour : IPlacementBehaviour
	{
		private TextCardLayoutType layoutType;

		/// <summary>
		/// Read each time a card is placed, so changing it affects only cards placed afterwards.
		/// </summary>
		public bool ShowCategoryKicker { get; set; }

		public CardPlacementInfo GetCardPlacementInfo(AbstractLayout layout, ICard card, int rowIndex, int columnIndex)
		{
			ContentCardViewModel contentCard = card as ContentCardViewModel;
			if (contentCard != null)
			{
				// Cards without an excerpt should only be able to be 1x1
				if (string.IsNullOrWhiteSpace(contentCard.Excerpt))
				{
					return new CardPlacementInfo()
					{
						CardSizes = CardSizes.Size1x1
					};
				}
			}

			return new CardPlacementInfo()
			{
				CardSizes = CardSizes.All
			};
		}

		public void OnCardPlaced(AbstractLayout layout, AbstractCard card)
		{
			var viewModel = card.Card as IContentCardViewModel;
			// Throws LayoutException when the stored layout type is not one of the five handled
			// values.
			this.GetCardUnitWidthAndHeight(card, out int unitWidth, out int unitHeight);
			viewModel.RowSpan = card.Height;
			viewModel.ColumnSpan = card.Width;
			// A 2x2 hero card uses the per-type hero size as its whole size; other cards multiply
			// the per-cell size by their spans, e.g. a 2x1 TwoColumnWide card without kicker gets
			// 354 by 90.
			viewModel.UnitWidth = this.IsHeroSize(card) ? unitWidth : unitWidth * viewModel.ColumnSpan;
			viewModel.UnitHeight = this.IsHeroSize(card) ? unitHeight : unitHeight * viewModel.RowSpan;
			// Text layouts should never show thumbnails
			viewModel.ShouldShowThumbnail = false;
		}

		public void Reset(CardLayoutStyleInfo info)
		{
			this.layoutType = TextCardLayoutTypeExtensions.Create(info.LayoutType);
		}

		private bool IsHeroSize(AbstractCard card)
		{
			return card.Height == 2 && card.Width == 2;
		}

		private void GetCardUnitWidthAndHeight(AbstractCard card, out int unitWidth, out int unitHeight)
		{
			// Hero cards get whole-card dimensions and other cards get per-cell dimensions;
			// ShowCategoryKicker raises each height, e.g. a TwoColumnWide hero goes from 176 to
			// 200.
			if (this.IsHeroSize(card))
			{
				switch (layoutType)
				{
					case TextCardLayoutType.TwoColumnSlim:
					case TextCardLayoutType.FourColumnUltraSlim:
						unitWidth = 320;
						unitHeight = ShowCategoryKicker ? 200 : 186;
						break;

					case TextCardLayoutType.TwoColumnWide:
					case TextCardLayoutType.FourColumnWide:
						unitWidth = 354;
						unitHeight = ShowCategoryKicker ? 200 : 176;
						break;

					case TextCardLayoutType.FourColumnSlim:
						unitWidth = 354;
						unitHeight = ShowCategoryKicker ? 210 : 186;
						break;

					default:
						throw new LayoutException("Unhandled TextCardLayoutType - " + layoutType.ToString());
				}
			}
			else
			{
				// Per-cell sizes are shared by TwoColumnSlim with FourColumnUltraSlim and by
				// TwoColumnWide with FourColumnWide; FourColumnSlim alone is taller.
				switch (layoutType)
				{
					case TextCardLayoutType.TwoColumnSlim:
					case TextCardLayoutType.FourColumnUltraSlim:
						unitWidth = 124;
						unitHeight = ShowCategoryKicker ? 105 : 90;
						break;

					case TextCardLayoutType.TwoColumnWide:
					case TextCardLayoutType.FourColumnWide:
						unitWidth = 177;
						unitHeight = ShowCategoryKicker ? 105 : 90;
						break;

					case TextCardLayoutType.FourColumnSlim:
						unitWidth = 177;
						unitHeight = ShowCategoryKicker ? 115 : 100;
						break;

					default:
						throw new LayoutException("Unhandled TextCardLayoutType - " + layoutType.ToString());
				}
			}
		}
	}
}
