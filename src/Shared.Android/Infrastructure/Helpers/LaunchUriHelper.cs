using System;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Async;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Navigation;

namespace Shared.Android.Infrastructure.Helpers
{
	public sealed class LaunchUriHelper
	{
		/// <summary>
		/// Returns true whenever AppUrlHandler accepts the uri, whether or not an ILaunchHandler is
		/// registered. The handler runs synchronously and blocks the caller until it finishes.
		/// </summary>
		public static bool ParseProtocolParts(string uri, out ProtocolParts protocolParts)
		{
			protocolParts = null;

			Logger.Instance.LogMessage(
				nameof(LaunchUriHelper),
				LoggingLevel.Information,
				"Parse launch uri: '{0}'", uri);

			if (AppUrlHandler.CanHandleUrlAsProtocol(uri, out var launchProtocol))
			{
				protocolParts = launchProtocol;

				if (Locator.Instance.TryResolve<ILaunchHandler>(out var launchHandler))
				{
					// Handle the launch protocol but await on the result to occur
					// since this will be processed before anything else processes.
					AsyncHelpers.RunSync(() => launchHandler.HandleLaunchParametersAsync(launchProtocol));
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Processes the a uri as a deep link event.
		/// </summary>
		/// <param name="uri"></param>
		/// <returns></returns>
		public static bool ProcessDeepLink(string uri)
		{
			// The launch handler has already run inside ParseProtocolParts by this point.
			// Navigation happens only if an INavigator is registered; otherwise the method returns
			// false.
			if (ParseProtocolParts(uri, out var parts))
			{
				if (Locator.Instance.TryResolve<INavigator>(out var nav))
				{
					return nav.NavigateTo(parts);
				}
			}
			return false;
		}
	}
}
