/*
 * Declares an asynchronous search that takes the search text.
 */
using System.Threading.Tasks;

namespace Shared.Core.ViewModels 
{
    public interface ICanSearch
    {
        Task SearchAsync(string searchText);
    }
}
