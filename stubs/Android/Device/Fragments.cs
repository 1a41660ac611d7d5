// Stand-in for AndroidX's FragmentManager machinery: carries out the committed transactions, moves fragments (and
// their child fragments) through OnAttach, OnCreate, OnCreateView, OnStart, OnResume and back as their host moves,
// and fills ViewPagers from their FragmentPagerAdapter (the current page's fragment is the pager's child).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;

namespace Android.Device
{
    internal sealed class Fragments
    {
        public const int Gone = 0;
        public const int Created = 1;
        public const int ViewCreated = 2;
        public const int Started = 3;
        public const int Resumed = 4;

        private readonly Dictionary<Fragment, int> states = new Dictionary<Fragment, int>();
        private readonly ConditionalWeakTable<ViewPager, PagerState> pagers = new ConditionalWeakTable<ViewPager, PagerState>();
        private readonly Func<Activity, int> activityState;

        public Fragments(Func<Activity, int> activityState)
        {
            this.activityState = activityState;
        }

        public int StateOf(Fragment fragment) => states.TryGetValue(fragment, out var state) ? state : Gone;

        /// <summary>Carries out the committed transactions; true if there were any.</summary>
        public bool ProcessTransactions()
        {
            var worked = false;
            while (FragmentManager.PendingTransactions.TryDequeue(out var transaction))
            {
                worked = true;
                var manager = transaction.Manager;
                foreach (var (command, containerId, fragment, tag) in transaction.Operations)
                {
                    if (command != FragmentTransaction.Command.Add)
                    {
                        var removed = command == FragmentTransaction.Command.Remove
                            ? new List<Fragment> { fragment }
                            : manager.Fragments.Where(f => f.Id == containerId).ToList();
                        removed.ForEach(Remove);
                    }

                    if (command != FragmentTransaction.Command.Remove)
                    {
                        Add(manager, fragment, containerId, tag);
                    }
                }
            }

            return worked;
        }

        /// <summary>Moves the fragments of an activity to the state its own state allows.</summary>
        public void Follow(Activity activity)
        {
            if (activity is FragmentActivity host)
            {
                var target = HostState(host.SupportFragmentManager);
                foreach (var fragment in host.SupportFragmentManager.Fragments.ToList())
                {
                    Move(fragment, target);
                }
            }
        }

        /// <summary>Fills the pagers in the view tree from their adapters; true if a page changed.</summary>
        public bool SyncPagers(View view)
        {
            var worked = view is ViewPager pager && SyncPager(pager);
            if (view is ViewGroup group)
            {
                for (var index = 0; index < group.ChildCount; index++)
                {
                    worked |= SyncPagers(group.GetChildAt(index));
                }
            }

            return worked;
        }

        /// <summary>Top-level fragments' classes, containers, tags and arguments, for an activity about to be recreated.</summary>
        public IList<(Type Type, int ContainerId, string Tag, Bundle Arguments)> Save(Activity activity)
        {
            return activity is FragmentActivity host
                ? host.SupportFragmentManager.Fragments.Select(f => (f.GetType(), f.Id, f.Tag, f.Arguments)).ToList()
                : new List<(Type, int, string, Bundle)>();
        }

        /// <summary>Adds again the saved fragments whose container the recreated activity left empty.</summary>
        public void Restore(Activity activity, IList<(Type Type, int ContainerId, string Tag, Bundle Arguments)> saved)
        {
            if (!(activity is FragmentActivity host))
            {
                return;
            }

            var pending = FragmentManager.PendingTransactions.Where(t => t.Manager == host.SupportFragmentManager)
                .SelectMany(t => t.Operations).Select(o => o.ContainerViewId).ToList();
            // A saved fragment is dropped if the recreated activity's OnCreate queued a
            // transaction on its container. The others come back as new instances that carry only
            // their arguments. Android restores every fragment with its saved state before
            // OnCreate's transactions run.
            foreach (var (type, containerId, tag, arguments) in saved.Where(s => !pending.Contains(s.ContainerId)))
            {
                var fragment = (Fragment)Activator.CreateInstance(type);
                fragment.Arguments = arguments;
                Add(host.SupportFragmentManager, fragment, containerId, tag);
            }
        }

        private void Add(FragmentManager manager, Fragment fragment, int containerId, string tag)
        {
            fragment.ParentFragmentManager = manager;
            fragment.Id = containerId;
            fragment.Tag = tag;
            manager.Fragments.Add(fragment);
            states[fragment] = Gone;
            Move(fragment, HostState(manager));
        }

        private void Remove(Fragment fragment)
        {
            Move(fragment, Gone);
            fragment.ParentFragmentManager?.Fragments.Remove(fragment);
        }

