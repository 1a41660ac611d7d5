using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Images
{
    /// <summary>
    /// Interface for the image downloader class that can be implemented by image downloaders across platforms.
    /// </summary>
    public interface IImageDownloader
    {
        /// <summary>
        /// Fetches the image asynchronously.
        /// </summary>
        /// <param name="imageUrl">The url of the image to be fetched.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task returning fetched image location a URI, a Task to be awaited until the operation is completed.</returns>
        Task<System.Uri> FetchImageAsync(string imageUrl, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Determines whether image is cached.
        /// </summary>
        /// <param name="source">The URI hosting the image.</param>
        /// <returns>
        ///   <c>true</c> if image is cached; otherwise, <c>false</c>.
        /// </returns>
        bool IsCached(string source);
    }
}
