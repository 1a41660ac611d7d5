/*
 * Drives a welcome flow one step at a time. StartAsync resets to the first step. Each transition
 * marks the previously considered step complete, advances along Next, and launches the first step
 * whose ShouldShow is true, or any step when forceShow is set. Reaching the end calls Complete,
 * which clears the cursor, marks the flow complete in the background and optionally runs
 * OnWelcomeComplete. The returned bool is the launched step's continuation result or the
 * completion result.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Navigation;

namespace Shared.Core.Infrastructure.Welcome
{
    public sealed class WelcomeFlowBuilder
    {
        private readonly INavigator navigator;
        private readonly IWelcomeFlow welcomeFlow;
        /// <summary>
        /// This is set by StartAsync and kept for later transitions, so one forced start shows
        /// every remaining step.
        /// </summary>
        private bool forceShow;

        private WelcomeStep? currentStep;
        /// <summary>
        /// previousStep is updated even for steps that are not shown. With steps A (shown), B
        /// (hidden) and C (shown), the second transition marks A complete, passes over B, then
        /// recurses, marks B complete and launches C.
        /// </summary>
        private WelcomeStep? previousStep;
        /// <summary>
        /// Counts only steps actually launched, not those passed over because ShouldShow was false.
        /// </summary>
        private int shownCount;

        public WelcomeFlowBuilder(INavigator navigator, IWelcomeFlow welcomeFlow)
        {
            this.navigator = navigator;
            this.welcomeFlow = welcomeFlow;
        }

        public bool ShouldShow => !this.welcomeFlow.IsComplete;

        public int ShowCount => this.shownCount;

        public Func<bool>? OnWelcomeComplete { get; set; }

        public bool? HasNotificationPermissions => this.welcomeFlow.HasNotificationPermissions();

        private WelcomeStep? FirstStep => this.welcomeFlow.FirstStep;

        public Task<bool> StartAsync(bool animated = true, bool forceShow = false)
        {
            this.currentStep = this.FirstStep;
            this.forceShow = forceShow;
            return LaunchPageAsync(animated);
        }

        public Task<bool> TransitionToNextAsync(bool animated = true)
        {
            return LaunchPageAsync(animated);
        }

        public void Skip()
        {
        }

        /// <summary>
        /// Complete the welcome experience
        /// </summary>
        /// <param name="throwEvent">Whether or not to call the registered <see cref="OnWelcomeComplete"/> action</param>
        public bool Complete(bool throwEvent = true)
        {
            this.currentStep = null;

            // The marking task is not awaited, so Complete returns before the steps' complete
            // actions finish.
            this.welcomeFlow
                .MarkCompleteAsync()
                .LogAndContinueOnFaulted();

            if (throwEvent)
            {
                // Without a callback the result is true; with one, the callback's result is
                // returned.
                return this.OnWelcomeComplete?.Invoke() ?? true;
            }

            return true;
        }

        public void LogImpression(string pageName)
        {
        }

        public void LogNextButtonClick()
        {
            LogButtonClick("Next");
        }

        public void LogCustomActionButtonClick()
        {
            LogButtonClick("CustomAction");
        }

        public void LogButtonClick(string buttonName)
        {
        }

        private async Task<bool> LaunchPageAsync(bool animated)
        {
            if (this.previousStep != null)
            {
                this.previousStep.MarkComplete();
            }

            if (this.currentStep == null)
            {
                // Hit the end
                return Complete();
            }

            var toLaunch = this.currentStep;

            // Update our tracking objects in preparation for another transition
            this.previousStep = this.currentStep;
            // The cursor moves before ShouldShow is awaited, so it has already advanced if that
            // check is slow or throws.
            this.currentStep = this.currentStep.Next;

            // forceShow short-circuits, so ShouldShow is not called at all.
            if (this.forceShow || await toLaunch.ShouldShow())
            {
                this.shownCount++;
                return LaunchPage(toLaunch, true);
            }

            // Recursively loop until we find one to show or run out (which shouldn't happen)
            return await LaunchPageAsync(false);
        }

        private bool LaunchPage(WelcomeStep item, bool animated = true)
        {
            if (item == null)
            {
                Debugger.Break();
            }

            // MarkShown runs before PerformLaunch, and the launch result is false for a step with
            // no continuation.
            item.MarkShown();
            return item.PerformLaunch();
        }
    }
}
