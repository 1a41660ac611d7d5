/*
 * Holds the app's running and launching state in one shared instance and raises an event on each
 * change. Start sets both flags, OnLaunched clears the launching flag, and OnSuspended and
 * OnResumed switch the running flag off and on. Each flag is set before its event fires, so
 * handlers already see the new state.
 */
using System;

namespace Shared.Core.Infrastructure
{
	public sealed class ApplicationLifecycle : IApplicationLifecycle
	{
		public static readonly ApplicationLifecycle Instance = new ApplicationLifecycle();

		public event EventHandler Started;

		public event EventHandler Launched;

		public event EventHandler Suspended;

		public event EventHandler Resumed;

		public bool IsRunning { get; private set; }

		public bool IsLaunching { get; private set; }

		public void Start()
		{
			IsRunning = true;
            IsLaunching = true;
			Started?.Invoke(this, EventArgs.Empty);
        }

        public void OnLaunched()
        {
            IsLaunching = false;
            Launched?.Invoke(this, EventArgs.Empty);
        }

		public void OnSuspended()
		{
			IsRunning = false;
			Suspended?.Invoke(this, EventArgs.Empty);
		}

		public void OnResumed()
		{
			IsRunning = true;
			Resumed?.Invoke(this, EventArgs.Empty);
		}
	}
}
