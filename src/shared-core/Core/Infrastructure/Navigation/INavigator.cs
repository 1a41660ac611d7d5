/*
 * Declares navigation to a view model type, to an external browser URI, or to notification
 * settings. Each returns a bool and accepts an optional referrer.
 */
using System;

namespace Shared.Core.Infrastructure.Navigation 
{
    public interface INavigator
    {
        bool NavigateTo(Type viewModelType, object parameters = null, object sourceObject = null, bool animated = true, string referrer = null);
        bool NavigateToExternalBrowser(Uri uri, object sourceObject = null, string referrer = null);
        bool NavigateToNotificationSettings(string referrer = null);
    }
}
