namespace Shared.Core.Infrastructure.Layout
{
    using System;

    /// <summary>
    /// Defines exceptions thrown by the layout subsystem
    /// </summary>
    public class LayoutException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the LayoutException class
        /// </summary>
        public LayoutException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the LayoutException class
        /// </summary>
        /// <param name="message">The exception thrown display message</param>
        public LayoutException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the LayoutException class
        /// </summary>
        /// <param name="message">The exception thrown display message</param>
        /// <param name="innerException">The inner exception that caused this exception</param>
        public LayoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
