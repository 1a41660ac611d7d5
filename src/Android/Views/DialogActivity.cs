/*
 * Shows a yes/no alert from any Android context by launching a translucent activity that hosts it,
 * and reports the user's choice through a static event. CreateDialogActivity packs the texts and a
 * result key into intent extras, and OnCreate reads them back to build the dialog. Each button
 * raises OnDialogResult with that key and then finishes the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Shared.Android.Views;

namespace Shared.Android.Views
{
    /// <summary>
    /// Pairs the caller-chosen key with the button pressed: true for positive, false for negative.
    /// </summary>
    public class DialogResultArgs : EventArgs
    {
        public DialogResultArgs(string key, bool result)
        {
            ResultKey = key;
            Result = result;
        }

        public string ResultKey { get; }
        public bool Result { get; }
    }

    [Activity(Name = "android.views.DialogActivity",
        Theme = "@style/Theme.AppCompat.Translucent", ExcludeFromRecents = true)]
    public class DialogActivity : Activity
    {
        private const string TitleTextKey = nameof(TitleTextKey);
        private const string MessageTextKey = nameof(MessageTextKey);
        private const string PositiveTextKey = nameof(PositiveTextKey);
        private const string NegativeTextKey = nameof(NegativeTextKey);
        private const string ResultKeyKey = nameof(ResultKeyKey);

        /// <summary>
        /// Static, so every subscriber receives every dialog's result. Handlers should filter on
        /// ResultKey.
        /// </summary>
        public static event EventHandler<DialogResultArgs> OnDialogResult;

        public static void CreateDialogActivity(Context context, string titleText, string messageText,
            string positiveText, string negativeText, string resultKey)
        {
            var intent = new Intent(context, Java.Lang.Class.FromType(typeof(DialogActivity)));
            // Android requires NewTask when the context passed in is not an Activity, such as a
            // service or the application context.
            intent.AddFlags(ActivityFlags.NewTask);
            intent.PutExtra(TitleTextKey, titleText);
            intent.PutExtra(MessageTextKey, messageText);
            intent.PutExtra(PositiveTextKey, positiveText);
            intent.PutExtra(NegativeTextKey, negativeText);
            intent.PutExtra(ResultKeyKey, resultKey);
            context.StartActivity(intent);
        }

        private AlertDialog dialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            string titleText = Intent.GetStringExtra(TitleTextKey);
            string messageText = Intent.GetStringExtra(MessageTextKey);
            string positiveText = Intent.GetStringExtra(PositiveTextKey);
            string negativeText = Intent.GetStringExtra(NegativeTextKey);
            string resultKey = Intent.GetStringExtra(ResultKeyKey);

            // Only the builder is disposed here. The created dialog is kept in the field and
            // disposed in OnDestroy.
            using (var alert = new AlertDialog.Builder(this))
            {
                alert.SetTitle(titleText);
                alert.SetMessage(messageText);

	            alert.SetPositiveButton(positiveText, (dialogSender, dialogArgs) =>
                {
                    OnDialogResult?.Invoke(this, new DialogResultArgs(resultKey, true));
                    Finish();
                });
                    
                alert.SetNegativeButton(negativeText, (dialogSender, dialogArgs) =>
                {
                    OnDialogResult?.Invoke(this, new DialogResultArgs(resultKey, false));
                    Finish();
                });

                // Blocks dismissal by back press or outside tap, which would close the dialog
                // without raising any result.
                alert.SetCancelable(false);

                dialog = alert.Create();
                dialog.Show();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Null-conditional, since the dialog field is not yet set if OnCreate did not reach
            // Create.
            dialog?.Dispose();
        }
    }
}
