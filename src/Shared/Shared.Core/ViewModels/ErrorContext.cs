using System;

using Shared.Core.Models;
using Xamarin.Essentials;

namespace Shared.Core.ViewModels
{
    public sealed class ErrorContext : BaseModel, IErrorContext
    {
        /// <summary>
        /// Gets or sets the error object
        /// </summary>
        public IError Error { get; private set; }

        /// <summary>
        /// Raised when an error occurs
        /// </summary>
        public event EventHandler<IError> OnError;

        /// <summary>
        /// Raised when the operation is retried
        /// </summary>
        public event EventHandler OnRetry;

        /// <summary>
        /// Raised when error is reset
        /// </summary>
        public event EventHandler OnReset;

        /// <summary>
        /// Resets the error state
        /// </summary>
        public void Reset()
        {
            if (Error != null)
            {
                Error = null;
                // Raised only when an error was actually cleared.
                OnReset?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the error state with a user friendly message
        /// </summary>
        /// <param name="userFriendlyMessage">Message to display</param>
        /// <param name="details">Error details</param>
        /// <param name="retry">Action to take when user taps retry button</param>
        public void SetError(string userFriendlyMessage, string details = null, Action retry = null)
        {
            Action combinedRetry = null;
            if (retry != null)
            {
                // The wrapper raises OnRetry before running the caller's action. With no retry,
                // RetryAction stays null.
                combinedRetry = () =>
                {
                    OnRetry?.Invoke(this, EventArgs.Empty);
                    retry();
                };
            }

            SetError(new Error(userFriendlyMessage, details, combinedRetry));
        }

        /// <summary>
        /// Sets the error state from an exception
        /// </summary>
        /// <param name="exception">Error exception</param>
        /// <param name="retry">Action to take when user taps retry button</param>
        /// <param name="throwIfNotHandled">Value specifying if throw exception when an error it's not handled</param>
        public void SetError(Exception exception, Action retry = null, bool throwIfNotHandled = true)
        {
            // A null exception leaves the current error state untouched.
            if (exception == null)
                return;

            Action combinedRetry = null;
            if (retry != null)
            {
                combinedRetry = () =>
                {
                    OnRetry?.Invoke(this, EventArgs.Empty);
                    retry();
                };
            }

            // Exception errors rethrow by default when unhandled. The message overload uses the
            // private default of false, so it never throws.
            SetError(new Error(exception, combinedRetry), throwIfNotHandled);
        }

        /// <summary>
        /// Sets the error state for this instance
        /// </summary>
        /// <param name="error">Error object</param>
        /// <param name="throwIfNotHandled">Value specifying if throw exception when an error it's not handled</param>
        private void SetError(IError error, bool throwIfNotHandled = false)
        {
            if (error == null)
                return;

            Error = error;
            // The error is stored even with no subscribers, but the rethrow is only considered
            // when something listens to OnError.
            if (OnError != null)
            {
                OnError(this, Error);

                if (throwIfNotHandled && !Error.Handled && Error.Exception != null)
                {
                    // Thrown to the SetError caller after every OnError handler has run.
                    throw Error.Exception;
                }
            }
        }
    }
}
