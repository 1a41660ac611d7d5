/*
 * Builds a card page for people content tied to a URL. The factory supplies the streams and layout
 * under the UrlPeoplePage name, and the layout step initializes the URL stream with this view
 * model's Url.
 */
using Plugins.People.Infrastructure.Layout;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;

namespace Plugins.People.ViewModels
{
    public class UrlPeopleCardsViewModel : BaseContentCardsViewModel
    {
        private const string UrlPeoplePageName = "UrlPeoplePage";
        private const string UrlStreamName = "UrlStream";

        public UrlPeopleCardsViewModel(IStrings strings, IFeatureService featureService,
                                       ICardLayoutStyleManager cardLayoutStyleManager,
                                       CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        { }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(UrlPeoplePageName, info, Random);
        }

        public override CardLayout CreateCardLayout(CardStreams streams, CardLayoutStyleInfo info)
        {
            var layout = cardLayoutFactoryManager.BuildCardLayout(UrlPeoplePageName, info, streams, Random);
            // Init runs each time a layout is built, so the stream gets Url as it stands then; the
            // unchecked lookup needs UrlStream in the UrlPeoplePage streams.
            streams.GetStream<IUrlPeopleCardStream>(UrlStreamName).Init(Url);

            return layout;
        }
    }
}
