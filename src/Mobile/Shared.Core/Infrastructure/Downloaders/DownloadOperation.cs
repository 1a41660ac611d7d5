/*
 * Fetches a download request's data from the cache, the network or both, and returns one
 * ResponseData or null. DownloadDataAsync decides the path: it reads the cache first unless
 * bypassed, then goes to the network when the device is connected and the entry is missing or
 * expired, adding conditional headers from the cached entry. GetNetworkResponse then writes new
 * bodies to the cache or refreshes the entry on 304. Decoded text comes from GetDataString, and
 * DownloadFailure reports errors and decides whether to throw. Progress reports go to the caller's
 * handler, or to a globally registered one when the caller passes none.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Configuration.Manifest;
using Shared.Core.Infrastructure.Exceptions;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using Xamarin.Essentials;

namespace Shared.Core.Infrastructure.Downloaders
{
    internal class DownloadOperation
    {
        /// <summary>
        /// Order matters: GetDataString tests these by byte-order mark, so a UTF-8 BOM (EF BB BF)
        /// is tried before the UTF-16 little-endian one (FF FE).
        /// </summary>
        private readonly List<Encoding> encodings;
        private readonly ILogger logger;
        /// <summary>
        /// Used as the progress sink when a caller passes null. TryResolve leaves it null when none
        /// is registered, and ReportDownloadProgress then reports nothing.
        /// </summary>
        private readonly IProgress<DownloadProgress> globalProgress;
        private readonly IConfigurationManager configurationManager;
        public DownloadOperation(IConfigurationManager configurationManager, ILogger logger = null)
        {
            this.encodings = new List<Encoding>
            {
                Encoding.UTF8,
                Encoding.Unicode
            };
            this.logger = logger ?? Locator.Instance.Resolve<ILogger>();
            this.configurationManager = configurationManager;
            Locator.Instance.TryResolve<IProgress<DownloadProgress>>(out globalProgress);
        }

        /// <summary>
        /// Returns network data when it was fetched, otherwise the cached data. Returns null for a
        /// POST with a custom cache key, and when neither source produced data and
        /// FailWithException is off. Cancellation is raised as OperationCanceledException after the
        /// network step.
        /// </summary>
        public async Task<ResponseData> DownloadDataAsync(DownloadTaskDescriptor taskDescriptor, IProgress<DownloadProgress> progress, CancellationToken cancellationToken)
        {
            progress = progress ?? this.globalProgress;
            if (!string.IsNullOrEmpty(taskDescriptor.DownloadRequest.CustomCacheKey) && taskDescriptor.DownloadRequest.HttpMethod.Method.Equals(HttpMethod.Post.Method))
            {
                return null; // For now - why would we download post requests? Someone might suggest we can, I don't see a use case for it 9May2016
            }

            // A stored "IgnoreBypassCache" preference turns every bypass request into a normal
            // cache-first request.
            taskDescriptor.BypassCache = taskDescriptor.BypassCache && !Xamarin.Essentials.Preferences.ContainsKey("IgnoreBypassCache");
            // The helper stays alive for the whole download and is disposed on every exit from
            // this block, including exceptions and cancellation.
            using (await AutoPendingRequestHelper.GetAutoPendingRequestHelperAsync(taskDescriptor.DownloadRequest).ConfigureAwait(false))
            {
                var connectionAvailable = taskDescriptor.Downloader.IsConnected();
                // Starts true so that a bypassed request skips the cache block and always goes to
                // the network, even when IsConnected reported no connection.
                var doNetworkDownload = true;
                var cachedDataAvailable = false;
                CacheResponse cacheResponse = null;
                ResponseData cachedResponseData = null;
                ResponseData responseData = null;
                // Try to get data from cache
                if (!taskDescriptor.BypassCache)
                {
                    // Passing !connectionAvailable marks any cached result as served while
                    // offline.
                    var cachedData = await this.GetAndReportCachedResponse(taskDescriptor, progress, !connectionAvailable).ConfigureAwait(false);
                    cacheResponse = cachedData.Item1;
                    cachedResponseData = cachedData.Item2;
                    // This tracks the cache entry, not the converted data. An entry with an empty
                    // body and no local-URI request sets this true while cachedResponseData stays
                    // null. In that case the failure at the end is not raised and null is
                    // returned.
                    cachedDataAvailable = cacheResponse != null;

                    // An entry also counts as expired when the URL that stored it differs from
                    // this request's URL under a case-sensitive ordinal compare, even though both
                    // map to the same cache hash.
                    var cacheEntryExpired = cachedDataAvailable && (cacheResponse.IsStale || string.Compare(taskDescriptor.DownloadRequest.Url, cacheResponse.Entry.OriginalUri, StringComparison.Ordinal) != 0);
                    // Example: offline with any cache entry gives false, so the cached copy is
                    // returned as is. Online with a stale entry gives true. Online with a fresh
                    // entry for the same URL gives false.
                    doNetworkDownload = connectionAvailable && (taskDescriptor.BypassCache || !cachedDataAvailable || cacheEntryExpired);

                    if (!cachedDataAvailable)
                    {
                        this.logger.LogMessage("Downloader", LoggingLevel.Verbose, "Cache entry not found for {0}", taskDescriptor.DownloadRequest.Url);
                        ReportDownloadProgress(progress, DownloadStatusCode.CachedEntryNotFound, "No cache entry found");
                    }
                }

                if (doNetworkDownload)
                {
                    string etag = null;
                    DateTimeOffset? lastModified = null;
                    if (cacheResponse?.Entry != null)
                    {
                        etag = cacheResponse.Entry.ETag;
                        lastModified = cacheResponse.Entry.ServerLastModifiedTime;
                    }

                    // A header the caller already supplied wins over the cached entry's ETag. The
                    // same applies to an If-Modified-Since value the caller already set.
                    if (taskDescriptor.DownloadRequest.CheckIfNoneMatch && !taskDescriptor.DownloadRequest.AdditionalRequestHeaders.ContainsKey("If-None-Match"))
                    {
                        taskDescriptor.DownloadRequest.AdditionalRequestHeaders.Add("If-None-Match", DownloadUtilities.MakeEtagSafe(etag));
                    }

                    if (taskDescriptor.DownloadRequest.CheckIfModifiedSince && !taskDescriptor.DownloadRequest.IfModifiedSince.HasValue)
                    {
                        taskDescriptor.DownloadRequest.IfModifiedSince = lastModified;
                    }

                    responseData = await this.GetNetworkResponse(taskDescriptor, progress, cancellationToken, cachedResponseData).ConfigureAwait(false);

                    // The network call may return normally even after cancellation was requested,
                    // so the token is checked again here. This turns a late cancel into an
                    // exception instead of returning data.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        string message = string.Format("Query url: {0} Called to network but was cancelled.", taskDescriptor.DownloadRequest.FinalUri);
                        this.logger.LogMessage("Downloader", LoggingLevel.Verbose, message);
                        cancellationToken.ThrowIfCancellationRequested();
                    }
                }

                // With no cached fallback, DownloadFailure throws when FailWithException is set.
                // Otherwise execution continues and null is returned below.
                if (responseData == null && !cachedDataAvailable)
                {
                    // We don't have any result to return and we don't want to fail with exception too
                    DownloadFailure(
                        taskDescriptor,
                        PlatformExceptionCode.NetworkFailureWithNoCachedData,
                        0,
                        null,
                        cachedDataAvailable,
                        progress);
                }

                ResponseData result = null;
                // When the network produced data it wins, even when a cached copy was also read.
                if (responseData != null)
                {
                    result = responseData;
                    var message = string.Format("Download from url: {0} Called to network.", taskDescriptor.DownloadRequest.FinalUri);
                    this.logger.LogMessage("Downloader", LoggingLevel.Information, message);
                }
                else
                {
                    result = cachedResponseData;
                    var message = string.Format("Download from url: {0} Got data from cache.", taskDescriptor.DownloadRequest.FinalUri);
                    this.logger.LogMessage("Downloader", LoggingLevel.Information, message);
                }

                if (result != null)
                {
                    // The returned object always carries the request URL, including when its
                    // content came from the cache.
                    result.Url = taskDescriptor.DownloadRequest.Url;
                }

                // Completion is reported whether or not data was found.
                ReportDownloadProgress(progress, DownloadStatusCode.OperationComplete, string.Empty);
                return result;
            }
        }

        /// <summary>
        /// Reads and converts the cache entry and reports CachedEntryFound with the data. When a
        /// data transformer rejects the cached bytes, it deletes the entry and returns a null
        /// CacheResponse, so the caller treats the entry as missing and downloads again.
        /// </summary>
        private async Task<Tuple<CacheResponse, ResponseData>> GetAndReportCachedResponse(DownloadTaskDescriptor taskDescriptor, IProgress<DownloadProgress> progress, bool wasNetworkOffline)
        {
            CacheResponse cacheResponse = null;
            ResponseData cachedResponseData = null;
            if (taskDescriptor.DataCache != null)
            {
                cacheResponse = await this.GetCachedResponse(taskDescriptor.DataCache, taskDescriptor.DownloadRequest, progress).ConfigureAwait(false);
                // Conversion runs only when a local file URI was asked for or the cached body has
                // bytes.
                if (cacheResponse != null && (taskDescriptor.DownloadRequest.ReturnLocalUri || cacheResponse.ByteArray?.Length > 0))
                {
                    cachedResponseData = this.ConvertCacheResponse(taskDescriptor, cacheResponse, progress, wasNetworkOffline);
                    if (taskDescriptor.DownloadRequest.DataTransformer != null && cachedResponseData == null)
                    {
                        // if the data transformation fails, delete the underlying file and set cacheResponse to null,
                        // so we don't use expired resources
                        #pragma warning disable 4014
                        // Fire and forget
                        taskDescriptor.DataCache
                            .DeleteCacheEntryAsync(taskDescriptor.DownloadRequest.RetrieveHash())
                            .LogAndContinueOnFaulted();

                        cacheResponse = null;
                        #pragma warning restore 4014
                    }
                }

                if (cachedResponseData != null)
                {
                    // This overwrites any expiry set during conversion. Without a server expiry it
                    // uses the default expiry in seconds, or zero. For example, 300 gives now plus
                    // five minutes, and null gives now.
                    cachedResponseData.ExpiryTimeSpan = cacheResponse.Entry.ServerExpiryTime ?? DateTimeOffset.UtcNow.AddSeconds(taskDescriptor.DataSourceDefaultExpiry ?? 0);
                    this.logger.LogMessage("Downloader", LoggingLevel.Verbose, "Cache entry found for {0}", taskDescriptor.DownloadRequest.Url);
                    ReportDownloadProgress(progress, DownloadStatusCode.CachedEntryFound, "Cache Entry Found", cachedResponseData);
                }
            }

            return new Tuple<CacheResponse, ResponseData>(cacheResponse, cachedResponseData);
        }

        /// <summary>
        /// Reports CheckingCache first and then reads the entry stored under the request's hash.
        /// The ReturnLocalUri flag goes to the cache read along with the hash.
        /// </summary>
        private async Task<CacheResponse> GetCachedResponse(ICache dataCache, HttpDownloadRequest dataProviderRequest, IProgress<DownloadProgress> progress)
        {
            ReportDownloadProgress(progress, DownloadStatusCode.CheckingCache, "Checking cache");
            return await dataCache.ReadCacheEntryAsync(dataProviderRequest.RetrieveHash(), dataProviderRequest.ReturnLocalUri).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds a ResponseData marked as cached from a cache entry. For local-URI requests,
        /// DataString is the cache folder prefix plus the file name, and no bytes are decoded.
        /// Otherwise the bytes go through GetTransformedData and are attached raw. Returns null
        /// when the transformer fails.
        /// </summary>
        private ResponseData ConvertCacheResponse(DownloadTaskDescriptor taskDescriptor, CacheResponse cacheResponse, IProgress<DownloadProgress> progress, bool wasNetworkOffline)
        {
            ResponseData responseData = null;
            if (cacheResponse != null)
            {
                if (taskDescriptor.DownloadRequest.ReturnLocalUri)
                {
                    responseData = new ResponseData();
                    ICache dataCache = taskDescriptor.DataCache;
                    // Without a cache, a local-URI result is still returned and marked as cached,
                    // but it has no DataString.
                    if (dataCache != null)
                    {
                        responseData.DataString = dataCache.ImagesFolderPrefix + "/" + cacheResponse.Entry.FileName;
                        if (cacheResponse.Entry.ServerExpiryTime.HasValue)
                        {
                            responseData.ExpiryTimeSpan = cacheResponse.Entry.ServerExpiryTime.Value;
                        }
                    }
                }
                else if (cacheResponse.ByteArray?.Length > 0)
                {
                    responseData = this.GetTransformedData(taskDescriptor, cacheResponse.ByteArray, progress, true, InputSource.Cache);
                    if (responseData == null)
                    {
                        return null; // if data transform is failed, make sure we get fresh download for the entry
                    }

                    // Set again after transformation because a transformer's result replaces the
                    // object that held the raw bytes.
                    responseData.DataByteArray = cacheResponse.ByteArray;
                }

                if (responseData != null)
                {
                    responseData.ETag = cacheResponse.Entry.ETag;
                    responseData.IsCachedResponse = true;
                    responseData.WasNetworkOffline = wasNetworkOffline;
                    // Entries without a stored response id fall back to their file name as the id.
                    responseData.ResponseId = !String.IsNullOrWhiteSpace(cacheResponse.Entry.ResponseId) ? cacheResponse.Entry.ResponseId : cacheResponse.Entry.FileName;
                }
            }

            return responseData;
        }

        /// <summary>
        /// Decodes bytes to text. A recognised byte-order mark is stripped, and otherwise UTF-8 is
        /// used. With doExtendedMatch, an encoding named in an XML declaration within the first 100
        /// characters replaces the UTF-8 result. An empty array yields an empty string.
        /// </summary>
        internal string GetDataString(byte[] byteArray, bool doExtendedMatch)
        {
            string responseData = null;
            foreach (var encoding in encodings)
            {
                responseData = this.GetStringFromEncoding(encoding, byteArray);
                if (responseData != null)
                {
                    return responseData;
                }
            }

            // Default to UTF8 encoding 
            responseData = Encoding.UTF8.GetString(byteArray, 0, byteArray.Length);

            if (doExtendedMatch)
            {    
                var regExStatement = @"<\?xml.*encoding\s*=\s*['|""]([\S]*?)['|""].*\?>";
                // Only the first 100 characters are searched, so a declaration that starts later
                // is ignored.
                var subString = responseData.Substring(0, Math.Min(100, responseData.Length));
                var match = Regex.Match(subString, regExStatement, RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    try
                    {
                        Encoding encodingFromString = Encoding.GetEncoding(match.Groups[1].Value);
                        // A declared utf-8 needs no re-decode because the text is already UTF-8.
                        if (!string.Equals(encodingFromString.WebName, "utf-8", StringComparison.OrdinalIgnoreCase))
                        {
                            // Encodings without a preamble, such as ISO-8859-1, match at length 0
                            // and decode the whole array. Encodings with a preamble only succeed
                            // when their BOM is present, and otherwise keep the UTF-8 text.
                            var decodedData = this.GetStringFromEncoding(encodingFromString, byteArray);
                            if (decodedData != null)
                            {
                                responseData = decodedData;
                            }
                            else
                            {
                                this.logger.LogMessage("Downloader", LoggingLevel.Error, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                    "Platform was not able to decode following content with Encoding \"{0}\":\n{1}",
                                    encodingFromString.WebName,
                                    subString));
                            }
                        }
                    }
                    catch (ArgumentException)
                    {
                        this.logger.LogMessage("Downloader", LoggingLevel.Error, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                            "Detected Encoding ({0}) either is invalid or not supported by platform for the given content:\n{1}",
                            match.Groups[1].Value,
                            subString));
                    }
                }
            }

            return responseData;
        }

        /// <summary>
        /// Decodes with the given encoding only when the array starts with that encoding's
        /// preamble, skipping the preamble bytes. It returns null when the array is shorter than
        /// the preamble or any byte differs. Example: EF BB BF 41 with UTF-8 gives "A".
        /// </summary>
        private string GetStringFromEncoding(Encoding encoding, byte[] byteArray)
        {
            string result = null;
            int offset = 0, remaining = byteArray.Length;

            byte[] preamble = encoding.GetPreamble();
            int length = preamble.Length;
            if (remaining >= length)
            {
                bool match = true;
                for (int i = 0; i < length; ++i)
                {
                    if (byteArray[i] != preamble[i])
                    {
                        match = false;
                        break;
                    }
                }

                if (match)
                {
                    result = encoding.GetString(byteArray, offset + length, remaining - length);
                    logger.LogMessage("Downloader", LoggingLevel.Information, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "Encoding type found to be >>>>> {0}", encoding.WebName));
                }
            }

            return result;
        }

        /// <summary>
        /// Turns the downloader's reply into a ResponseData. A body of 304 with a cached copy
        /// reuses that copy and refreshes the entry. A success with no body gives an empty result.
        /// Other statuses return null. Any exception from the download is reported, and then it is
        /// rethrown or wrapped, so callers never get cached data after a thrown failure.
        /// </summary>
        private async Task<ResponseData> GetNetworkResponse(DownloadTaskDescriptor taskDescriptor, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, ResponseData cachedResponseData)
        {
            ResponseData response = null;
            try
            {
                ReportDownloadProgress(progress, DownloadStatusCode.AttemptingNetworkFetch, "Attempting network fetch");
                // Whether cached data exists decides, inside DownloadFailure, whether a bad status
                // throws.
                HttpDownloadResponse networkResponse = await GetNetworkProviderResponse(taskDescriptor, progress, cancellationToken, cachedResponseData != null).ConfigureAwait(false);
                if (networkResponse != null)
                {
                    var eTag = DownloadUtilities.GetETagFromHeaders(networkResponse.ResponseHeaders);
                    var lastModified = networkResponse.LastModified;
                    var serverExpiryTime = taskDescriptor.HonorServerExpiryTime ? networkResponse.ExpiryTime : null;
                    CacheEntry cacheEntry = null;
                    if (networkResponse.StatusCode != HttpStatusCode.NotModified && networkResponse.ByteArray != null && networkResponse.ByteArray.Length > 0)
                    {
                        // Local-URI and image responses skip decoding. A local-URI response gets
                        // its path below, once the body has been written to the cache.
                        if (taskDescriptor.DownloadRequest.ReturnLocalUri)
                        {
                            response = new ResponseData();
                        }
                        else if (!taskDescriptor.IsImage)
                        {
                            // Returns null when the data transformer rejects the body. No cache
                            // write or result follows. If nothing is cached and FailWithException
                            // is set, it throws instead, and that exception is caught below.
                            response = this.GetTransformedData(taskDescriptor, networkResponse.ByteArray, progress, cachedResponseData != null, InputSource.Network);
                        }
                        else
                        {
                            response = new ResponseData { WasNetworkOffline = false };
                        }

                        if (response != null)
                        {
                            response.ResponseHeaders = networkResponse.ResponseHeaders;

                            // Hack for debugging and testing locally
                            if (Preferences.ContainsKey("ForceCacheAllRequests"))
                            {
                                taskDescriptor.CacheControl |= CacheControlType.Normal;
                                taskDescriptor.CacheControl &= ~CacheControlType.None;
                                serverExpiryTime = DateTimeOffset.MaxValue;
                            }

                            // A null server expiry, for example when HonorServerExpiryTime is off,
                            // falls back to now plus the default expiry seconds.
                            response.ExpiryTimeSpan = serverExpiryTime ?? DateTimeOffset.UtcNow.AddSeconds(taskDescriptor.DataSourceDefaultExpiry ?? 0);
                            try
                            {
                                if (taskDescriptor.DataCache != null && taskDescriptor.CacheControl != CacheControlType.None)
                                {
                                    // The id is created before the write so that the stored entry
                                    // and the returned response share it, as 32 upper-case hex
                                    // digits.
                                    response.ResponseId = Guid.NewGuid().ToString("N").ToUpperInvariant();
                                    cacheEntry = await taskDescriptor.DataCache.WriteCacheEntryAsync(
                                        taskDescriptor.DownloadRequest.RetrieveHash(), 
                                        taskDescriptor.DownloadRequest.Url, 
                                        networkResponse.ByteArray, 
                                        eTag, 
                                        lastModified, 
                                        serverExpiryTime, 
                                        taskDescriptor.DataSourceDefaultExpiry, 
                                        taskDescriptor.CacheControl, 
                                        false, 
                                        taskDescriptor.IsImage, 
                                        cancellationToken,
                                        response.ResponseId).ConfigureAwait(false);
                                }
                            }
                            catch (OperationCanceledException)
                            {
                                // Logged inside already
                            }
                            catch (Exception e)
                            {
                                this.logger.LogMessage("Downloader", LoggingLevel.Error, e);
                            }

                            response.ETag = eTag;
                            response.IsCachedResponse = false;
                        }
                    }
                    else if (networkResponse.StatusCode == HttpStatusCode.NotModified && cachedResponseData != null && taskDescriptor.DataCache != null)
                    {
                        response = cachedResponseData; // To ensure we send a response. A null response would indicate failure.
                        try
                        {
                            // When the 304 reply has no ETag, the one sent in the request's
                            // If-None-Match header is stored instead.
                            cacheEntry = await taskDescriptor.DataCache.MakeCacheEntryCurrentAsync(
                                taskDescriptor.DownloadRequest.RetrieveHash(), 
                                string.IsNullOrEmpty(eTag) ? DownloadUtilities.GetETagFromHeaders(taskDescriptor.DownloadRequest.AdditionalRequestHeaders) : eTag, 
                                lastModified, 
                                serverExpiryTime, 
                                taskDescriptor.DataSourceDefaultExpiry
                            ).ConfigureAwait(false);
                            if (cacheEntry != null)
                            {
                                response.ResponseId = cacheEntry.ResponseId;
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            //Logged inside already
                        }
                        catch (Exception e)
                        {
                            this.logger.LogMessage("Downloader", LoggingLevel.Error, e);
                        }

                        response.ETag = string.IsNullOrEmpty(eTag) ? DownloadUtilities.GetETagFromHeaders(taskDescriptor.DownloadRequest.AdditionalRequestHeaders) : eTag;
                        // The body comes from the cache, but the response still counts as
                        // network-validated, so it is not flagged as cached.
                        response.IsCachedResponse = false;
                        response.ExpiryTimeSpan = serverExpiryTime ?? DateTimeOffset.UtcNow.AddSeconds(taskDescriptor.DataSourceDefaultExpiry ?? 0);
                    }
                    else if (networkResponse.IsSuccessStatusCode && (networkResponse.ByteArray == null || networkResponse.ByteArray.Length == 0))
                    {
                        response = new ResponseData
                        {
                            ETag = eTag,
                            ResponseId = Guid.NewGuid().ToString("N").ToUpperInvariant(),
                            ExpiryTimeSpan = serverExpiryTime ?? DateTimeOffset.UtcNow.AddSeconds(taskDescriptor.DataSourceDefaultExpiry ?? 0)
                        };

                        response.ResponseHeaders = networkResponse.ResponseHeaders;
                    }

                    // Only a successful cache write yields a file name. A local-URI response whose
                    // write was skipped or failed has no DataString.
                    if (cacheEntry != null)
                    {
                        if (taskDescriptor.DownloadRequest.ReturnLocalUri)
                        {
                            response.DataString = taskDescriptor.DataCache.ImagesFolderPrefix + "/" + cacheEntry.FileName;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw ;
            }
            catch (TimeoutException timeOutEx)
            {
                this.logger.LogMessage("Downloader", LoggingLevel.Error, timeOutEx, "Request timed out after {0}ms. Url:{1}", taskDescriptor.DownloadRequest.TimeoutInMilliSeconds, taskDescriptor.DownloadRequest.Url);
                // DownloadFailure throws its own exception first when no cached copy exists and
                // FailWithException is set. Otherwise a PlatformException with the timeout code is
                // thrown.
                DownloadFailure(taskDescriptor, PlatformExceptionCode.NetworkTimeout, 0, timeOutEx, cachedResponseData != null, progress);
                throw new PlatformException(PlatformExceptionCode.NetworkTimeout, timeOutEx);
            }
            catch (PlatformHttpException httpEx)
            {
                this.logger.LogMessage("Downloader", LoggingLevel.Error, httpEx, "Url:{0} StatusCode:{1}", taskDescriptor.DownloadRequest.Url, httpEx.StatusCode);
                DownloadFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureGetNetworkResponsePlatformException, httpEx.StatusCode, httpEx, cachedResponseData != null, progress);
                // Also catches the exception DownloadFailure raised for a bad status. Calling
                // DownloadFailure again rethrows that same instance when it throws.
                throw ;
            }
            catch (Exception ex)
            {
                this.logger.LogMessage("Downloader", LoggingLevel.Error, ex, "Url:{0}", taskDescriptor.DownloadRequest.Url);
                DownloadFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureGetNetworkResponseGenericException, 0, ex, cachedResponseData != null, progress);
                // Any other failure surfaces as NetworkFailureWithNoCachedData, even when cached
                // data existed.
                throw new PlatformException(PlatformExceptionCode.NetworkFailureWithNoCachedData, ex);
            }

            return response;
        }

        /// <summary>
        /// Sends the request through the task's downloader and reports a non-success, non-304
        /// status as a failure. That failure throws unless cached data exists or FailWithException
        /// is off. In those cases the response is returned unchanged.
        /// </summary>
        private async Task<HttpDownloadResponse> GetNetworkProviderResponse(DownloadTaskDescriptor taskDescriptor, IProgress<DownloadProgress> progress, CancellationToken cancellationToken, bool cachedDataAvailable)
        {
            if (taskDescriptor.DataFormat == DataSourceFormat.GZip)
            {
                // The indexer replaces any Accept-encoding value the caller set.
                taskDescriptor.DownloadRequest.AdditionalRequestHeaders["Accept-encoding"] = "gzip";
            }

            HttpDownloadResponse networkResponse = await taskDescriptor.Downloader.DownloadAsync(taskDescriptor.DownloadRequest, progress, cancellationToken).ConfigureAwait(false);

            if (networkResponse != null && !networkResponse.IsSuccessStatusCode && networkResponse.StatusCode != HttpStatusCode.NotModified)
            {
                DownloadFailure(taskDescriptor, PlatformExceptionCode.NetworkFailureBadHttpStatusCode, networkResponse.StatusCode, null, cachedDataAvailable, progress);
            }

            return networkResponse;
        }

        /// <summary>
        /// Decodes the bytes with GetDataString and, when a data transformer is set, passes the
        /// text to it and attaches the text to its result. Without a transformer or bytes, it
        /// returns the raw bytes plus decoded text. A transformer exception is reported through
        /// DownloadFailure without a progress handler, and the result is null.
        /// </summary>
        private ResponseData GetTransformedData(DownloadTaskDescriptor taskDescriptor, byte[] byteArray, IProgress<DownloadProgress> progress, bool cachedDataAvailable, InputSource source)
        {
            ResponseData compatData = new ResponseData();
            compatData.DataByteArray = byteArray;

            if (taskDescriptor.DownloadRequest.DataTransformer != null && byteArray != null && byteArray.Length > 0)
            {
                ReportDownloadProgress(progress, DownloadStatusCode.TransformingData, "Transforming data");
                try
                {
                    string dataString = this.GetDataString(byteArray, taskDescriptor.UseExtendedEncoding);
                    // The transformer's object replaces compatData, so the raw bytes set above are
                    // not carried over on this path.
                    compatData = taskDescriptor.DownloadRequest.DataTransformer.TransformData(dataString);
                    compatData.DataString = dataString;
                }
                catch (Exception exception)
                {
                    DownloadFailure(taskDescriptor, PlatformExceptionCode.AppDataTranformFailed, 0, exception, cachedDataAvailable);
                    compatData = null;
                }
            }
            else
            {
                compatData.DataString = this.GetDataString(byteArray, taskDescriptor.UseExtendedEncoding);
            }

            return compatData;
        }

        /// <summary>
        /// Sends one progress report. A null handler means nothing is reported.
        /// </summary>
        internal static void ReportDownloadProgress(IProgress<DownloadProgress> progressHandler, DownloadStatusCode progressStatus, string progressMessage, ResponseData response = null)
        {
            progressHandler?.Report(new DownloadProgress
            {
                StatusCode = progressStatus,
                Message = progressMessage,
                CachedResponse = response
            });
        }

        /// <summary>
        /// Always reports an Error status and logs the code, URL and token. It throws only when no
        /// cached data is available and the task has FailWithException set. An inner
        /// PlatformHttpException is rethrown as is, and otherwise a new one is built from the code,
        /// URL and HTTP status. For example, a 500 with no cache and the flag set throws
        /// NetworkFailureBadHttpStatusCode with status 500.
        /// </summary>
        private static void DownloadFailure(
            DownloadTaskDescriptor taskDescriptor,
            PlatformExceptionCode exceptionCode,
            HttpStatusCode httpCode,
            Exception innerException,
            bool isCachedDataAvailable,
            IProgress<DownloadProgress> progressHandler = null)
        {
            ReportDownloadProgress(progressHandler, DownloadStatusCode.Error, string.Empty);
            Shared.Core.Infrastructure.Logging.Logger.Instance.LogMessage("Downloader", LoggingLevel.Error, "DownloadFailure: Code={0}, Url={1}, Token={2}",
                 exceptionCode, taskDescriptor.DownloadRequest?.Url, taskDescriptor.Token);

            if (!isCachedDataAvailable && taskDescriptor.FailWithException)
            {
                // Throw exception that it absolutely failed!!!
                var platformHttpException = innerException as PlatformHttpException;
                if (platformHttpException != null)
                {
                    throw platformHttpException;
                }

                throw new PlatformHttpException(exceptionCode, taskDescriptor.DownloadRequest.Url, httpCode, innerException);
            }
        }
    }
}
