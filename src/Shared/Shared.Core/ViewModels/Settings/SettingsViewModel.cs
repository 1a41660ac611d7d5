/*
 * Builds the main settings screen from two fixed sections, Account and Settings, whose items
 * navigate elsewhere or toggle the theme. StartAsync subscribes to market changes and builds the
 * sections once. Later starts reuse them unless the theme toggle has cleared the loaded flag, and
 * any market change rebuilds them at once. Each rebuild clears Sections, refills it and raises
 * SectionsUpdated. OnDestroy detaches the market handler and drops the theme callback.
 */
using System;
using System.Threading.Tasks;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.Infrastructure.DataStore;
using Shared.Core.Infrastructure;
using Shared.Core.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Localization;
using Shared.Core.Infrastructure.Navigation;
using Shared.Core.Infrastructure.Launch;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Themes;
using Shared.Core.Infrastructure.URLs;

using Shared.Core.ViewModels.Topics;

namespace Shared.Core.ViewModels.Settings
{
    public sealed class SettingsViewModel : BaseSettingsViewModel
    {
        private readonly IStrings strings;
        private readonly INavigator navigator;
        private readonly IMarketization marketization;
        private readonly IMarketChangeService marketChangeService;
        private readonly IConfigurationManager configurationManager;
        private readonly IThemeSettings themeSettings;

        /// <summary>
        /// Set after the first successful build so repeated StartAsync calls skip rebuilding. The
        /// dark theme toggle clears it so the next start rebuilds the sections.
        /// </summary>
        private bool sectionsLoaded;

        public SettingsViewModel(IStrings strings, INavigator navigator, IMarketization marketization, IMarketChangeService marketChangeService, IConfigurationManager configurationManager, IThemeSettings themeSettings)
        {
            this.strings = strings;
            this.navigator = navigator;
            this.marketization = marketization;
            this.marketChangeService = marketChangeService;
            this.configurationManager = configurationManager;
            this.themeSettings = themeSettings;
        }

        public override string Title => this.strings.GetString("overview");

        /// <summary>
        /// Value of the "Section" parameter of the launching protocol; Init leaves it unchanged
        /// when no protocol is supplied.
        /// </summary>
        public string InitialScroll { get; set; }

        /// <summary>
        /// Called by the theme toggle just before the theme changes, while CurrentTheme still holds
        /// the old value.
        /// </summary>
        public Action WillChangeTheme { get; set; }

        public override async Task StartAsync()
        {
            // The busy context is released in finally, so it is also marked done on the early
            // return and after an error.
            var context = this.BusyContext.SetBusy();
            try
            {
                await base.StartAsync();
                // Removing before adding keeps exactly one market handler even when StartAsync
                // runs again, since removing an absent handler does nothing.
                this.marketChangeService.MarketChanged -= this.OnMarketChanged;
                this.marketChangeService.MarketChanged += this.OnMarketChanged;

                if (this.sectionsLoaded)
                {
                    return;
                }

                // If the build throws, the exception goes to ErrorContext and sectionsLoaded stays
                // false, so the next start tries again.
                this.LoadSections();
                this.sectionsLoaded = true;
            }
            catch (Exception e)
            {
                this.ErrorContext.SetError(e);
            }
            finally
            {
                context.Done();
            }
        }

        public override void Init(IDataStore dataStore)
        {
            base.Init(dataStore);

            // With no protocol navigation parameter this passes null, which the overload ignores.
            var protocolParts = dataStore.GetNavigationParameter<ProtocolNavigationParameters>()?.Protocol;
            this.Init(protocolParts);
        }

        public void Init(ProtocolParts protocolParts)
        {
            if (protocolParts != null)
            {
                this.InitialScroll = protocolParts.GetParameter("Section");
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            this.WillChangeTheme = null;
            // Detached here because StartAsync re-attaches it on every start; afterwards a
            // destroyed instance no longer rebuilds on market changes.
            this.marketChangeService.MarketChanged -= this.OnMarketChanged;
        }

        /// <summary>
        /// Clearing first makes the method repeatable: each market change or reload replaces the
        /// two sections rather than appending copies.
        /// </summary>
        private void LoadSections()
        {
            this.Sections.Clear();

            this.Sections.Add(new SettingSection
            {
                Key = "Account",
                Name = this.strings.GetString("account"),
                Items = new System.Collections.Generic.List<SettingItem>
                {
                    new SettingItem
                    {
                        // Navigation commands capture this view model and resolve their targets
                        // only when run. The web-page items look up IUrls through the locator each
                        // time, passing the localized "settings" text as referrer.
                        Glyph = "Settings_Topics",
                        Label = this.strings.GetString("follow_topics"),
                        Value = string.Empty,
                        NavigationCommand = new RelayCommand(() => this.navigator.NavigateTo(typeof(TopicCardsViewModel), referrer: this.strings.GetString("settings")))
                    },
                    new SettingItem
                    {
                        Glyph = "Settings_Issues",
                        Label = this.strings.GetString("report_feedback"),
                        Value = string.Empty,
                        NavigationCommand = new RelayCommand(() => this.navigator.NavigateTo(new Uri(Locator.Instance.Resolve<IUrls>().FeedbackReportUrl), referrer: this.strings.GetString("settings")))
                    },
                }
            });

            this.Sections.Add(new SettingSection
            {
                Key = "Settings",
                Name = this.strings.GetString("settings"),
                Items = new System.Collections.Generic.List<SettingItem>
                {
                    new SettingItem
                    {
                        // The toggle state is read live from the theme settings, so it stays
                        // correct after a flip without rebuilding the item.
                        Glyph = "Settings_DarkTheme",
                        Label = this.strings.GetString("settings_dark_theme"),
                        Value = string.Empty,
                        ToggleValue = () => this.themeSettings.CurrentTheme == Themes.Dark,
                        ToggleCommand = new RelayCommand(() =>
                        {
                            this.WillChangeTheme?.Invoke();

                            // Dark becomes Light, and any other value, e.g. Light, becomes Dark,
                            // after which ToggleValue returns true.
                            if (this.themeSettings.CurrentTheme == Themes.Dark)
                            {
                                this.themeSettings.CurrentTheme = Themes.Light;
                            }
                            else
                            {
                                this.themeSettings.CurrentTheme = Themes.Dark;
                            }
                            
                            // Only marks the sections stale; the current list stays in place until
                            // the next StartAsync rebuilds it.
                            this.sectionsLoaded = false;
                        })
                    },
                    new SettingItem
                    {
                        Glyph = "Settings_Notifications",
                        Label = this.strings.GetString("settings_notifications"),
                        Value = string.Empty,
                        NavigationCommand = new RelayCommand(() => this.navigator.NavigateToNotificationSettings("SettingsViewModel"))
                    },

                    new SettingItem
                    {
                        Glyph = "Settings_ContactInfo",
                        Label = this.strings.GetString("settings_contact_info"),
                        Value = string.Empty,
                        NavigationCommand = new RelayCommand(() => this.navigator.NavigateTo(new Uri(Locator.Instance.Resolve<IUrls>().ContactInfoUrl), referrer: this.strings.GetString("settings")))
                    }
                }
            });

            // Raised after both sections are added, so listeners see the full list.
            this.OnSectionsUpdated();
        }

        /// <summary>
        /// The new market info is not used; the handler simply rebuilds every section.
        /// </summary>
        private void OnMarketChanged(object sender, MarketInfo newMarketInfo)
        {
            this.LoadSections();
        }
    }
}
