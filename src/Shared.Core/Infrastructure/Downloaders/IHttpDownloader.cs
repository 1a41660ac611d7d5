using System;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    /// Provides an interface for an HTTP downloader
    /// </summary>
    public interface IHttpDownloader
    {
        /// <summary>
        /// progress has no default here, unlike in IUrlDownloader, so every caller must pass it.
        /// </summary>
        Task<HttpDownloadResponse> DownloadAsync(HttpDownloadRequest dataProviderRequest, IProgress<DownloadProgress> progress, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Checks if we are connected to the Internet
        /// </summary>
        /// <returns>Returns true if we are connected to the Internet</returns>
        bool IsConnected();
    }
}
