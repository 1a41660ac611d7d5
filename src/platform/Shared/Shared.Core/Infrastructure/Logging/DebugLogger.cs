/*
 * Implements ILogger with members that do nothing: listeners are not kept, messages at every level
 * are dropped and the minimum level is ignored. SaveLogsAsync hands back a finished task so
 * callers can await it, and Dispose forwards to a private Dispose(bool) that has nothing to
 * release.
 */
using System;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Logging.Listeners;

namespace Shared.Core.Infrastructure.Logging
{
    public sealed class DebugLogger : ILogger
    {
        public void AddListener(ILogListener listener)
        {
        }

        public void LogMessage(string categoryName, LoggingLevel level, string message)
        {
        }

        public void LogMessage(string categoryName, LoggingLevel level, Exception exception, string message = null)
        {
        }

        public void LogMessage(string categoryName, LoggingLevel level, string format, params object[] args)
        {
        }

        public void LogMessage(string categoryName, LoggingLevel level, Exception exception, string format, params object[] args)
        {
        }

        public void RemoveListener(ILogListener listener)
        {
        }

        public Task SaveLogsAsync()
        {
            // Task.FromResult(true) is an already-completed Task<bool>, returned as a plain Task,
            // so an await on it continues at once.
            return Task.FromResult(true);
        }

        public void SetMinLogLevel(LoggingLevel level)
        {
        }

        private void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
