namespace Shared.Core.Infrastructure.Extensions
{
    using System;

    using Shared.Core.Infrastructure.Logging;

    /// <summary>
    /// Common Exception related extensions
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Get the innermost exception for a specific exception.
        /// </summary>
        /// <param name="currentException">The current exception.</param>
        /// <returns>the innermost exception</returns>
        public static Exception GetInnermostException(this Exception currentException)
        {
            // A null input yields null rather than throwing, so callers can chain this on an
            // exception that may be absent.
            if (currentException == null)
            {
                return null;
            }

            // Follows the InnerException chain to its last link; an exception without an inner one
            // is returned unchanged.
            while (currentException.InnerException != null)
            {
                currentException = currentException.InnerException;
            }

            return currentException;
        }
    }
}
