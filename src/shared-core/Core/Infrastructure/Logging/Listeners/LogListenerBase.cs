using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Logging.Listeners
{
    /// <summary>
    /// Base of the log listeners: passes on the messages at or above the minimum level.
    /// </summary>
    public abstract class LogListenerBase : ILogListener
    {
        private LoggingLevel minLogLevel = LoggingLevel.Verbose;

        /// <summary>
        /// Gets the name of the listener.
        /// </summary>
        public virtual string ListenerName => GetType().Name;

        /// <summary>
        /// Sets the lowest level this listener records.
        /// </summary>
        public void SetMinLogLevel(LoggingLevel level)
        {
            minLogLevel = level;
        }

        void ILogListener.LogMessage(string categoryName, LoggingLevel level, string message)
        {
            if (level >= minLogLevel)
            {
                LogMessage(categoryName, level, message);
            }
        }

        /// <summary>
        /// Saves what the listener holds; nothing by default.
        /// </summary>
        public virtual Task SaveLogsAsync()
        {
            return Task.CompletedTask;
        }

        public virtual void Dispose()
        {
        }

        protected abstract void LogMessage(string source, LoggingLevel level, string message);
    }
}
