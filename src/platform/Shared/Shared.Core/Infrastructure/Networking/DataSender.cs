/*
 * Fires GET beacons without waiting for replies. Each request passes through a retry handler, then
 * a timeout handler, then the platform handler from IHttpClientManager. Request properties tell
 * the retry handler to try three extra times and give each attempt 30 seconds. The HttpClient is
 * built on the first send, and Dispose releases it only if it was built.
 */
using System;
using System.Net.Http;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Core.Infrastructure.Networking
{
    public sealed class DataSender : IDataSender
    {
        private const int TimeoutInSeconds = 30;
        private const int NumberOfRetries = 3;

        private readonly Lazy<HttpClient> httpClient;

        bool disposed = false;

        public DataSender(IHttpClientManager httpClientManager)
        {
            // Retry is the outer handler, so every attempt passes through the timeout handler
            // again and gets its own fresh timeout.
            httpClient = new Lazy<HttpClient>(() => new HttpClient(new RetryHttpMessageHandler(new TimeoutHttpMessageHandler(httpClientManager.CreateHttpMessageHandler()))));
        }

        static HttpRequestMessage CreateHttpRequest(Uri uri)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            // 30 * 1000 = 30000 milliseconds, the unit TimeoutHttpMessageHandler hands to
            // CancellationTokenSource.
            request.Properties[TimeoutHttpMessageHandler.TimeoutPropertyName] = TimeoutInSeconds * 1000;
            request.Properties[RetryHttpMessageHandler.RetriesPropertyName] = NumberOfRetries;

            return request;
        }

        public void SendBeacon(Uri uri)
        {
            HttpRequestMessage httpRequest = CreateHttpRequest(uri);
            // The send is not awaited, and any fault is left to LogAndContinueOnFaulted, so the
            // caller returns at once.
            httpClient.Value.SendAsync(httpRequest).LogAndContinueOnFaulted();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                if (httpClient != null && httpClient.IsValueCreated)
                {
                    httpClient.Value?.Dispose();
                }

                disposed = true;
            }
        }
    }
}
