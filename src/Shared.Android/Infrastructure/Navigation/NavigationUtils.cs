/*
 * Turns navigation requests into Android intents or content changes. NavigateToActivity and
 * NavigateToFragment each handle only their own kind of target type and report through the return
 * value whether they did, so callers can try one after the other. The settings helpers start
 * system settings screens, and NavigateToUrl tries a view intent before falling back to the
 * registered INavigator.
 */
using Android.Content;
using System;

using Shared.Android.Infrastructure.Utilities;
using Shared.Android.Views;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.ViewModels;
using Activity = Android.App.Activity;

namespace Shared.Android.Infrastructure.Navigation
{
	public static class NavigationUtils
	{
		/// <summary>
		/// Navigates this the target navigation view type.
		/// </summary>
		/// <param name="currentActivity">
		/// Context can be initial Application context.
		/// </param>
		/// <param name="targetView"></param>
		/// <param name="transitionNavData"></param>
		public static bool NavigateToActivity(Activity currentActivity, Type targetView, TransitionNavData transitionNavData = null)
		{
			// Null input returns false so a caller moves on to its next strategy.
			if (currentActivity == null || targetView == null)
			{
				return false;
			}

			// True for Activity itself and any subclass.
			if (typeof(Activity).IsAssignableFrom(targetView))
			{
				Intent intent = new Intent(currentActivity, targetView);
				currentActivity.StartActivity(intent);

				// OverridePendingTransition applies to the activity just started, so it must
				// follow StartActivity. A resource id of 0 means no animation for that direction.
				if (transitionNavData != null)
				{
					currentActivity.OverridePendingTransition(
						transitionNavData.InTransitionResourceId,
						transitionNavData.OutTransitionResourceId);
				}

				return true;
			}

			return false;
		}

		public static BaseFragment NavigateToFragment(Activity currentActivity, Type targetView)
		{
			if (currentActivity == null || targetView == null)
			{
				return null;
			}

			if (typeof(BaseFragment).IsAssignableFrom(targetView))
			{
				// Only activities implementing ICanChangeContent can host fragment navigation. Any
				// other activity yields null.
				var changeFragment = currentActivity as ICanChangeContent;
				if (changeFragment != null)
				{
					return changeFragment.ChangeContent(targetView);
				}
			}

			return null;
		}

		public static void NavigateToAppSettings(Activity context)
		{
			var uri = global::Android.Net.Uri.Parse("package:" + context.PackageName);
			// The package URI selects this app's details page in system settings.
			var intent = new Intent("android.settings.APPLICATION_DETAILS_SETTINGS", uri);
			intent.AddFlags(ActivityFlags.NewTask);
			context.StartActivity(intent);
		}

		public static void NavigateToLocationSettings(Activity context)
		{
			var intent = new Intent("android.settings.LOCATION_SOURCE_SETTINGS");
			intent.AddFlags(ActivityFlags.NewTask);
			context.StartActivity(intent);
		}

		public static bool NavigateToUrl(Context context, Uri uri, bool openInBrowser = true)
		{
			if (uri == null)
			{
				return false;
			}
			// With openInBrowser false, the request goes straight to the navigator.
			if (openInBrowser)
			{
				try
				{
					var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.AbsoluteUri));
					// ResolveActivity returns null when no installed app can view the URL, and
					// control then falls through to the navigator.
					if (intent.ResolveActivity(context.PackageManager) != null)
					{
						context.StartActivity(intent);
						return true;
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.LogMessage(nameof(NavigationUtils), LoggingLevel.Error, ex);
				}
			}

			// Fallback - Use the Locator to find the PageNavigator and send the request to it.
			INavigator navigator = Locator.Instance.Resolve<INavigator>();
			// Reached when openInBrowser is false, no app can view the URL, or starting the intent
			// threw.
			return navigator.NavigateTo(uri);
		}
	}
}
