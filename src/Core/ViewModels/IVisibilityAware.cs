/*
 * Declares a single NotifyVisible callback that takes no parameters.
 */
namespace Shared.Core.ViewModels 
{
    public interface IVisibilityAware
    {
        void NotifyVisible();
    }
}
