/*
 * Declares a callback that carries the index of one updated section.
 */
namespace Shared.Core.ViewModels.Settings 
{
    public delegate void SectionUpdated(int sectionIndex);
}
