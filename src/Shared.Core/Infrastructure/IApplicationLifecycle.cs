using System;

namespace Shared.Core.Infrastructure
{
    /// <summary>
    /// Partially inspired by the awesome mvx Lifecycle interface <see href="https://github.com/slodge/MvvmCross/blob/develop/source/MvvmCross/ViewModels/IMvxLifetime.cs"/>
    /// Provides platform abstraction for app lifecycle events
    /// </summary>
    public interface IApplicationLifecycle
    {
        /// <summary>
        /// Returns true if the app is running
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Raised when the app is started
        /// </summary>
        event EventHandler Started;

        /// <summary>
        /// Raised when the app is launched
        /// </summary>
        event EventHandler Launched;

        /// <summary>
        /// Raised when the app incurs a suspend event
        /// </summary>
        event EventHandler Suspended;

        /// <summary>
        /// Raised when the app incurs a resume event
        /// </summary>
        event EventHandler Resumed;
    }
}
