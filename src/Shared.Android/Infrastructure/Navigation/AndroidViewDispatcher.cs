/*
 * Implements view model navigation and a few system launches. ShowViewModel tries three steps in
 * order: the current activity's own INavigationHandler, then starting the registered view type as
 * an activity with a transition looked up by target and current activity type, then swapping in a
 * fragment whose view model is initialized with the data store. OpenInExternalBrowser prefers a
 * Custom Tab and falls back to a view intent. ShowNotificationSettings builds the settings intent
 * for the running Android version.
 */
using Android.Content;
using Android.OS;
using AndroidX.Browser.CustomTabs;
using System;
using Activity = Android.App.Activity;

using Shared.Android.Views;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.DataStore;
using Android.App;
using Android.Views;

namespace Shared.Android.Infrastructure.Navigation
{
	public sealed class AndroidViewDispatcher : IViewDispatcher
	{
		private readonly NavigationRegistry navRegistry;
		private readonly TransitionRegistry transitionRegistry;
		/// <summary>
		/// Supplies CurrentActivity for every navigation and serves as the launch context when no
		/// Context is passed in.
		/// </summary>
		private readonly BaseApplication applicationContext;
		private readonly IDataStore dataStore;

		public AndroidViewDispatcher(
			NavigationRegistry navRegistry,
			TransitionRegistry transitionRegistry,
			BaseApplication applicationContext,
			IDataStore dataStore)
		{
			this.navRegistry = navRegistry;
			this.transitionRegistry = transitionRegistry;
			this.applicationContext = applicationContext;
			this.dataStore = dataStore;
		}

		public bool ShowViewModel(Type viewModelType, object parameters = null, bool animated = true)
		{
			//Try letting the current activity try to navigate
			if (applicationContext.CurrentActivity == null)
			{
				Logger.Instance.LogMessage(
					nameof(AndroidViewDispatcher),
					LoggingLevel.Error,
					$"Current Activity is null while trying to show view model");
				return false;
			}

			var navHandler = applicationContext.CurrentActivity as INavigationHandler;
			// Comparing with true makes both a missing handler and a false result fall through to
			// the registry steps.
			bool didHandleNavigation = navHandler?.HandleNavigation(viewModelType, parameters) == true;
			if (didHandleNavigation)
			{
				return true;
			}

			var targetView = navRegistry.ResolveViewType(viewModelType);
			var activity = applicationContext.CurrentActivity;

			//Start with dynamic Android based naviagation
			var transition = transitionRegistry.GetTransition(targetView, activity.GetType());
			// Succeeds only when the target type is an Activity. Otherwise the fragment step is
			// tried.
			bool androidResult = NavigationUtils.NavigateToActivity(activity, targetView, transition);
			if (androidResult)
			{
				return true;
			}

			// Returns null unless the activity implements ICanChangeContent and the target derives
			// from BaseFragment.
			BaseFragment fragmentTransitioned = NavigationUtils.NavigateToFragment(
				applicationContext.CurrentActivity,
				targetView);

			// This maybe should be handled by the fragment itself
			fragmentTransitioned?.ViewModel?.Init(dataStore);

			return fragmentTransitioned != null;
		}

		public bool OpenInExternalBrowser(Uri uri, object sourceObject = null)
		{
			// A Context passed as sourceObject launches the browser. Any other object, or null,
			// falls back to the application context.
			Context source = sourceObject as Context ?? applicationContext;
			// When no Custom Tabs connection can be made, the URL goes to NavigateToUrl instead.
			if (CustomTabsClient.ConnectAndInitialize(source, CustomTabsHelper.GetPackageNameToUse(source)))
			{
				var customTabsIntent = new CustomTabsIntent.Builder()
					.AddDefaultShareMenuItem()
					.SetShowTitle(false)
					.Build();

				CustomTabsHelper.AddKeepAliveExtra(source, customTabsIntent.Intent);
				// NewTask is required when the source is the application context, which cannot
				// otherwise start an activity. ClearTask clears that task first.
				customTabsIntent.Intent.AddFlags(
					ActivityFlags.ClearTask |
					ActivityFlags.NewTask);
				customTabsIntent.Intent.SetPackage(CustomTabsHelper.GetPackageNameToUse(source));
				customTabsIntent.LaunchUrl(
					source,
					global::Android.Net.Uri.Parse(uri.AbsoluteUri));
			}
			else
			{
				NavigationUtils.NavigateToUrl(source, uri);
			}

			// True is returned on both paths. The fallback's result is not passed on.
			return true;
		}

		public bool ShowNotificationSettings()
		{
			Intent intent = new Intent();
			// NewTask is needed because the intent starts from the application context.
			intent.SetFlags(ActivityFlags.NewTask);
			// Android 8.0 and later use the documented package extra. Lollipop through 7.1 use the
			// "app_package" and "app_uid" extras with the same action. Older versions open the app
			// details page instead.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
			{
				intent.SetAction(global::Android.Provider.Settings.ActionAppNotificationSettings);
				intent.PutExtra(global::Android.Provider.Settings.ExtraAppPackage, applicationContext.PackageName);
			}
			else if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
			{
				intent.SetAction(global::Android.Provider.Settings.ActionAppNotificationSettings);
				intent.PutExtra("app_package", applicationContext.PackageName);
				intent.PutExtra("app_uid", applicationContext.ApplicationInfo.Uid);
			}
			else
			{
				intent.SetAction(global::Android.Provider.Settings.ActionApplicationDetailsSettings);
				intent.AddCategory(Intent.CategoryDefault);
				intent.SetData(global::Android.Net.Uri.Parse("package:" + applicationContext.PackageName));
			}
			applicationContext.StartActivity(intent);

			return true;
		}
	}
}
