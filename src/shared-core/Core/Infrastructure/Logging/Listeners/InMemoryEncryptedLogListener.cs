using System;
using System.Collections.Generic;
using System.Text;

namespace Shared.Core.Infrastructure.Logging.Listeners
{
    /// <summary>
    /// Keeps the latest log lines in memory, so they can be written out when the app crashes.
    /// </summary>
    public sealed class InMemoryEncryptedLogListener : LogListenerBase
    {
        private const int MaxLines = 1000;

        private readonly Queue<string> lines = new Queue<string>();

        /// <summary>
        /// Gets the listener the app adds to the logger.
        /// </summary>
        public static InMemoryEncryptedLogListener Instance { get; } = new InMemoryEncryptedLogListener();

        /// <summary>
        /// Gets the log held so far, oldest line first.
        /// </summary>
        public StringBuilder GetLog()
        {
            var log = new StringBuilder();
            lock (lines)
            {
                foreach (var line in lines)
                {
                    log.AppendLine(line);
                }
            }

            return log;
        }

        protected override void LogMessage(string source, LoggingLevel level, string message)
        {
            lock (lines)
            {
                if (lines.Count == MaxLines)
                {
                    lines.Dequeue();
                }

                lines.Enqueue($"{DateTime.UtcNow:O} {level} {source}: {message}");
            }
        }
    }
}
