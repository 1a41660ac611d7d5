/*
 * Holds the current error and raises OnError, OnRetry and OnReset. SetError accepts either a
 * message or an exception, each with an optional retry action.
 */
using System;

namespace Shared.Core.ViewModels 
{
    public interface IErrorContext
    {
        event EventHandler<IError> OnError;
        event EventHandler OnRetry;
        event EventHandler OnReset;

        IError Error { get; }

        void Reset();
        void SetError(string userFriendlyMessage, string details = null, Action retry = null);
        void SetError(Exception exception, Action retry = null, bool throwIfNotHandled = true);
    }
}
