/*
 * One node of a welcome flow. It holds callbacks that decide whether to show, record shown and
 * record complete, plus an optional continuation run on launch. It also links to other steps
 * through Next and Skip. SetNext returns its argument, so a.SetNext(b).SetNext(c) builds the
 * linear path a, b, c.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Welcome
{
    public class WelcomeStep
    {
        private readonly Action? markShown;
        private readonly Action? markComplete;

        private readonly Func<bool>? customContinuationAction;

        public WelcomeStep(
            Func<bool>? customContinuationAction,
            Func<Task<bool>> shouldShowFunc,
            Action markShownAction,
            Action markCompleteAction)
        {
            this.ShouldShow = shouldShowFunc;
            this.markShown = markShownAction;
            this.markComplete = markCompleteAction;
            this.customContinuationAction = customContinuationAction;
        }

        public WelcomeStep? Next { get; private set; }

        public WelcomeStep? Skip { get; private set; }

        public Func<Task<bool>>? ShouldShow { get; private set; }

        public string? Name { get; set; }

        /// <summary>
        /// Gets whether or not this welcome step over into another step where the specific toggle occurred within this step has occurred.
        /// </summary>
        public bool LaunchComplete { get; private set; }

        public bool PerformLaunch()
        {
            this.LaunchComplete = true;
            // LaunchComplete is set whether or not a continuation exists, and with none the result
            // is false.
            return this.customContinuationAction?.Invoke() ?? false;
        }

        public WelcomeStep SetNext(WelcomeStep nextItem)
        {
            this.Next = nextItem;
            // Returning the next step instead of this is what lets chained calls extend the path
            // rather than overwrite one step's Next.
            return nextItem;
        }

        public void MarkShown()
        {
            // The callback fields are nullable, so a missing shown or complete action is silently
            // ignored.
            this.markShown?.Invoke();
        }

        public void MarkComplete()
        {
            this.markComplete?.Invoke();
        }
    }
}
