/*
 * Gives the networking layer the product name and version for the user agent. The name is fixed
 * when the object is constructed, while the version is read from the installed package on every
 * access.
 */
using Android.App;
using Android.Content.PM;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Networking;

namespace Shared.Android.Infrastructure.Networking
{
    public sealed class AndroidUserAgentInfo : IUserAgentInfo
    {
        public AndroidUserAgentInfo(string productName)
        {
            this.ProductName = productName;
        }

        public string ProductName { get; }
        public string ProductVersion => GetVersionName();

        private string GetVersionName()
        {
            try
            {
                return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName;
            }
            catch
            {
                // Any failure while reading the package info yields an empty version string
                // instead of an exception.
                return string.Empty;
            }
        }
    }
}
