namespace Shared.Core.Infrastructure.FileSystem
{
    // <summary>
    // Interface that helps with serialization and deserialization of data to files stored on the local file system.
    // </summary>
    public interface IFileSystemHelper
    {
        // <summary>
        // The folder for local non temporary storage for this app.
        // </summary>
        IFolderWrapper LocalFolder { get; }

        // <summary>
        // Folder for temporary app storage (not backed up in the cloud).
        // </summary>
        IFolderWrapper TemporaryFolder { get; }
    }
}
