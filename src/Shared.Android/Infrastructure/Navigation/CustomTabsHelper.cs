using Android.Content;
using AndroidX.Browser.CustomTabs;

namespace Shared.Android.Infrastructure.Navigation
{
	/// <summary>
	/// Helps open pages in a Custom Tab: finds the browser package offering the Custom Tabs service (the default
	/// browser first), and keeps the app's process alive while the tab is in front.
	/// </summary>
	public static class CustomTabsHelper
	{
		private const string ExtraCustomTabsKeepAlive = "android.support.customtabs.extra.KEEP_ALIVE";

		private static string packageNameToUse;

		/// <summary>
		/// The package of the browser to open Custom Tabs in, or null when no browser offers them.
		/// </summary>
		public static string GetPackageNameToUse(Context context)
		{
			return packageNameToUse ?? (packageNameToUse = CustomTabsClient.GetPackageName(context, null));
		}

		/// <summary>
		/// Asks the browser to bind to <see cref="KeepAliveService"/> while the tab is shown.
		/// </summary>
		public static void AddKeepAliveExtra(Context context, Intent intent)
		{
			intent.PutExtra(ExtraCustomTabsKeepAlive, new Intent(context, typeof(KeepAliveService)));
		}
	}
}
