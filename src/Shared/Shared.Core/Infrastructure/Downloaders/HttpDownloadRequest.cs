/*
 * Describes one HTTP download (URL, method, payload, headers, timeouts and retry settings) and
 * coordinates requests that share a cache key. The key is the custom cache key or, if that is
 * empty, the service id, URL and payload joined together, and its hash is computed once and
 * reused. WaitForDuplicateAsync and ReleaseDuplicatesAsync share a static table of single-slot
 * semaphores keyed by that hash, so only one request per hash runs at a time while later ones
 * wait. AutoPendingRequestHelper pairs the two calls: creating it waits, and disposing it
 * releases.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Hash;
using Shared.Core.Infrastructure.Logging;


namespace Shared.Core.Infrastructure.Downloaders
{
    public class HttpDownloadRequest
    {
        private readonly IHashProvider hashProvider;
        private string hashKey;

        public HttpDownloadRequest()
        {
            HttpMethod = HttpMethod.Get;
            RetryCount = 0;
            CurrentAttempt = 0;
            AdditionalRequestHeaders = new Dictionary<string, string>();
            AdditionalUrlParameters = new Dictionary<string, string>();
            Cookies = new Dictionary<string, string>();
            UseCookies = false;
            IgnorableErrorCodesForInstrumentation = string.Empty;
            IsBase64EncodedPayload = false;
            AutoDecompress = true;
            // The hash provider is resolved at construction, so it must be registered with Locator
            // before any request is created.
            hashProvider = Locator.Instance.Resolve<IHashProvider>();
        }

        public string Url { get; internal set; }
        public HttpMethod HttpMethod { get; internal set; }
        public string RequestPayload { get; internal set; }
        public IDataTransform DataTransformer { get; internal set; }
        public IDictionary<string, string> AdditionalUrlParameters { get; internal set; }
        public DateTimeOffset? IfModifiedSince { get; internal set; }
        public IDictionary<string, string> AdditionalRequestHeaders { get; internal set; }
        public IDictionary<string, string> Cookies { get; internal set; }
        public string CustomCacheKey { get; set; }
        public int TimeoutInMilliSeconds { get; internal set; }
        public int RetryCount { get; internal set; }
        public int WaitBeforeRetryMilliseconds { get; internal set; }
        public int CurrentAttempt { get; internal set; }
        public bool CheckIfNoneMatch { get; internal set; }
        public bool CheckIfModifiedSince { get; internal set; }
        public Uri DestUri { get; set; }
        /// <summary>
        /// Falls back to the raw Url until DestUri is set, which HttpDownloader does before
        /// sending.
        /// </summary>
        public string FinalUri { get { return DestUri != null ? DestUri.AbsoluteUri : Url; } }
        public bool ReturnLocalUri { get; set; }
        public bool UseCookies { get; set; }
        public string IgnorableErrorCodesForInstrumentation { get; set; }
        public bool IsBase64EncodedPayload { get; set; }
        public bool AutoDecompress { get; set; }
        public string DataServiceId { get; set; }

        private class PendingRequest : IDisposable
        {
            /// <summary>
            /// Starts with one free slot, so the first caller for a hash enters and the rest wait
            /// until it releases.
            /// </summary>
            public readonly SemaphoreSlim Synchronize = new SemaphoreSlim(1, 1);
            /// <summary>
            /// Counts the callers registered for this hash, whether waiting or running. It is
            /// changed only under PendingRequestsLock.
            /// </summary>
            public int ReferenceCount = 0;

            public void Dispose()
            {
                Dispose(true);
            }

            private void Dispose(bool disposing)
            {
                if (disposing)
                {
                    Synchronize.Dispose();
                }
            }
        }

        /// <summary>
        /// Maps each request hash to its PendingRequest. PendingRequestsLock guards it because
        /// Dictionary is not thread-safe.
        /// </summary>
        private static readonly Dictionary<string, PendingRequest> PendingRequests = new Dictionary<string, PendingRequest>();
        private static readonly AsyncLock PendingRequestsLock = new AsyncLock();

        public string RetrieveHash()
        {
            // The hash is cached after the first call, so later changes to CustomCacheKey,
            // DataServiceId, Url or RequestPayload do not change it.
            if (hashKey == null)
            {
                hashKey = hashProvider.ComputeHash(GetCacheKeyValue());
            }
            return hashKey;
        }

        /// <summary>
        /// Determines the Cache Key used in the Cache Manager if bypass is set to False.
        /// In other words, Cache Key is applicable when using the Cache Manager.
        /// </summary>
        private string GetCacheKeyValue()
        {
            string cacheKey = null;
            if (!string.IsNullOrEmpty(CustomCacheKey))
            {
                    cacheKey = CustomCacheKey;
            }
            else
            {
                cacheKey = DataServiceId + Url + RequestPayload;
            }
            return cacheKey;
        }

        internal async Task WaitForDuplicateAsync()
        {
            string hash = this.RetrieveHash();
            PendingRequest pendingRequest = null;
            using (await PendingRequestsLock.LockAsync().ConfigureAwait(false))
            {
                if (PendingRequests.ContainsKey(hash))
                {
                    pendingRequest = PendingRequests[hash];
                }
                else
                {
                    pendingRequest = new PendingRequest();
                    PendingRequests[hash] = pendingRequest;
                }
                // The count is raised before waiting. This way a release by the running request
                // cannot drop the count to zero and dispose the semaphore while this caller still
                // needs it.
                pendingRequest.ReferenceCount++;
                Logger.Instance.LogMessage("Downloader", LoggingLevel.Information,
                    string.Format(CultureInfo.InvariantCulture, "Request #{0} for Url {1} {2}", pendingRequest.ReferenceCount, this.HttpMethod, this.Url));
            }

            // Waits outside the table lock so that requests for other hashes, and the release that
            // unblocks this one, can still take the lock.
            await pendingRequest.Synchronize.WaitAsync().ConfigureAwait(false);
        }

        internal async Task ReleaseDuplicatesAsync()
        {
            string hash = this.RetrieveHash();
            PendingRequest pendingRequest = null;
            using (await PendingRequestsLock.LockAsync().ConfigureAwait(false))
            {
                if (PendingRequests.ContainsKey(hash))
                {
                    pendingRequest = PendingRequests[hash];
                }
                else
                {
                    Logger.Instance.LogMessage("Downloader", LoggingLevel.Error,
                        string.Format(CultureInfo.InvariantCulture, "Completing Request for Url: {0} but no pending request found", this.Url));
                    // Nothing is released when no entry exists, for example when release is called
                    // without a prior wait.
                    return;
                }
                // Hands the slot to the next waiter for this hash, if there is one.
                pendingRequest.Synchronize.Release();
                pendingRequest.ReferenceCount--;
                // Once no caller remains, the entry is removed and its semaphore disposed. A later
                // request with the same hash then creates a fresh entry.
                if (pendingRequest.ReferenceCount <= 0)
                {
                    Logger.Instance.LogMessage("Downloader", LoggingLevel.Verbose,
                        string.Format(CultureInfo.InvariantCulture, "Request for Url {0} removed from pending requests", this.Url));
                    PendingRequests.Remove(hash);
                    pendingRequest.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// Scopes the wait and release pair to a using block. The factory returns only after
    /// WaitForDuplicateAsync completes, and Dispose starts ReleaseDuplicatesAsync.
    /// </summary>
    internal class AutoPendingRequestHelper : IDisposable
    {
        private readonly HttpDownloadRequest request;

        private AutoPendingRequestHelper(HttpDownloadRequest request)
        {
            this.request = request;
        }

        public static async Task<AutoPendingRequestHelper> GetAutoPendingRequestHelperAsync(HttpDownloadRequest request)
        {
            var helper = new AutoPendingRequestHelper(request);
            await helper.request.WaitForDuplicateAsync().ConfigureAwait(false);
            return helper;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The release task is not awaited but handed to LogAndContinueOnFaulted, so
                // Dispose may return before the slot is freed.
                request.ReleaseDuplicatesAsync().LogAndContinueOnFaulted();
            }
        }
    }
}
