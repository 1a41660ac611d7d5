using System;

namespace Shared.Core.Infrastructure.AppInfo
{
    /// <summary>
    ///     Information about the app that the platform fills in: its id and build stamp; the version is the app assembly's.
    /// </summary>
    public class AppInfoBase : IAppInfo
    {
        /// <summary>
        ///     Gets or sets the id of the app.
        /// </summary>
        public string AppId { get; set; }

        /// <summary>
        ///     Gets or sets the build stamp of the app; a local build has none.
        /// </summary>
        public string AppBuild { get; set; }

        /// <summary>
        ///     Gets the version of the app.
        /// </summary>
        public string AppVersion => GetType().Assembly.GetName().Version?.ToString(3);

        /// <summary>
        ///     Gets whether this is a local build, with no build stamp.
        /// </summary>
        public bool IsDevBuild => string.IsNullOrEmpty(AppBuild);

        /// <summary>
        ///     Gets whether this is a beta build: its build stamp says so.
        /// </summary>
        public bool IsBetaBuild => !IsDevBuild && AppBuild.IndexOf("beta", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        ///     Gets whether this is a store build.
        /// </summary>
        public bool IsStoreBuild => !IsDevBuild && !IsBetaBuild;
    }
}
