using System.Threading;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Queries 
{
    /**
     * Takes an in query and returns a data model. Used to hook up different data models
     * to the UI.
     */
    public interface IQueryExecutor<in TQuery, TDataModel>
    {
        /// <summary>
        /// TQuery is contravariant, so an executor for a base query type also accepts derived
        /// queries.
        /// </summary>
        Task<TDataModel> ExecuteAsync(
            TQuery query, 
            CancellationToken cancellationToken = default);
    }
}
