/*
 * Resends a request until a success or 304 response arrives, with a growing pause between
 * attempts. The number of tries is one plus the request's Retries property, so a request without
 * that property is sent once. Later attempts go out as copies, because an HttpRequestMessage
 * cannot be sent twice. The last response is returned whatever its status.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Extensions;

namespace Shared.Core.Infrastructure.Networking
{
    public class RetryHttpMessageHandler : DelegatingHandler
    {
        public const string RetriesPropertyName = "Retries";

        public RetryHttpMessageHandler(HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            ArgumentValidator.ValidateNull(nameof(innerHandler), innerHandler);
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.Run(
                async () =>
                {
                    HttpResponseMessage response = null;
                    try
                    {
                        // Example: Retries = 3 gives 4 tries. After failed tries the waits are 1,
                        // 2 and 3 seconds, and no wait follows the last try.
                        int numberOfTries = this.GetRetries(request) + 1;
                        for (int i = 0; i < numberOfTries; ++i)
                        {
                            response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);

                            // 304 Not Modified counts as done, since it is a complete answer to a
                            // conditional request.
                            if (response.IsSuccessStatusCode || response.StatusCode == System.Net.HttpStatusCode.NotModified)
                            {
                                break;
                            }
                            else if (i < numberOfTries - 1)
                            {
                                // The copy reuses the original Content object and carries over
                                // headers and properties, including Retries and Timeout.
                                request = this.CopyRequestMessage(request);
                                await Task.Delay((i + 1) * 1000);
                            }
                        }

                        return response;
                    }
                    catch (Exception)
                    {
                        // If a later attempt throws after an earlier one returned, the earlier
                        // response is handed back instead of the exception. With no response yet,
                        // the exception propagates.
                        if (response != null)
                        {
                            return response;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }, cancellationToken);
        }

        private HttpRequestMessage CopyRequestMessage(HttpRequestMessage request)
        {
            var clonedRequest = new HttpRequestMessage(request.Method, request.RequestUri);
            clonedRequest.Content = request.Content;
            foreach (var header in request.Headers)
            {
                clonedRequest.Headers.Add(header.Key, header.Value);
            }
            foreach (var prop in request.Properties)
            {
                clonedRequest.Properties[prop.Key] = prop.Value;
            }
            return clonedRequest;
        }

        private int GetRetries(HttpRequestMessage request)
        {
            // Without a Retries value the count is zero retries, meaning a single try.
            if (request.Properties.TryGetValueAs<int>(RetriesPropertyName, out var retries))
            {
                return retries;
            }

            return 0;
        }
    }
}
