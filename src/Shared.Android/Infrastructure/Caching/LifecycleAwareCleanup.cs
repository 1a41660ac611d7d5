/*
 * Ties cache flushing and the memory logger to the application's resume and suspend events. The
 * constructor subscribes to ApplicationLifecycle, whose Resumed and Suspended events call OnResume
 * and OnPause. Those methods look up the cache manager through the Locator on every call and start
 * or stop its cache flush, then start or stop the memory logger. OnDestroy removes both handlers
 * and clears the static Instance, so it belongs last in an object's life.
 */
using System;

using Shared.Android.Infrastructure.Memory;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Caching
{
	public class LifecycleAwareCleanup
	{
		/// <summary>
		/// Cleared by OnDestroy; nothing in this class assigns it.
		/// </summary>
		public static LifecycleAwareCleanup Instance;

		Lazy<ICacheManager> cacheManager;

		public LifecycleAwareCleanup()
		{
			cacheManager = Locator.Instance.CreateLazy<ICacheManager>();

			// The lifecycle singleton keeps a reference to this object through these handlers
			// until OnDestroy removes them.
			ApplicationLifecycle.Instance.Resumed += Instance_Resumed;
			ApplicationLifecycle.Instance.Suspended += Instance_Suspended;
		}

		private void Instance_Resumed(object sender, EventArgs e)
		{
			OnResume();
		}

		private void Instance_Suspended(object sender, EventArgs e)
		{
			OnPause();
		}


		public void OnResume()
		{
			try
			{
				// SafeFetch yields null when no ICacheManager is registered, and the ?. chain then
				// skips the flush. Any exception is logged here instead of reaching the lifecycle
				// event.
				this.SafeFetch<ICacheManager>()?.
						GetCache()?.
						StartCacheFlush();

				// StartLogger and StopLogger have empty bodies on Android, so only the cache flush
				// has an effect.
				AndroidMemoryUtilities.Instance?.StartLogger();
			}
			catch (Exception ex)
			{
				Logger.Instance.LogMessage(nameof(LifecycleAwareCleanup), LoggingLevel.Error, ex);
			}
		}

		public void OnPause()
		{
			try
			{
				this.SafeFetch<ICacheManager>()?.
						GetCache()?.
						StopCacheFlush();

				AndroidMemoryUtilities.Instance?.StopLogger();
			}
			catch (Exception ex)
			{
				Logger.Instance.LogMessage(nameof(LifecycleAwareCleanup), LoggingLevel.Error, ex);
			}
		}

		public void OnDestroy()
		{
			cacheManager = null;
			ApplicationLifecycle.Instance.Resumed -= Instance_Resumed;
			ApplicationLifecycle.Instance.Suspended -= Instance_Suspended;
			// Handlers are removed before Instance is cleared, so no event reaches this object
			// afterwards.
			Instance = null;
		}

		private T SafeFetch<T>() where T : class
		{
			// TryResolve turns a missing registration into null rather than an exception, which
			// the callers' ?. chains depend on.
			if (Locator.Instance.TryResolve<T>(out var instance))
			{
				return instance;
			}
			return null;
		}
	}
}
