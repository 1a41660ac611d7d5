using Android.Views;
using Android.Widget;

namespace Shared.Android.Infrastructure.Extensions
{
	public static class ProgressBarExtensions
	{
		/// <summary>
		/// Makes the progress bar a spinner, hidden until there is something to wait for.
		/// </summary>
		public static void Setup(this ProgressBar progressBar)
		{
			if (progressBar == null)
			{
				return;
			}

			progressBar.Indeterminate = true;
			progressBar.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Shows the progress bar while busy.
		/// </summary>
		public static void Refresh(this ProgressBar progressBar, bool isBusy)
		{
			if (progressBar == null)
			{
				return;
			}

			progressBar.Visibility = isBusy ? ViewStates.Visible : ViewStates.Gone;
		}
	}
}
