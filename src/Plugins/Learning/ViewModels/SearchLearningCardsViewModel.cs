/*
 * Drives the learning search tab. Streams and layout come from the shared factory under the
 * SearchLearningPage name, and each time a layout is built the current SearchText is pushed into
 * the stream registered as SearchStream. A separate pair of placeholder streams and layout is
 * built under PlaceholderPage.
 */
using System;
using Plugins.Learning.Infrastructure.Layout;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;
using Shared.Core.Infrastructure.Localization;

namespace Plugins.Learning.ViewModels
{
    public class SearchLearningCardsViewModel : BaseContentCardsViewModel
    {
        public const string PlaceholderPageName = "PlaceholderPage";

        public const string SearchPageName = "SearchLearningPage";

        private const string SearchStreamName = "SearchStream";

        /// <summary>
        /// Starts true but keeps a setter, so callers can still change it.
        /// </summary>
        public override bool IsSearch { get; set; } = true;

        public SearchLearningCardsViewModel(IStrings strings, IFeatureService featureService, ICardLayoutStyleManager cardLayoutStyleManager, CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        {
        }

        public override string PageName => SearchPageName;

        /// <summary>
        /// Always empty, so the hub's search tab carries no title text.
        /// </summary>
        public override string Title => string.Empty;

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(SearchPageName, info, Random);
        }

        public override CardLayout CreateCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            CardLayout layout = cardLayoutFactoryManager.BuildCardLayout(SearchPageName, info, layoutStreams, Random);

            ISearchLearningCardStream stream = layoutStreams.GetStream<ISearchLearningCardStream>(SearchStreamName);
            // The text is copied when the layout is built, so text changed later reaches the
            // stream only through a new layout.
            stream.SearchText = SearchText;
            return layout;
        }

        public override CardLayout CreatePlaceholderCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildCardLayout(PlaceholderPageName, info, layoutStreams, Random);
        }

        /// <summary>
        /// Placeholder streams use the same PlaceholderPage name as CreatePlaceholderCardLayout, so
        /// the two pair up.
        /// </summary>
        public override CardStreams CreatePlaceholderCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(PlaceholderPageName, info, Random);
        }
    }
}
