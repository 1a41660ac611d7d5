/*
 * Protocol dispatcher that opens one fixed activity class. It ignores the parsed protocol parts,
 * builds the intent from the shared application context, starts it from the application's current
 * activity, and always reports success.
 */
using Android.Content;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;
using Java.Lang;

namespace Shared.Android.Infrastructure.Navigation.Dispatchers
{
	public class AndroidActivityDispatcher : IProtocolDispatcher
	{
		private readonly Class activityClass;

		public AndroidActivityDispatcher(Class activityClass)
		{
			this.activityClass = activityClass;
		}

		public bool Dispatch(ProtocolParts parameters)
		{
			var context = BaseApplicationContext.Context;
			var application = (BaseApplication)context.ApplicationContext;
			Intent intent = new Intent(context, activityClass);
			// Starting from the current activity avoids the NewTask flag an application context
			// would need. A null CurrentActivity throws here.
			application.CurrentActivity.StartActivity(intent);
			return true;
		}
	}
}
