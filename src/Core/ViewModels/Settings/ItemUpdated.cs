/*
 * Declares a callback that carries a section index and an item index.
 */
namespace Shared.Core.ViewModels.Settings 
{
    public delegate void ItemUpdated(int sectionIndex, int itemIndex);
}
