/*
 * Carries the result of one HTTP download: the status, body bytes, response and content headers as
 * string dictionaries, and the Last-Modified and expiry times derived by HttpDownloader. Both
 * header dictionaries start empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace Shared.Core.Infrastructure.Downloaders
{
    public class HttpDownloadResponse
    {
        public HttpDownloadResponse()
        {
            ResponseHeaders = new Dictionary<string, string>();
            ContentHeaders = new Dictionary<string, string>();
        }

        public byte[] ByteArray { get; set; }

        public IDictionary<string, string> ResponseHeaders { get; set; }

        public IDictionary<string, string> ContentHeaders { get; set; }

        public DateTimeOffset? LastModified { get; set; }

        public DateTimeOffset? ExpiryTime { get; set; }

        public HttpStatusCode StatusCode { get; internal set; }

        public bool IsSuccessStatusCode { get; internal set; }

        /// <summary>
        /// Returns true only when one content header matches both the name and the full value,
        /// ignoring case. A comma-joined value such as "gzip,br" does not match "gzip".
        /// </summary>
        public bool ContainsContentHeader(string headerName, string headerValue)
        {
            if(ContentHeaders != null) {
                foreach (var keyValuePair in ContentHeaders)
                {
                    if(string.Compare(keyValuePair.Key, headerName, StringComparison.OrdinalIgnoreCase)==0 &&
                        string.Compare(keyValuePair.Value, headerValue, StringComparison.OrdinalIgnoreCase) ==0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ContainsResponseHeaderKey(string headerName)
        {
            if (ResponseHeaders != null)
            {
                // Scans the entries rather than using a keyed lookup, so the name matches in any
                // casing whatever comparer the dictionary uses.
                foreach (var keyValuePair in ResponseHeaders)
                {
                    if (string.Compare(keyValuePair.Key, headerName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
