/*
 * Returns view type 0 for every card, so all cards share one view type whatever their card type.
 */
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views.Content
{
	public class TextContentCardTemplateSelector : IContentCardTemplateSelector
	{
		string layoutType;
		public TextContentCardTemplateSelector(CardLayoutStyleInfo info)
		{
			layoutType = info.LayoutType;
		}

		public int GetItemViewType(IContentCardViewModel forItemObject)
		{
			var cardType = forItemObject.CardType;

			return 0;
		}
	}
}
