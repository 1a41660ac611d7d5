using Android.Content;
using System.Text;

namespace Shared.Android.Infrastructure.Utilities
{
    public static class ShareHelper
    {
        /// <summary>
        /// Returns a share intent usable to invoke the share Activity.
        /// </summary>
        /// <param name="title">Sharing title</param>
        /// <param name="text">Messgage to share</param>
        /// <param name="url">Url to share</param>
        /// <returns></returns>
        public static Intent GetShareIntent(string title, string text, string url)
        {
            var shareIntent = new Intent();
            shareIntent.SetAction(Intent.ActionSend);
            shareIntent.SetType("text/plain");

            var messageBuilder = new StringBuilder();
            
            // Blank text is dropped without a leading space, leaving only the url line.
            if (!string.IsNullOrWhiteSpace(text))
            {
                messageBuilder.Append(text + " ");
            }

            // A null url still appends a newline.
            messageBuilder.AppendLine(url);

            if (!string.IsNullOrWhiteSpace(title))
            {
                shareIntent.PutExtra(Intent.ExtraSubject, title);
            }

            shareIntent.PutExtra(Intent.ExtraText, messageBuilder.ToString());
            // Lets the chosen target read any content URI it is handed.
            shareIntent.AddFlags(ActivityFlags.GrantReadUriPermission);

            // The chooser has an empty title, so the system default heading is shown.
            return Intent.CreateChooser(shareIntent, string.Empty);
        }
    }
}
