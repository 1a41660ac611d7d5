/*
 * Declares a named, disposable log sink with its own minimum level, one plain message method and
 * asynchronous log saving.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Logging.Listeners 
{
    public interface ILogListener : IDisposable
    {
        string ListenerName { get; }
        void SetMinLogLevel(LoggingLevel level);

        void LogMessage(string categoryName, LoggingLevel level, string message);
        Task SaveLogsAsync();
    }
}
