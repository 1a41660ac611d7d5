/*
 * A news card page for the hub that builds its streams and layout from the NewsPage definition.
 * After building, it narrows the NewsStream to a time window and a query path. FromDateTime and
 * ToDateTime default to the widest DateTimeOffset range, so an untouched instance places no time
 * limit on the stream. The hub narrows them to split the last day's items from earlier ones. The
 * page also exposes the sponsorships manager and the localized banner text that its Android
 * fragment uses.
 */
using Plugins.News.Infrastructure.Layout;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Sponsorships;
using Shared.Core.ViewModels.Content;
using System;

namespace Plugins.News.ViewModels
{
    public class NewsCardsViewModel : BaseContentCardsViewModel
    {
        /// <summary>
        /// MinValue and MaxValue mean no lower and no upper bound. Both bounds are read only in
        /// CreateCardLayout, so a change made after a layout is built takes effect on the next
        /// build.
        /// </summary>
        public DateTimeOffset FromDateTime { get; set; } = DateTimeOffset.MinValue;
        public DateTimeOffset ToDateTime { get; set; } = DateTimeOffset.MaxValue;

        public NewsCardsViewModel(IStrings strings,
                                  IFeatureService featureService,
                                  ISponsorshipsManager sponsorshipsManager,
                                  ICardLayoutStyleManager cardLayoutStyleManager,
                                  CardLayoutFactoryManager cardLayoutFactoryManager)
                                  : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        {
            SponsorshipsManager = sponsorshipsManager;
            // Fixes the page name to NewsPage, the same name the two builder overrides pass to the
            // factory.
            PageName = NewsPageName;
        }

        public ISponsorshipsManager SponsorshipsManager { get; }

        public override string SponsorBannerText
        {
            get
            {
                return Strings.GetString("news_service_today_sponsor_banner_text");
            }
        }

        public const string NewsPageName = "NewsPage";
        public const string NewsStreamName = "NewsStream";

        public override CardLayout CreateCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            var cardLayout = cardLayoutFactoryManager.BuildCardLayout(NewsPageName, info, layoutStreams, Random);
            // The NewsPage layout must define a stream named NewsStream that implements
            // INewsCardStream. The window and QueryPath are copied onto that stream only after the
            // layout has been built.
            var newsCardStream = layoutStreams.GetStream<INewsCardStream>(NewsStreamName);
            newsCardStream.FromDateTime = FromDateTime;
            newsCardStream.ToDateTime = ToDateTime;
            newsCardStream.QueryPath = QueryPath;
            return cardLayout;
        }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(NewsPageName, info, Random);
        }
    }
}
