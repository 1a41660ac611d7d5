/*
 * Shows a dialog asking the user to rate the app and, if they accept, opens the app's store page.
 * PromptUser checks for a store build, loads the four dialog texts from IStrings and builds the
 * dialog on the current activity. The positive button calls RateApp, which tries the store app
 * first and falls back to the web page.
 */
using System;
using Android.Content;
using Uri = Android.Net.Uri;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Shared.Core.Infrastructure.AppInfo;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.PromptToRate;

namespace Shared.Android.Infrastructure.Utilities
{
    public class AndroidPromptToRateManager : IPromptToRateManager
    {
        private readonly IConfigurationManager configurationManager;
        private readonly IStrings strings;
        private readonly Context applicationContext;
        private readonly BaseApplication baseApplication;
        private readonly IAppInfo appInfo;

        public AndroidPromptToRateManager(IConfigurationManager configurationManager, IStrings strings, Context context, IAppInfo appInfo)
        {
            this.configurationManager = configurationManager;
            this.strings = strings;
            applicationContext = context;
            // The passed context must be the BaseApplication instance; any other context makes
            // this cast throw.
            baseApplication = (BaseApplication)applicationContext;
            this.appInfo = appInfo;
        }

        public void PromptUser()
        {
            if (ShouldPromptUser())
            {
                var promptToRateTitle = strings.GetString("prompt_to_rate_title");
                var promptToRateMessage = strings.GetString("prompt_to_rate_message");
                var promptToRateCancelButton = strings.GetString("prompt_to_rate_cancel_button");
                var promptToRateOkButton = strings.GetString("prompt_to_rate_ok_button");

                ShowDialog(promptToRateTitle, promptToRateMessage, promptToRateOkButton, promptToRateCancelButton);
            }
        }

        private void RateApp()
        {
            try
            {
                // The market scheme opens the store app; ActivityNotFoundException, raised when no
                // app handles it, switches to the web URL.
                var rateIntent = RateIntentForUrl("market://details");
                baseApplication.CurrentActivity.StartActivity(rateIntent);
            }
            catch (ActivityNotFoundException)
            {
                var rateIntent = RateIntentForUrl("https://play.google.com/store/apps/details");
                baseApplication.CurrentActivity.StartActivity(rateIntent);
            }
        }

        private Intent RateIntentForUrl(string url)
        {
            url = $"{url}?id={applicationContext.PackageName}";

            var intent = new Intent(Intent.ActionView, Uri.Parse(url));

            // NoHistory keeps the opened page off the history stack once it is left, and
            // NewDocument with MultipleTask opens it as a new task.
            var flags = ActivityFlags.NoHistory | ActivityFlags.MultipleTask;

            flags |= ActivityFlags.NewDocument;

            intent.AddFlags(flags);

            return intent;
        }

        private void ShowDialog(string title, string message, string okLabel, string noLabel)
        {
            var dialogBuilder = new AlertDialog.Builder(baseApplication.CurrentActivity);

            dialogBuilder.SetTitle(title);
            dialogBuilder.SetMessage(message);

            dialogBuilder.SetPositiveButton(okLabel, (s, o) => 
            {
                RateApp();  
            });
            
            // do nothing on the "No" button
            dialogBuilder.SetNegativeButton(noLabel, (s, o) => { });

            var dialog = dialogBuilder.Create();
            dialog.ShowEvent += Dialog_ShowEvent;
            dialog.Show();
        }

        private void Dialog_ShowEvent(object sender, EventArgs e)
        {
            var dialog = (AlertDialog)sender;
            // Unsubscribes itself, so this handler runs only on the first show.
            dialog.ShowEvent -= Dialog_ShowEvent;
        }

        private bool ShouldPromptUser()
        {
            // Only store builds are prompted.
            return appInfo.IsStoreBuild;
        }
    }
}
