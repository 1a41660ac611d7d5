using Android.App;
using Android.Content.PM;
using Shared.Core.ViewModels;

namespace Shared.Android.Views.Welcome
{
    [Activity(Label = "TopicsWelcomeActivity", Theme = "@style/Theme.WelcomeActivity", LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof(ChromeActivity))]
    public class TopicsWelcomeActivity : BaseWelcomeActivity<TopicsWelcomeViewModel>
    {
        protected override int LayoutId => Resource.Layout.activity_topics_welcome;
    }
}
