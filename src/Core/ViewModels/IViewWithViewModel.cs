namespace Shared.Core.ViewModels 
{
    /// <summary>
    /// Interface for a view (or fragment, or page, etc...) that has a (single) viewmodel
    /// </summary>
    public interface IViewWithViewModel
    {
        /// <summary>
        /// Settable, so the view model can be assigned after the view exists.
        /// </summary>
        IViewModel ViewModel { get; set; }
    }
}
