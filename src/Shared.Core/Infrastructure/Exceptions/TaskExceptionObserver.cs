/*
 * Installs one process-wide handler for exceptions from faulted tasks that were never awaited or
 * inspected, and writes them to the log at Critical level. The runtime raises this event when it
 * finalizes such a task, so logging happens on the finalizer thread and some time after the
 * failure.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;

using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Exceptions
{
    /// <summary>
    /// Subscribes to unobserved exceptions of tasks and logs them.
    /// Without this all such exceptions would be silently consumed by the runtime.
    /// </summary>
    public static class TaskExceptionObserver
    {
        public static void Observe()
        {
            // Removing the handler before adding it keeps exactly one subscription no matter how
            // many times Observe is called.
            TaskScheduler.UnobservedTaskException -= OnUnobservedTaskException;
            TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        }

        private static void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // With a debugger attached, execution stops here so the exception can be inspected
            // before it is logged.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            try
            {
                AggregateException flattenedException = e.Exception.Flatten();
                StringBuilder stringBuilder = new();

                foreach (Exception innerException in flattenedException.InnerExceptions)
                {
                    // Each flattened inner exception is reduced to its innermost exception, and
                    // their texts are appended with no separator between them.
                    Exception exception = innerException.GetInnermostException();
                    stringBuilder.Append(exception.ToString());
                }

                Logger.Instance.LogMessage(nameof(TaskExceptionObserver), LoggingLevel.Critical, stringBuilder.ToString());
            }
            catch
            {
                // Any failure while building or writing the log entry is swallowed, so the handler
                // itself never throws.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
            }
        }
    }
}
