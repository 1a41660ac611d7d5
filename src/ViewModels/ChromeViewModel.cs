/*
 * Builds and maintains the browser's tab bar: up to three service tabs from IServicesManager, then
 * fixed More and Topics tabs, with tab taps routed to INavigator. The constructor subscribes to
 * pinned-service and favorites changes. Pinned changes rewrite the leading service tabs in place,
 * and favorites changes are fanned out to service view models that can handle them. Init can
 * preselect the last tab for a Settings protocol link, but only when TabItems is already filled,
 * so SetupTabs must run before Init for that to take effect.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Favorites;
using Shared.Core.Infrastructure.Features;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Services;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Models;

namespace Shared.Core.ViewModels
{
    /// <summary>
    /// The core ViewModel for the browser "chrome" (overall browser windowing and UI elements not including the web view).
    /// </summary>
    public sealed class ChromeViewModel : BaseViewModel, ITitleProvider, ITabItemsProvider
    {
        public ObservableCollection<TabItemDefinition> TabItems { get; } = new ObservableCollection<TabItemDefinition>();

        /// <summary>
        /// -1 means no tab is selected; HandleFavoritesChanged reads TabItems at this index only
        /// when it is zero or more.
        /// </summary>
        public int SelectedTabIndex { get; set; } = -1;

        /// <summary>
        /// Theme settings service
        /// </summary>
        public IThemeSettings ThemeSettings { get; }

        /// <summary>
        /// Protocol navigation parameters with which the Settings tab was selected
        /// </summary>
        public ProtocolNavigationParameters LastNavigationParams;

        /// <summary>
        /// ChromeViewModel constructor.
        /// </summary>
        /// <param name="strings">Strings.</param>
        /// <param name="navigator">Navigator.</param>
        /// <param name="themeSettings">Theme settings.</param>
        /// <param name="featureService">Feature service.</param>
        /// <param name="servicesManager">Services manager.</param>
        /// <param name="favoritesManager">Favorites manager.</param>
        public ChromeViewModel(IStrings strings,
                            INavigator navigator,
                            IThemeSettings themeSettings,
                            IFeatureService featureService,
                            IServicesManager servicesManager,
                            IFavoritesManager favoritesManager
        )
        {
            this.strings = strings;
            this.navigator = navigator;
            this.ThemeSettings = themeSettings;
            this.featureService = featureService;
            this.servicesManager = servicesManager;
            this.favoritesManager = favoritesManager;

            this.favoritesManager.FavoritesChanged += HandleFavoritesChanged;
            this.servicesManager.PinnedServicesChanged += HandlePinnedServicesChanged;

            // Tab taps execute this command, which navigates to the tapped tab's ViewModelType;
            // ChildViewModelTypes play no part in it.
            TabSelectCommand = new RelayCommand<TabItemDefinition>(NavigateTo);
        }

        /// <summary>
        /// The title for the page that this view model encapsulates
        /// </summary>
        public string Title => strings.GetString("app_name");

        /// <summary>
        /// The description of the view model
        /// </summary>
        public string Description => null;

        public ICommand<TabItemDefinition> TabSelectCommand { get; }

        /// <summary>
        /// Initializes the chrome view model
        /// </summary>
        /// <param name="dataStore">Root data store</param>
        public override void Init(IDataStore dataStore)
        {
            base.Init(dataStore);

            // select the last tab when navigated to the Settings protocol path
            var navigationParams = dataStore.GetNavigationParameter<ProtocolNavigationParameters>();
            if ( navigationParams != null )
            {
                // Host is compared case-insensitively, so "settings" and "SETTINGS" both match;
                // with no tabs yet the request is ignored and LastNavigationParams stays unset.
                if ( string.Equals("Settings", navigationParams.Protocol?.Host, StringComparison.OrdinalIgnoreCase) &&
                    TabItems.Count > 0)
                {
                    // The last tab is Topics, whose MyHubViewModel lists SettingsViewModel among
                    // its children; with three services there are five tabs, so index 4 is chosen.
                    SelectedTabIndex = TabItems.Count - 1;
                    LastNavigationParams = navigationParams;
                }
            }
        }

        /// <summary>
        /// Tabs must be set up after feature flags are initialized
        /// </summary>
        public void SetupTabs()
        {
            // The empty check makes repeated calls no-ops, so tabs are built once; later
            // pinned-service changes go through HandlePinnedServicesChanged instead.
            if (TabItems.Count == 0)
            {
                // Populate tabs from services
                foreach (var service in servicesManager.GetOrderedServices().Take(3))
                {
                    // Take(3) caps service tabs at three; with fewer services the fixed tabs shift
                    // left, e.g. two services put More at index 2 and Topics at 3.
                    TabItems.Add(new TabItemDefinition()
                    {
                        Title = service.ShortName,
                        Glyph = service.Glyph,
                        AutomationId = service.AutomationId,
                        ViewModelType = service.ViewModelType
                    });
                }

                TabItems.Add(new TabItemDefinition()
                {
                    Title = strings.GetString("more"),
                    Glyph = "TabItem_More",
                    AutomationId = "More",
                    ViewModelType = typeof(ExploreHubViewModel),
                    // Explore has Service Cards
                    ChildViewModelTypes = new[] { typeof(Services.ServiceCardsViewModel) }
                });

                // Topics is added last, which makes it the tab Init selects for Settings links.
                TabItems.Add(new TabItemDefinition()
                {
                    Title = strings.GetString("topics"),
                    Glyph = "TabItem_Topics",
                    AutomationId = "Topics",
                    ViewModelType = typeof(MyHubViewModel),
                    // MyHub has Topic Cards
                    ChildViewModelTypes = new[] { typeof(Settings.SettingsViewModel), typeof(Topics.TopicCardsViewModel), typeof(TopicDetailViewModel) }
                });
            }
        }

        private void NavigateTo(TabItemDefinition item)
        {
            navigator.NavigateTo(item.ViewModelType);
        }

        private void HandleFavoritesChanged(object sender, FavoritesChangedEventArgs e)
        {
            // Captured once before the loop so each service can be told whether its view model
            // type matches the selected tab.
            var selectedTabItemViewModelType = SelectedTabIndex < 0 ? null : TabItems[SelectedTabIndex].ViewModelType;

            foreach (var service in servicesManager.GetOrderedServices())
            {
                ICanHandleFavoritesChanged serviceViewModel;
                object viewModelObject = null;
                Type viewModelType = service.ViewModelType;
                // Services whose view model type does not resolve, or resolves to an object
                // without ICanHandleFavoritesChanged, are skipped.
                if (Locator.Instance.TryResolve(viewModelType, null, out viewModelObject))
                {
                    serviceViewModel = viewModelObject as ICanHandleFavoritesChanged;
                    if (serviceViewModel != null)
                    {
                        // Each notification runs on a thread-pool task that is not awaited, with
                        // faults handed to LogAndContinueOnFaulted, so handlers can overlap and
                        // finish in any order.
                        Task.Run(() => serviceViewModel.HandleFavoritesChanged(e, viewModelType == selectedTabItemViewModelType)).LogAndContinueOnFaulted();
                    }
                }
            }
        }

        private void HandlePinnedServicesChanged(object sender, PinnedServicesChangedEventArgs e)
        {
            int i = 0;
            foreach (var service in e.PinnedServices)
            {
                // Pinned services overwrite tabs 0 to 2 in place, leaving More and Topics alone;
                // e.g. pinned A, B, C, D writes A, B, C and ignores D, while pinned A alone
                // rewrites only tab 0.
                TabItems[i] = new TabItemDefinition()
                {
                    Title = service.ShortName,
                    Glyph = service.Glyph,
                    AutomationId = service.AutomationId,
                    ViewModelType = service.ViewModelType
                };

                // Checked after the write so index 2 is still replaced before the loop stops.
                if (i >= 2)
                {
                    break;
                }

                i++;
            }
        }

        private readonly IStrings strings;
        private readonly INavigator navigator;
        private readonly IFeatureService featureService;
        private readonly IServicesManager servicesManager;
        private readonly IFavoritesManager favoritesManager;
    }
}
