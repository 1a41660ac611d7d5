namespace Shared.Core.Infrastructure.FileSystem
{
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using PCLStorage;

    /// <summary>
    /// This is a base wrapper over the PCLStorage IFolder class.
    /// It allows us to abstract classes, which deal with local storage.
    /// </summary>
    public abstract class PCLStorageFolderWrapper : IFolderWrapper
    {
        public PCLStorageFolderWrapper(IFolder folder)
        {
            // Checked once here so the members below can use the folder without null checks.
            ArgumentValidator.ValidateNull(nameof(folder), folder);

            this.Folder = folder;
        }

        public string Name => this.Folder.Name;

        public string Path => this.Folder.Path;

        protected IFolder Folder { get; private set; }

        // Creates a new file with the specified name. If there is already a file with the specified name it is overwritten.
        public async Task<IFileWrapper> CreateOrOverwriteFileAsync(string name)
        {
            // ReplaceExisting overwrites an existing file of that name instead of failing. A null
            // result from the store is passed on as null.
            IFile file = await this.Folder.CreateFileAsync(name, CreationCollisionOption.ReplaceExisting);
            return file == null ? null : new PCLStorageFileWrapper(file);
        }

        /// <summary>
        /// Erases the folder.
        /// </summary>
        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            return this.Folder.DeleteAsync(cancellationToken);
        }

        // Deletes the specified file if present.
        public async Task DeleteFileAsync(string name, CancellationToken cancellationToken = default)
        {
            System.Collections.Generic.IList<IFile> files = await this.Folder.GetFilesAsync(cancellationToken);
            foreach (IFile file in files)
            {
                // Name comparison ignores case and every match is deleted. When nothing matches,
                // nothing happens and no error is raised.
                if (file.Name.Equals(name, System.StringComparison.OrdinalIgnoreCase))
                {
                    await file.DeleteAsync(cancellationToken);
                }
            }
        }

        // Deletes all files in the folder.
        public async Task DeleteFilesAsync(CancellationToken cancellationToken = default)
        {
            // Deletions run concurrently. If any fails, WhenAll faults only after all have
            // finished, so other files may already be gone. An empty folder completes at once.
            await Task.WhenAll((await this.Folder.GetFilesAsync(cancellationToken)).Select((file) => file.DeleteAsync(cancellationToken)));
        }

        // Gets the specified file if it exists. If not, returns null.
        public async Task<IFileWrapper> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            // The existence check comes first, so a missing name, or a name that belongs to a
            // subfolder, yields null.
            if (await this.Folder.CheckExistsAsync(name, cancellationToken) != ExistenceCheckResult.FileExists)
            {
                return null;
            }

            IFile file = await this.Folder.GetFileAsync(name, cancellationToken);
            return file == null ? null : new PCLStorageFileWrapper(file);
        }

        // Returns the amount of free space (in bytes).
        public abstract Task<long> GetFreeSpaceBytesAsync();

        // Creates a new folder. If the folder already exists, we will just open it instead of creating it. 
        public abstract Task<IFolderWrapper> CreateOrOpenFolderAsync(string name);
    }
}
