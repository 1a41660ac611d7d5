/*
 * Drives a typed view model through the Android fragment lifecycle. OnCreate takes the view model
 * from the saved bundle or builds it through the locator, and OnCreateView marks the view as
 * created. OnResume posts to the main looper: on the first resume, InitializeOnce sets up the view
 * model and starts it on a background task, and later resumes only rebind. The fields
 * fragmentState and viewCreationState are checked before each bind, so late callbacks do nothing
 * once the view is gone. Subclasses fill the empty hooks InitializeView,
 * InitializeViewWithViewModel, BindFragment and OnRetry.
 */
using System;
using System.Threading.Tasks;

using Android.OS;
using Android.Runtime;
using Android.Views;

using Shared.Android.Infrastructure.Extensions;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Logging;
using Shared.Core.ViewModels;

namespace Shared.Android.Views
{
    public abstract class BaseFragment<TViewModel> : BaseFragment where TViewModel : BaseViewModel, IViewModel
    {
        protected enum FragmentState
        {
            Created,
            Resumed,
            Paused,
            Destroyed,
        }

        protected enum ViewCreationState
        {
            Uninitialized,
            Created,
            Destroyed,
        }

        /// <summary>
        /// Starts as Paused, so the OnResume callback binds nothing until OnResume has set Resumed.
        /// </summary>
        protected FragmentState fragmentState = FragmentState.Paused;
        /// <summary>
        /// Only the Created value allows binding, both in CompleteStart and in the OnResume
        /// callback.
        /// </summary>
        protected ViewCreationState viewCreationState = ViewCreationState.Uninitialized;
        private IDataStore dataStore;
        /// <summary>
        /// Holds the bundle from OnCreate so later callbacks can pass it to the hooks.
        /// OnSaveInstanceState sets it to null, so binds after a save receive null.
        /// </summary>
        private Bundle currentSavedBundle;
        /// <summary>
        /// Set by InitializeOnce. OnResume uses it to choose between first-time setup and a rebind,
        /// and OnCreate uses it to reload the view model from the bundle.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Casts the untyped base property. A null value stays null, and a value of another type
        /// throws InvalidCastException on read.
        /// </summary>
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }

        public override void OnCreate(Bundle savedInstanceState)
        {
            StartLaunchPerf();

            currentSavedBundle = savedInstanceState;

            base.OnCreate(savedInstanceState);

            // On this early return there is no data store and no view model, and fragmentState
            // stays Paused.
            if (!Startup.IsCompleted)
            {
                RelaunchApp();
                return;
            }

            fragmentState = FragmentState.Created;
            // The navigation-parameter helpers below use this store, so they need OnCreate to have
            // passed the startup check.
            dataStore = Locator.Instance.Resolve<IDataStore>();

            // If the fragment was initialized previously we just need to retrieve the view model from the data store ,
            // otherwise do it on start as usual
            if (initialized)
            {
                // Falls back to the current instance when the bundle is null or holds no view
                // model.
                ViewModel = savedInstanceState?.RetrieveViewModel<TViewModel>() ?? ViewModel;
            }

            // Does nothing if ViewModel is already set, so an instance kept from the branch above
            // stays in place.
            InitializeViewModel(currentSavedBundle);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            // The state becomes Created only after the subclass has finished setting up its view.
            InitializeView(view, savedInstanceState);
            viewCreationState = ViewCreationState.Created;

            return view;
        }

        /// <summary>
        /// Runs on the thread pool. On success it binds through CompleteStart. On failure it passes
        /// the error and OnRetry to ErrorContext and does not bind, unless SetError itself throws;
        /// then it logs and binds anyway.
        /// </summary>
        protected async Task StartViewModelAsync()
        {
            try
            {
                await StartViewModelOverrideAsync();
                CompleteStart();
            }
            catch (Exception e)
            {
                try
                {
                    // NOTE: set exception for child class to handle
                    ViewModel.ErrorContext.SetError(e, OnRetry, true);
                }
                catch (Exception e2)
                {
                    Logger.Instance.LogMessage("BaseFragment", LoggingLevel.Error, e2);
                    CompleteStart();
                }
            }
        }

        protected virtual Task StartViewModelOverrideAsync()
        {
            return ViewModel.StartAsync();
        }

