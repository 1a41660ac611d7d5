/*
 * Turns remote image URLs into local URIs by downloading them through the injected IUrlDownloader,
 * and keeps each result in a process-wide cache keyed by URL. FetchImageAsync rejects malformed
 * URLs. DownloadImageAsync then either serves an unexpired cache entry or takes one of ten shared
 * download slots, downloads with three retries and caches the local URI the downloader returns.
 * Failures other than cancellation are logged and yield null.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Downloaders;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Images
{
    public sealed class ImageDownloader : IImageDownloader
    {
        /// <summary>
        /// The field is static, so every ImageDownloader instance shares the cache; keys compare
        /// case-insensitively, so URLs that differ only in letter case share one entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, CachedUri> CachedUrisMap = new ConcurrentDictionary<string, CachedUri>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Limits concurrent downloads to ten across all instances.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(initialCount: 10);
        private readonly IUrlDownloader urlDownloader;

        public ImageDownloader(IUrlDownloader urlDownloader)
        {
            this.urlDownloader = urlDownloader;
        }

        public async Task<Uri> FetchImageAsync(string imageUrl, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only absolute, well-formed URLs are downloaded; anything else is logged as a warning
            // and yields null.
            if (!Uri.IsWellFormedUriString(imageUrl, UriKind.Absolute))
            {
                Logger.Instance.LogMessage(nameof(ImageDownloader), LoggingLevel.Warning, "ImageUrl is not is not well-formed: {0}", imageUrl);
                return null;
            }

            return await DownloadImageAsync(imageUrl, cancellationToken);
        }

        private async Task<Uri> DownloadImageAsync(string imageUrl, CancellationToken cancellationToken)
        {
            CachedUri cachedUri;
            if (CachedUrisMap.TryGetValue(imageUrl, out cachedUri))
            {
                // An expired entry is not removed here; execution falls through to a fresh
                // download whose result overwrites it.
                if (cachedUri.ExpiryTime > DateTimeOffset.UtcNow)
                {
                    return cachedUri.Uri;
                }
            }

            ResponseData responseData = null;
            // The wait sits before the try, so Release in finally runs only after a slot was
            // actually acquired; a cancellation during the wait throws without changing the count.
            await Semaphore.WaitAsync(cancellationToken);
            try
            {
                var opts = new DownloadOptions()
                {
                    IsImage = true,
                    HonorServerExpiryTime = true,
                    UseExtendedEncoding = false,
                    ReturnLocalUri = true,
                    RetryCount = 3
                };

                responseData = await urlDownloader.DownloadAsync(imageUrl, opts, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown so the general handler below cannot log it and turn it
                // into null.
                throw;
            }
            catch (Exception ex)
            {
                //For cancellation exception, occasionally the downloaders throw WebException wrapping TaskCanceledException.
                if (ex.InnerException?.InnerException is System.Threading.Tasks.TaskCanceledException)
                {
                    // The wrapped cancellation surfaces as a plain TaskCanceledException, so
                    // callers see a cancellation rather than a null result.
                    throw new TaskCanceledException();
                }

                Logger.Instance.LogMessage(nameof(ImageDownloader), LoggingLevel.Error, ex);
                return null;
            }
            finally
            {
                Semaphore.Release();
            }

            Uri localUri;
            // Only a non-blank DataString that parses as an absolute URI is cached and returned;
            // anything else yields null and caches nothing.
            if (!string.IsNullOrWhiteSpace(responseData?.DataString) && Uri.TryCreate(responseData.DataString, UriKind.Absolute, out localUri))
            {
                var localCachedUri = new CachedUri
                {
                    Uri = localUri,
                    ExpiryTime = responseData.ExpiryTimeSpan
                };

                // The indexer overwrites any earlier entry, so when two concurrent misses for one
                // URL both download, the later write wins.
                CachedUrisMap[imageUrl] = localCachedUri;
                return localUri;
            }

            return null;
        }

        /// <summary>
        /// Determines whether a specified <paramref name="source"/> is cached or not.
        /// </summary>
        /// <param name="source">Source.</param>
        /// <returns>true if the specified <paramref name="source"/> is available in cache; otherwise, false.</returns>
        public bool IsCached(string source)
        {
            // Reports any entry, expired or not, because ExpiryTime is not checked here.
            return CachedUrisMap.ContainsKey(source);
        }

        private class CachedUri
        {
            public Uri Uri { get; set; }

            public DateTimeOffset ExpiryTime { get; set; }
        }
    }
}
