/*
 * Welcome-flow step for choosing topics, with only a title and a done-button text. It forwards
 * navigation, skipping and logging to the shared flow builder.
 */
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Welcome;
using Shared.Core.ViewModels.Topics;

namespace Shared.Core.ViewModels
{
    public sealed class TopicsWelcomeViewModel : BaseViewModel, IWelcomeViewModel
    {
        private readonly WelcomeFlowBuilder flowBuilder;
        private readonly IStrings strings;

        public TopicsWelcomeViewModel(WelcomeFlowBuilder flowBuilder, IStrings strings)
        {
            this.flowBuilder = flowBuilder;
            this.strings = strings;
        }

        public string Title => this.strings.GetString("topics_welcome_title");

        /// <summary>
        /// Empty text means this step has neither a description nor a custom action label.
        /// </summary>
        public string Description => string.Empty;

        public string CustomActionText => string.Empty;

        public string ContinueText => this.strings.GetString("done");

        public override async Task StartAsync()
        {
            await base.StartAsync();
        }

        public void GoToNext(bool animated = true)
        {
            // The transition is started but not awaited, so GoToNext returns before it completes.
            this.flowBuilder.TransitionToNextAsync(animated);
        }

        public void LogImpression()
        {
            // Impressions for this step are logged as "ExploreTopics".
            this.flowBuilder.LogImpression("ExploreTopics");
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
