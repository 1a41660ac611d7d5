/*
 * An Android fragment for a UrlLearningCardsViewModel that relies entirely on base-class
 * behaviour.
 */
using Android.Runtime;
using Plugins.Learning.ViewModels;
using Shared.Android.Views.Content;

namespace Plugins.Learning.Views.Android
{
    [Register("plugins.learning.views.android.UrlLearningCardsFragment")]
    public class UrlLearningCardsFragment : BaseContentCardsFragment<UrlLearningCardsViewModel>
    {
    }
}
