/*
 * Plain data holders describing one settings screen. A section groups items under a key and a
 * name, and each item carries display text plus optional navigation or toggle behaviour. The
 * check-button variant adds a checked state, attached data and a selection callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;

namespace Shared.Core.ViewModels.Settings
{
    public class SettingSection
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public List<SettingItem> Items { get; set; } = new List<SettingItem>();
    }

    public class SettingItem
    {
        public string Key { get; set; }

        public string Label { get; set; }

        public string Details { get; set; }

        public string Value { get; set; }

        public ICommand NavigationCommand { get; set; }

        public ICommand ToggleCommand { get; set; }

        /// <summary>
        /// Read on demand for the toggle's current state, instead of storing a bool.
        /// </summary>
        public Func<bool> ToggleValue { get; set; }

        public string Glyph { get; set; }
    }

    public class CheckButtonSettingItem : SettingItem
    {
        public string DisplayName { get; set; }

        public object Data { get; set; }

        public bool IsChecked { get; set; }

        public Action<CheckButtonSettingItem> SelectedAction { get; set; }
    }
}
