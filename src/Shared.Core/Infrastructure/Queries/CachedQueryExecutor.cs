/*
 * Runs a query object against a data source and caches the resulting model in memory. The source
 * ID comes from the QueryAttribute on TQuery, and the query's properties become URL parameters.
 * The public ExecuteAsync builds the parameters and a cache key, then hands the work to
 * SingletonTasks under that key. The private overload does the rest: it clears cache entries for
 * cache-buster queries, serves from the memory cache unless bypassing, adds RapidAPI headers to
 * DownloadOptions once, and downloads through IDataDownloader. It then deserializes the result and
 * caches it with the download's expiry. DataSourceId, DownloadOptions, IsCachedResponse and
 * CachedResponseMode are instance state, so they reflect the most recent execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Downloaders;
using Shared.Core.Infrastructure.Json;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Queries
{
    public class CachedQueryExecutor<TQuery, TModel> : ICachedQueryExecutor<TQuery, TModel>
        where TModel : class
    {
        private readonly IDataDownloader dataDownloader;

        /// <summary>
        /// Resolves the downloader from the service locator.
        /// </summary>
        public CachedQueryExecutor()
            : this(Locator.Instance.Resolve<IDataDownloader>())
        {
        }

        /// <summary>
        /// One options object is reused across calls. Execution changes its BypassCache and adds
        /// headers to it, so those changes persist between queries.
        /// </summary>
        protected DownloadOptions DownloadOptions { get; } = new DownloadOptions
        {
            RetryCount = 0
        };

        public CachedQueryExecutor(IDataDownloader dataDownloader)
        {
            ArgumentValidator.ValidateNull(nameof(dataDownloader), dataDownloader);
            this.dataDownloader = dataDownloader;
        }

        /// <summary>
        /// Filled on the first ExecuteAsync through the overridable GetDataSourceId, then reused.
        /// </summary>
        private string DataSourceId { get; set; }

        private bool IsCachedResponse { get; set; }

        /// <summary>
        /// Memory when served from the memory cache, and Disk after any download, whatever the
        /// downloader reported.
        /// </summary>
        public CacheMode CachedResponseMode { get; private set; }

        public Task<TModel> ExecuteAsync(TQuery query, CancellationToken cancellationToken = default)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }
            
            DataSourceId = DataSourceId ?? GetDataSourceId();

            IDictionary<string, string> urlParameters = GetQueryParameters(query);
            // The key is the source ID plus the lowercased JSON of the parameters, e.g.
            // "TopicsEndpoint" followed by
            // {"replace":"false","market":"en-us","bypasscache":"false"}.
            string cacheKey = GetCacheKey(urlParameters);

            // The task is keyed by the cache key, so the data path runs through the private
            // overload below.
            return SingletonTasks.GetOrCreate(cacheKey, () => ExecuteAsync(query, urlParameters, cacheKey, cancellationToken));
        }

        private async Task<TModel> ExecuteAsync(TQuery query, IDictionary<string, string> urlParameters, string cacheKey, CancellationToken cancellationToken)
        {
            try
            {
                IsCachedResponse = false;

                CachedResponseMode = CacheMode.NotCached;

                // BypassCache is itself a query property, so it is part of the key. A bypassing
                // query therefore also removes the entry for the same parameters with BypassCache
                // "False"; otherwise later normal queries would keep getting the old model.
                if (query is ICacheBusterQuery cacheBusterQuery)
                {
                    if (cacheBusterQuery.BypassCache)
                    {
                        MemCacheObjectManager.TryRemove(cacheKey);

                        var normalParameters = new Dictionary<string, string>(urlParameters, StringComparer.OrdinalIgnoreCase);
                        normalParameters[nameof(ICacheBusterQuery.BypassCache)] = false.ToString();
                        MemCacheObjectManager.TryRemove(GetCacheKey(normalParameters));
                    }

                    // Only cache-buster queries set this. For other query types the flag keeps
                    // whatever value the shared options already hold.
                    DownloadOptions.BypassCache = cacheBusterQuery.BypassCache;
                }

                // Skipping the memory lookup when bypassing forces a download even if an entry
                // survived the removals above.
                if (!DownloadOptions.BypassCache &&
                    MemCacheObjectManager.TryGetCachedObject(cacheKey, out TModel cachedModel))
                {
                    Logger.Instance.LogMessage("Query", LoggingLevel.Verbose, "Found data model in Memory Cache for key '{0}'", cacheKey);

                    IsCachedResponse = true;

                    CachedResponseMode = CacheMode.Memory;

                    return cachedModel;
                }

                ResponseData responseData = null;

                // The headers are added only once per executor, because DownloadOptions outlives
                // each call. The values come from the Custom configuration.
                if (
                    !DownloadOptions.RequestHeaders.ContainsKey("x-rapidapi-host")
                    )
                {
                    var configurationManager = Locator.Instance.Resolve<IConfigurationManager>();

                    var rapidApiHost = configurationManager.Custom.GetString("RapidApiHost");
                    var rapidApiKey = configurationManager.Custom.GetString("RapidApiKey");

                    DownloadOptions.RequestHeaders.Add("x-rapidapi-host", rapidApiHost);
                    DownloadOptions.RequestHeaders.Add("x-rapidapi-key", rapidApiKey);
                }

                responseData = await dataDownloader
                    .DownloadDataAsync(
                        DataSourceId,
                        urlParameters,
                        urlParameters,
                        dataTransformer: null,
                        dataDownloadOptions: DownloadOptions,
                        cancellationToken: cancellationToken)
                    .ConfigureAwait(false);


                IsCachedResponse = responseData.IsCachedResponse;
                CachedResponseMode = CacheMode.Disk;

                // TransformResponse is virtual. A null result is returned to the caller but not
                // cached.
                TModel responseModel = TransformResponse(responseData.DataString);

                if (responseModel != null)
                {
                    if (responseModel is IDataModelWithMetaData model)
                    {
                        // Models that carry metadata get the same expiry the memory cache uses for
                        // them.
                        model.ExpiryTime = responseData.ExpiryTimeSpan;
                    }
                    MemCacheObjectManager.CacheObject(cacheKey, responseModel, responseData.ExpiryTimeSpan);
                }

                return responseModel;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogMessage("Query", LoggingLevel.Error, ex);
                throw;
            }
        }

        private string GetCacheKey(IDictionary<string, string> urlParameters)
        {
            // Lowercasing covers the whole JSON, so parameter values that differ only in letter
            // case share one cache entry.
            return DataSourceId + JsonNetSerializer.SerializeObject(urlParameters).ToLowerInvariant();
        }

        /// <summary>
        /// Deserializes the downloaded string with the project's Json.NET wrapper; subclasses can
        /// override this to parse differently.
        /// </summary>
        protected virtual TModel TransformResponse(string data)
        {
            return JsonNetSerializer.DeserializeObject<TModel>(data);
        }

        protected virtual string GetDataSourceId()
        {
            return GetDataSourceIdFromAttribue();
        }

        private static string GetDataSourceIdFromAttribue()
        {
            // Throws ArgumentException when the attribute is missing or its DataSourceId is null
            // or empty.
            var attr = typeof(TQuery).GetTypeInfo().GetCustomAttribute<QueryAttribute>();

            if (attr == null || string.IsNullOrEmpty(attr.DataSourceId))
            {
                throw new ArgumentException("Invalid query class. Each query must specify the Query attribute with a valid Data Source ID");
            }

            return attr.DataSourceId;
        }

        private static IDictionary<string, string> GetQueryParameters(TQuery query)
        {
            // Each property found by GetRuntimeProperties becomes a string entry, and null values
            // become empty strings. Lookups ignore case, so two property names differing only in
            // case would make ToDictionary throw.
            return typeof(TQuery).GetRuntimeProperties()
            .ToDictionary(
                propertyInfo => propertyInfo.Name,
                propertyInfo => (propertyInfo.GetValue(query) ?? string.Empty).ToString(),
                StringComparer.OrdinalIgnoreCase);
        }
    }
}
