namespace Shared.Core.Infrastructure.Downloaders
{
    /// <summary>
    /// Follows the Try pattern: an unknown ID gives false and leaves info unset rather than
    /// throwing.
    /// </summary>
    public interface IDataSourceManager
    {
        /// <summary>
        /// Attempts to the get the information for known data source.
        /// </summary>
        /// <param name="dataSourceId">The data source identifier.</param>
        /// <param name="info">The data source information for the given Id..</param>
        /// <returns></returns>
        bool TryGetDataSourceInfo(string dataSourceId, out DataSourceInfo info);
    }
}
