/*
 * Forwards log messages to the Android system log at the matching priority. Verbose, Information,
 * Warning, Error and Critical map to Log.Verbose, Info, Warn, Error and Wtf, and any other level
 * is dropped.
 */
using Android.Util;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Logging.Listeners;

#pragma warning disable 0168
#pragma warning disable 0219

namespace Shared.Android.Infrastructure.Logging.Listeners
{
	public sealed class AndroidDeviceLogListener : LogListenerBase
	{
		protected override void LogMessage(string source, LoggingLevel level, string message)
		{
			// Example: "{id}" is logged as "{{id}}".
			message = message.Replace("{", "{{").Replace("}", "}}");
			switch (level)
			{
				case LoggingLevel.Verbose:
					Log.Verbose(source, message);
					break;
				case LoggingLevel.Information:
					Log.Info(source, message);
					break;
				case LoggingLevel.Warning:
					Log.Warn(source, message);
					break;
				case LoggingLevel.Error:
					Log.Error(source, message);
					break;
				case LoggingLevel.Critical:
					Log.Wtf(source, message);
					break;
			}
		}
	}
}
