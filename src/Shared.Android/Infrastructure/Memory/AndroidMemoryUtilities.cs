using Android.Content;
using Android.OS;
using System;

using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Memory;
using Android.App;
using Shared.Android.Infrastructure.Utilities;
using Shared.Android;

namespace Shared.Android.Infrastructure.Memory
{
	/// <summary>
	/// Wrapper over the top of methods to be used for acquiring memory statistics.
	/// </summary>
	public class AndroidMemoryUtilities : MemoryUtilBase, IMemoryUtilities
	{
		/// <summary>
		/// A private constructor plus Lazy guarantees a single instance, created on first access to
		/// Instance.
		/// </summary>
		private AndroidMemoryUtilities() { }

		private static Lazy<AndroidMemoryUtilities> lazyMemUtils =
			new Lazy<AndroidMemoryUtilities>(() => new AndroidMemoryUtilities());

		public static AndroidMemoryUtilities Instance => lazyMemUtils.Value;

		/// <summary>
		/// Setups any listeners to start collecting data on memory.
		/// </summary>
		public void Initialize()
		{
			InitializeLogger(this);
		}

		/// <summary>
		/// Returns the java runtime
		/// </summary>
		/// <returns></returns>
		public Java.Lang.Runtime GetJavaRuntime()
		{
			return Java.Lang.Runtime.GetRuntime();
		}

		/// <summary>
		/// Returns a mem info object associated with the context.
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		public ActivityManager.MemoryInfo GetActivityMemory(Context context)
		{
			// MemoryInfo describes memory for the whole device, not just this process.
			var outInfo = new ActivityManager.MemoryInfo();
			var activityManager =
				ActivityManager.FromContext(context);
			activityManager.GetMemoryInfo(outInfo);
			return outInfo;
		}

		/// <summary>
		/// Get the current bytes free.
		/// </summary>
		/// <returns></returns>
		public long GetFreeMemory()
		{
			// Free bytes inside the currently allocated Java heap, not free device memory.
			return GetJavaRuntime().FreeMemory();
		}

		/// <summary>
		/// Populates the memory stats object and fills it with information about memory at the moment.
		/// </summary>
		/// <returns></returns>
		public MemoryStats GetAllMemoryStats()
		{
			// Figures cover only the Java heap reported by Runtime. For example, total 64 MB, free
			// 16 MB and max 256 MB give used 48 MB, HeapUsage 0.75 and Usage 0.1875.
			var memStats = AllocMemoryStat();
			var javaRuntime = GetJavaRuntime();

			memStats.FreeMemory = javaRuntime.FreeMemory();
			memStats.TotalMemory = javaRuntime.TotalMemory();
			memStats.MaxHeapSize = javaRuntime.MaxMemory();
			memStats.UsedMemory = memStats.TotalMemory - memStats.FreeMemory;
			memStats.HeapUsage = memStats.UsedMemory / (double)memStats.TotalMemory;
			memStats.Usage = memStats.UsedMemory / (double)memStats.MaxHeapSize;

			return memStats;
		}

		/// <summary>
		/// Not used for Android.
		/// </summary>
		public void StartLogger()
		{
			//No Additional Logger for Android
		}


		/// <summary>
		/// Not used for android.
		/// </summary>
		public void StopLogger()
		{
			//No Additional Logger for Android
		}
	}
}
