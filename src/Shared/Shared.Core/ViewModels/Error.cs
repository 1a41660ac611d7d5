/*
 * Immutable error record holding an exception, a display message with details, or both, plus an
 * optional retry callback; only Handled can change after construction.
 */
using System;




namespace Shared.Core.ViewModels
{
    public sealed class Error : IError
    {
        public Error(string message, string details=null, Action retryAction=null)
        {
            Message = message;
            Details = details;
            RetryAction = retryAction;
        }

        public Error(Exception exception, Action retryAction=null)
        {
            Exception = exception;
            RetryAction = retryAction;
        }

        public Error(Exception exception, string message=null, string details=null, Action retryAction=null)
        {
            Exception = exception;
            Message = message;
            Details = details;
            RetryAction = retryAction;
        }

        public Exception Exception { get; }

        public string Message { get; }
        
        public string Details { get; }

        public Action RetryAction { get; }

        /// <summary>
        /// Stays false unless an OnError subscriber sets it; ErrorContext rethrows Exception after
        /// OnError when this is still false and throwing was requested.
        /// </summary>
        public bool Handled { get; set; } = false;
    }
}
