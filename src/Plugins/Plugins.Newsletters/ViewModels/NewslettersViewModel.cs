/*
 * Card-based view model for the newsletters page, with newsletter subscription support. Both the
 * layout and its streams are built by the shared CardLayoutFactoryManager under the page name
 * NewslettersPage, using the base class's Random. The layout configuration for that name therefore
 * decides what the page shows. Subscription state comes from INewsletterSubscriptionService.
 */
using System;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Layout;
using Shared.Core.Infrastructure.Newsletter;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels.Content;
using System.Threading.Tasks;

namespace Plugins.Newsletters.ViewModels
{
    public class NewslettersViewModel : BaseContentCardsViewModel
    {
        #region Constants

        /// <summary>
        /// Key used to look up both the card layout and its streams; the two lookups have to use
        /// the same name.
        /// </summary>
        public const string NewslettersPageName = "NewslettersPage";

        #endregion // Constants

        private readonly INewsletterSubscriptionService newsletterSubscriptionService;

        #region Constructor

        public NewslettersViewModel(IStrings strings, IFeatureService featureService, INewsletterSubscriptionService newsletterSubscriptionService, ICardLayoutStyleManager cardLayoutStyleManager, CardLayoutFactoryManager cardLayoutFactoryManager)
            : base(strings, featureService, cardLayoutStyleManager, cardLayoutFactoryManager)
        {
            this.newsletterSubscriptionService = newsletterSubscriptionService;
        }
        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Any non-empty stored email counts as subscribed; a null or empty one shows the banner.
        /// </summary>
        public bool NeedToShowNewsletterSubscriptionBanner
        {
            get
            {
                // Banner needs to be only shown if current user is NOT subscribed
                return string.IsNullOrEmpty(newsletterSubscriptionService.GetSubscriptionEmail());
            }
        }

        #endregion // Properties

        #region Public methods

        public void SubscribeToNewsletter(string email)
        {
            // Fire-and-forget on the thread pool: the caller gets no result, and faults go to
            // LogAndContinueOnFaulted.
            Task.Run(() => newsletterSubscriptionService.Subscribe(email)).LogAndContinueOnFaulted();
        }

        #endregion // Public methods

        #region Overrides

        public override string Title => Strings.GetString("newsletters_service_short_name");

        public override CardLayout CreateCardLayout(CardStreams layoutStreams, CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildCardLayout(NewslettersPageName, info, layoutStreams, Random);
        }

        public override CardStreams CreateCardStreams(CardLayoutStyleInfo info)
        {
            return cardLayoutFactoryManager.BuildStreams(NewslettersPageName, info, Random);
        }

        #endregion // Overrides
    }
}
