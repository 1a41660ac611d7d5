/*
 * Reuses the base content collection view model unchanged for people collections.
 */
using Shared.Core.ViewModels;

namespace Plugins.People.ViewModels
{
    public class PeopleCollectionViewModel : BaseContentCollectionViewModel
    { }
}
