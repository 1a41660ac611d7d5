/*
 * A card that loads asynchronously, with an error flag and a load-failure event.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Core.Infrastructure.Layout
{
    public interface IAsyncCard : ICard
    {
        event EventHandler LoadFailed;

        bool HasError { get; }

        Task LoadAsync();
    }
}
