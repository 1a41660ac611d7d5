/*
 * Lets an object receive events without the subscription keeping it alive: the listener reaches
 * its target only through a weak reference and forwards each event while the target still exists.
 * After the target has been collected, the next event calls Detach instead, which runs the detach
 * callback so the owner can unsubscribe the listener from the source.
 */
using System;

namespace Shared.Core.Infrastructure.Events
{
    public sealed class WeakEventListener<TInstance, TSource, TEventArgs> where TInstance : class
    {
        private readonly WeakReference weakInstance;

        public WeakEventListener(TInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }
            weakInstance = new WeakReference(instance);
        }

        public Action<TInstance, TSource, TEventArgs> OnEventAction { get; set; }

        public Action<WeakEventListener<TInstance, TSource, TEventArgs>, TSource> OnDetachAction { get; set; }

        public void OnEvent(TSource source, TEventArgs eventArgs)
        {
            TInstance instance = weakInstance.Target as TInstance;
            if ((instance != null) && weakInstance.IsAlive)
            {
                OnEventAction?.Invoke(instance, source, eventArgs);
            }
            else
            {
                Detach(source);
            }
        }

        public void Detach(TSource source)
        {
            OnDetachAction?.Invoke(this, source);
            OnDetachAction = null;
            // OnDetachAction was cleared above, so a second Detach call only clears the target
            // again.
            weakInstance.Target = null;
        }
    }
}
