using System;

namespace Shared.Core.Infrastructure.Networking
{
    /// <summary>
    /// Provides an id for all HTTP requests sent from this device
    /// </summary>
    public static class HttpSession
    {
        /// <summary>
        /// A read-only id for the current HTTP session. This must be regenerated every runtime
        /// as http requests are performed
        /// </summary>
        public static readonly string Id = Guid.NewGuid().ToString("N").ToUpperInvariant();
    }
}
