/*
 * Handles a protocol launch by opening ChromeActivity from Xamarin.Essentials' current activity.
 * The original URI is passed unchanged in the "InternalUri" extra, and the result is always true.
 */
using Shared.Android.Views;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Android.Content;
using Xamarin.Essentials;
using Java.Lang;

namespace Shared.Android.Infrastructure.Navigation.Dispatchers
{
	public class SettingsDispatcher : IProtocolDispatcher
	{
		public bool Dispatch(ProtocolParts parameters)
		{
			Intent intent = new Intent(Platform.CurrentActivity, Class.FromType(typeof(ChromeActivity)));
			intent.PutExtra("InternalUri", parameters.OriginalUri);
			Platform.CurrentActivity.StartActivity(intent);
			return true;
		}

	}
}
