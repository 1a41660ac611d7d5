/*
 * Shows cards for a single URL. Streams and layout both come from the shared factory under the
 * UrlLearningPage name, and when the layout is created the view model's Url is copied into the
 * stream registered as UrlStream, so a later change to Url reaches the stream only through a new
 * layout.
 */
using System;
using Plugins.Learning.Infrastructure.Layout;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;
using Shared.Core.Infrastructure.Localization;

namespace Plugins.Learning.ViewModels
{
    public class UrlLearningCardsViewModel : BaseContentCardsViewModel
    {
        private const string UrlLearningPageName = "UrlLearningPage";

        private const string UrlStreamName = "UrlStream";

        public UrlLearningCardsViewModel(IStrings strings, IFeatureService featureService, ICardLayoutStyleManager cardLayoutStyleManager, CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        {
        }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            // Uses the same page name as CreateCardLayout, so these streams pair with that layout.
            return cardLayoutFactoryManager.BuildStreams(UrlLearningPageName, info, Random);
        }

        public override CardLayout CreateCardLayout(CardStreams streams, CardLayoutStyleInfo info)
        {
            CardLayout layout = cardLayoutFactoryManager.BuildCardLayout(UrlLearningPageName, info, streams, Random);

            IUrlLearningCardStream urlLearningCardStream = streams.GetStream<IUrlLearningCardStream>(UrlStreamName);
            urlLearningCardStream.Url = Url;
            return layout;
        }
    }
}
