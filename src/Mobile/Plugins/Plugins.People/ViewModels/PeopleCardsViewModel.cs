/*
 * Builds the card page for one people topic. The factory supplies both the streams and the layout
 * under the PeoplePage name, and the layout step then hands the people stream this view model's
 * QueryPath.
 */
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;

namespace Plugins.People.ViewModels
{
    public class PeopleCardsViewModel : BaseContentCardsViewModel
    {
        public const string PeoplePageName = "PeoplePage";
        public const string PeopleStreamName = "PeopleStream";

        public PeopleCardsViewModel(IStrings strings, IFeatureService featureService,
                                    ICardLayoutStyleManager cardLayoutStyleManager,
                                    CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        { }

        public override CardLayout CreateCardLayout(CardStreams streams, CardLayoutStyleInfo info)
        {
            var layout = cardLayoutFactoryManager.BuildCardLayout(PeoplePageName, info, streams, Random);

            // The PeopleStream lookup is used without a null check, so the PeoplePage stream set
            // must contain it; the stream gets whatever QueryPath holds when the layout is built.
            streams.GetStream<Plugins.People.Infrastructure.Layout.IPeopleCardStream>(PeopleStreamName)
                   .QueryPath = QueryPath;

            return layout;
        }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(PeoplePageName, info, Random);
        }
    }
}
