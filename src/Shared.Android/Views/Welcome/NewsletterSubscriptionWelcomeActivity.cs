/*
 * A welcome screen that collects an email address for a newsletter. Its custom action checks the
 * email first for being blank and then for a valid format, and shows a localized error if either
 * check fails. A valid address is sent to the view model and the screen closes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels;

namespace Shared.Android.Views.Welcome
{
    [Activity(Label = "NewsletterSubscriptionWelcomeActivity", Theme = "@style/Theme.WelcomeActivity", LaunchMode = LaunchMode.SingleTop, ParentActivity = typeof(ChromeActivity))]
    public class NewsletterSubscriptionWelcomeActivity : BaseWelcomeActivity<NewsletterSubscriptionWelcomeViewModel>
    {
        private EditText emailInput;
        private TextView emailInputErrorText;

        private readonly IStrings strings;

        protected override int LayoutId => Resource.Layout.activity_newsletter_subscription_welcome;

        public NewsletterSubscriptionWelcomeActivity()
        {
            // The strings service is resolved in the constructor, so it is ready before any click
            // can reach OnCustomAction.
            strings = Locator.Instance.Resolve<IStrings>();
        }

        protected override void InitializeView(Bundle savedInstanceState)
        {
            base.InitializeView(savedInstanceState);
            emailInput = FindViewById<EditText>(Resource.Id.emailInput);
            emailInputErrorText = FindViewById<TextView>(Resource.Id.emailTextError);
        }

        /// <summary>
        /// On a failed check the error is shown and the activity stays open, so the user can
        /// correct the address.
        /// </summary>
        protected override void OnCustomAction()
        {
            var email = emailInput.Text;
            if (string.IsNullOrWhiteSpace(email))
            {
                emailInputErrorText.Text = strings.GetString("newsletter_subscription_empty_email_error");
                emailInputErrorText.Visibility = global::Android.Views.ViewStates.Visible;
                return;
            }
            if (!email.IsValidEmail())
            {
                emailInputErrorText.Text = strings.GetString("newsletter_subscription_invalid_email_error");
                emailInputErrorText.Visibility = global::Android.Views.ViewStates.Visible;
                return;
            }

            // Any earlier error is cleared before subscribing.
            emailInputErrorText.Text = string.Empty;
            emailInputErrorText.Visibility = global::Android.Views.ViewStates.Gone;
            ViewModel.SubscribeToNewsletter(email);
            // Finishes without calling GoToNext, unlike the continue path in TransitionToNext.
            Finish();
        }
    }
}
