/*
 * Minimal card contract: each card exposes a string identifier, CardId.
 */
namespace Shared.Core.Infrastructure.Layout
{
    public interface ICard
    {
        string CardId { get; }
    }
}
