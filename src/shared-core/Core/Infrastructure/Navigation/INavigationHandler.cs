/*
 * Declares navigation to a view model type with optional parameters and animation, and reports
 * whether it was handled as a bool.
 */
using System;

namespace Shared.Core.Infrastructure.Navigation
{
    public interface INavigationHandler
    {
        bool HandleNavigation(Type viewModelType, object parameters = null, bool animated = true);
    }
}
