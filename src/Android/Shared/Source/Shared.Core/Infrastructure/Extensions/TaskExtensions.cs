using System;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Extensions
{
    /// <summary>
    /// Observes the faults of tasks that nobody awaits.
    /// </summary>
    public static class TaskExtensions
    {
        /// <summary>
        /// Logs the task's exception, if it faults, and lets the app go on.
        /// </summary>
        public static Task LogAndContinueOnFaulted(this Task task)
        {
            return task.ContinueWith(
                t => Logger.Instance.LogMessage(nameof(TaskExtensions), LoggingLevel.Error, t.Exception.GetInnermostException(), "Task faulted"),
                TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Logs the task's exception, if it faults.
        /// </summary>
        public static Task LogOnFaulted(this Task task)
        {
            return task.LogAndContinueOnFaulted();
        }

        /// <summary>
        /// Logs the task's exception, if it faults, and ends the app.
        /// </summary>
        public static Task LogAndFailFastOnFaulted(this Task task)
        {
            return task.ContinueWith(
                t =>
                {
                    var exception = t.Exception.GetInnermostException();
                    Logger.Instance.LogMessage(nameof(TaskExtensions), LoggingLevel.Critical, exception, "Task faulted, failing fast");
                    Environment.FailFast(exception.Message, exception);
                },
                TaskContinuationOptions.OnlyOnFaulted);
        }
    }
}
