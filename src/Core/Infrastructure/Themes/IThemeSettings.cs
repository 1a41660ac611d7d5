/*
 * Exposes the current theme as a settable property, with a ThemeChanged event.
 */
using System;

namespace Shared.Core.Infrastructure.Themes 
{
    public interface IThemeSettings
    {
        event EventHandler ThemeChanged;

        Themes CurrentTheme { get; set; }
    }
}
