/*
 * Minimal IWebProxy that routes every destination through one fixed proxy address and bypasses no
 * host. Credentials are whatever a caller sets on it.
 */
using System;
using System.Net;

namespace Shared.Core.Infrastructure.Networking
{
    public class WebProxy : IWebProxy
    {
        private Uri proxyUri;

        public WebProxy(Uri proxyUri)
        {
            this.proxyUri = proxyUri;
        }

        public ICredentials Credentials { get; set; }

        public Uri GetProxy(Uri destination)
        {
            return proxyUri;
        }

        public bool IsBypassed(Uri host)
        {
            return false;
        }
    }
}
