/*
 * Runs an action on the main thread only while the activity is alive. IsDestroyed is checked
 * before scheduling and again when the action runs, because the activity can be destroyed in
 * between. Post always queues the action, while RunOnUiThread runs it at once when called on the
 * UI thread.
 */
using Android.App;
using Android.OS;
using System;
using Java.Util;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class ActivityExtensions
	{
		public static void RunOnUiThreadIfNotDestroyed(this Activity activity, Action action)
		{
			if (activity != null &&
				action != null &&
				activity.IsDestroyed == false)
			{
				activity.RunOnUiThread(() =>
				{
					if (activity.IsDestroyed == false)
					{
						action();
					}
				});
			}
		}

		public static void PostOnUiThreadIfNotDestroyed(this Activity activity, Action action)
		{
			if (activity != null &&
				action != null &&
				activity.IsDestroyed == false)
			{
				using (var handler = new Handler(Looper.MainLooper))
				{
					handler.Post(() =>
					{
						if (activity.IsDestroyed == false)
						{
							action();
						}
					});
				}
			}
		}
	}
}
