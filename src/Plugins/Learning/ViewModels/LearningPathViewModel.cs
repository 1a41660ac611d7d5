/*
 * Adds nothing to BaseContentCollectionViewModel beyond an empty public constructor.
 */
using Shared.Core.ViewModels;

namespace Plugins.Learning.ViewModels
{
    public class LearningPathViewModel : BaseContentCollectionViewModel
    {
        public LearningPathViewModel()
        {
        }
    }
}
