/*
 * Builds HttpClients and handlers for the app. Handlers follow redirects, decompress gzip and keep
 * cookies. When the UseProxy feature is on with an address argument, handlers send every request
 * through that proxy. CreateHttpClient wraps a new or given handler in a client that names the
 * product and version in the User-Agent, X-Client and X-Client-AppVersion headers.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Networking
{
    public class HttpClientManager : IHttpClientManager
    {
        private const string UseProxyFeatureId = "UseProxy";
        private const string ProxyAddressArg = "address";

        private readonly IFeatureService featureService;
        private readonly IUserAgentInfo userAgentInfo;

        /// <summary>
        /// Holds the handler from the most recent CreateHttpClient call, and each call replaces it.
        /// </summary>
        private HttpMessageHandler httpMessageHandler;

        public HttpClientManager(IFeatureService featureService, IUserAgentInfo userAgentInfo)
        {
            this.featureService = featureService;
            this.userAgentInfo = userAgentInfo;
        }

        public virtual HttpClient CreateHttpClient(HttpMessageHandler handler = null)
        {
            // With no handler given, a fresh one with the proxy settings is built for each client.
            // A handler passed in is used as is, and no proxy is applied to it here.
            if (handler == null)
            {
                httpMessageHandler = CreateHttpMessageHandler();
            }
            else
            {
                httpMessageHandler = handler;
            }

            var httpClient = new HttpClient(httpMessageHandler);
            httpClient.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue(userAgentInfo.ProductName, userAgentInfo.ProductVersion));
            httpClient.DefaultRequestHeaders.Add("X-Client", userAgentInfo.ProductName);
            httpClient.DefaultRequestHeaders.Add("X-Client-AppVersion", userAgentInfo.ProductVersion);

            return httpClient;
        }

        public virtual HttpMessageHandler CreateHttpMessageHandler()
        {
            var handler = new HttpClientHandler()
            {
                AllowAutoRedirect = true,
                AutomaticDecompression = DecompressionMethods.GZip,
                UseCookies = true
            };

            SetProxyOnHandler(handler);

            return handler;
        }

        protected void SetProxyOnHandler(HttpClientHandler handler)
        {
            // A handler that already has a proxy is left alone, so a preset proxy takes precedence
            // over the feature flag.
            if (featureService.IsFeatureEnabled(UseProxyFeatureId, out var args) && handler.Proxy == null)
            {
                args.TryGetValue(ProxyAddressArg, out string proxyAddress);

                // A missing or empty address only logs an error, and the handler stays without a
                // proxy.
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    // A malformed address makes new Uri throw. The error is logged and the handler
                    // is returned without a proxy.
                    try
                    {
                        var proxy = new WebProxy(new Uri(proxyAddress));
                        handler.Proxy = proxy;

                        handler.UseProxy = true;
                    }
                    catch (System.Exception ex)
                    {
                        Logger.Instance.LogMessage(nameof(HttpClientManager), LoggingLevel.Error, ex, "Error creating WebProxy for address {0}", proxyAddress);
                    }
                }
                else
                {
                    Logger.Instance.LogMessage(nameof(HttpClientManager), LoggingLevel.Error, "No host address was given for the proxy.");
                }
            }
        }
    }
}
