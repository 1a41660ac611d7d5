/*
 * Declares an asynchronous handler for favorites changes that also receives whether the
 * implementer is active.
 */
using Shared.Core.Infrastructure.Favorites;
using System.Threading.Tasks;

namespace Shared.Core.ViewModels 
{
    public interface ICanHandleFavoritesChanged
    {
        Task HandleFavoritesChanged(FavoritesChangedEventArgs e, bool isActive);
    }
}
