/*
 * Event data that carries a single error message string to handlers.
 */
using System;

namespace Shared.Core.Infrastructure.Events
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string message)
        {
            ErrorMessage = message;
        }

        public string ErrorMessage { get; }
    }
}
