/*
 * A content-cards page titled with the localized ten_for_today string. Its streams and its layout
 * both come from the card layout factory under the FakeNewsPage name. Using the same page name and
 * the shared Random in both builders keeps the created streams matching the layout that consumes
 * them.
 */
using Plugins.News.Infrastructure.Layout;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;

namespace Plugins.News.ViewModels
{
    public class FakeNewsCardsViewModel : BaseContentCardsViewModel
    {
        public FakeNewsCardsViewModel(IStrings strings,
                                  IFeatureService featureService,
                                  ICardLayoutStyleManager cardLayoutStyleManager,
                                  CardLayoutFactoryManager cardLayoutFactoryManager)
                                  : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        {
            // Stores the factory manager in the cardLayoutFactoryManager member that both builder
            // overrides below read.
            this.cardLayoutFactoryManager = cardLayoutFactoryManager;
        }

        public override string Title
        {
            get
            {
                return Strings.GetString("ten_for_today");
            }
        }

        public const string FakeNewsPageName = "FakeNewsPage";

        public override CardLayout CreateCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildCardLayout(FakeNewsPageName, info, layoutStreams, Random);
        }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(FakeNewsPageName, info, Random);
        }
    }
}
