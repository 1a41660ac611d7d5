/*
 * Resolves a configured data source by id, turns its URL and payload templates plus the caller's
 * options into an HTTP download request, and hands that request with the shared cache to a
 * download operation that returns the response. DownloadDataAsync runs the work on the thread pool
 * through RetrieveData. RetrieveData looks up the source through the data source manager, fetches
 * the cache and fills a task descriptor. The descriptor's request comes from
 * CreateHttpDownloadRequest, which first calls CreateRequest for the source-level fields and then
 * layers the per-call options on top. Configuration supplies the networking defaults whenever an
 * option is left negative.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Extensions;

namespace Shared.Core.Infrastructure.Downloaders
{
    public sealed class DataDownloader : IDataDownloader
    {
        private readonly IHttpDownloader dataProvider;

        private readonly IDataSourceManager dataSourceManager;

        private readonly IConfigurationManager configuration;

        private readonly ICacheManager cacheManager;

        public DataDownloader(IDataSourceManager dataServiceManager, IConfigurationManager configuration, IHttpDownloader dataProvider, ICacheManager cache)
        {
            dataSourceManager = dataServiceManager;
            this.configuration = configuration;
            this.dataProvider = dataProvider;
            cacheManager = cache;
        }

        public Task<ResponseData> DownloadDataAsync(string dataSourceId,
                                                    IDictionary<string, string> urlParameters,
                                                    IDictionary<string, string> payloadParameters,
                                                    IDataTransform dataTransformer,
                                                    DownloadOptions dataDownloadOptions,
                                                    CancellationToken cancellationToken = default,
                                                    IProgress<DownloadProgress> progress = null)
        {

            // The background work receives a DownloadOptions constructed from the caller's
            // instance rather than that instance itself; null options stay null, and every
            // option-driven setting later falls back to its default.
            DownloadOptions newOptions = null;

            if (dataDownloadOptions != null)
            {
                newOptions = new DownloadOptions(dataDownloadOptions);
            }

            // Passing the token to Task.Run means a token already cancelled before the work starts
            // yields a cancelled task without RetrieveData running at all.
            return Task.Run(() => RetrieveData(dataSourceId, urlParameters, payloadParameters, dataTransformer, newOptions, cancellationToken, progress), cancellationToken);
        }

        private async Task<ResponseData> RetrieveData(string dataSourceId,
                                                      IDictionary<string, string> urlParameters,
                                                      IDictionary<string, string> payloadParameters,
                                                      IDataTransform dataTransformer,
                                                      DownloadOptions dataDownloadOptions,
                                                      CancellationToken cancellationToken,
                                                      IProgress<DownloadProgress> progress)
        {
            // Use HTTP download task to get data using from the specified URL
            // Return the data and time stamp to module for parsing and serialization
            DataSourceInfo dataSourceInfo;
            // An id the manager does not recognise ends the call with InvalidOperationException,
            // which surfaces through the task returned by DownloadDataAsync.
            if (!dataSourceManager.TryGetDataSourceInfo(dataSourceId, out dataSourceInfo))
            {
                string errorMessage = string.Format(CultureInfo.InvariantCulture, "Data source {0} is not available.", dataSourceId);
                throw new InvalidOperationException(errorMessage);
            }

            ICache dataCache = await cacheManager.GetCacheAsync().ConfigureAwait(false);

            // When options are null, the flags default to false and the default expiry comes from
            // the data source. Server expiry is honoured if either side asks for it:
            // HonorServerExpiryTime false in the options with HonorServerExpiry true on the source
            // still gives true.
            var taskDescriptor = new DownloadTaskDescriptor()
            {
                DownloadRequest = CreateHttpDownloadRequest(dataSourceInfo, urlParameters, payloadParameters, dataTransformer, dataDownloadOptions),
                Downloader = dataProvider,
                BypassCache = dataDownloadOptions?.BypassCache ?? false,
                DataFormat = dataSourceInfo.DataFormat,
                DataCache = dataCache,
                FailWithException = dataDownloadOptions?.FailWithException ?? false,
                UseExtendedEncoding = dataDownloadOptions?.UseExtendedEncoding ?? false,
                HonorServerExpiryTime = (dataDownloadOptions?.HonorServerExpiryTime ?? false) || dataSourceInfo.HonorServerExpiry,
                DataSourceDefaultExpiry = dataDownloadOptions?.DefaultExpiry ?? dataSourceInfo.DataSourceDefaultExpiry,
                CacheControl = dataSourceInfo.CacheControl,
                Token = dataDownloadOptions?.Token
            };

            try
            {
                // IsRunning is true only for the span of the download; the finally block clears it
                // even when the download throws or is cancelled.
                taskDescriptor.IsRunning = true;

                // A new DownloadOperation is created for every call, and the descriptor carries
                // all per-request settings into it.
                var downloadTask = new DownloadOperation(configuration, null);
                return await downloadTask.DownloadDataAsync(taskDescriptor, progress, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                taskDescriptor.IsRunning = false;
            }
        }

        private HttpDownloadRequest CreateHttpDownloadRequest(DataSourceInfo dataSourceInfo,
                                                              IDictionary<string, string> urlParameters,
                                                              IDictionary<string, string> payloadParameters,
                                                              IDataTransform transformer,
                                                              DownloadOptions options)
        {
            // Source-level fields are set first so that the option values below can overwrite
            // them, as happens with the HTTP method.
            var request = CreateRequest(dataSourceInfo, urlParameters, payloadParameters, transformer);

            // Without options none of these fields are assigned here, so timeout, retries,
            // headers, cookies and DataServiceId keep whatever a new HttpDownloadRequest holds.
            if (options != null)
            {
                // A negative value means use the manifest default, which is in seconds and is
                // scaled to milliseconds, while zero is kept as given. For example, -1 with a
                // manifest timeout of 30 gives 30000, while 5000 stays 5000.
                request.TimeoutInMilliSeconds = (options.NetworkTimeoutInMilliseconds < 0) ? configuration.Manifest.Networking.Timeout * 1000 : options.NetworkTimeoutInMilliseconds;
                request.CheckIfModifiedSince = options.CheckIfModifiedSince;
                request.AdditionalRequestHeaders = options.RequestHeaders;
                request.CustomCacheKey = options.CustomCacheKey;
                // Retries follow the same rule: a negative count takes the manifest retry count,
                // and a negative wait takes the manifest retry delay times 1000.
                request.RetryCount = (options.RetryCount < 0) ? configuration.Manifest.Networking.RetryCount : options.RetryCount;
                request.WaitBeforeRetryMilliseconds = (options.WaitBeforeRetryMilliseconds < 0) ? configuration.Manifest.Networking.RetryDelay * 1000 : options.WaitBeforeRetryMilliseconds;
                request.Cookies = options.RequestCookies;
                request.IsBase64EncodedPayload = options.IsBase64EncodedPayload;
                request.AutoDecompress = options.AutoDecompress;
                // Whenever options are supplied, this replaces the method that CreateRequest
                // copied from the data source.
                request.HttpMethod = options.HttpMethod;
                request.DataServiceId = dataSourceInfo.DataServiceId;
            }
            return request;
        }

        private HttpDownloadRequest CreateRequest(DataSourceInfo dataSourceInfo,
                                                  IDictionary<string, string> urlParameters,
                                                  IDictionary<string, string> payloadParameters,
                                                  IDataTransform transformer)
        {
            var request = new HttpDownloadRequest();

            request.DataTransformer = transformer;

            // The URL template is filled from urlParameters before any query handling takes place.
            request.Url = dataSourceInfo.UrlTemplate.PopulateTemplate(urlParameters);
            request.UseCookies = dataSourceInfo.UseCookies;

            // The Uri constructor throws UriFormatException if the filled template is not an
            // absolute URI, so the download fails before any request is sent.
            var url = new Uri(request.Url);
            if (!dataSourceInfo.DisableVersionParam)
            {
                StringBuilder queryBuilder = new StringBuilder();

                // Use & if url is already parameterized
                queryBuilder.Append(string.IsNullOrEmpty(url.Query) ? '?' : '&');

                request.Url = string.Format(CultureInfo.InvariantCulture, "{0}{1}", url.AbsoluteUri, queryBuilder);
            }

            request.HttpMethod = dataSourceInfo.Method;

            // A null, empty or whitespace payload template gives an empty string payload;
            // otherwise the template is filled from payloadParameters.
            if (string.IsNullOrWhiteSpace(dataSourceInfo.PayloadTemplate) == false)
            {
                request.RequestPayload = dataSourceInfo.PayloadTemplate.PopulateTemplate(payloadParameters);
            }
            else
            {
                request.RequestPayload = string.Empty;
            }

            request.IgnorableErrorCodesForInstrumentation = dataSourceInfo.IgnorableErrorCodesForInstrumentation;

            return request;
        }
    }
}
