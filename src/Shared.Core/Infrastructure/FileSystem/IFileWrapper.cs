using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.FileSystem
{
    /// <summary>
    /// Wrapper for a file instance that can be accessed across platforms.
    /// </summary>
    public interface IFileWrapper
    {
        /// <summary>
        /// Gets the name of the file including the file extension, excluding its path.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the path to the file, including its file name.
        /// </summary>
        /// <remarks>
        /// On this value is available for .Net apps or .Net devices for .Net Nano Framework apps.
        /// It might be null for other devices, use the private property instead, we could not figure out how to expose it here.
        /// Use the Name propery for serialization unless you know the device you use has inherently a stable path.
        /// </remarks>
        string Path { get; }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
        /// <returns>The task to be awaited until the operation is completed.</returns>
        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Writes a array to this file asynchronously (file is overwritten).
        /// </summary>
        /// <param name="bytes">The array to write.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task to be awaited until the operation is complete.</returns>
        Task WriteAsync(byte[] bytes, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Reads the UTF-8 encoded contents of this file asynchronously.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Task returning the UTF-8 encoded content of the file as a string, the task is to be awaited until the operation is complete.</returns>
        Task<string> ReadAsync(CancellationToken cancellationToken = default(CancellationToken));
    }
}
