/*
 * Event data that carries an Exception instance to handlers through a read-only property.
 */
using System;

namespace Shared.Core.Infrastructure.Events
{
    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
