/*
 * A welcome screen that places a topic card list into its layout, with card navigation turned off.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Shared.Android.Views.Topics;
using Shared.Core.ViewModels;

namespace Shared.Android.Views.Welcome
{
    [Activity(Label = "TopicsWelcomeActivity", Theme = "@style/Theme.WelcomeActivity", LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof(ChromeActivity))]
    public class TopicsWelcomeActivity : BaseWelcomeActivity<TopicsWelcomeViewModel>
    {
        protected override int LayoutId => Resource.Layout.activity_topics_welcome;

        protected override void InitializeView(Bundle savedInstanceState)
        {
            base.InitializeView(savedInstanceState);
            // The fragment is added in InitializeView, so it is not tied to the view model's
            // setup.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.topicsWelcomeCards, new TopicsFragment()).Commit();
        }

        /// <summary>
        /// The topics to pick from: a tap on a card follows or unfollows its topic.
        /// </summary>
        public class TopicsFragment : TopicCardsFragment
        {
            /// <summary>
            /// The getter is fixed to true and the setter ignores its value. The base fragment
            /// therefore passes true to BlockCardNavigation, and the adapter's holders are created
            /// with navigation blocked.
            /// </summary>
            protected override bool BlockNavigation { get => true; set { } }
        }
    }
}
