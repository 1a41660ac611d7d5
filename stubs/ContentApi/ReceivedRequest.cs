// Stand-in for the app's content web API: the real API named in the app's configuration cannot be had here.
// One request as the stand-in received it.

namespace ContentApi
{
    /// <summary>
    /// A request received by <see cref="ContentApiServer"/>: its HTTP method and its path with the query, as sent.
    /// </summary>
    public sealed class ReceivedRequest
    {
        public ReceivedRequest(string method, string pathAndQuery)
        {
            this.Method = method;
            this.PathAndQuery = pathAndQuery;
        }

        public string Method { get; }

        public string PathAndQuery { get; }

        public override string ToString()
        {
            return this.Method + " " + this.PathAndQuery;
        }
    }
}
