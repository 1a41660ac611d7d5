/*
 * Describes a welcome step view model. It has title, description and button texts, moves on
 * through GoToNext or Skip, and logs impressions and button clicks.
 */
using System.ComponentModel;

namespace Shared.Core.ViewModels 
{
    public interface IWelcomeViewModel : IViewModel
    {
        string Title { get; }
        string Description { get; }
        string CustomActionText { get; }
        string ContinueText { get; }
        void GoToNext(bool animated = true);
        void Skip();
        void LogImpression();
        void LogNextButtonClick();
        void LogCustomActionButtonClick();
    }
}
