/*
 * Downloads a URL through a cache-aware download operation. DownloadAsync checks that the URL is
 * absolute and well formed, fetches the data cache, and builds a DownloadTaskDescriptor around a
 * GET HttpDownloadRequest. The request's timeout, retry delay and retry count come from the
 * options, or from the manifest's networking settings when an option is negative. A new
 * DownloadOperation runs the descriptor with IsRunning set for the duration. Errors other than
 * TaskCanceledException are logged, and every error is rethrown.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Exceptions;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Downloaders
{
    public class UrlDownloader : IUrlDownloader
    {
        private readonly IConfigurationManager configurationManager;
        private readonly IHttpDownloader dataProvider;
        private readonly ICacheManager cacheManager;
        private readonly ILogger logger;

        public UrlDownloader(IConfigurationManager configurationManager, IHttpDownloader dataProvider, ICacheManager cacheManager, ILogger logger)
        {
            this.configurationManager = configurationManager;
            this.dataProvider = dataProvider;
            this.cacheManager = cacheManager;
            this.logger = logger;
        }

        public Task<ResponseData> DownloadAsync(string uri, CancellationToken cancellationToken = default(CancellationToken), IProgress<DownloadProgress> progress = null)
        {
            // Shorthand that runs the full overload with a default DownloadOptions.
            return DownloadAsync(uri, new DownloadOptions(), cancellationToken, progress);
        }

        public async Task<ResponseData> DownloadAsync(string uri, DownloadOptions options, CancellationToken cancellationToken = default(CancellationToken), IProgress<DownloadProgress> progress = null)
        {
            // IsWellFormedUriString is stricter than Uri.TryCreate; for instance, a URL with an
            // unescaped space is rejected here.
            if (string.IsNullOrEmpty(uri) || !Uri.IsWellFormedUriString(uri, UriKind.Absolute))
            {
                throw new PlatformException(PlatformExceptionCode.InvalidUriException);
            }

            var dataCache = await this.cacheManager.GetCacheAsync();

            // The manifest timeout and retry delay are in seconds and are scaled to milliseconds,
            // while the retry count is used as is. A NetworkTimeoutInMilliseconds of -1 with a
            // manifest Timeout of 30 gives 30000. A zero in the options is kept, not replaced.
            var taskDescriptor = new DownloadTaskDescriptor
            {
                DownloadRequest = new HttpDownloadRequest
                {
                    Url = uri,
                    CheckIfModifiedSince = options.CheckIfModifiedSince,
                    AdditionalRequestHeaders = options.RequestHeaders,
                    TimeoutInMilliSeconds = (options.NetworkTimeoutInMilliseconds < 0) ? this.configurationManager.Manifest.Networking.Timeout * 1000 : options.NetworkTimeoutInMilliseconds,
                    WaitBeforeRetryMilliseconds = (options.WaitBeforeRetryMilliseconds < 0) ? this.configurationManager.Manifest.Networking.RetryDelay * 1000 : options.WaitBeforeRetryMilliseconds,
                    HttpMethod = System.Net.Http.HttpMethod.Get,
                    ReturnLocalUri = options.ReturnLocalUri,
                    RetryCount = options.RetryCount < 0 ? this.configurationManager.Manifest.Networking.RetryCount : options.RetryCount
                },
                Downloader = this.dataProvider,
                DataFormat = DataSourceFormat.None,
                BypassCache = options.BypassCache,
                FailWithException = options.FailWithException,
                IsImage = options.IsImage,
                DataCache = dataCache,
                HonorServerExpiryTime = options.HonorServerExpiryTime,
                UseExtendedEncoding = options.UseExtendedEncoding
            };

            // DataSourceDefaultExpiry is set only when the options supply a default expiry;
            // otherwise it is left untouched.
            if (options.DefaultExpiry.HasValue)
            {
                taskDescriptor.DataSourceDefaultExpiry = (double)options.DefaultExpiry.Value;
            }

            try
            {
                taskDescriptor.IsRunning = true;

                // Download the data
                var downloadOperation = new DownloadOperation(this.configurationManager, this.logger);
                return await downloadOperation.DownloadDataAsync(taskDescriptor, progress, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                // Ignore and rethrow - this is triggered by a user request
                throw;
            }
            catch (Exception ex)
            {
                // Only TaskCanceledException bypasses this log. A plain
                // OperationCanceledException, such as one from ThrowIfCancellationRequested, is
                // logged here before being rethrown.
                this.logger.LogMessage("HttpService", LoggingLevel.Error, ex, null);
                throw;
            }
            finally
            {
                // Cleared in finally so the descriptor is not left marked as running after a
                // failure or cancellation.
                taskDescriptor.IsRunning = false;
            }

        }
    }
}
