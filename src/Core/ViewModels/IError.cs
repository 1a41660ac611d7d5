using System;

namespace Shared.Core.ViewModels 
{
    /// <summary>
    /// Structured error object that can be displayed by a standard error view
    /// </summary>
    public interface IError
    {
        /// <summary>
        /// User friendly message, i.e. "Service not available"
        /// </summary>
        string Message { get; }
        
        /// <summary>
        /// Further details meant for the user, i.e. "Please try again later when we're back up and running"
        /// </summary>
        string Details { get; }
        
        /// <summary>
        /// Underlying exception, if available, that triggered the error
        /// </summary>
        Exception Exception { get; }
        
        /// <summary>
        /// Retry handler, if set will display a retry button, otherwise no button is shown
        /// </summary>
        Action RetryAction { get; }

        /// <summary>
        /// Handled is the only settable member here; the other values cannot be changed through
        /// this interface.
        /// </summary>
        bool Handled { get; set; }
    }
}
