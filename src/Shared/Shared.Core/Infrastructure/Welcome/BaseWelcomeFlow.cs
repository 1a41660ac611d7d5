/*
 * Holds a flow's first step and tracks completion; a flow with no first step already counts as
 * complete. Marking complete walks the step graph along both Next and Skip links on a background
 * task.
 */
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Welcome
{
    public abstract class BaseWelcomeFlow : IWelcomeFlow
    {
        private bool isComplete;

        public WelcomeStep? FirstStep { get; protected set; }

        public bool IsComplete
        {
            get => this.isComplete || FirstStep == null;
            private set => this.isComplete = value;
        }

        public Task MarkCompleteAsync()
        {
            // The flag is set before the walk starts, so IsComplete reads true while step actions
            // may still be running.
            this.IsComplete = true;
            return Task.Run(() => MarkComplete(FirstStep));
        }

        public abstract bool? HasNotificationPermissions();

        private async Task MarkComplete(WelcomeStep item)
        {
            if (item != null)
            {
                item?.MarkComplete();
                var next = MarkComplete(item.Next);
                var skip = MarkComplete(item.Skip);
                await Task.WhenAll(next, skip);
            }
        }
    }
}
