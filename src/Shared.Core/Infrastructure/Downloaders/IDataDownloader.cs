using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    ///     The IDataDownloader class that exposes methods that need to be implemented by the IDataDownloader subclasses.
    ///     An IDataDownloader subclass (e.g. Xml) is responsible for issueing HTTP requests, reading them as a string, and passing it to the data transformer to process and
    ///     return.
    /// </summary>
    public interface IDataDownloader
    {
        /// <summary>
        /// dataTransformer receives the downloaded string and returns the ResponseData, as
        /// IDataTransform defines. Progress and cancellation are optional and default to none.
        /// </summary>
        Task<ResponseData>
            DownloadDataAsync(
                string dataSourceId,
                IDictionary<string,
                string> urlParameters,
                IDictionary<string, string> payloadParameters,
                IDataTransform dataTransformer,
                DownloadOptions dataDownloadOptions,
                CancellationToken cancellationToken = default(CancellationToken),
                System.IProgress<DownloadProgress> progress = null);
    }
}
