/*
 * Adds an optional subscription banner to the content cards fragment. OnCreateView finds the
 * banner and keeps it hidden until BindFragment shows it, and BindFragment does so only when the
 * view model asks. A subscribe click checks the typed email. Empty or malformed input gets an
 * error message. A valid email goes to the view model, and the banner is hidden. OnDestroy
 * detaches the click handler.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Plugins.Newsletters.ViewModels;

using Shared.Android.Views.Content;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;

namespace Plugins.Newsletters.Views.Android
{
    /// <summary>
    /// The newsletter issues as cards, above them a subscription banner while the user is not subscribed.
    /// </summary>
    [Register("plugins.newsletters.views.android.NewslettersFragment")]
    public class NewslettersFragment : BaseContentCardsFragment<NewslettersViewModel>
    {
        /// <summary>
        /// Null when the layout has no banner. The click handler is only attached when it exists,
        /// so the handler can use these fields without checks.
        /// </summary>
        private LinearLayout subscriptionBanner;
        private EditText emailInput;
        private TextView emailInputErrorText;
        private Button subscribeButton;

        #region BaseFragment overrides

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            subscriptionBanner = view.FindViewById<LinearLayout>(Resource.Id.newsletter_subscription_banner);
            if (subscriptionBanner != null)
            {
                // Stays hidden until BindFragment decides from the view model.
                subscriptionBanner.Visibility = ViewStates.Gone;
                emailInput = view.FindViewById<EditText>(Resource.Id.emailInput);
                emailInputErrorText = view.FindViewById<TextView>(Resource.Id.emailTextError);
                subscribeButton = view.FindViewById<Button>(Resource.Id.primaryButton);
                // Removing first means a repeated OnCreateView with the same button still leaves a
                // single subscription.
                subscribeButton.Click -= OnSubscribeClick;
                subscribeButton.Click += OnSubscribeClick;
            }

            return view;
        }

        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);

            if (subscriptionBanner != null)
            {
                // The view model is read once per bind. After this, only the click handler hides
                // the banner.
                subscriptionBanner.Visibility = ViewModel.NeedToShowNewsletterSubscriptionBanner ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override void OnDestroy()
        {
            if (subscribeButton != null)
            {
                subscribeButton.Click -= OnSubscribeClick;
            }

            base.OnDestroy();
        }

        #endregion // BaseFragment overrides

        private void OnSubscribeClick(object sender, EventArgs e)
        {
            var strings = Locator.Instance.Resolve<IStrings>();
            var email = emailInput.Text;
            // Checked first, so whitespace-only input gets the empty message rather than the
            // invalid one.
            if (string.IsNullOrWhiteSpace(email))
            {
                emailInputErrorText.Text = strings.GetString("newsletter_subscription_empty_email_error");
                emailInputErrorText.Visibility = ViewStates.Visible;
                return;
            }
            if (!email.IsValidEmail())
            {
                emailInputErrorText.Text = strings.GetString("newsletter_subscription_invalid_email_error");
                emailInputErrorText.Visibility = ViewStates.Visible;
                return;
            }

            // Clears a message left by an earlier failed attempt.
            emailInputErrorText.Text = string.Empty;
            emailInputErrorText.Visibility = ViewStates.Gone;
            ViewModel.SubscribeToNewsletter(email);
            // Hidden right after the email is handed on. This class does not show the banner
            // again.
            subscriptionBanner.Visibility = ViewStates.Gone;
        }
    }
}
