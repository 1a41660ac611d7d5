/*
 * One step of the welcome flow that offers a newsletter sign-up. Its texts come from localized
 * strings, and every navigation or logging call is handed to the shared flow builder.
 */
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Newsletter;
using Shared.Core.Infrastructure.Welcome;

namespace Shared.Core.ViewModels
{
    public class NewsletterSubscriptionWelcomeViewModel : BaseViewModel, IWelcomeViewModel
    {
        private readonly WelcomeFlowBuilder flowBuilder;
        private readonly IStrings strings;

        public NewsletterSubscriptionWelcomeViewModel(WelcomeFlowBuilder flowBuilder, IStrings strings)
        {
            this.flowBuilder = flowBuilder;
            this.strings = strings;
        }

        public string Title => this.strings.GetString("newsletter_subscription_title");

        public string Description => this.strings.GetString("newsletter_subscription_description");

        public string CustomActionText => this.strings.GetString("newsletter_subscription_button");

        public string ContinueText => this.strings.GetString("not_now");

        public void SubscribeToNewsletter(string email)
        {
            // The subscription runs on the thread pool and is not awaited; its faults go to
            // LogAndContinueOnFaulted. A failed sign-up therefore does not stop the flow.
            Task.Run(async () =>
            {
                var newsletterSubscription = Locator.Instance.Resolve<INewsletterSubscriptionService>();
                await newsletterSubscription.Subscribe(email);
            }).LogAndContinueOnFaulted();

            // Runs right away, so the flow advances without waiting for the subscription result.
            this.GoToNext();
        }

        public void GoToNext(bool animated = true)
        {
            // The transition task is also not awaited; animated is passed through unchanged.
            this.flowBuilder.TransitionToNextAsync(animated).LogAndContinueOnFaulted();
        }

        public void LogImpression()
        {
            this.flowBuilder.LogImpression("Newsletter");
        }

        public void LogNextButtonClick()
        {
            this.flowBuilder.LogNextButtonClick();
        }

        public void LogCustomActionButtonClick()
        {
            this.flowBuilder.LogCustomActionButtonClick();
        }

        public void Skip()
        {
            this.flowBuilder.Skip();
        }
    }
}
