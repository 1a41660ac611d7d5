/*
 * Holds the caller-facing settings for one download plus the progress record reported while it
 * runs. The default constructor sets conditional requests on, FailWithException on, GET, extended
 * encoding detection on, and -1 for the timeout and the retry wait. The copy constructor copies
 * values into fresh header and cookie dictionaries, so editing a copy's dictionaries leaves the
 * source unchanged.
 */
using System.Collections.Generic;
using System.Net.Http;
using Shared.Core.Infrastructure.Configuration.Manifest;

namespace Shared.Core.Infrastructure.Downloaders
{
    public sealed class DownloadOptions
    {
        public DownloadOptions()
        {
            this.CheckIfModifiedSince = true;
            this.CheckIfNoneMatch = true;
            this.RequestHeaders = new Dictionary<string, string>();
            this.RequestCookies = new Dictionary<string, string>();
            this.FailWithException = true;
            this.BypassCache = false;
            this.NetworkTimeoutInMilliseconds = -1;
            this.RetryCount = 0;
            this.WaitBeforeRetryMilliseconds = -1;
            this.HonorServerExpiryTime = false;
            this.IsBase64EncodedPayload = false;
            this.AutoDecompress = true;
            // Starts empty rather than null, and the copy constructor maps a null token back to
            // empty.
            this.Token = string.Empty;
            this.HttpMethod = HttpMethod.Get;
            this.IsImage = false;
            this.UseExtendedEncoding = true;
            this.ReturnLocalUri = false;
        }

        /// <summary>
        /// Throws on a null argument or on null dictionaries. UseExtendedEncoding comes from the
        /// source here, unlike the default constructor, which always sets it true.
        /// </summary>
        public DownloadOptions(DownloadOptions newOptions)
        {
            this.CheckIfModifiedSince = newOptions.CheckIfModifiedSince;
            this.CheckIfNoneMatch = newOptions.CheckIfNoneMatch;
            this.RequestHeaders = new Dictionary<string, string>(newOptions.RequestHeaders);
            this.FailWithException = newOptions.FailWithException;
            this.RetryCount = newOptions.RetryCount;
            this.WaitBeforeRetryMilliseconds = newOptions.WaitBeforeRetryMilliseconds;
            this.BypassCache = newOptions.BypassCache;
            this.NetworkTimeoutInMilliseconds = newOptions.NetworkTimeoutInMilliseconds;
            this.FailWithException = newOptions.FailWithException;
            this.CustomCacheKey = newOptions.CustomCacheKey;
            this.UseExtendedEncoding = newOptions.UseExtendedEncoding;
            this.UseCompatDataModel = newOptions.UseCompatDataModel;
            this.RequestCookies = new Dictionary<string, string>(newOptions.RequestCookies);
            this.HonorServerExpiryTime = newOptions.HonorServerExpiryTime;
            this.DefaultExpiry = newOptions.DefaultExpiry;
            this.IsBase64EncodedPayload = newOptions.IsBase64EncodedPayload;
            this.AutoDecompress = newOptions.AutoDecompress;
            this.Token = newOptions.Token ?? string.Empty;
            this.HttpMethod = newOptions.HttpMethod;
            this.IsImage = newOptions.IsImage;
            this.ReturnLocalUri = newOptions.ReturnLocalUri;
        }

        public bool BypassCache { get; set; }
        public int NetworkTimeoutInMilliseconds { get; set; }
        public bool CheckIfModifiedSince { get; set; }
        public bool CheckIfNoneMatch { get; set; }
        /// <summary>
        /// The setter is private, so callers add entries to this dictionary rather than replace it.
        /// </summary>
        public IDictionary<string, string> RequestHeaders { get; private set; }
        public bool FailWithException { get; set; }
        public string CustomCacheKey { get; set; }
        public int RetryCount { get; set; }
        public int WaitBeforeRetryMilliseconds { get; set; }
        public bool UseExtendedEncoding { get; set; }
        public bool UseCompatDataModel { get; set; }
        public bool HonorServerExpiryTime { get; set; }
        public int? DefaultExpiry { get; set; }
        public IDictionary<string, string> RequestCookies { get; private set; }
        public bool IsBase64EncodedPayload { get; set; }
        public bool AutoDecompress { get; set;  }
        public string Token { get; set; } // The token that allows us to cancel this operation. Mostly null
        public HttpMethod HttpMethod { get; set; }
        public bool IsImage { get; set; }
        public bool ReturnLocalUri { get; set; }
    }

    /// <summary>
    /// In DownloadOperation, only the CachedEntryFound report carries a CachedResponse. Every other
    /// report leaves it null.
    /// </summary>
    public sealed class DownloadProgress
    {
        public string Message { get; set; }
        public DownloadStatusCode StatusCode { get; set; }
        /// <summary>
        /// Lets a listener show cached data before the network step finishes.
        /// </summary>
        public ResponseData CachedResponse { get; set; }
    }
}
