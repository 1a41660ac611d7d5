/*
 * Gives a view model a settable IsSelected flag.
 */
namespace Shared.Core.ViewModels 
{
    public interface ISelectableViewModel
    {
        bool IsSelected { get; set; }
    }
}
