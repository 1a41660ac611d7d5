/*
 * Declares a single OnNavigatedTo callback that takes no parameters.
 */
namespace Shared.Core.ViewModels 
{
    public interface INotifyNavigatedTo
    {
        void OnNavigatedTo();
    }
}
