using System;

namespace Shared.Core.Infrastructure.Configuration.Manifest
{
    [Flags]
    public enum CacheControlType
    {
        None = 1,
        HeadersOnly = 2,
        Permanent = 4, // Assets are downloaded using the Permanent enum
        /// <summary>
        /// Equals Permanent | HeadersOnly (4 | 2 = 6), so both flags test true.
        /// </summary>
        PermanentHeadersOnly = 6,
        Normal = 8 // Data is downloaded using the Normal enum
    }
}
