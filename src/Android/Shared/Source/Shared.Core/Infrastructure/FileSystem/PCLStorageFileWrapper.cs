/*
 * Adapts a PCLStorage file to IFileWrapper. It forwards the name, path and deletion to the wrapped
 * file, and adds whole-file byte writes and UTF-8 text reads.
 */
namespace Shared.Core.Infrastructure.FileSystem
{
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;

    using PCLStorage;

    public sealed class PCLStorageFileWrapper : IFileWrapper
    {
        private readonly IFile file;

        public PCLStorageFileWrapper(IFile file)
        {
            ArgumentValidator.ValidateNull(nameof(file), file);

            this.file = file;
        }

        public string Name => this.file.Name;

        public string Path => this.file.Path;

        // Erases the file.
        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            return this.file.DeleteAsync(cancellationToken);
        }

        // Writes data to the file.
        public async Task WriteAsync(byte[] bytes, CancellationToken cancellationToken = default)
        {
            using (Stream stream = await this.file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite, cancellationToken))
            {
                // Truncating first makes the write replace all content. Without it, writing fewer
                // bytes than before would leave the old tail in the file.
                stream.SetLength(0);
                // The cancellation token only applies to opening the file, since the write call is
                // not given it.
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
        }

        // Reads data from the file.
        public async Task<string> ReadAsync(CancellationToken cancellationToken = default)
        {
            using (Stream stream = await this.file.OpenAsync(PCLStorage.FileAccess.Read, cancellationToken))
            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                // Reads all remaining content as one string, and the token cannot cancel this
                // read.
                return await reader.ReadToEndAsync();
            }
        }
    }
}
