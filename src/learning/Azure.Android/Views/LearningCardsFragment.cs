/*
 * An Android fragment that shows learning content cards for a LearningCardsViewModel; binding is
 * left entirely to the shared base fragment.
 */
using Android.OS;
using Android.Runtime;
using Plugins.Learning.ViewModels;
using Shared.Android.Views.Content;

namespace Plugins.Learning.Views.Android
{
    [Register("plugins.learning.views.android.LearningCardsFragment")]
    public class LearningCardsFragment : BaseContentCardsFragment<LearningCardsViewModel>
    {
        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);
        }
    }
}
