/*
 * Exposes an observable collection of tab item definitions and a typed command that takes the
 * selected definition.
 */
using System.Collections.ObjectModel;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.Navigation;

namespace Shared.Core.ViewModels 
{
    public interface ITabItemsProvider
    {
        ObservableCollection<TabItemDefinition> TabItems { get; }
        ICommand<TabItemDefinition> TabSelectCommand { get; }
    }
}
