namespace Shared.Android.Controls.Glide
{
    /// <summary>
    /// Offer is the one hook for resetting state before reuse. Anything it leaves uncleared carries
    /// over to the next user of the object.
    /// </summary>
    public interface IPoolable
    {
        /// <summary>
        /// Invoked when pool offers object to owning watcher.
        /// Gives object chance to update internal state and potentially return itself
        /// back to the pool.
        ///
        /// Can be used for example to call <code>Recyle</code> on a bitmap in the Glide
        /// engine or <code>Clear</code> on internal objects such as lists.
        ///
        /// If such behaviour is required when pool is shutting down a <code>Finalize</code>
        /// method should be used, however this should be used with care as there are no
        /// guarantees that any such method will ever be called.
        ///
        /// Implementers should be careful to call the parent <code>Offer</code> where appropriate.
        /// </summary>
        void Offer();
    }
}
