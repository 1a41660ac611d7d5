/*
 * Declares URL navigation that returns a bool, plus a settable flag for opening in an external
 * browser.
 */
namespace Shared.Core.ViewModels 
{
    public interface ICardWithUrlNavigation
    {
        bool NavigateToUrl();
        bool ShouldOpenInExternalBrowser { get; set; }
    }
}
