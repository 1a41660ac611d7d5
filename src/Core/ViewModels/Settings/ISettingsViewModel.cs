/*
 * Describes a settings view model with observable sections. It raises events for all sections, for
 * one section by index, or for one item by section and item index.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Shared.Core.ViewModels.Settings 
{
    public interface ISettingsViewModel :
        ITitleProvider,
        IViewModel,
        INotifyPropertyChanged,
        ICanThrowErrors,
        ICanBeBusy
    {
        event EventHandler SectionsUpdated;
        event SectionUpdated SectionUpdated;
        event ItemUpdated ItemUpdated;
        ObservableCollection<SettingSection> Sections { get; }
    }

    public static class SettingSectionKeys
    {
        /// <summary>
        /// nameof gives the constant's own name, so Account equals "Account".
        /// </summary>
        public const string Account = nameof(Account);
        public const string Settings = nameof(Settings);
    }
}
