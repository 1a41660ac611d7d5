namespace Shared.Core.Infrastructure.Configuration.PlatformSpecific
{
    /// <summary>
    /// Handle platform specific differences
    /// </summary>
    public interface IPlatformSpecificConfig
    {
        /// <summary>
        /// Names the running platform so shared code can branch on it.
        /// </summary>
        string PlatformName { get; }
    }
}
