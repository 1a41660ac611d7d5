/*
 * Reports a fixed app name plus the package's version name and version code. Both version values
 * are read from the Android package manager on every property access.
 */
using Android.App;
using Android.Content.PM;
using Shared.Core.Infrastructure.Package;

namespace Shared.Android.Infrastructure.Package
{
    public sealed class AndroidPackageInfo : IPackageInfo
    {
        public string Name => "Everyday.Android";
        public string VersionNumber => GetVersionName();
        public string BuildVersionNumber => GetVersionCode();

        private string GetVersionName()
        {
            try
            {
                return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionName;
            }
            catch
            {
                // As with the version code below, a failed lookup returns an empty string instead
                // of throwing.
                return string.Empty;
            }
        }


        private string GetVersionCode()
        {
            try
            {
                var versionCode = Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, PackageInfoFlags.MetaData).VersionCode;
                // The integer version code becomes its decimal text, so 42 becomes "42".
                return versionCode.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
