/*
 * Builds content parameters straight from a parsed protocol link, reading its content type and
 * wrapped Url and keeping the link itself in Protocol.
 */
using System;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Models;

namespace Shared.Core.Infrastructure.Navigation
{
    public class ProtocolNavigationParameters : ContentNavigationParameters
    {
        public ProtocolNavigationParameters(ProtocolParts protocol)
        {
            Protocol = protocol;
            ContentType contentType;
            // Parsing ignores case, so contenttype=topic matches Topic. A missing or unknown value
            // leaves contentType at the enum's default.
            Enum.TryParse(protocol.GetParameter("ContentType"), true, out contentType);
            ContentType = contentType;
            Url = protocol.GetParameter(CollectionNavigationParameters.UrlKey);
        }

        public ProtocolParts Protocol { get; }
    }
}
