namespace Shared.Core.Infrastructure.AppInfo
{
    /// <summary>
    ///     Interface to expose information about the app: name, version, etc.
    /// </summary>
    public interface IAppInfo
    {
        string AppId { get; }

        string AppBuild { get; }

        string AppVersion { get; }

        /// <summary>
        /// These are three separate flags; nothing here forces exactly one of them to be true.
        /// </summary>
        bool IsDevBuild { get; }

        bool IsBetaBuild { get; }

        bool IsStoreBuild { get; }
    }
}
