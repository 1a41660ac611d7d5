/*
 * Creates HTTP message handlers and HttpClient instances, which can be built over a supplied
 * handler that defaults to null.
 */
using System.Net.Http;

namespace Shared.Core.Infrastructure.Networking 
{
    public interface IHttpClientManager
    {
        HttpClient CreateHttpClient(HttpMessageHandler handler = null);
        HttpMessageHandler CreateHttpMessageHandler();
    }
}
