using System;
using System.Collections.Generic;
using System.Linq;
using Shared.Core.Infrastructure.Launch;

namespace Shared.Core.Infrastructure.Extensions
{
    /// <summary>
    /// Reads the parameters of a protocol link.
    /// </summary>
    public static class ProtocolPartsExtensions
    {
        /// <summary>
        /// Gets the parameter's value (ignoring the case of its name), or null.
        /// </summary>
        public static string GetParameter(this ProtocolParts protocol, string name)
        {
            return protocol?.Parameters?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        /// <summary>
        /// Gets whether the link has the parameter.
        /// </summary>
        public static bool HasParameter(this ProtocolParts protocol, string name)
        {
            return protocol?.Parameters?.Keys.Any(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) == true;
        }

        /// <summary>
        /// Gets the sub-arguments of a parameter value: the parameters named "value.argument", e.g. UseProxy.address=...
        /// </summary>
        public static Dictionary<string, string> GetParameterSubArguments(this ProtocolParts protocol, string value)
        {
            var prefix = value + ".";
            return protocol.Parameters
                .Where(p => p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                .ToDictionary(p => p.Key.Substring(prefix.Length), p => p.Value, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Gets whether the link asks for the cached data to be cleared (ClearCache=true).
        /// </summary>
        public static bool ShouldClearCache(this ProtocolParts protocol)
        {
            return bool.TryParse(protocol.GetParameter("ClearCache"), out var clearCache) && clearCache;
        }

        /// <summary>
        /// Gets whether the link has one of the schemes and a host.
        /// </summary>
        public static bool IsValid(this ProtocolParts protocol, string[] schemes)
        {
            return protocol != null
                && schemes.Contains(protocol.Scheme, StringComparer.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(protocol.Host);
        }
    }
}
