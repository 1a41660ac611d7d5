using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Shared.Core.ViewModels
{
    /// <summary>
    /// Provides a simple way of subscribing to <see cref="INotifyPropertyChanged.PropertyChanged"/> events.
    /// </summary>
    public sealed class NotifyPropertyChangedSubscriber : IDisposable
    {
        /// <summary>
        /// A <see cref="NotifyPropertyChangedSubscriber"/> that has no source.
        /// </summary>
        public static readonly NotifyPropertyChangedSubscriber NoSource = new NotifyPropertyChangedSubscriber();

        /// <summary>
        /// Used only for NoSource, which has no source. Actions subscribed on it run once and never
        /// again.
        /// </summary>
        NotifyPropertyChangedSubscriber()
        {
        }

        /// <summary>
        /// Creates a new <see cref="NotifyPropertyChangedSubscriber"/> that is connected to a particular <see cref="INotifyPropertyChanged"/> object.
        /// </summary>
        public NotifyPropertyChangedSubscriber(INotifyPropertyChanged source)
        {
            this.source = source;
            // Until Dispose unhooks it, the source's event holds a reference to this subscriber.
            this.source.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names match case-insensitively. A null PropertyName matches no subscription. Actions
            // run while the set is enumerated, so an action that calls Subscribe or Dispose here
            // makes the enumeration throw.
            foreach (var notifyPropertyChanged in actions.Where(tuple => string.Equals(tuple.Item1, e.PropertyName, StringComparison.OrdinalIgnoreCase)))
            {
                notifyPropertyChanged.Item2();
            }
        }

        /// <summary>
        /// Subscribes to a <see cref="INotifyPropertyChanged.PropertyChanged"/>.
        /// </summary>
        /// <param name="propertyName">Property name to subscribe to.</param>
        /// <param name="onPropertyChanged">Action to perform when <see cref="INotifyPropertyChanged.PropertyChanged"/> is raised.</param>
        public void Subscribe(string propertyName, Action onPropertyChanged)
        {
            if (onPropertyChanged != null)
            {
                // Runs once immediately so the caller sees the current value. This happens even
                // when propertyName is null and the action is not stored.
                onPropertyChanged();
            }

            if (propertyName != null && onPropertyChanged != null)
            {
                // Tuples compare by value, so the same name and delegate pair is stored only once.
                actions.Add(new Tuple<string, Action>(propertyName, onPropertyChanged));
            }
        }

        /// <summary>
        /// Disposes the <see cref="NotifyPropertyChangedSubscriber"/>.
        /// </summary>
        /// <param name="disposing">Indicates if this method is called from Dispose() or the finalyzer.</param>
        void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Do not dispose NoSource
                if (source != null)
                {
                    source.PropertyChanged -= OnPropertyChanged;
                    source = null;
                }

                actions.Clear();
            }
        }

        /// <summary>
        /// Implements <see cref="IDisposable.Dispose"/>.
        /// </summary>
        public void Dispose()
        {
            // Do not dispose NoSource
            if (this != NoSource)
            {
                // A repeated Dispose is harmless: source is already null and actions is empty.
                Dispose(true);
            }
        }

        INotifyPropertyChanged source;
        readonly HashSet<Tuple<string, Action>> actions = new HashSet<Tuple<string, Action>>();
    }
}
