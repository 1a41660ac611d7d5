/*
 * Reads the app build and the app identifier from the application's manifest meta-data into the
 * base-class properties when the object is created.
 */
using Android.Content;
using Android.Content.PM;
using Shared.Core.Infrastructure.AppInfo;

namespace Shared.Android.Infrastructure.AppInfo
{
    public class AndroidAppInfo : AppInfoBase
    {
        public AndroidAppInfo(Context appContext)
        {
            // PackageInfoFlags.MetaData is needed so that the returned ApplicationInfo has its
            // MetaData bundle filled in.
            var applicationInfo = appContext.PackageManager?.GetApplicationInfo(appContext.PackageName, PackageInfoFlags.MetaData);
            var metaData = applicationInfo.MetaData;
            AppBuild = metaData.GetString("net.hockeyapp.android.appBuild");
            AppId = metaData.GetString("net.hockeyapp.android.appIdentifier");
        }
    }
}
