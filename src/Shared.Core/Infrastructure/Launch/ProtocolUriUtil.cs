using System;
using System.Collections.Generic;
using System.Net;

namespace Shared.Core.Infrastructure.Launch
{
    /// <summary>
    /// Type safe contents of a protocol URI with scheme, host, path and parameters
    /// </summary>
    public class ProtocolParts
    {
        /// <summary>
        /// All properties start empty rather than null, so a ProtocolParts built directly can be
        /// read without null checks. ParseCustomProtocolUri replaces every one of them.
        /// </summary>
        public ProtocolParts()
        {
            Scheme = string.Empty;
            Host = string.Empty;
            Path = string.Empty;
            Parameters = new Dictionary<string, string>(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase));
            OriginalUri = string.Empty;
        }

        public string Scheme { get; set; }

        public string Host { get; set; }

        public string Path { get; set; }

        public Dictionary<string, string> Parameters { get; set; }

        public string OriginalUri { get; set; }

        public override string ToString()
        {
            // Returns the raw input, before HTML decoding. It is null when ParseCustomProtocolUri
            // was given null.
            return OriginalUri;
        }
    }

    /// <summary>
    /// Protocol URIs come in from the Mobile client and are of the format
    /// 
    ///    scheme://host/path?parameters
    ///    
    /// Where:
    /// scheme is the protocol uri from our definition in the manifest
    /// host is made up from more information about the destination, e.g. settings
    /// path is made up from remaining information that we don't want to send as a query, e.g. privacy
    /// parameters are made up from query parameters, e.g. "push=true&version=0.53.0&market=en-US"
    /// </summary>
    public class ProtocolUriUtil
    {
        public const string DefaultController = "application";
        public const string DefaultCommand = "view";

        private const string SchemeName = "scheme";
        private const string ControllerIdName = "controllerId";
        private const string CommandIdName = "commandId";
        private const string ParametersName = "parameters";

        /// <summary>
        /// Never returns null. Input that is not an absolute URI, including null or whitespace, is
        /// treated as a bare query string under the default controller and command.
        /// </summary>
        public static ProtocolParts ParseCustomProtocolUri(string uriAsString)
        {
            ProtocolParts result;

            Uri uri;
            // HTML-decoding first turns entity-encoded separators such as "&amp;" into '&' before
            // the query is split.
            if (!string.IsNullOrWhiteSpace(uriAsString) && Uri.TryCreate(WebUtility.HtmlDecode(uriAsString), UriKind.Absolute, out uri))
            {
                // Uri.Query keeps its leading '?', so it is stripped here. With no query, null is
                // passed and an empty dictionary comes back.
                var parameters = ParseParameters((uri.Query != null && uri.Query.Length > 0 && uri.Query[0] == '?') ? uri.Query.Substring(1) : null);
                var path = (uri.AbsolutePath.Length > 0 && uri.AbsolutePath[0] == '/') ? uri.AbsolutePath.Substring(1) : null;
                result = new ProtocolParts()
                {
                    Scheme = uri.Scheme,
                    Host = string.IsNullOrWhiteSpace(uri.Host) ? DefaultController : uri.Host,
                    Path = string.IsNullOrWhiteSpace(path) ? DefaultCommand : path,
                    Parameters = parameters,
                    OriginalUri = uriAsString
                };
            }
            else
            {
                // For example, "push=true&market=en-US" with no scheme still yields two
                // parameters.
                var parameters = ParseParameters(uriAsString ?? string.Empty);
                result = new ProtocolParts()
                {
                    Scheme = string.Empty,
                    Host = DefaultController,
                    Path = DefaultCommand,
                    Parameters = parameters,
                    OriginalUri = uriAsString
                };
            }

            return result;
        }

        /// <summary>
        /// Parses parameters into a Dictionary of key/value pairs, with support for URL Decoding
        /// </summary>
        /// <param name="parameters">String of parameters, separated by '&'</param>
        /// <returns></returns>
        private static Dictionary<string, string> ParseParameters(string parameters)
        {
            // Keys compare case-insensitively, and a repeated key keeps its last value.
            Dictionary<string, string> queryParameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (!string.IsNullOrWhiteSpace(parameters))
            {
                // Doubled ampersands are collapsed so "a=1&&b=2" still yields two pairs.
                var rawParams = parameters.Replace("&&", "&").Split(new char[] { '&' });

                foreach (var rawParam in rawParams)
                {
                    // Splits on the first '=' only, so values may contain '='. Entries without '='
                    // or with an empty key are dropped, while "a=" is kept with an empty value.
                    var pair = rawParam.Split(new[] { '=' }, 2);
                    if ((pair.Length == 2) && (pair[0].Length > 0))
                    {
                        var key = WebUtility.UrlDecode(pair[0]);
                        var value = WebUtility.UrlDecode(pair[1]);
                        queryParameters[key] = value;
                    }
                }
            }

            return queryParameters;
        }
    }

}
