/*
 * Defines an exception type for configuration errors. It offers the three usual Exception
 * constructors and adds no members, so a catch site can tell it apart only by its type.
 */
using System;

namespace Shared.Core.Infrastructure.Configuration
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member Description
    public class InvalidConfigurationException : Exception
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member Description
    {
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member Description
        public InvalidConfigurationException()
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member Description
        {
        }

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member Description
        public InvalidConfigurationException(string message)
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member Description
            : base(message)
        {
        }

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member Description
        public InvalidConfigurationException(string message, Exception innerException)
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member Description
            : base(message, innerException)
        {
        }
    }
}
