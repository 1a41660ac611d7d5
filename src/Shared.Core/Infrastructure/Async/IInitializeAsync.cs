/*
 * Contract for objects that need an awaited asynchronous initialization step.
 */
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Async
{
    public interface IInitializeAsync
    {
        Task InitializeAsync();
    }
}
