// Stand-in for Xamarin.Android.Net.AndroidClientHandler (Mono.Android's handler over Java's HttpURLConnection):
// .NET's own HttpClientHandler does the work.
using System.Net.Http;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
    }
}
