/*
 * Hosts the settings screen: once the view model exists it is given the data store from the
 * locator, and after binding it scrolls a single time to the section whose key was stored in the
 * view model's InitialScroll.
 */
using System;
using System.Linq;
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.ViewModels.Settings;
using AndroidX.Core.View;
using Android.OS;

namespace Shared.Android.Views.Settings
{
    [global::Android.Runtime.Register("android.views.settingsSettingsFragment")]
    public sealed class SettingsFragment : BaseSettingsFragment<SettingsViewModel>
    {
        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);
            // The view model needs the data store before anything is bound, so it is initialised
            // here rather than in BindFragment.
            ViewModel.Init(Locator.Instance.Resolve<IDataStore>());
        }

        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);
            PerformInitialScroll();
        }

        /// <summary>
        /// Scrolls the recycler view to a key if one was set.
        /// This can't be run until the view has been laid out.
        /// </summary>
        private void PerformInitialScroll()
        {
            var scrollLocation = ViewModel.InitialScroll;
            // The key is read and cleared before posting, so a later rebind does not scroll to the
            // same section again.
            ViewModel.InitialScroll = null;

            View.Post(() => 
            {
                // Posting runs this after the current layout pass. If the view still isn't laid
                // out by then, the scroll is dropped and not retried.
                if (ViewCompat.IsLaidOut(View))
                {
                    ((global::Android.App.Activity)Context).RunOnUiThreadIfNotDestroyed(() =>
                    {
                        if (scrollLocation != null)
                        {
                            // FirstOrDefault gives null when no section has the stored key, and
                            // that null is what ScrollToSection receives.
                            ScrollToSection(ViewModel.Sections.FirstOrDefault(s => s.Key == scrollLocation));
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Opens the system notification settings for this app. The package is put under both the
        /// plain extra names and the provider extra name, so whichever one the settings screen
        /// reads is present.
        /// </summary>
        private void NavigateToNotificationSettings(object sender, EventArgs e)
        {
            var intent = new global::Android.Content.Intent();
            intent.SetAction("android.settings.APP_NOTIFICATION_SETTINGS");
            intent.PutExtra("app_package", Context.PackageName);
            intent.PutExtra("app_uid", Context.ApplicationInfo.Uid);
            intent.PutExtra("android.provider.extra.APP_PACKAGE", Context.PackageName);
            StartActivity(intent);
        }
    }
}
