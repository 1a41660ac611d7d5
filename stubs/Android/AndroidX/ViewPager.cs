// Stand-in for the AndroidX ViewPager binding (AndroidX.ViewPager.Widget): a pager keeps its adapter, current
// page and page-change listeners; the device asks the adapter for the pages it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionNone = -2;
        public const int PositionUnchanged = -1;

        /// <summary>How many times NotifyDataSetChanged was called.</summary>
        public int DataSetChangedCount { get; private set; }

        public abstract int Count { get; }

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;

        /// <summary>Raised by NotifyDataSetChanged (a linked TabLayout refills its tabs).</summary>
        internal event Action Changed;

        /// <summary>
        /// Only counts the call and raises Changed. AndroidX, by contrast, has the pager re-ask the
        /// adapter for its item positions straight away.
        /// </summary>
        public void NotifyDataSetChanged()
        {
            DataSetChangedCount++;
            Changed?.Invoke();
        }
    }

    [Android.Runtime.Register("androidx/viewpager/widget/ViewPager")]
    public class ViewPager : ViewGroup
    {
        private readonly List<IOnPageChangeListener> listeners = new List<IOnPageChangeListener>();
        private PagerAdapter adapter;
        private int currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);

            void OnPageSelected(int position);

            void OnPageScrollStateChanged(int state);
        }

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                adapter = value;
                AdapterChanged?.Invoke();
            }
        }

        /// <summary>Raised when the adapter is set (a linked TabLayout refills its tabs).</summary>
        internal event Action AdapterChanged;

        public int CurrentItem
        {
            get => currentItem;
            // Any value is stored, even with no adapter and outside the page range, and listeners
            // get only OnPageSelected. AndroidX ignores the call without a non-empty adapter and
            // clamps the value to the pages.
            set
            {
                var changed = value != currentItem;
                currentItem = value;
                if (changed)
                {
                    foreach (var listener in listeners.ToList())
                    {
                        listener.OnPageSelected(value);
                    }
                }
            }
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => listeners.Add(listener);

        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => listeners.Remove(listener);

        public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
        {
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
            {
            }

            public virtual void OnPageSelected(int position)
            {
            }

            public virtual void OnPageScrollStateChanged(int state)
            {
            }
        }
    }
}
