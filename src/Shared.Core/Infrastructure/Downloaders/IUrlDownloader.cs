/*
 * Downloads a URI into ResponseData, with optional cancellation and progress reporting; one
 * overload also takes DownloadOptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Downloaders
{
    public interface IUrlDownloader
    {
        /// <summary>
        /// The overload without DownloadOptions; the token defaults to none and progress to null.
        /// </summary>
        Task<ResponseData> DownloadAsync(
            string uri,
            CancellationToken cancellationToken = default(CancellationToken),
            IProgress<DownloadProgress> progress = null);

        Task<ResponseData> DownloadAsync(
           string uri,
           DownloadOptions options,
           CancellationToken cancellationToken = default(CancellationToken),
           IProgress<DownloadProgress> progress = null);
    }
}
