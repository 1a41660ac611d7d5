/*
 * Provides an abstract Android activity base that binds an activity to a typed view model and
 * handles startup gating, launch URI tracking, theming, locale and memory trimming. OnCreate waits
 * for or restarts app startup, records the launch URI, applies theme and font scale, then calls
 * the subclass's InitializeView. View model setup is deferred: OnResume posts
 * DoInitializationIfNeeded, which may first chain onto AndroidSetup, then restores or creates the
 * view model, starts it on a background task and binds back on the UI thread. The state properties
 * gate these steps, so a paused or destroyed activity skips initialization and later resumes only
 * rebind. OnSaveInstanceState writes the view model and launch URI that OnCreate and
 * InitializeViewModel read back.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.AppCompat.App;
using Bumptech.Glide;
using Shared.Android.Infrastructure.Extensions;
using Shared.Android.Infrastructure.Localization;
using Shared.Android.Infrastructure.Utilities;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Analytics;
using Shared.Core.Infrastructure.Caching;
using Shared.Core.Infrastructure.Constants;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.Infrastructure.Screen;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Infrastructure.Welcome;
using Shared.Core.ViewModels;
using Configuration = Android.Content.Res.Configuration;
using Uri = Android.Net.Uri;

namespace Shared.Android.Views
{
    /// <summary>
    /// The view model is kept behind the explicit IViewWithViewModel property, and the typed
    /// ViewModel property reads it back with an as cast.
    /// </summary>
    public abstract class BaseActivity<TViewModel> : BaseActivity, IViewWithViewModel
        where TViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Cached by TryUpdateScreen after the first successful resolve; stays null while no
        /// IScreen can be resolved, so later calls retry the lookup.
        /// </summary>
        private IScreen screen;

        public BaseActivity()
        {
            // Set on every construction so vector drawables in resources are enabled before
            // OnCreate inflates any layout.
            AndroidX.AppCompat.App.AppCompatDelegate.CompatVectorFromResourcesEnabled = true;
        }

        /// <summary>
        /// Set to Created at the end of OnCreate, then Resumed, Paused or Destroyed by the matching
        /// lifecycle overrides; DoInitializationIfNeeded acts only in Resumed.
        /// </summary>
        protected enum ActivityState
        {
            Created,
            Paused,
            Resumed,
            Destroyed
        }

        /// <summary>
        /// Initializing marks an AndroidSetup run in flight so a second resume does not start
        /// another; it drops back to Uninitialized on destroy or when setup finishes while the
        /// activity is not resumed.
        /// </summary>
        protected enum InitializationState
        {
            Uninitialized,
            Initializing,
            Initialized
        }

        /// <summary>
        /// Either OnCreateView overload sets Created and OnDestroy sets Destroyed.
        /// </summary>
        protected enum ViewCreationState
        {
            Uninitialized,
            Created,
            Destroyed
        }

        /// <summary>
        /// Called only when no view model is restored from the saved bundle and none was already
        /// set, for example through SetViewModel.
        /// </summary>
        protected abstract TViewModel CreateViewModel();

        /// <summary>
        /// Runs on every OnCreate before view model initialization, so on a first launch ViewModel
        /// can still be null here.
        /// </summary>
        protected abstract void InitializeView(Bundle savedInstanceState);

        /// <summary>
        /// Starts at Paused so nothing initializes until OnResume sets Resumed.
        /// </summary>
        protected ActivityState CurrentActivityState { get; private set; } = ActivityState.Paused;

        protected ViewCreationState CurrentViewCreationState { get; private set; }

        protected InitializationState CurrentInitializationState { get; private set; }

        /// <summary>
        /// Refreshed by OnCreate, OnRestoreInstanceState and OnSaveInstanceState; the bind hooks
        /// receive this value rather than the bundle OnCreate saw.
        /// </summary>
        protected Bundle CurrentSavedBundle { get; private set; }

        /// <summary>
        /// Comes from saved state, the intent data, the InternalUri extra or a later ACTION_VIEW
        /// intent, and is handed to AndroidSetup during first initialization.
        /// </summary>
        protected string LaunchUri { get; set; }

        protected Themes CurrentTheme { get; set; }

        protected IThemeSettings ThemeSettings { get; set; }

        protected IStrings Strings { get; private set; }

        protected virtual int LightThemeResourceId => Resource.Style.AppTheme_Light;

        protected virtual int DarkThemeResourceId => Resource.Style.AppTheme_Dark;

        protected virtual bool WindowNoTitle => false;

        protected virtual bool IsFullscreen => false;

        /// <summary>
        /// Because the typed getter uses an as cast, a stored model of another type reads as null
        /// through ViewModel.
        /// </summary>
        IViewModel IViewWithViewModel.ViewModel { get; set; }

        public TViewModel ViewModel
        {
            get => ((IViewWithViewModel)this).ViewModel as TViewModel;
            private set => ((IViewWithViewModel)this).ViewModel = value;
        }

        [Obsolete]
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A deep link that arrives before startup has finished is not handled here; the app is
            // relaunched at the restart location and the original URI travels along as the
            // ForwardUri extra.
            if (!Startup.WaitTask.IsCompleted)
            {
                // If we did not complete startup, then launch the app again at the original URI
                if (!string.IsNullOrEmpty(Intent.DataString))
                {
                    // ClearTop, NewTask and ClearTask together discard the current task so the
                    // relaunch starts from an empty back stack.
                    var resolveIntent = new Intent(Intent.ActionView, Uri.Parse(NavigationUrlConstants.RestartToCurrentLocation));
                    resolveIntent.AddFlags(ActivityFlags.ClearTop);
                    resolveIntent.AddFlags(ActivityFlags.NewTask);
                    resolveIntent.AddFlags(ActivityFlags.ClearTask);
                    resolveIntent.PutExtra("ForwardUri", Intent.DataString);
                    StartActivity(resolveIntent);
                    Finish();
                    return;
                }
                else
                {
                    // Without a data URI there is nothing to forward, so the UI thread blocks
                    // until startup completes.
                    Startup.WaitTask.Wait();
                }
            }

            // We are coming back and welcome flow is already complete. We don't want 
            // to restart the entire app just because the process was killed. This shouldn't really
            // happen (welcome flow shouldn't be complete unless all the proper flows are happening).
            if (GetType().IsSubclassOfRawGeneric(typeof(Welcome.BaseWelcomeActivity<>)) &&
                Locator.Instance.Resolve<IWelcomeFlow>().IsComplete)
            {
                // Returning here skips theme, view initialization and the Created state for this
                // welcome activity.
                return;
            }

            CurrentSavedBundle = savedInstanceState;

            // Register to provide Xamarin.Essentials with the current activity
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            // we want android to persist this for us
            if (savedInstanceState != null)
            {
                // Restores the value written by OnSaveInstanceState under the same key.
                LaunchUri = savedInstanceState.GetString(nameof(LaunchUri));
            }
            else if (Intent != null && CurrentInitializationState == InitializationState.Uninitialized)
            {
                // Intent data takes priority; the internal extra is used only when the intent
                // carries no data string.
                var internalActivityUri = Intent.GetStringExtra(InternalActivityUri);

                if (!string.IsNullOrEmpty(Intent.DataString))
                {
                    LaunchUri = Intent.DataString;
                }
                else if (!string.IsNullOrEmpty(internalActivityUri))
                {
                    LaunchUri = internalActivityUri;
                }
            }

            if (WindowNoTitle)
            {
                RequestWindowFeature(WindowFeatures.NoTitle);
                Title = string.Empty;
            }

            if (IsFullscreen)
            {
                Window.SetFlags(WindowManagerFlags.Fullscreen, WindowManagerFlags.Fullscreen);
            }

            // Titles the recents entry with the localized app name.
            var taskDescription = new ActivityManager.TaskDescription(
                Locator.Instance.Resolve<IStrings>().GetString("app_name"));
            SetTaskDescription(taskDescription);

            InitializeTheme();

            // Guards subclasses that override InitializeTheme without resolving ThemeSettings.
            if (ThemeSettings == null)
            {
                throw new InvalidOperationException("You must initialize the theme for an activity.");
            }

            // Applied before InitializeView so the layout is inflated with the forced font scale.
            FixFontScale(Resources.Configuration);

            if (CurrentInitializationState == InitializationState.Initialized)
            {
                // Prefers a view model stored in the bundle and otherwise keeps the current one.
                ViewModel = savedInstanceState?.RetrieveViewModel<TViewModel>() ?? ViewModel;
            }
                
            InitializeView(savedInstanceState);

            // Runs before TryUpdateScreen and before the state becomes Created.
            StartBackgroundPrefetching();

            TryUpdateScreen();

            CurrentActivityState = ActivityState.Created;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            // Reapplies the chosen locale first, since a configuration change can carry the system
            // locale back in.
            LocaleManager.SetLocale(this);

            TryUpdateScreen();

            base.OnConfigurationChanged(newConfig);
        }

        public override View OnCreateView(View parent, string name, Context context, IAttributeSet attrs)
        {
            var view = base.OnCreateView(parent, name, context, attrs);
            // Both overloads mark the view as created; this one records it after the base
            // inflation, the other before.
            CurrentViewCreationState = ViewCreationState.Created;
            return view;
        }

        public override View OnCreateView(string name, Context context, IAttributeSet attrs)
        {
            CurrentViewCreationState = ViewCreationState.Created;
            return base.OnCreateView(name, context, attrs);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Only ACTION_VIEW intents replace LaunchUri; other intents leave the stored value
            // unchanged.
            if (intent.Action == Intent.ActionView)
            {
                LaunchUri = intent.DataString;
            }
        }

        protected void FinishActivity()
        {
            Finish();
        }

        public override void OnBackPressed()
        {
            // A subclass returns true from OnBackPressedOverride to consume back and stop the
            // default finish.
            if (!OnBackPressedOverride())
            {
                base.OnBackPressed();
            }
        }

        public override bool OnSupportNavigateUp()
        {
            // If this is the root activity, the up button should launch the main
            // activity rather than behaving like back
            if (IsTaskRoot)
            {
                // Resolves the parent declared for this activity in the manifest.
                var upIntent = AndroidX.Core.App.NavUtils.GetParentActivityIntent(this);
                if (AndroidX.Core.App.NavUtils.ShouldUpRecreateTask(this, upIntent))
                {
                    // This activity is NOT part of this app's task, so create a new task
                    // when navigating up, with a synthesized back stack.
                    AndroidX.Core.App.TaskStackBuilder.Create(this)
                            // Add all of this activity's parents to the back stack
                            .AddNextIntentWithParentStack(upIntent)
                            // Navigate up to the closest parent
                            .StartActivities();
                }
                else
                {
                    // This activity is part of this app's task, so simply
                    // navigate up to the logical parent activity.
                    AndroidX.Core.App.NavUtils.NavigateUpTo(this, upIntent);
                }
            }
            else
            {
                // For a non-root activity, up behaves exactly like back, including
                // OnBackPressedOverride.
                OnBackPressed();
            }

            // The event is reported as handled on every path.
            return true;
        }

        protected virtual bool OnBackPressedOverride()
        {
            return false;
        }

        /// <summary>
        /// Runs on the UI thread once per initialization, after the view model is set but before
        /// its StartAsync begins.
        /// </summary>
        protected virtual void InitializeOnce(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Runs once after ViewModel.StartAsync completes, just before the first BindActivity.
        /// </summary>
        protected virtual void BindActivityOnce(Bundle savedInstanceState)
        {
        }

        /// <summary>
        /// Runs after StartAsync completes and again on each later resume once initialized.
        /// </summary>
        protected virtual void BindActivity(Bundle savedInstanceState)
        {
        }

        protected virtual void StartBackgroundPrefetching()
        {
        }

        [Obsolete]
        protected void FixFontScale(Configuration configuration)
        {
            // Forces a font scale of 1 so the user's system text size does not resize layouts; for
            // example with scale 1.3 and density 2.0, ScaledDensity goes from 2.6 back to 2.0.
            if (configuration.FontScale != 1f)
            {
                configuration.FontScale = 1f;
                var displayMetrics = Resources.DisplayMetrics;
                var manager = ApplicationContext.GetSystemService(WindowService).JavaCast<IWindowManager>();
                manager.DefaultDisplay.GetMetrics(displayMetrics);

                // when the FontScale is 1, and 'scaledDensity' should be equal to 'density'
                displayMetrics.ScaledDensity = configuration.FontScale * displayMetrics.Density;

                BaseContext.Resources.UpdateConfiguration(configuration, displayMetrics);
            }
        }

        protected void SetViewModel(TViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        private void DoInitializationIfNeeded(Bundle savedInstanceState)
        {
            // The callback is posted from OnResume, so the activity may have paused before it
            // runs.
            if (CurrentActivityState != ActivityState.Resumed)
            {
                return;
            }

            if (CurrentInitializationState == InitializationState.Uninitialized)
            {
                CurrentInitializationState = InitializationState.Initializing;
                var setup = AndroidSetup.GetInstance(Application);

                // While setup is still preloading view models, initialization continues after it
                // on the UI synchronization context.
                if (setup.State == AndroidSetup.SetupStates.PreloadViewModels)
                {
                    var appSetupTask = setup.InitializeOnceAsync(this, Application, LaunchUri, Intent);
                    appSetupTask.ContinueWith(t =>
                    {
                        // Checked again because the activity may have paused while setup ran;
                        // resetting to Uninitialized lets the next OnResume retry.
                        if (CurrentActivityState == ActivityState.Resumed)
                        {
                            InitializeViewModel(savedInstanceState);
                            CurrentInitializationState = InitializationState.Initialized;
                        }
                        else
                        {
                            CurrentInitializationState = InitializationState.Uninitialized;
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext())
                    .LogAndContinueOnFaulted();
                }
                else
                {
                    InitializeViewModel(savedInstanceState);
                    CurrentInitializationState = InitializationState.Initialized;  
                }
            }
            else if (CurrentInitializationState == InitializationState.Initialized)
            {
                // Later resumes only rebind, with the latest saved bundle.
                BindActivity(CurrentSavedBundle);
            }
        }

        private void InitializeViewModel(Bundle savedInstanceState)
        {
            // A view model restored from the bundle replaces any current one; a new one is created
            // only when none exists.
            var savedViewModel = savedInstanceState.RetrieveViewModel<TViewModel>();
            if (savedViewModel != null)
            {
                ViewModel = savedViewModel;
            }
            else if (ViewModel == null)
            {
                ViewModel = CreateViewModel();
            }
            InitializeOnce(savedInstanceState);

            // StartAsync runs on the thread pool; binding is marshalled back to the UI thread and
            // skipped if the activity is destroyed by then, and faults are logged.
            Task.Run(async () =>
            {
                await ViewModel.StartAsync();
                this.RunOnUiThreadIfNotDestroyed(DoInitializeBind);
            })
            .LogAndContinueOnFaulted();
        }

        private void DoInitializeBind()
        {
            // The one-time bind comes first so BindActivity can rely on its setup, and the launch
            // event fires only after both.
            BindActivityOnce(CurrentSavedBundle);
            BindActivity(CurrentSavedBundle);
            ApplicationLifecycle.Instance.OnLaunched();
        }

        protected override void OnRestoreInstanceState(Bundle savedInstanceState)
        {
            // Android calls this after OnCreate and before OnResume, so this bundle is what
            // initialization and binding then use.
            CurrentSavedBundle = savedInstanceState;
            base.OnRestoreInstanceState(savedInstanceState);
        }

        protected virtual void InitializeTheme()
        {
            Strings = Locator.Instance.Resolve<IStrings>();
            ThemeSettings = Locator.Instance.Resolve<IThemeSettings>();
            // Removing first keeps a repeated call from subscribing the handler twice.
            ThemeSettings.ThemeChanged -= ViewModel_ThemeChanged;
            ThemeSettings.ThemeChanged += ViewModel_ThemeChanged;
            CurrentTheme = ThemeSettings.CurrentTheme;
            // The theme must be set before InitializeView inflates content, which OnCreate ensures
            // by calling this first.
            SetTheme(CurrentTheme == Themes.Dark ? DarkThemeResourceId : LightThemeResourceId);

            // DefaultNightMode is a process-wide AppCompat setting, so this also affects other
            // activities.
            AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = CurrentTheme == Themes.Dark 
                ? AndroidX.AppCompat.App.AppCompatDelegate.ModeNightYes 
                : AndroidX.AppCompat.App.AppCompatDelegate.ModeNightNo;

            SetStatusBarColor();
        }

        private bool TryUpdateScreen()
        {
            if (screen == null)
            {
                // TryResolve can leave screen null; the method then reports false and tries again
                // next time.
                Locator.Instance.TryResolve(out screen);
                if (screen == null)
                {
                    return false;
                }
            }

            screen.OnScreenUpdated();

            return true;
        }

        protected virtual void SetStatusBarColor()
        {
            SetLightStatusBar();
        }

        private void SetLightStatusBar()
        {
            // The light status bar flag exists only from API 23, so older versions keep the
            // default status bar.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var window = Window;
                // clear FLAG_TRANSLUCENT_STATUS flag:
                window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                window.ClearFlags(WindowManagerFlags.TranslucentStatus);

                var decorView = window.DecorView;
                var flags = (int)decorView.SystemUiVisibility;

                // A light status bar means dark icons, suitable for the light theme; the dark
                // theme clears the flag for light icons.
                if (CurrentTheme != Themes.Dark)
                {
                    flags |= (int)SystemUiFlags.LightStatusBar;
                }
                else
                {
                    flags &= ~(int)SystemUiFlags.LightStatusBar;
                }

                decorView.SystemUiVisibility = (StatusBarVisibility)flags;
                // The color comes from the current theme's statusBarLightColor attribute, falling
                // back to white when it is not defined.
                var lightColor = ResourceUtilities.GetColorFromAttributeId(this, Resource.Attribute.statusBarLightColor, Color.White);
                window.SetStatusBarColor(lightColor);
            }
        }

        protected override void OnDestroy()
        {
            // Resetting the states makes any pending posted or continuation work see a destroyed,
            // uninitialized activity.
            CurrentViewCreationState = ViewCreationState.Destroyed;
            CurrentActivityState = ActivityState.Destroyed;
            CurrentInitializationState = InitializationState.Uninitialized;

            ViewModel?.OnDestroy();

            if (ThemeSettings != null)
            {
                // Unsubscribing stops theme changes from calling Recreate on a destroyed activity.
                ThemeSettings.ThemeChanged -= ViewModel_ThemeChanged;
            }

            base.OnDestroy();
        }

        protected override void OnResume()
        {
            // Set before the post so the queued initialization sees Resumed.
            CurrentActivityState = ActivityState.Resumed;
            base.OnResume();

            // Posted so initialization runs after OnResume returns rather than inside it.
            this.PostOnUiThreadIfNotDestroyed(() =>
            {
                DoInitializationIfNeeded(CurrentSavedBundle);
            });
        }

        protected override void OnPause()
        {
            CurrentActivityState = ActivityState.Paused;
            base.OnPause();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // Stores the view model keyed by its UniqueId, and the launch URI under the same key
            // OnCreate reads.
            CurrentSavedBundle = outState;
            outState.PersistViewModel(ViewModel, ViewModel?.UniqueId.ToString());
            outState.PutString(nameof(LaunchUri), LaunchUri);
            base.OnSaveInstanceState(outState);
        }

        protected override void AttachBaseContext(Context baseContext)
        {
            // The locale is applied only after startup has completed; before that the base context
            // is attached unchanged.
            if (Startup.IsCompleted)
            {
                // Normally, it should be enough to update the configuration in the
                // application context but we do so just to be safe.
                var context = LocaleManager.SetLocale(baseContext);
                base.AttachBaseContext(context);
            }
            else
            {
                base.AttachBaseContext(baseContext);
            }
        }

        private void ViewModel_ThemeChanged(object sender, EventArgs e)
        {
            // Recreate builds the activity again, and InitializeTheme then reads the new theme.
            Recreate();
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);

            // Critical pressure is also reported to analytics; any level not listed, such as
            // UiHidden, does nothing.
            switch (level)
            {
                case TrimMemory.RunningCritical:
                    Locator.Instance.Resolve<IAnalyticsManager>().TrackRunningLowOnMemoryEvent();
                    StartMemoryTrim().LogOnFaulted();
                    break;
                case TrimMemory.RunningModerate:
                case TrimMemory.RunningLow:
                case TrimMemory.Background:
                case TrimMemory.Moderate:
                case TrimMemory.Complete:
                    StartMemoryTrim().LogOnFaulted();
                    break;
            }
        }

        protected virtual void TrimMemoryWhereAvailable()
        {
        }

        /// <summary>
        /// Clears the Glide and in-memory object caches, runs a GC, calls the subclass hook, then
        /// trims the resolved cache; exceptions are logged, not rethrown.
        /// </summary>
        private async Task StartMemoryTrim()
        {
            try
            {
                Glide.Get(this)?.ClearMemory();
                MemCacheObjectManager.RemoveAll();
                System.GC.Collect();
                TrimMemoryWhereAvailable();
                var cache = await (Locator.Instance?.Resolve<ICacheManager>()?.GetCacheAsync());
                if (cache != null)
                {
                    cache.TrimMemory();
                }
            }
            catch (Exception e)
            {
                Logger.Instance.LogMessage(GetType().ToString(), LoggingLevel.Error, e);
            }
        }
    }

    public abstract class BaseActivity : AppCompatActivity
    {
        /// <summary>
        /// Callers that use ApplicationContext, such as FixFontScale, get
        /// BaseApplicationContext.Context rather than the platform application context.
        /// </summary>
        public override Context ApplicationContext => BaseApplicationContext.Context;

        /// <summary>
        /// Intent extra key that OnCreate reads as the launch URI when the intent has no data
        /// string.
        /// </summary>
        public const string InternalActivityUri = "InternalUri";
    }
}
