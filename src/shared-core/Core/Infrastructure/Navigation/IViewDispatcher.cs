/*
 * Declares showing a view model type, opening a URI in an external browser, or showing
 * notification settings, each returning a bool.
 */
using System;

namespace Shared.Core.Infrastructure.Navigation 
{
    public interface IViewDispatcher
    {
        bool ShowViewModel(Type viewModelType, object parameters = null, bool animated = true);
        bool OpenInExternalBrowser(Uri uri, object sourceObject = null);
        bool ShowNotificationSettings();
    }
}
