using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Logging.Listeners;

namespace Shared.Core.Infrastructure.Logging
{
    /// <summary>
    /// The app's logger: formats each message and hands it on to every listener.
    /// </summary>
    public sealed class Logger : ILogger
    {
        private readonly List<ILogListener> listeners = new List<ILogListener>();
        private LoggingLevel minLogLevel = LoggingLevel.Verbose;

        /// <summary>
        /// Gets the logger every class writes to; it is there before setup, with no listener yet.
        /// </summary>
        public static ILogger Instance { get; } = new Logger();

        /// <summary>
        /// Sets the lowest level passed on to the listeners.
        /// </summary>
        public void SetMinLogLevel(LoggingLevel level)
        {
            minLogLevel = level;
        }

        /// <summary>
        /// Adds a listener that receives every message from now on.
        /// </summary>
        public void AddListener(ILogListener listener)
        {
            lock (listeners)
            {
                if (!listeners.Contains(listener))
                {
                    listeners.Add(listener);
                }
            }
        }

        /// <summary>
        /// Removes a listener.
        /// </summary>
        public void RemoveListener(ILogListener listener)
        {
            lock (listeners)
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        public void LogMessage(string categoryName, LoggingLevel level, string message)
        {
            if (level < minLogLevel)
            {
                return;
            }

            foreach (var listener in GetListeners())
            {
                listener.LogMessage(categoryName, level, message);
            }
        }

        /// <summary>
        /// Logs a message made from a format and its arguments.
        /// </summary>
        public void LogMessage(string categoryName, LoggingLevel level, string format, params object[] args)
        {
            LogMessage(categoryName, level, Format(format, args));
        }

        /// <summary>
        /// Logs an exception with an optional message.
        /// </summary>
        public void LogMessage(string categoryName, LoggingLevel level, Exception exception, string message = null)
        {
            LogMessage(categoryName, level, message == null ? exception?.ToString() : message + Environment.NewLine + exception);
        }

        /// <summary>
        /// Logs an exception with a message made from a format and its arguments.
        /// </summary>
        public void LogMessage(string categoryName, LoggingLevel level, Exception exception, string format, params object[] args)
        {
            LogMessage(categoryName, level, exception, Format(format, args));
        }

        /// <summary>
        /// Asks every listener to save what it holds.
        /// </summary>
        public Task SaveLogsAsync()
        {
            return Task.WhenAll(GetListeners().Select(l => l.SaveLogsAsync()));
        }

        public void Dispose()
        {
            foreach (var listener in GetListeners())
            {
                listener.Dispose();
            }

            lock (listeners)
            {
                listeners.Clear();
            }
        }

        private static string Format(string format, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return format;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, format, args);
            }
            catch (FormatException)
            {
                return format + " " + string.Join(", ", args);
            }
        }

        private ILogListener[] GetListeners()
        {
            lock (listeners)
            {
                return listeners.ToArray();
            }
        }
    }
}
