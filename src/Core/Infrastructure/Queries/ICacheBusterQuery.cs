/*
 * Marks a query type that carries a readable and writable BypassCache flag.
 */
namespace Shared.Core.Infrastructure.Queries
{
    public interface ICacheBusterQuery
    {
        bool BypassCache { get; set; }
    }
}
