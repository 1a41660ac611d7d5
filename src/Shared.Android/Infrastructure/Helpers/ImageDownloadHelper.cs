/*
 * Downloads an image once into app-private internal storage and returns the file's absolute path.
 * If a file with that name already exists, no download happens and its path is returned. Failures,
 * including cancellation through the token, are logged and yield an empty string.
 */
using Android.Content;
using Android.Widget;
using Java.IO;
using System;
using System.Threading;
using System.Threading.Tasks;

using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Downloaders;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Helpers
{
	public class ImageDownloadHelper
	{
		public static async Task<string> DownloadAndCacheImageAsync(Context context, string filename, string url, CancellationToken cancellationToken = default)
		{
			File pictureFile = context.GetFileStreamPath(filename);

			if (!pictureFile.Exists())
			{
				try
				{
					var downloader = Locator.Instance.Resolve<IUrlDownloader>();
					var responseData = await downloader.DownloadAsync(url, cancellationToken);

					// OpenFileOutput takes a bare name in the app files directory that
					// GetFileStreamPath points to, so the returned path matches the written file.
					using (var outputStream = context.OpenFileOutput(pictureFile.Name, FileCreationMode.Private))
					{
						outputStream.Write(responseData.DataByteArray, 0, responseData.DataByteArray.Length);
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogMessage(
						"Images",
						LoggingLevel.Error, ex,
						"Problem downloading and caching image.");

					return string.Empty;
				}
			}
			return pictureFile.AbsolutePath;
		}
	}
}
