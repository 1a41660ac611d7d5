namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    /// Enum for formats of data source that are handled by the platform.
    /// </summary>
    public enum DataSourceFormat
    {
        /// <summary>
        /// GZip follows as 1, so None is the zero default.
        /// </summary>
        None = 0,
        GZip,
    }
}
