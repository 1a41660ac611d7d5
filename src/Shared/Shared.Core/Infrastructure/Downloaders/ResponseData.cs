/*
 * Holds the result of a URL download: the URL, raw bytes and text, an arbitrary DataObject, cache
 * and offline flags, ETag, response id and headers. ResponseId starts as an empty string and
 * ResponseHeaders as an empty dictionary. Most setters are internal to this assembly.
 */
using System;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.Downloaders
{
    public sealed class ResponseData
    {
        public ResponseData()
        {
            ResponseId = string.Empty;
            ResponseHeaders = new Dictionary<string, string>();
        }

        public string Url { get; internal set; }

        public byte[] DataByteArray { get; internal set; } 

        public string DataString { get; internal set; }

        public object DataObject { get; set; }

        public bool IsCachedResponse { get; internal set; }

        public bool WasNetworkOffline { get; internal set; }

        public string ETag { get; internal set; }

        public string ResponseId { get; internal set; }

        /// <summary>
        /// Holds a point in time, not a duration.
        /// </summary>
        public DateTimeOffset ExpiryTimeSpan { get; set; }

        public IDictionary<string, string> ResponseHeaders { get; set; }
    }
}
