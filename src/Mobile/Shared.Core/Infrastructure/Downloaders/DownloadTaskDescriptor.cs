/*
 * Carries one download task's request, downloader, cache and flags into DownloadOperation. The
 * constructor stamps the creation time in UTC and a TaskId of 32 upper-case hex digits.
 * DownloadOperation may rewrite BypassCache and CacheControl, and it adds headers to
 * DownloadRequest while it runs.
 */
using System;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Configuration.Manifest;

namespace Shared.Core.Infrastructure.Downloaders
{
    internal class DownloadTaskDescriptor
    {
        private string token = string.Empty;

        public DownloadTaskDescriptor()
        {
            this.CreationTime = DateTimeOffset.UtcNow;
            this.TaskId = Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        public string TaskId { get; private set; }

        public HttpDownloadRequest DownloadRequest { get; set; }

        public DataSourceFormat DataFormat { get; set; }

        public DownloadPriority Priority { get; set; }

        public string GroupId { get; private set; }

        public string SubgroupId { get; private set; }

        public string Token
        {
            get
            {
                return this.token;
            }

            set
            {
                this.token = value;
            }
        }

        /// <summary>
        /// DownloadOperation clears this when the "IgnoreBypassCache" preference is stored.
        /// </summary>
        public bool BypassCache { get; set; }

        public IHttpDownloader Downloader { get; set; }

        public DateTimeOffset CreationTime { get; private set; }

        public DateTimeOffset LastRunTime { get; private set; }

        public bool IsRunning { get; set; }

        public ICache DataCache { get; set; }

        public bool FailWithException { get; set; }

        public bool UseExtendedEncoding { get; set; }

        public bool IsImage { get; set; }

        public bool HonorServerExpiryTime { get; set; }

        /// <summary>
        /// Seconds added to the current time when no server expiry applies. Null counts as zero, so
        /// the data expires at once.
        /// </summary>
        public double? DataSourceDefaultExpiry { get; set; }

        public CacheControlType CacheControl { get; set; }

        /// <summary>
        /// Records the current time converted to UTC.
        /// </summary>
        public void UpdateLastRunTime()
        {
            this.LastRunTime = DateTimeOffset.Now.ToUniversalTime();
        }
    }
}
