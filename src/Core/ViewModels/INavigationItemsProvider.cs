/*
 * Exposes an observable collection of navigation item definitions and a typed command that takes
 * one of those definitions.
 */
using System.Collections.ObjectModel;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.Navigation;

namespace Shared.Core.ViewModels 
{
    public interface INavigationItemsProvider
    {
        ObservableCollection<NavigationItemDefinition> NavigationItems { get; }
        ICommand<NavigationItemDefinition> NavigationItemCommand { get; }
    }
}
