/*
 * Extends ObservableCollection so that whole ranges can be replaced, added at either end or
 * removed from either end while raising one batch of change events instead of one per item. Each
 * range method edits the protected Items list directly, which skips the base class's per-item
 * notifications, and then calls RaisePropertyChangedNotifications once with the action, the
 * affected items and their starting index. AddStructuredData raises a Reset event carrying a flag
 * and leaves the items untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Shared.Core.Infrastructure.Collections
{
    public class ObservableCollectionWithRange<T> : ObservableCollection<T>
    {
        public ObservableCollectionWithRange() : base()
        {
        }

        public ObservableCollectionWithRange(IEnumerable<T> collection) : base(collection)
        {
        }

        public void ReplaceAll(IEnumerable<T> newItems)
        {
            this.Items.Clear();
            // A null sequence is treated as empty, so the collection is left cleared and a Reset
            // is still raised.
            foreach (var newItem in newItems ?? Enumerable.Empty<T>())
            {
                this.Items.Add(newItem);
            }

            this.RaisePropertyChangedNotifications(NotifyCollectionChangedAction.Reset, null, -1, false);
        }

        public void AppendRange(IEnumerable<T> newItems)
        {
            var newItemsList = newItems?.ToList();
            if (newItemsList is null || !newItemsList.Any())
            {
                return;
            }

            // The first added item lands at the old count: appending two items to three gives a
            // starting index of 3.
            var startIndex = this.Items.Count;
            foreach (var item in newItemsList)
            {
                this.Items.Add(item);
            }

            this.RaisePropertyChangedNotifications(NotifyCollectionChangedAction.Add, newItemsList, startIndex, false);
        }

        public void PrependRange(IEnumerable<T> newItems)
        {
            var newItemsList = newItems?.ToList();
            if (newItemsList is null || !newItemsList.Any())
            {
                return;
            }

            // Inserting from the last new item backwards at index 0 keeps the new items in their
            // given order: prepending [a, b] to [x] inserts b, then a, giving [a, b, x].
            for (int i = newItemsList.Count - 1; i >= 0; i--)
            {
                this.Items.Insert(0, newItemsList[i]);
            }

            this.RaisePropertyChangedNotifications(NotifyCollectionChangedAction.Add, newItemsList, 0, false);
        }

        public void RemoveRangeFront(int count, bool clearItemsOnRemoval = true)
        {
            if (count == 0 || this.Count == 0)
            {
                return;
            }

            // Requests larger than the collection are clamped, so asking for 10 of 4 items removes
            // all 4.
            var removeCount = Math.Min(count, this.Count);

            var removedItems = new List<T>();
            for (int i = 0; i < removeCount; i++)
            {
                removedItems.Add(this.Items[0]);
                this.Items.RemoveAt(0);
            }

            this.RaisePropertyChangedNotifications(NotifyCollectionChangedAction.Remove, removedItems, 0, clearItemsOnRemoval);
        }

        public void RemoveRangeEnd(int count, bool clearItemsOnRemoval = true)
        {
            if (count == 0 || this.Count == 0)
            {
                return;
            }

            var removeCount = Math.Min(count, this.Count);
            // Removal runs from the last index down and inserts each item at the front of
            // removedItems, so the event lists them in collection order: with 5 items and count 2,
            // startIndex is 3, indices 4 then 3 are removed, and the list reads [item3, item4].
            var startIndex = this.Count - removeCount;

            var removedItems = new List<T>();
            for (int i = this.Count - 1; i >= startIndex; i--)
            {
                removedItems.Insert(0, this.Items[i]);
                this.Items.RemoveAt(i);
            }

            this.RaisePropertyChangedNotifications(NotifyCollectionChangedAction.Remove, removedItems, startIndex, clearItemsOnRemoval);
        }

        public void AddStructuredData()
        {
            this.OnCollectionChanged(new NotifyCollectionChangedWithRangeEventArgs(NotifyCollectionChangedAction.Reset, addStructuredData: true));
        }

        private void RaisePropertyChangedNotifications(NotifyCollectionChangedAction action, System.Collections.IList newItems, int startIndex, bool clearItemsOnRemoval)
        {
            // Count and the indexer name Item[] are announced before the collection change, the
            // same order ObservableCollection uses for single-item edits.
            this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            this.OnCollectionChanged(new NotifyCollectionChangedWithRangeEventArgs(action, newItems, startIndex, clearItemsOnRemoval));
        }
    }
}
