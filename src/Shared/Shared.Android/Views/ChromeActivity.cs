using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using AndroidX.ConstraintLayout.Widget;
using Shared.Android.Controls;
using Shared.Android.Infrastructure.Extensions;
using Shared.Android.Infrastructure.Helpers;
using Shared.Android.Infrastructure.Navigation;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Constants;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Screen;
using Shared.Core.Models;
using Shared.Core.ViewModels;
using Shared.Core.ViewModels.Content;

namespace Shared.Android.Views
{
    /// <summary>
    /// The main shell: the bottom tabs of the chrome view model, each showing its hub fragment in the content frame.
    /// </summary>
    [Activity(Label = "@string/app_name", MainLauncher = true, LaunchMode = LaunchMode.SingleTop)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataSchemes = new[] { "launch", "chrome" })]
    public class ChromeActivity : BaseActivity<ChromeViewModel>, ICanChangeContent, INavigationHandler
    {
        private const string ForwardUriExtra = "ForwardUri";

        private BottomTabsBehaviour bottomTabs;
        private BaseFragment content;
        private bool opensLaunchUri;

        protected override ChromeViewModel CreateViewModel()
        {
            return Locator.Instance.Resolve<ChromeViewModel>();
        }

        protected override void InitializeView(Bundle savedInstanceState)
        {
            // A restart after an early launch carries the link it was launched with
            if (LaunchUri == NavigationUrlConstants.RestartToCurrentLocation)
            {
                LaunchUri = Intent.GetStringExtra(ForwardUriExtra);
            }

            // Once the app has set up, the setup no longer opens launch links: this shell opens its own when bound
            opensLaunchUri = AndroidSetup.GetInstance(this).State == AndroidSetup.SetupStates.Finished;

            SetContentView(Resource.Layout.activity_chrome);
        }

        protected override void InitializeOnce(Bundle savedInstanceState)
        {
            ViewModel.SetupTabs();
            ViewModel.Init(Locator.Instance.Resolve<IDataStore>());

            // The checked state comes first. The empty state set matches every view, so it must be
            // last or it would shadow the checked colour.
            var tabColors = new ColorStateList(
                new[] { new[] { global::Android.Resource.Attribute.StateChecked }, new int[0] },
                new[] { Resources.GetColor(Resource.Color.colorSecondary), Resources.GetColor(Resource.Color.bottomTabUnselected) });
            bottomTabs = new BottomTabsBehaviour(ViewModel, FindViewById<ConstraintLayout>(Resource.Id.chrome_bottom_tabs), tabColors, Locator.Instance.Resolve<IScreen>());
            bottomTabs.AdjustLayoutAndSize(FindViewById<Guideline>(Resource.Id.chrome_bottom_tabs_guideline));
            bottomTabs.OnNavigationSelected += OnTabSelected;
            // Reselecting the shown tab runs the same handler, so the tab's command executes
            // again.
            bottomTabs.OnNavigationReselected += OnTabSelected;
            bottomTabs.Enabled = true;
        }

        protected override void BindActivityOnce(Bundle savedInstanceState)
        {
            // A negative SelectedTabIndex, such as -1 for no selection, falls back to the first
            // tab.
            bottomTabs.SelectTabItem(ViewModel.TabItems[Math.Max(ViewModel.SelectedTabIndex, 0)]);

            // Only on a fresh start: an activity recreated with saved state does not open the link
            // again.
            if (opensLaunchUri && savedInstanceState == null && !string.IsNullOrEmpty(LaunchUri))
            {
                LaunchUriHelper.ProcessDeepLink(LaunchUri);
            }
        }

        protected override void BindActivity(Bundle savedInstanceState)
        {
            // The welcome flow may have been in front at the first bind, when no hub could be shown: show it once back
            if (content == null)
            {
                ViewModel.TabSelectCommand.Execute(ViewModel.TabItems[Math.Max(ViewModel.SelectedTabIndex, 0)]);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // A link opened while the app runs
            if (intent.Action == Intent.ActionView)
            {
                LaunchUriHelper.ProcessDeepLink(LaunchUri);
            }

            // The settings link (SettingsDispatcher) comes back with its URI: the view model selects the settings tab
            var internalUri = intent.GetStringExtra(InternalActivityUri);
            if (!string.IsNullOrEmpty(internalUri))
            {
                var dataStore = Locator.Instance.Resolve<IDataStore>();
                var parameters = new ProtocolNavigationParameters(ProtocolUriUtil.ParseCustomProtocolUri(internalUri));
                dataStore.RegisterNavigationParameter(parameters);
                ViewModel.Init(dataStore);
                HandleNavigation(typeof(Core.ViewModels.Settings.SettingsViewModel), parameters);
            }
        }

        public BaseFragment ChangeContent(Type fragmentType)
        {
            // Each call makes a new fragment instance. fragmentType needs a public parameterless
            // constructor and must derive from BaseFragment, otherwise the creation or the cast
            // throws.
            content = (BaseFragment)Activator.CreateInstance(fragmentType);
            // Commit only schedules the replacement, so the returned fragment is not attached yet.
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.chrome_content, content).Commit();
            return content;
        }

        public bool HandleNavigation(Type viewModelType, object parameters = null, bool animated = true)
        {
            // The shown hub fragment gets the first chance. The shell looks for a tab only when
            // the hub declines.
            if (content is INavigationHandler handler && handler.HandleNavigation(viewModelType, parameters, animated))
            {
                return true;
            }

            // A topic's detail is its page in the first tab's hub that has one, as the service hubs select it
            var topic = (parameters as TopicStreamNavigationParameters)?.Topic;
            // SelectTopicPage sets the matching hub's CurrentPage while searching. FirstOrDefault
            // stops at the first hub that matches, so only that hub changes.
            var topicTab = topic == null ? null : ViewModel?.TabItems.FirstOrDefault(t => SelectTopicPage(t, topic));
            if (topicTab != null)
            {
                bottomTabs.SelectTabItem(topicTab);
                return true;
            }

            // A page of a tab's hub: show that hub first, then let it show the page
            var tab = ViewModel?.TabItems.FirstOrDefault(t => t.ChildViewModelTypes?.Contains(viewModelType) == true);
            if (tab == null)
            {
                return false;
            }

            // If the tab's view model cannot be resolved as a hub, the tab is still selected, but
            // no page is chosen.
            if (Locator.Instance.TryResolve(tab.ViewModelType, null, out var hub) && hub is IHubViewModel hubViewModel)
            {
                // The hub opens on that page, once it has it
                void ShowPage(object sender, EventArgs e)
                {
                    var page = hubViewModel.Pages.FirstOrDefault(p => p.GetType() == viewModelType);
                    if (page != null)
                    {
                        // The handler stays subscribed until the page appears. If it never
                        // appears, the handler stays attached to the hub.
                        hubViewModel.PagesUpdated -= ShowPage;
                        hubViewModel.CurrentPage = page;
                    }
                }

                hubViewModel.PagesUpdated += ShowPage;
                // The immediate call covers a hub that already has its pages.
                ShowPage(this, EventArgs.Empty);
            }

            bottomTabs.SelectTabItem(tab);
            return true;
        }

        protected override void OnDestroy()
        {
            // Null when InitializeOnce never ran.
            if (bottomTabs != null)
            {
                bottomTabs.OnNavigationSelected -= OnTabSelected;
                bottomTabs.OnNavigationReselected -= OnTabSelected;
                bottomTabs.Dispose();
            }

            base.OnDestroy();
        }

        private static bool SelectTopicPage(TabItemDefinition tab, Topic topic)
        {
            if (!(Locator.Instance.TryResolve(tab.ViewModelType, null, out var hub) && hub is IHubViewModel hubViewModel))
            {
                return false;
            }

            // Only content-card pages can match a topic, and the first match wins.
            var page = hubViewModel.Pages.OfType<BaseContentCardsViewModel>().FirstOrDefault(p => p.DoParametersMatch(topic));
            if (page != null)
            {
                hubViewModel.CurrentPage = page;
            }

            return page != null;
        }

        private void OnTabSelected(object sender, TabItemDefinition tab)
        {
            // IndexOf gives -1 for a tab not in TabItems, and the bind code then falls back to the
            // first tab.
            ViewModel.SelectedTabIndex = ViewModel.TabItems.IndexOf(tab);
            ViewModel.TabSelectCommand.Execute(tab);
        }
    }
}
