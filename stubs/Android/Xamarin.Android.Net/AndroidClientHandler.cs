// Stand-in for Xamarin.Android.Net.AndroidClientHandler (Mono.Android's handler over Java's HttpURLConnection):
// .NET's own HttpClientHandler does the work; the requests in flight are counted, for the device to wait on.
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        private static int inFlight;

        /// <summary>The requests sent and not yet answered, over every handler.</summary>
        public static int InFlight => Volatile.Read(ref inFlight);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Interlocked.Increment(ref inFlight);
            try
            {
                return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
            }
            finally
            {
                Interlocked.Decrement(ref inFlight);
            }
        }
    }
}
