/*
 * Checks, through the compat permission check, whether the app holds its package-scoped
 * C2D_MESSAGE permission, named as the package name plus ".permission.C2D_MESSAGE".
 */
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Content;

namespace Shared.Android.Infrastructure.Utilities
{
    public static class PermissionUtils
    {
        public static bool HasNotificationPermissions(Context context)
        {
            return HasPermission(context, context.PackageName + ".permission.C2D_MESSAGE");
        }

        private static bool HasPermission(Context context, string permissionString)
        {
            return ContextCompat.CheckSelfPermission(context, permissionString) == Permission.Granted;
        }
    }
}
