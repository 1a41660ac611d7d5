/*
 * Cancels a send that runs longer than the millisecond count in the request's Timeout property. It
 * links a timer-based token with the caller's token, so either one cancels the send. Without a
 * Timeout property the wait is unbounded.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Extensions;

namespace Shared.Core.Infrastructure.Networking
{
    public class TimeoutHttpMessageHandler : DelegatingHandler
    {
        public const string TimeoutPropertyName = "Timeout";

        public TimeoutHttpMessageHandler(HttpMessageHandler innerHandler)
        : base(innerHandler)
        {
            ArgumentValidator.ValidateNull(nameof(innerHandler), innerHandler);
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return Task.Run(() =>
            {
                // Example: Timeout = 30000 cancels this attempt 30 seconds after it starts, while
                // Timeout.Infinite never fires.
                var timeoutSource = new CancellationTokenSource(this.GetTimeout(request));
                var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutSource.Token);
                return SendAsyncImpl(request, linkedTokenSource.Token);
            }, cancellationToken);
        }


        private int GetTimeout(HttpRequestMessage request)
        {
            if (request.Properties.TryGetValueAs<int>(TimeoutPropertyName, out var timeout))
            {
                return timeout;
            }

            return Timeout.Infinite;
        }
        private Task<HttpResponseMessage> SendAsyncImpl(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return base.SendAsync(request, cancellationToken);
        }
    }
}
