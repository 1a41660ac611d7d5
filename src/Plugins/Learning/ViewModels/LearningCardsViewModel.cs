/*
 * Builds the card page for one learning query. Streams and layout both come from the shared
 * factory under the LearningPage name, and once the layout exists the view model's QueryPath is
 * handed to the stream registered as LearningStream so it serves that query's items.
 */
using System;
using Plugins.Learning.Infrastructure.Layout;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.ViewModels.Content;
using Shared.Core.Infrastructure.Localization;

namespace Plugins.Learning.ViewModels
{
    public class LearningCardsViewModel : BaseContentCardsViewModel
    {
        public const string LearningPageName = "LearningPage";

        private const string LearningStreamName = "LearningStream";

        public LearningCardsViewModel(IStrings strings, IFeatureService featureService, ICardLayoutStyleManager cardLayoutStyleManager, CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        {
            this.cardLayoutFactoryManager = cardLayoutFactoryManager;
        }

        public override CardLayout CreateCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            CardLayout layout = cardLayoutFactoryManager.BuildCardLayout(LearningPageName, info, layoutStreams, Random);

            ILearningCardStream stream = layoutStreams.GetStream<ILearningCardStream>(LearningStreamName);
            // The path is copied when the layout is built, so a later change to QueryPath reaches
            // the stream only through a new layout.
            stream.QueryPath = QueryPath;
            return layout;
        }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            // Uses the same page name as CreateCardLayout, so these streams pair with that layout.
            return cardLayoutFactoryManager.BuildStreams(LearningPageName, info, Random);
        }
    }
}
