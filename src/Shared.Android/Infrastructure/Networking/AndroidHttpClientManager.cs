/*
 * Builds the message handler that the shared HTTP client manager uses on Android, set to follow
 * redirects, decompress gzip responses and keep cookies.
 */
using System.Net.Http;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Networking;
using Xamarin.Android.Net;

namespace Shared.Android.Infrastructure.Networking
{
    public sealed class AndroidHttpClientManager : HttpClientManager
    {
        public AndroidHttpClientManager(IFeatureService featureService, IUserAgentInfo userAgentInfo) : base(featureService, userAgentInfo)
        {
        }

        public override HttpMessageHandler CreateHttpMessageHandler()
        {
            var handler = new AndroidClientHandler
            {
                AllowAutoRedirect = true,
                AutomaticDecompression = System.Net.DecompressionMethods.GZip,
                UseCookies = true
            };

            // Proxy settings are applied last, to the handler that is already configured, so each
            // handler this method returns goes through the same proxy step.
            SetProxyOnHandler(handler);

            return handler;
        }
    }
}
