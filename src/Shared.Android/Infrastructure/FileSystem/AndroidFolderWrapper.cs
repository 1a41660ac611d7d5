/*
 * Android folder wrapper over a PCLStorage folder. Child folders are created or opened and wrapped
 * in the same Android type, and free space comes from StatFs on the folder path.
 */
using Android.OS;
using PCLStorage;
using Shared.Core.Infrastructure.FileSystem;
using System.Threading.Tasks;

namespace Shared.Android.Infrastructure.FileSystem
{
	public class AndroidFolderWrapper : PCLStorageFolderWrapper
	{
		public AndroidFolderWrapper(IFolder folder) : base(folder)
		{
		}

		public override async Task<IFolderWrapper> CreateOrOpenFolderAsync(string name)
		{
			var folder = await Folder.CreateFolderAsync(name, CreationCollisionOption.OpenIfExists);

			if (folder == null)
			{
				return null;
			}
			return new AndroidFolderWrapper(folder);
		}

		public override Task<long> GetFreeSpaceBytesAsync()
		{
			StatFs stat = new StatFs(Folder.Path);
			// AvailableBytes counts bytes free and available to applications, not the raw free
			// blocks.
			long bytes = stat.AvailableBytes;
			return Task.FromResult(bytes);
		}
	}
}
