/*
 * Exposes a read-only title and description as strings.
 */
namespace Shared.Core.ViewModels 
{
    public interface ITitleProvider
    {
        string Title { get; }
        string Description { get; }
    }
}
