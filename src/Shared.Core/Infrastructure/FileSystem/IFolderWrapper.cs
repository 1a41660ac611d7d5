using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.FileSystem
{
    /// <summary>
    /// Wrapper for a folder instance from a cross platform perspective.
    /// </summary>
    public interface IFolderWrapper
    {
        /// <summary>
        /// Gets the name of the folder, excluding its path.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the path to the folder, including its name.
        /// Use the Name propery for serialization unless you know the device you use has inherently a stable path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        string Path { get; }

        /// <summary>
        /// Deletes the folder.
        /// </summary>
        /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
        /// <returns>The task to be awaited until the operation is completed.</returns>
        Task DeleteAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Deletes a file in this folder.
        /// </summary>
        /// <param name="name">The file name including its extension.</param>
        /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
        /// <returns>The task to be awaited until the operation is completed.</returns>
        Task DeleteFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Deletes all files in this folder.
        /// </summary>
        /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
        /// <returns>The task to be awaited until the operation is completed.</returns>
        Task DeleteFilesAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Creates a sub folder within this folder or opens an existing one.
        /// </summary>
        /// <param name="name">The folder's name.</param>
        /// <returns>The task returning wrapper for the folder, the task is to be awaited until the operation is complete.</returns>
        Task<IFolderWrapper> CreateOrOpenFolderAsync(string name);

        /// <summary>
        /// Creates or overwrites a file in this folder.
        /// </summary>
        /// <param name="name">The file name including its extension.</param>
        /// <returns>The task returning wrapper for the file, the task is to be awaited until the operation is complete.</returns>
        Task<IFileWrapper> CreateOrOverwriteFileAsync(string name);

        /// <summary>
        /// Gets a file in this folder if it exists.
        /// </summary>
        /// <param name="name">The file name including its extension.</param>
        /// <param name="cancellationToken">The token to monitor for cancellation requests.</param>
        /// <returns>The task returning wrapper for the file, the task is to be awaited until the operation is complete.</returns>
        Task<IFileWrapper> GetFileAsync(string name, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the free space in bytes available on the disk drive hosting this folder.
        /// </summary>
        /// <returns>Task returning the free space avalable in {number of bytes} or Int64.MinValue if monitoring free space is not supported on the platform..</returns>
        Task<long> GetFreeSpaceBytesAsync();
    }
}
