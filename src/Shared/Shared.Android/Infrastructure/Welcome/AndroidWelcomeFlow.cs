/*
 * Defines a two-step welcome flow on Android, a newsletter step followed by a topics step, each
 * shown when WelcomeService.ShouldShow returns true.
 */
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Welcome;
using Shared.Core.ViewModels;

namespace Shared.Android.Infrastructure.Welcome
{
    public class AndroidWelcomeFlow : BaseWelcomeFlow
    {
        private readonly IConfigurationManager configurationManager;
        private readonly WelcomeService welcomeService;
        private readonly INavigator navigator;

        public AndroidWelcomeFlow(WelcomeService welcomeService, IConfigurationManager configurationManager, INavigator navigator)
        {
            this.welcomeService = welcomeService;
            this.configurationManager = configurationManager;
            this.navigator = navigator;
            // Both steps use the same ShouldShow check; only the topics step calls MarkAsShown in
            // its last delegate, and the newsletter step's two trailing delegates do nothing.
            FirstStep = new WelcomeStep(
                () =>
                {
                    return this.navigator.NavigateTo<NewsletterSubscriptionWelcomeViewModel>();
                }, 
                async () => await this.welcomeService.ShouldShow(),
                () => { },
                () => { })
            {
                Name = "Newsletter"
            };

            FirstStep.SetNext(new WelcomeStep(
                () =>
                {
                    return this.navigator.NavigateTo<TopicsWelcomeViewModel>();
                },
                async () => await this.welcomeService.ShouldShow(),
                () => { },
                () => this.welcomeService.MarkAsShown())
            {
                Name = "Topics"
            });
        }

        /// <summary>
        /// Always reports notification permission as granted.
        /// </summary>
        public override bool? HasNotificationPermissions()
        {
            return true;
        }
    }
}
