/*
 * Base for settings screens. It keeps an observable list of sections, each holding items, and
 * offers three notifications that views can subscribe to. Derived classes fill Sections and then
 * call the protected raisers. The per-section and per-item raisers skip indices outside the
 * current collections rather than throwing. OnDestroy drops every subscriber so none is called
 * after teardown.
 */
using System.Collections.ObjectModel;
using Shared.Core.Infrastructure.Extensions;
using System.Linq;
using System.ComponentModel;
using System;

namespace Shared.Core.ViewModels.Settings
{
    public abstract class BaseSettingsViewModel : BaseViewModel, ISettingsViewModel
    {
        public event EventHandler SectionsUpdated;

        public event SectionUpdated SectionUpdated;

        public event ItemUpdated ItemUpdated;

        public ObservableCollection<SettingSection> Sections { get; } = new ObservableCollection<SettingSection>();

        public virtual string Title { get; protected set; }

        public virtual string Description { get; protected set; }

        public override void OnDestroy()
        {
            base.OnDestroy();
            this.SectionsUpdated = null;
            this.SectionUpdated = null;
            this.ItemUpdated = null;
        }

        protected void OnSectionsUpdated()
        {
            this.SectionsUpdated?.Invoke(this, EventArgs.Empty);
        }

        protected void OnSectionUpdated(int sectionIndex)
        {
            // Out-of-range indices raise nothing, e.g. index 2 when there are two sections.
            if (sectionIndex >= 0 && sectionIndex < this.Sections.Count)
            {
                this.SectionUpdated?.Invoke(sectionIndex);
            }
        }

        protected void OnItemUpdated(int sectionIndex, int itemIndex)
        {
            if (sectionIndex >= 0 && sectionIndex < this.Sections.Count)
            {
                var section = this.Sections[sectionIndex];

                if (itemIndex >= 0 && itemIndex < section.Items.Count)
                {
                    this.ItemUpdated?.Invoke(sectionIndex, itemIndex);
                }
            }
        }
    }
}
