/*
 * Declares a disposable logger with a minimum level and listeners that can be added and removed.
 * It has four LogMessage overloads for plain, formatted and exception messages, plus asynchronous
 * log saving.
 */
using System;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Logging.Listeners;

namespace Shared.Core.Infrastructure.Logging 
{
    public interface ILogger : IDisposable
    {
        void SetMinLogLevel(LoggingLevel level);

        void AddListener(ILogListener listener);
        void RemoveListener(ILogListener listener);

        void LogMessage(string categoryName, LoggingLevel level, string message);
        void LogMessage(string categoryName, LoggingLevel level, string format, params object[] args);
        void LogMessage(string categoryName, LoggingLevel level, Exception exception, string message = null);
        void LogMessage(string categoryName, LoggingLevel level, Exception exception, string format, params object[] args);

        Task SaveLogsAsync();
    }
}
