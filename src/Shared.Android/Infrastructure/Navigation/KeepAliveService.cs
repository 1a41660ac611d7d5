using Android.App;
using Android.Content;
using Android.OS;

namespace Shared.Android.Infrastructure.Navigation
{
	/// <summary>
	/// The service a Custom Tabs browser binds to, so that the app's process stays alive while a tab is in front.
	/// </summary>
	[Service(Exported = true)]
	public class KeepAliveService : Service
	{
		private static readonly Binder KeepAliveBinder = new Binder();

		public override IBinder OnBind(Intent intent)
		{
			return KeepAliveBinder;
		}
	}
}
