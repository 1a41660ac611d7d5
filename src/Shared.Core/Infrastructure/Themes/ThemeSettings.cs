/*
 * Exposes the persisted app theme through the settings container, falling back to the configured
 * default, and raises ThemeChanged only when a stored change alters the theme.
 */
using System;
using Shared.Core.Infrastructure.Configuration;
using Shared.Core.Infrastructure.Settings;

namespace Shared.Core.Infrastructure.Themes
{
    public sealed class ThemeSettings : SettingsBase, IThemeSettings
    {
        private readonly IConfigurationManager configurationManager;

        public ThemeSettings(IConfigurationManager configurationManager, ISettingsContainer settingsContainer) : base(settingsContainer)
        {
            this.configurationManager = configurationManager;
        }

        public event EventHandler ThemeChanged;

        public Themes CurrentTheme
        {
            get
            {
                var defaultTheme = configurationManager.Custom.GetString("DefaultTheme") ?? Themes.Light.ToString();
                // If the stored or default text is not a Themes name, TryParse fails and the
                // getter returns default(Themes), the enum's zero value.
                Enum.TryParse(GetProperty(defaultTheme), out Themes theme);
                return theme;
            }
            set
            {
                // Read before SetProperty so the comparison sees the previous theme; setting the
                // same value stores it again but raises no event.
                var oldValue = CurrentTheme;
                SetProperty(value.ToString());

                if (oldValue != value)
                {
                    ThemeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
