/*
 * Supplies a base Android fragment that inflates the layout picked by its subclass and releases
 * that view when the fragment's view is destroyed. On attach, if startup has not completed, it
 * attaches with the given context and then relaunches the app through a navigation URL that clears
 * the task. Otherwise it attaches with a context passed through the locale manager.
 */
using System;

using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using Java.Lang;

using Shared.Android.Infrastructure.Localization;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Constants;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.ViewModels;

using Fragment = AndroidX.Fragment.App.Fragment;

using Uri = Android.Net.Uri;

namespace Shared.Android.Views
{
    public abstract class BaseFragment : Fragment, IViewWithViewModel
    {
        /// <summary>
        /// Layout resource inflated by OnCreateView; zero or a negative value yields an empty
        /// FrameLayout instead.
        /// </summary>
        protected abstract int FragmentId { get; }

        public IViewModel ViewModel { get; set; }

        private View view;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflating with a null root means layout parameters on the layout's top element are
            // not applied against the container.
            this.view = this.FragmentId <= 0 ? new FrameLayout(this.Context) : inflater.Inflate(this.FragmentId, null);

            return this.view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Relies on OnCreateView having set the view; disposing and clearing it stops the
            // fragment holding the destroyed view until the next OnCreateView.
            this.view.Dispose();
            this.view = null;
        }

        /// <summary>
        /// Empty hook that subclasses override to drop caches; the base does nothing.
        /// </summary>
        public virtual void OnTrimMemory()
        {
        }

        protected void RelaunchApp()
        {
            Intent intent = new Intent(Intent.ActionView, Uri.Parse(NavigationUrlConstants.RestartToCurrentLocation));
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);
            StartActivity(intent);
        }

        public override void OnAttach(Context context)
        {
            // Before startup completes, the base attach still runs with the unchanged context,
            // then a view intent with ClearTop, ClearTask and NewTask starts the app again from
            // the restart URL.
            if (!Startup.IsCompleted)
            {
                base.OnAttach(context);

                Intent intent = new Intent(Intent.ActionView, Uri.Parse(NavigationUrlConstants.RestartToCurrentLocation));
                intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.ClearTask | ActivityFlags.NewTask);
                StartActivity(intent);
            }
            else
            {
                // The context is wrapped by LocaleManager.SetLocale, with a null marketization,
                // before the base class receives it.
                base.OnAttach(LocaleManager.SetLocale(context, (IMarketization)null));
            }
        }
    }
}
