using System.Collections.Specialized;

namespace Shared.Core.Infrastructure.Collections
{
    /// <summary>
    /// Event args that carry two extra flags for handlers: ClearItemsOnRemoval for Add/Remove
    /// batches and AddStructuredData for item-less events.
    /// </summary>
    public class NotifyCollectionChangedWithRangeEventArgs : NotifyCollectionChangedEventArgs
    {
        /// <summary>
        /// Gets a flag indicating whether the changed items collection should be
        /// cleared when the collection change is handled by the UI.
        /// </summary>
        public bool ClearItemsOnRemoval { get; }

        /// <summary>
        /// Set only by the item-less constructor, so it is always false on events that carry a
        /// changed-items list.
        /// </summary>
        public bool AddStructuredData { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NotifyCollectionChangedWithRangeEventArgs"/> class with
        /// options to specify whether the changed items collection should be cleared
        /// when the collection change is handled by the UI.
        /// </summary>
        public NotifyCollectionChangedWithRangeEventArgs(NotifyCollectionChangedAction action, System.Collections.IList changedItems, int startingIndex, bool clearItemsOnRemoval = true)
            : base(action, changedItems, startingIndex)
        {
            // AddStructuredData stays false here.
            ClearItemsOnRemoval = clearItemsOnRemoval;
        }

        /// <summary>
        /// For actions that carry no items, such as Reset. ClearItemsOnRemoval stays false on this
        /// path.
        /// </summary>
        public NotifyCollectionChangedWithRangeEventArgs(NotifyCollectionChangedAction action, bool addStructuredData = false)
            : base(action)
        {
            AddStructuredData = addStructuredData;
        }
    }
}
