/*
 * Marks a query type that carries a readable and writable Replace flag.
 */
namespace Shared.Core.Infrastructure.Queries
{
    public interface IAppendableSetQuery
    {
        bool Replace { get; set; }
    }
}
