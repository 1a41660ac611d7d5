// Stand-in for the PCLStorage package (not served here): its folder and file abstractions over System.IO,
// rooted at the app's data folder.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// Only two options are declared; PCLStorage also has GenerateUniqueName and FailIfExists.
    /// </summary>
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFile
    {
        string Name { get; }

        string Path { get; }

        Task DeleteAsync(CancellationToken cancellationToken = default);

        Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default);
    }

    public interface IFolder
    {
        string Name { get; }

        string Path { get; }

        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);

        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);

        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);

        Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default);

        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);

        Task DeleteAsync(CancellationToken cancellationToken = default);
    }

    public sealed class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        /// <summary>The app's data folder.</summary>
        public IFolder LocalStorage => new LocalFolder(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
    }

    /// <summary>
    /// The methods of LocalFile and LocalFolder ignore their cancellation tokens, so a cancelled
    /// token never stops an operation.
    /// </summary>
    internal sealed class LocalFile : IFile
    {
        public LocalFile(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path);

        public string Path { get; }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            File.Delete(Path);
            return Task.CompletedTask;
        }

        public Task<Stream> OpenAsync(FileAccess fileAccess, CancellationToken cancellationToken = default)
        {
            Stream stream = fileAccess == FileAccess.Read
                ? File.OpenRead(Path)
                : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            return Task.FromResult(stream);
        }
    }

    internal sealed class LocalFolder : IFolder
    {
        public LocalFolder(string path)
        {
            Path = path;
        }

        public string Name => System.IO.Path.GetFileName(Path.TrimEnd('/'));

        public string Path { get; }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            Directory.CreateDirectory(Path);
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option != CreationCollisionOption.OpenIfExists || !File.Exists(path))
            {
                File.WriteAllBytes(path, new byte[0]);
            }

            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (Directory.Exists(path) && option == CreationCollisionOption.ReplaceExisting)
            {
                Directory.Delete(path, true);
            }

            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, name);
            // The method is not async, so the exception is thrown by the call itself rather than
            // stored in the returned task; awaiting at the call site makes both look alike.
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File not found: " + path);
            }

            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default)
        {
            IList<IFile> files = Directory.Exists(Path)
                ? Directory.GetFiles(Path).Select(f => (IFile)new LocalFile(f)).ToList()
                : new List<IFile>();
            return Task.FromResult(files);
        }

        public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
        {
            var path = System.IO.Path.Combine(Path, name);
            var result = File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists
                : ExistenceCheckResult.NotFound;
            return Task.FromResult(result);
        }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            if (Directory.Exists(Path))
            {
                Directory.Delete(Path, true);
            }

            return Task.CompletedTask;
        }
    }
}
