/*
 * A base activity for welcome screens, built on a view model resolved from the locator. It always
 * uses the light theme. It shows the view model's title and optional description, and wires up two
 * buttons. When the view model supplies custom action text, the primary button runs the custom
 * action and the secondary button continues. Otherwise the primary button continues. Continuing
 * logs the click, asks the view model to go to the next step, and finishes the activity.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.ViewModels;

namespace Shared.Android.Views.Welcome
{
    public abstract class BaseWelcomeActivity<T> : BaseActivity<T> where T : BaseViewModel, IWelcomeViewModel
    {
        private TextView titleTextView;
        private TextView descriptionTextView;
        private Button primaryButton;
        private Button secondaryButton;

        /// <summary>
        /// The layout must contain the title, primary button and secondary button ids. The
        /// description view is optional.
        /// </summary>
        protected abstract int LayoutId { get; }

        protected override T CreateViewModel()
        {
            return Locator.Instance.Resolve<T>();
        }

        protected override void InitializeView(Bundle savedInstanceState)
        {
            this.SetContentView(LayoutId);
            titleTextView = FindViewById<TextView>(Resource.Id.titleTextView);
            descriptionTextView = FindViewById<TextView>(Resource.Id.descriptionTextView);
            primaryButton = FindViewById<Button>(Resource.Id.primaryButton);
            secondaryButton = FindViewById<Button>(Resource.Id.secondaryButton);
        }

        /// <summary>
        /// Left empty so this screen does not set a status bar colour.
        /// </summary>
        protected override void SetStatusBarColor()
        {
        }

        protected override void InitializeTheme()
        {
            CurrentTheme = Themes.Light;
            ThemeSettings = Locator.Instance.Resolve<IThemeSettings>();
        }

        protected override void InitializeOnce(Bundle savedInstanceState)
        {
            base.InitializeOnce(savedInstanceState);

            ViewModel.LogImpression();

            titleTextView.Text = ViewModel.Title;
            titleTextView.Visibility = global::Android.Views.ViewStates.Visible;

            // The description view is optional, so it is filled only when the layout has one.
            if (descriptionTextView != null)
            {
                descriptionTextView.Text = ViewModel.Description;
                descriptionTextView.Visibility = global::Android.Views.ViewStates.Visible;
            }

            // With custom text, the primary button does the custom action and the secondary button
            // continues. Without it, the primary button continues and the secondary button is left
            // as laid out.
            var customButton = primaryButton;
            var primaryToUse = secondaryButton;
            if (string.IsNullOrWhiteSpace(ViewModel.CustomActionText))
            {
                primaryToUse = primaryButton;
                customButton = null;
            }

            if (customButton != null)
            {
                customButton.Text = ViewModel.CustomActionText;
                // customButton is non-null only when the text is not blank, so this always ends up
                // Visible.
                customButton.Visibility = string.IsNullOrWhiteSpace(ViewModel.CustomActionText) ? global::Android.Views.ViewStates.Gone : global::Android.Views.ViewStates.Visible;
                // Removing before adding keeps exactly one handler even if this runs more than
                // once.
                customButton.Click -= OnCustomButtonClicked; 
                customButton.Click += OnCustomButtonClicked; 
            }

            primaryToUse.Text = ViewModel.ContinueText;
            primaryToUse.Click -= OnNextClicked;
            primaryToUse.Click += OnNextClicked;
            primaryToUse.Visibility = global::Android.Views.ViewStates.Visible;
        }

        protected override void BindActivity(Bundle savedInstanceState)
        {
            base.BindActivity(savedInstanceState);
        }

        protected void TransitionToNext()
        {
            // Finishes the activity right after asking the view model to go to the next step, so
            // this screen is not left on the back stack.
            ViewModel.GoToNext(true);
            Finish();
        }

        /// <summary>
        /// The default does nothing. Subclasses override it to handle the custom button.
        /// </summary>
        protected virtual void OnCustomAction()
        {
        }

        private void OnCustomButtonClicked(object sender, EventArgs args)
        {
            ViewModel.LogCustomActionButtonClick();
            OnCustomAction();
        }

        private void OnNextClicked(object sender, EventArgs args)
        {
            var button = sender as Button;
            if (button != null)
            {
                // The handler unhooks itself so a second tap cannot advance twice.
                button.Click -= OnNextClicked;
            }

            ViewModel.LogNextButtonClick();
            TransitionToNext();
        }
    }
}