        /// <summary>
        /// Checks the view state twice: first on the background thread to skip the UI post, then
        /// again on the UI thread, because the view may have been destroyed in between.
        /// </summary>
        private void CompleteStart()
        {
            if (viewCreationState == ViewCreationState.Created)
            {
                Activity.RunOnUiThreadIfNotDestroyed(
                    () =>
                    {
                        if (viewCreationState == ViewCreationState.Created)
                        {
                            BindFragment(currentSavedBundle);
                        }
                    });
            }
        }

        protected virtual void OnRetry()
        {
        }

        /// <summary>
        /// Called on the main thread from the OnResume callback. The start task is not awaited, so
        /// initialized becomes true at once and a quick second resume may rebind before the start
        /// has finished.
        /// </summary>
        protected virtual void InitializeOnce(Bundle savedInstanceState)
        {
            InitializeViewWithViewModel(savedInstanceState);

            Task.Run(StartViewModelAsync).LogAndContinueOnFaulted();

            initialized = true;
        }

        /// <summary>
        /// The order of preference is the existing view model, then the one in the bundle, then
        /// CreateViewModel.
        /// </summary>
        private void InitializeViewModel(Bundle savedInstanceState)
        {
            if (ViewModel == null)
            {
                TViewModel viewModel = savedInstanceState?.RetrieveViewModel<TViewModel>();

                if (viewModel != null)
                {
                    ViewModel = viewModel;
                }
                else
                {
                    ViewModel = CreateViewModel();
                }
            }
        }

        protected virtual TViewModel CreateViewModel()
        {
            return Locator.Instance.Resolve<TViewModel>();
        }

        protected virtual void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
        }

        protected virtual void InitializeView(View rootView, Bundle savedInstanceState)
        {
        }

        protected virtual void BindFragment(Bundle savedInstanceState)
        {
        }

        public override void OnPause()
        {
            fragmentState = FragmentState.Paused;

            base.OnPause();
        }

        public override void OnResume()
        {
            fragmentState = FragmentState.Resumed;

            base.OnResume();

            using (Handler mainHandler = new Handler(Looper.MainLooper))
            {
                // Need to post to main handler in order for UI binding to work. Otherwise, the app might
                // crash due to an exception in onCreateView.
                mainHandler.Post(() =>
                {
                    // The callback runs later, so the state is checked again. If the fragment
                    // paused or the view was destroyed in between, nothing happens.
                    if (fragmentState == FragmentState.Resumed && viewCreationState == ViewCreationState.Created)
                    {
                        if (!initialized)
                        {
                            InitializeOnce(currentSavedBundle);
                        }
                        else
                        {
                            BindFragment(currentSavedBundle);
                        }
                    }
                });
            }
        }

        protected void StartLaunchPerf()
        {
        }

        public override void OnDestroy()
        {
            // ViewModel is null here if OnCreate returned early to relaunch.
            ViewModel?.OnDestroy();

            fragmentState = FragmentState.Destroyed;

            base.OnDestroy();
        }

        public override void OnDestroyView()
        {
            viewCreationState = ViewCreationState.Destroyed;

            base.OnDestroyView();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            currentSavedBundle = null;

            // Stores the view model under its UniqueId, so ViewModel must not be null at this
            // point.
            outState.PersistViewModel(ViewModel, ViewModel.UniqueId.ToString());

            base.OnSaveInstanceState(outState);
        }

        #region utils

        /// <summary>
        /// Reads the public property named by key from the navigation parameter through reflection.
        /// It returns null when there is no parameter, no such property, or a value that is not a
        /// string. For example, a parameter new { Id = "42" } with key "Id" gives "42".
        /// </summary>
        protected string GetStringNavParameter(string key)
        {
            object nav = dataStore.GetNavigationParameter<object>();
            return nav?.GetType().GetProperty(key)?.GetValue(nav) as string;
        }

        /// <summary>
        /// Works like GetStringNavParameter but returns the value as an object of any type.
        /// </summary>
        protected object GetNavParameter(string key)
        {
            object args = dataStore.GetNavigationParameter<object>();
            return args?.GetType().GetProperty(key)?.GetValue(args);
        }

        #endregion utils
    }
}
