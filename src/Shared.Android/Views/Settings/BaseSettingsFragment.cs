/*
 * Lays out the sections of a BaseSettingsViewModel as one flat list of rows in a RecyclerView, a
 * header row per section followed by a row per item. Subscriptions to the view model's three
 * update events start in InitializeViewWithViewModel and end in OnDestroy. The adapter lives from
 * the first BindFragment until OnDestroy and is only detached in OnDestroyView, so view recreation
 * reuses it. Each update event rebuilds the whole row list on the UI thread, and each BindFragment
 * rebuilds it from the current sections.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Shared.Android.Infrastructure.Extensions;
using Shared.Core.Infrastructure.Commands;
using Shared.Core.ViewModels.Settings;

namespace Shared.Android.Views.Settings
{
    /// <summary>
    /// A settings page: each section of the view model as a header followed by its items; an item with a toggle shows
    /// its value in a switch and flips it when tapped, any other item runs its navigation command.
    /// </summary>
    public abstract class BaseSettingsFragment<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : BaseSettingsViewModel
    {
        private RecyclerView settingsRecyclerView;
        private SettingsAdapter adapter;

        protected override int FragmentId => Resource.Layout.fragment_settings;

        protected override void InitializeView(View rootView, Bundle savedInstanceState)
        {
            base.InitializeView(rootView, savedInstanceState);

            settingsRecyclerView = rootView.FindViewById<RecyclerView>(Resource.Id.settingsRecyclerView);
            settingsRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
        }

        protected override void InitializeViewWithViewModel(Bundle savedInstanceState)
        {
            base.InitializeViewWithViewModel(savedInstanceState);

            // These stay subscribed while the view is destroyed and recreated. RefreshSections
            // tolerates having no view because it goes through Activity and the adapter, not the
            // RecyclerView.
            ViewModel.SectionsUpdated += OnSectionsUpdated;
            ViewModel.SectionUpdated += OnSectionUpdated;
            ViewModel.ItemUpdated += OnItemUpdated;
        }

        protected override void BindFragment(Bundle savedInstanceState)
        {
            base.BindFragment(savedInstanceState);

            if (adapter == null)
            {
                adapter = new SettingsAdapter();
            }

            if (settingsRecyclerView.GetAdapter() == null)
            {
                settingsRecyclerView.SetAdapter(adapter);
            }

            // Rebuilding on every bind picks up changes made while no view existed.
            adapter.SetSections(ViewModel.Sections);
        }

        /// <summary>
        /// Scrolls the list to the header of the section.
        /// </summary>
        protected void ScrollToSection(SettingSection section)
        {
            // A missing adapter or a section not in the list gives -1, and then the list does not
            // scroll.
            var position = adapter?.GetSectionPosition(section) ?? -1;
            if (position >= 0)
            {
                settingsRecyclerView.ScrollToPosition(position);
            }
        }

        public override void OnDestroyView()
        {
            // Detaches the adapter, which outlives this view until OnDestroy.
            settingsRecyclerView.SetAdapter(null);

            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            if (ViewModel != null)
            {
                ViewModel.SectionsUpdated -= OnSectionsUpdated;
                ViewModel.SectionUpdated -= OnSectionUpdated;
                ViewModel.ItemUpdated -= OnItemUpdated;
            }

            adapter?.Dispose();
            adapter = null;

            base.OnDestroy();
        }

        private void OnSectionsUpdated(object sender, EventArgs e)
        {
            // All three update events rebuild every row. The section and item indexes go unused,
            // so a single item change still rebinds the whole list.
            RefreshSections();
        }

        private void OnSectionUpdated(int sectionIndex)
        {
            RefreshSections();
        }

        private void OnItemUpdated(int sectionIndex, int itemIndex)
        {
            RefreshSections();
        }

        private void RefreshSections()
        {
            // Events can come from any thread. ViewModel.Sections is read when the posted action
            // runs, not when the event was raised.
            Activity?.RunOnUiThreadIfNotDestroyed(() => adapter?.SetSections(ViewModel.Sections));
        }

        private class SettingsAdapter : RecyclerView.Adapter
        {
            /// <summary>
            /// A header row is (section, null) and an item row is (section, item). Sections with 2
            /// and 1 items give 5 rows: header 0, two items, header 1, one item.
            /// </summary>
            private readonly List<(SettingSection Section, SettingItem Item)> rows = new List<(SettingSection Section, SettingItem Item)>();
            private readonly List<RecyclerView.ViewHolder> viewHolders = new List<RecyclerView.ViewHolder>();

            public override int ItemCount => rows.Count;

            public void SetSections(IEnumerable<SettingSection> sections)
            {
                // Clearing, refilling and notifying in one call keeps ItemCount in step with the
                // notification. Callers run it on the UI thread.
                rows.Clear();
                foreach (var section in sections)
                {
                    rows.Add((section, null));
                    foreach (var item in section.Items)
                    {
                        rows.Add((section, item));
                    }
                }

                NotifyDataSetChanged();
            }

            public int GetSectionPosition(SettingSection section)
            {
                // Tuple equality matches the header row of this section. In the 5-row example, the
                // second section is found at position 3. A null section gives -1 without
                // searching.
                return section == null ? -1 : rows.IndexOf((section, null));
            }

            public override int GetItemViewType(int position)
            {
                // A null item marks a header. The layout doubles as the view type, which
                // OnCreateViewHolder uses both to inflate and to pick the holder class.
                return rows[position].Item == null ? Resource.Layout.settings_section_header : Resource.Layout.settings_item;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var view = LayoutInflater.From(parent.Context).Inflate(viewType, parent, false);
                RecyclerView.ViewHolder viewHolder = viewType == Resource.Layout.settings_section_header
                    ? new SectionHeaderViewHolder(view)
                    : new SettingItemViewHolder(view);
                // Tracked so Dispose can dispose every holder, including ones not on screen.
                viewHolders.Add(viewHolder);

                return viewHolder;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // Only one cast succeeds, matching the holder class chosen for this row's view
                // type.
                var row = rows[position];
                (holder as SectionHeaderViewHolder)?.Bind(row.Section);
                (holder as SettingItemViewHolder)?.Bind(row.Item);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    foreach (var viewHolder in viewHolders)
                    {
                        viewHolder.Dispose();
                    }

                    viewHolders.Clear();
                }

                base.Dispose(disposing);
            }
        }

        private class SectionHeaderViewHolder : RecyclerView.ViewHolder
        {
            private readonly TextView titleTextView;

            public SectionHeaderViewHolder(View itemView)
                : base(itemView)
            {
                titleTextView = itemView.FindViewById<TextView>(Resource.Id.settingsSectionTitle);
            }

            public void Bind(SettingSection section)
            {
                titleTextView.Text = section.Name;
            }
        }

        private class SettingItemViewHolder : RecyclerView.ViewHolder
        {
            private readonly TextView labelTextView;
            private readonly TextView valueTextView;
            private readonly Switch toggle;
            private SettingItem item;

            public SettingItemViewHolder(View itemView)
                : base(itemView)
            {
                labelTextView = itemView.FindViewById<TextView>(Resource.Id.settingsItemLabel);
                valueTextView = itemView.FindViewById<TextView>(Resource.Id.settingsItemValue);
                toggle = itemView.FindViewById<Switch>(Resource.Id.settingsItemToggle);

                ItemView.Click += OnItemClick;
            }

            public void Bind(SettingItem settingItem)
            {
                item = settingItem;

                labelTextView.Text = item.Label;
                valueTextView.Text = item.Value;
                // An empty value is hidden rather than leaving a blank line.
                valueTextView.Visibility = string.IsNullOrEmpty(item.Value) ? ViewStates.Gone : ViewStates.Visible;
                toggle.Visibility = item.ToggleCommand != null ? ViewStates.Visible : ViewStates.Gone;
                // The switch is checked only when ToggleValue exists and returns true. A missing
                // delegate shows it unchecked.
                toggle.Checked = item.ToggleValue?.Invoke() == true;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    ItemView.Click -= OnItemClick;
                    // Drops the item so the disposed holder no longer references the view model's
                    // data.
                    item = null;
                }

                base.Dispose(disposing);
            }

            private void OnItemClick(object sender, EventArgs e)
            {
                // After the toggle runs, the value is read back instead of inverting the switch,
                // so the switch shows whatever state the command actually left.
                if (item?.ToggleCommand != null)
                {
                    item.ToggleCommand.TryExecute(null);
                    toggle.Checked = item.ToggleValue?.Invoke() == true;
                }
                else
                {
                    // An item with neither command does nothing when tapped.
                    item?.NavigationCommand?.TryExecute(null);
                }
            }
        }
    }
}
