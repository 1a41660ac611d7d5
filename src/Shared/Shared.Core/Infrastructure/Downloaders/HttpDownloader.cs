/*
 * Sends HTTP requests described by HttpDownloadRequest and turns the replies into
 * HttpDownloadResponse objects. DownloadAsync checks the URL, merges extra query parameters into
 * DestUri and hands off to RunNetworkOperation, which loops over attempts. Each attempt waits the
 * retry delay, reports progress, checks connectivity, builds the message with headers and payload,
 * and sends it with a token that fires on either the per-attempt timeout or the caller's
 * cancellation. Any response ends the loop, while exceptions and timeouts are retried until the
 * last attempt. One HttpClient from the client manager is created lazily and reused for every call
 * on the instance.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Exceptions;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Networking;

namespace Shared.Core.Infrastructure.Downloaders
{
    public class HttpDownloader : IHttpDownloader
    {
        private readonly Lazy<HttpClient> httpClient;
        private readonly IHttpClientManager httpClientManager;
        private readonly INetworkManager networkManager;
        /// <summary>
        /// Captures the digits after "max-age=". Matching is case-sensitive, and when the digits
        /// are empty, parsing fails and the next Cache-Control value is tried.
        /// </summary>
        private static readonly Regex MaxAgeRegEx = new Regex("max-age=([0-9]*)");

        public HttpDownloader(INetworkManager networkManager, IHttpClientManager httpClientManager)
        {
            this.networkManager = networkManager;
            this.httpClientManager = httpClientManager;
            httpClient = new Lazy<HttpClient>(() => this.httpClientManager.CreateHttpClient());
        }

        /// <summary>
        /// Downloads a data object as requested by the downloadRequest parameter. Triggers any of the progress events as applicable.
        /// </summary>
        /// <param name="httpDownloadRequest">Data object which encapsulates various parameters required for making the http service call.</param>
        /// <param name="progress">Notifies about the progress of the download operation.</param>
        /// <param name="cancellationToken">Enables cancellation of the download operation.</param>
        /// <returns>Returns an encapsulated data object.</returns>
        public async Task<HttpDownloadResponse> DownloadAsync(HttpDownloadRequest httpDownloadRequest,
            IProgress<DownloadProgress> progress, CancellationToken cancellationToken = default(CancellationToken))
        {
            Uri destUri;
            // Only absolute URLs pass, so relative or blank ones raise InvalidUriException before
            // any network work.
            if (string.IsNullOrWhiteSpace(httpDownloadRequest.Url) || !Uri.TryCreate(httpDownloadRequest.Url, UriKind.Absolute, out destUri))
            {
                throw new PlatformException(PlatformExceptionCode.InvalidUriException);
            }
            httpDownloadRequest.DestUri = AppendQueryParameters(destUri, httpDownloadRequest.AdditionalUrlParameters);
            return await RunNetworkOperation(httpDownloadRequest, progress, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true if the network is online.
        /// </summary>
        /// <returns>Network connectivity status.</returns>
        public bool IsConnected()
        {
            return networkManager.IsNetworkAvailable;
        }

        protected virtual async Task<HttpDownloadResponse> RunNetworkOperation(HttpDownloadRequest dataProviderRequest, IProgress<DownloadProgress> progress, CancellationToken cancellationToken)
        {
            HttpDownloadResponse dataProviderResponse = null;
            // A token that is already cancelled on entry ends the call with
            // OperationCanceledException before any attempt.
            if (cancellationToken.IsCancellationRequested)
            {
                Logger.Instance.LogMessage("Network", LoggingLevel.Information, "Request previously cancelled", dataProviderRequest.Url);
                cancellationToken.ThrowIfCancellationRequested();
            }

            //Retry at least once, if retry count is 0
            int requestRetryCount = Math.Max(2, dataProviderRequest.RetryCount);
            // Attempts run from CurrentAttempt up to requestRetryCount inclusive. RetryCount 0 or
            // 1 gives a limit of 2 and so three attempts (0, 1, 2), while RetryCount 5 gives six.
            // CurrentAttempt lives on the request and is never reset here, so reusing a request
            // continues from where it stopped.
            while (dataProviderRequest.CurrentAttempt <= requestRetryCount)
            {
                // There is no delay before the first attempt; retries wait
                // WaitBeforeRetryMilliseconds only when it is positive.
                if (dataProviderRequest.CurrentAttempt > 0 && dataProviderRequest.WaitBeforeRetryMilliseconds > 0)
                    await Task.Delay(dataProviderRequest.WaitBeforeRetryMilliseconds).ConfigureAwait(false);

                if (progress != null && dataProviderRequest.CurrentAttempt > 0)
                {
                    // The message is attempt/limit, for example "1/2" for the first retry when the
                    // limit is 2.
                    progress.Report(new DownloadProgress { StatusCode = DownloadStatusCode.Retrying, Message = String.Concat(dataProviderRequest.CurrentAttempt, "/", requestRetryCount) });
                }

                // This Timeout is in addition to the server timeout
                var timeoutCancellationTokenSource = new CancellationTokenSource(dataProviderRequest.TimeoutInMilliSeconds);

                try
                {
                    if (!IsConnected())
                    {
                        // Being offline is thrown as an ordinary exception, so it is logged and
                        // retried like any other failure until the last attempt.
                        throw new PlatformException(PlatformExceptionCode.NoNetwork);
                    }

                    HttpResponseMessage response;
                    // Linking lets either the timeout or the caller's token cancel SendAsync. The
                    // catch below tells the two apart by checking the timeout source.
                    using (var cts = CancellationTokenSource.CreateLinkedTokenSource(timeoutCancellationTokenSource.Token, cancellationToken))
                    {
                        var destUri = dataProviderRequest.DestUri.GetCleanedAbsoluteUri();
                        // A new message and HttpMethod are built for each attempt, and the message
                        // is disposed after sending, so every retry sends a fresh message.
                        using (var httpRequest = new HttpRequestMessage(new System.Net.Http.HttpMethod(dataProviderRequest.HttpMethod.Method), destUri))
                        {
                            AddHttpRequestHeadersAndContent(httpRequest, dataProviderRequest);
#pragma warning disable 4014
                            Logger.Instance.LogMessage("HttpDownloader", LoggingLevel.Information, String.Format("HTTP Request {0} (Attempt {1} of {2}) for Url '{3}'", httpRequest.Method.Method, dataProviderRequest.CurrentAttempt + 1, requestRetryCount + 1, destUri));
#pragma warning restore 4014
                            response = await httpClient.Value.SendAsync(httpRequest, cts.Token).ConfigureAwait(false);
                        }
                    }

                    // Any response, including an error status, is returned at once without
                    // retrying.
                    if (response != null)
                    {
                        dataProviderResponse = new HttpDownloadResponse
                        {
                            StatusCode = response.StatusCode,
                            IsSuccessStatusCode = response.IsSuccessStatusCode,
                            ResponseHeaders = response.Headers.AsDictionary(),
                            LastModified = GetLastModifiedHeader(response.Content?.Headers),
                            ExpiryTime = GetExpiryTimeFromResponseHeaders(response.Headers)
                        };

                        // The body and content headers are read only for success codes and 304.
                        // For other statuses ByteArray stays null and ContentHeaders stays the
                        // empty dictionary set by the constructor.
                        if (response.IsSuccessStatusCode ||
                            response.StatusCode == HttpStatusCode.NotModified)
                        {
                            dataProviderResponse.ByteArray = await response.Content.ReadAsByteArrayAsync();
                            dataProviderResponse.ContentHeaders = response.Content.Headers.AsDictionary();
                        }
                        return dataProviderResponse;
                    }
                }
                catch (OperationCanceledException)
                {
                    // A timeout before the last attempt is logged and then retried. On the last
                    // attempt it becomes a TimeoutException.
                    if (timeoutCancellationTokenSource.IsCancellationRequested)
                    {
                        Logger.Instance.LogMessage("Network", LoggingLevel.Error, "Request timed out {0}", dataProviderRequest.Url);
                        if (dataProviderRequest.CurrentAttempt == requestRetryCount)
                        {
                            throw new TimeoutException("Reached retry limit and timed out.");
                        }
                    }
                    else
                    {
                        //Original consumer cancellation token triggered, break from retries
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogMessage("Network", LoggingLevel.Error, ex, String.Format("Exception during Network operation Message:{0} HResult:{1}", ex.Message, ex.HResult));
                    // Earlier failures are logged and swallowed so the loop retries, and the last
                    // one is rethrown with its original stack.
                    if (dataProviderRequest.CurrentAttempt == requestRetryCount)
                    {
                        throw;
                    }
                }
                finally
                {
                    // Each attempt creates its own timeout source, so it is disposed whether the
                    // attempt returned, threw or will retry.
                    timeoutCancellationTokenSource.Dispose();
                }
                dataProviderRequest.CurrentAttempt++;
            }
            // Reached only when no attempt produced a response, such as when CurrentAttempt
            // already exceeded the limit on entry. The result is then null.
            return dataProviderResponse;
        }

        protected static Uri AppendQueryParameters(Uri uri, IDictionary<string, string> queryParameters)
        {
            var updatedUri = uri;

            // A null URI, or a null or empty parameter map, returns the input unchanged.
            if (uri != null && queryParameters != null && queryParameters.Count > 0)
            {
                var stringBuilder = new StringBuilder(uri.AbsoluteUri);
                var separator = string.IsNullOrEmpty(uri.Query) ? "?" : "&";
                foreach (var parameter in queryParameters)
                {
                    stringBuilder.Append(separator);
                    stringBuilder.Append(parameter.Key);
                    stringBuilder.Append("=");
                    // Keys and values are appended verbatim, so callers must pass them already
                    // URL-encoded.
                    stringBuilder.Append(parameter.Value);
                    separator = "&";
                }
                updatedUri = new Uri(stringBuilder.ToString());
            }
            return updatedUri;
        }

        private void AddHttpRequestHeadersAndContent(HttpRequestMessage request, HttpDownloadRequest dataProviderRequest)
        {
            // If-Modified-Since is sent only when the flag is on and a date is present.
            if (dataProviderRequest.CheckIfModifiedSince)
            {
                if (dataProviderRequest.IfModifiedSince.HasValue)
                {
                    request.Headers.IfModifiedSince = dataProviderRequest.IfModifiedSince.Value;
                }
            }

            foreach (var header in dataProviderRequest.AdditionalRequestHeaders)
            {
                // Names already on the message, such as If-Modified-Since set above, are not added
                // again.
                if (!request.Headers.Contains(header.Key))
                {
                    request.Headers.Add(header.Key, header.Value);
                }
            }

            if (!string.IsNullOrEmpty(dataProviderRequest.RequestPayload))
            {
                request.Content = new StringContent(dataProviderRequest.RequestPayload);
            }
        }

        private static DateTimeOffset? GetLastModifiedHeader(HttpContentHeaders headers)
        {
            DateTimeOffset? lastModified = null;
            DateTimeOffset dtSaved;

            if (headers != null)
            {
                // Prefers the typed Last-Modified value. If that is absent, the raw header string
                // is parsed with DateTimeOffset.TryParse, and an unparseable value yields null.
                if (headers.LastModified.HasValue)
                {
                    lastModified = headers.LastModified;
                }
                else
                {
                    var lastModifiedHeaderValue = DownloadUtilities.GetHeaderValue("Last-Modified", headers.AsDictionary(), StringComparison.OrdinalIgnoreCase);
                    if (!string.IsNullOrEmpty(lastModifiedHeaderValue) && DateTimeOffset.TryParse(lastModifiedHeaderValue, out dtSaved))
                    {
                        lastModified = dtSaved;
                    }
                }
            }

            return lastModified;
        }

        private static DateTimeOffset? GetExpiryTimeFromResponseHeaders(HttpResponseHeaders headers)
        {
            if (headers != null)
            {
                IEnumerable<string> cacheControlHeaders;
                // Uses the first Cache-Control value whose max-age parses, and returns null when
                // the header or a usable max-age is missing.
                if (headers.TryGetValues("Cache-Control", out cacheControlHeaders))
                {
                    foreach (var header in cacheControlHeaders)
                    {
                        var matches = MaxAgeRegEx.Match(header);
                        if (matches.Success)
                        {
                            var maxAge = matches.Groups[1].Value;
                            int parsedAgeInSeconds;
                            if (int.TryParse(maxAge, out parsedAgeInSeconds))
                            {
                                var maxAgeTimeSpan = TimeSpan.FromSeconds(parsedAgeInSeconds);
                                TimeSpan age = TimeSpan.FromSeconds(0);
                                if (headers.Age.HasValue)
                                {
                                    age = headers.Age.Value;
                                }
                                // Expiry is now plus max-age minus the Age header, so max-age=300
                                // with an Age of 100 seconds gives UtcNow plus 200 seconds. An Age
                                // larger than max-age gives a time already past.
                                return DateTimeOffset.UtcNow + (maxAgeTimeSpan - age);
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
