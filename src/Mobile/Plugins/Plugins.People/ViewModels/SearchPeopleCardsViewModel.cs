/*
 * Builds the people search page. Real and placeholder content each get streams and a layout from
 * the factory, under the SearchPeoplePage and PlaceholderPage names respectively. Building the
 * real layout copies the current SearchText into the search stream. Title is empty and IsSearch
 * starts as true.
 */
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;

namespace Plugins.People.ViewModels
{
    public class SearchPeopleCardsViewModel : BaseContentCardsViewModel
    {
        public const string SearchPageName = "SearchPeoplePage";
        public const string PlaceholderPageName = "PlaceholderPage";

        private const string SearchStreamName = "SearchStream";

        /// <summary>
        /// Overridden with a setter, so the flag can still be changed after construction.
        /// </summary>
        public override bool IsSearch { get; set; } = true;

        public SearchPeopleCardsViewModel(IStrings strings, IFeatureService featureService,
                                       ICardLayoutStyleManager cardLayoutStyleManager,
                                       CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        { }

        public override string PageName => SearchPageName;

        public override string Title => string.Empty;

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(SearchPageName, info, Random);
        }

        public override CardLayout CreateCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            var layout = cardLayoutFactoryManager.BuildCardLayout(SearchPageName, info, layoutStreams, Random);

            // The SearchStream lookup is used without a check, so the SearchPeoplePage streams
            // must include it; the stream receives SearchText as it stands when the layout is
            // built.
            layoutStreams.GetStream<Plugins.People.Infrastructure.Layout.ISearchPeopleCardStream>(SearchStreamName)
                         .SearchText = SearchText;

            return layout;
        }

        /// <summary>
        /// Placeholders use their own page definition and never receive the search text.
        /// </summary>
        public override CardLayout CreatePlaceholderCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildCardLayout(PlaceholderPageName, info, layoutStreams, Random);
        }

        public override CardStreams CreatePlaceholderCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(PlaceholderPageName, info, Random);
        }
    }
}
