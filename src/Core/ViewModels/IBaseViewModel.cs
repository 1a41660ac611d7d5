namespace Shared.Core.ViewModels
{
    /// <summary>
    /// A view model with a unique id, busy and error contexts.
    /// </summary>
    public interface IBaseViewModel : IViewModel, ICanBeBusy, ICanThrowErrors
    {
    }
}
