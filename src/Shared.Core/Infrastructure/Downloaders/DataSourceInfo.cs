/*
 * Carries the settings of one configured data source as read from the manifest, which the
 * downloader uses to build requests and choose cache behaviour.
 */
using System.Net.Http;
using Shared.Core.Infrastructure.Configuration.Manifest;

namespace Shared.Core.Infrastructure.Downloaders
{

    public class DataSourceInfo
    {
        /// <summary>
        /// This is a public field rather than a property, and the constructor starts it as an empty
        /// string rather than null.
        /// </summary>
        public string IgnorableErrorCodesForInstrumentation;

        public DataSourceInfo()
        {
           IgnorableErrorCodesForInstrumentation = string.Empty; 
        }

        /// <summary>
        /// The setters are internal, so only code in this assembly, such as DataSourceManager's
        /// loader, fills these values.
        /// </summary>
        public string UrlTemplate { get; internal set; }
         
        public string PayloadTemplate { get; internal set; }

        public HttpMethod Method { get; internal set; }

        public string DataServiceId { get; internal set; }

        public bool HonorServerExpiry { get; internal set; }

        public DataSourceFormat DataFormat { get; internal set; }

        public double DataSourceDefaultExpiry { get; internal set; }

        public bool DisableVersionParam { get; internal set; }

        public bool Enable { get; internal set; }

        public bool UseCookies { get; internal set; }
        public CacheControlType CacheControl { get; internal set; }
    }
}
