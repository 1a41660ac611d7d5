using AndroidX.AppCompat.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Shared.Core.Infrastructure.Logging;

namespace Shared.Android.Infrastructure.Utilities
{
    public static class ActivityHelper
    {
        /// <summary>
        /// This is a complex method. Adds more than one condition to check that is a valid activity for use.
        /// </summary>
        /// <returns><c>true</c>, if valid activity was ised, <c>false</c> otherwise.</returns>
        /// <param name="context">Context.</param>
        public static bool IsValidActivity(Context context)
        {
            var activity = context as global::Android.App.Activity;
            var isDestroyed = false;
            var isContextActivity = context is global::Android.App.Activity;
            if (isContextActivity)
            {
                isDestroyed = ((global::Android.App.Activity)context).IsDestroyed;
            }

            if (activity?.IsFinishing == true || isDestroyed == true)
            {
                return false;
            }

            return true;
        }
    }
}
