/*
 * A search page for the news hub that reports IsSearch as true and has an empty title. It builds
 * its real streams and layout from the SearchNewsPage definition and its placeholder streams and
 * layout from the PlaceholderPage definition. After the real layout is built, the current
 * SearchText is pushed into the stream named SearchStream.
 */
using Plugins.News.Infrastructure.Layout;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;
using System;

namespace Plugins.News.ViewModels
{
    public class SearchNewsCardsViewModel : BaseContentCardsViewModel
    {
        public const string PlaceholderPageName = "PlaceholderPage";
        public const string SearchPageName = "SearchNewsPage";
        const string SearchStreamName = "SearchStream";

        /// <summary>
        /// True from construction, so code checking IsSearch treats this page as a search page.
        /// </summary>
        public override bool IsSearch { get; set; } = true;

        public SearchNewsCardsViewModel(IStrings strings, IFeatureService featureService, ICardLayoutStyleManager cardLayoutStyleManager, CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        {

        }

        public override string PageName
        {
            get
            {
                return SearchPageName;
            }
        }

        public override string Title
        {
            get
            {
                // Returns an empty string rather than null as the tab title.
                return string.Empty;
            }
        }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(SearchPageName, info, Random);
        }

        public override CardLayout CreateCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            var cardLayout = cardLayoutFactoryManager.BuildCardLayout(SearchPageName, info, layoutStreams, Random);
            // The SearchNewsPage layout must define a stream named SearchStream that implements
            // ISearchNewsCardStream. SearchText is copied at build time, so a later change needs a
            // new layout.
            var searchStream = layoutStreams.GetStream<ISearchNewsCardStream>(SearchStreamName);
            searchStream.SearchText = SearchText;
            return cardLayout;
        }

        public override CardLayout CreatePlaceholderCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            // Placeholder streams and layout both use PlaceholderPage, so they match each other,
            // not the search layout.
            return cardLayoutFactoryManager.BuildCardLayout(PlaceholderPageName, info, layoutStreams, Random);
        }

        public override CardStreams CreatePlaceholderCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(PlaceholderPageName, info, Random);
        }
    }
}
