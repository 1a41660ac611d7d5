// Stand-in for the AndroidX Fragment binding (AndroidX.Fragment.App): fragments with the lifecycle methods the
// app overrides, fragment managers that keep their fragments and record the transactions committed (for the
// device to carry out), and FragmentPagerAdapter.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Android.App.Activity
    {
        private FragmentManager fragmentManager;

        public FragmentManager SupportFragmentManager => fragmentManager ??= new FragmentManager(this, null);
    }

    public class Fragment : Java.Lang.Object
    {
        private FragmentManager childFragmentManager;

        public Fragment()
        {
        }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The activity hosting the fragment; set when it is added.</summary>
        public FragmentActivity Activity => ParentFragmentManager?.Activity;

        /// <summary>The host activity once the fragment is attached, as Android's getContext (whatever context an
        /// override hands on to base.OnAttach).</summary>
        public Context Context => IsAttached ? Activity : null;

        /// <summary>Set by the device from OnAttach until OnDestroy.</summary>
        internal bool IsAttached { get; set; }

        public View View { get; internal set; }

        public Bundle Arguments { get; set; }

        public string Tag { get; internal set; }

        /// <summary>The id of the container view the fragment was added to.</summary>
        public int Id { get; internal set; }

        public FragmentManager ParentFragmentManager { get; internal set; }

        public FragmentManager ChildFragmentManager => childFragmentManager ??= new FragmentManager(null, this);

        public Resources Resources => (Context ?? throw new InvalidOperationException("Fragment " + this + " not attached to a context.")).Resources;

        public void StartActivity(Intent intent)
        {
            (Context ?? throw new InvalidOperationException("Fragment " + this + " not attached to a context.")).StartActivity(intent);
        }

        public virtual void OnAttach(Context context)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroyView()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        public virtual void OnHiddenChanged(bool hidden)
        {
        }

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(FragmentActivity activity, Fragment parent)
        {
            Host = activity;
            Parent = parent;
        }

        /// <summary>The transactions committed and not yet carried out, oldest first.</summary>
        public static ConcurrentQueue<FragmentTransaction> PendingTransactions { get; } = new ConcurrentQueue<FragmentTransaction>();

        public Fragment Parent { get; }

        public FragmentActivity Activity => Host ?? Parent?.Activity;

        /// <summary>The fragments added, in order.</summary>
        public IList<Fragment> Fragments { get; } = new List<Fragment>();

        private FragmentActivity Host { get; }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        internal FragmentTransaction(FragmentManager manager)
        {
            Manager = manager;
        }

        public enum Command
        {
            Add,
            Replace,
            Remove
        }

        public FragmentManager Manager { get; }

        /// <summary>The operations, in order: what to do, the container view id, the fragment, its tag.</summary>
        public IList<(Command Command, int ContainerViewId, Fragment Fragment, string Tag)> Operations { get; } =
            new List<(Command, int, Fragment, string)>();

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag = null)
        {
            Operations.Add((Command.Add, containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag = null)
        {
            Operations.Add((Command.Replace, containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            Operations.Add((Command.Remove, fragment.Id, fragment, fragment.Tag));
            return this;
        }

        public int Commit()
        {
            FragmentManager.PendingTransactions.Enqueue(this);
            return FragmentManager.PendingTransactions.Count;
        }
    }

    public abstract class FragmentPagerAdapter : ViewPager.Widget.PagerAdapter
    {
        protected FragmentPagerAdapter(FragmentManager fm)
        {
            FragmentManager = fm;
        }

        public FragmentManager FragmentManager { get; }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;
    }
}