        private int HostState(FragmentManager manager)
        {
            if (manager.Parent != null)
            {
                return StateOf(manager.Parent);
            }

            return manager.Activity == null ? Gone : activityState(manager.Activity);
        }

        private void Move(Fragment fragment, int target)
        {
            var state = StateOf(fragment);
            while (state < target)
            {
                state++;
                switch (state)
                {
                    case Created:
                        fragment.IsAttached = true;
                        fragment.OnAttach(fragment.Activity);
                        // OnCreate always gets null, even for a fragment made again by Restore.
                        // Android passes the fragment's saved state when it is recreated.
                        fragment.OnCreate(null);
                        break;
                    case ViewCreated:
                        var container = Container(fragment);
                        // OnCreateView gets a null saved state, and no OnViewCreated follows.
                        // AndroidX calls OnViewCreated as soon as OnCreateView returns a view.
                        fragment.View = fragment.OnCreateView(LayoutInflater.From(fragment.Activity), container, null);
                        if (fragment.View != null && container != null && !(container is ViewPager))
                        {
                            container.AddView(fragment.View);
                        }

                        break;
                    case Started:
                        fragment.OnStart();
                        break;
                    case Resumed:
                        fragment.OnResume();
                        break;
                }

                states[fragment] = state;
                MoveChildren(fragment, state);
            }

            while (state > target)
            {
                MoveChildren(fragment, state - 1);
                switch (state)
                {
                    case Resumed:
                        fragment.OnPause();
                        break;
                    case Started:
                        fragment.OnStop();
                        break;
                    case ViewCreated:
                        fragment.OnDestroyView();
                        if (fragment.View?.Parent is ViewGroup parent)
                        {
                            parent.RemoveView(fragment.View);
                        }

                        fragment.View = null;
                        break;
                    case Created:
                        // No OnDetach is called after OnDestroy, as AndroidX does.
                        fragment.OnDestroy();
                        fragment.IsAttached = false;
                        break;
                }

                state--;
                states[fragment] = state;
            }

            if (state == Gone)
            {
                states.Remove(fragment);
            }
        }

        private void MoveChildren(Fragment fragment, int target)
        {
            foreach (var child in fragment.ChildFragmentManager.Fragments.ToList())
            {
                Move(child, target);
            }
        }

        private static ViewGroup Container(Fragment fragment)
        {
            if (fragment.Id == 0)
            {
                return null;
            }

            var manager = fragment.ParentFragmentManager;
            var host = manager.Parent != null ? manager.Parent.View : manager.Activity?.Window.DecorView;
            return host?.FindViewById(fragment.Id) as ViewGroup
                ?? throw new InvalidOperationException("No view found for id 0x" + fragment.Id.ToString("x") + " for fragment " + fragment.GetType().Name);
        }

        private bool SyncPager(ViewPager pager)
        {
            if (!(pager.Adapter is FragmentPagerAdapter adapter))
            {
                return false;
            }

            var state = pagers.GetValue(pager, _ => new PagerState());
            var worked = false;
            if (state.Adapter != adapter || state.Changes != adapter.DataSetChangedCount)
            {
                foreach (var page in state.Pages.ToList())
                {
                    if (state.Adapter != adapter || adapter.GetItemPosition(page.Value) == PagerAdapter.PositionNone)
                    {
                        Remove(page.Value);
                        state.Pages.Remove(page.Key);
                    }
                }

                state.Adapter = adapter;
                state.Changes = adapter.DataSetChangedCount;
                worked = true;
            }

            var shown = default(View);
            // Only the current page's fragment is made, and pages made earlier stay added at their
            // host's state with their view out of the pager. AndroidX also makes the pages within
            // the offscreen limit, one on each side by default, and detaches the farther ones.
            if (adapter.Count > 0)
            {
                var position = Math.Max(0, Math.Min(pager.CurrentItem, adapter.Count - 1));
                var itemId = adapter.GetItemId(position);
                if (!state.Pages.TryGetValue(itemId, out var fragment))
                {
                    fragment = adapter.GetItem(position);
                    state.Pages[itemId] = fragment;
                    Add(adapter.FragmentManager, fragment, pager.Id, "android:switcher:" + pager.Id + ":" + itemId);
                    worked = true;
                }

                shown = fragment.View;
            }

            if (pager.ChildCount != (shown == null ? 0 : 1) || (shown != null && pager.GetChildAt(0) != shown))
            {
                pager.RemoveAllViews();
                if (shown != null)
                {
                    pager.AddView(shown);
                }

                worked = true;
            }

            return worked;
        }

        private sealed class PagerState
        {
            public PagerAdapter Adapter { get; set; }

            public int Changes { get; set; } = -1;

            public Dictionary<long, Fragment> Pages { get; } = new Dictionary<long, Fragment>();
        }
    }
}
