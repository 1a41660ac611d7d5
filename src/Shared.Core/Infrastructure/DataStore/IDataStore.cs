namespace Shared.Core.Infrastructure.DataStore
{
    /// <summary>
    /// Interface that exposes a simple catchall pool for ephemeral data.
    /// This class is used for storing and retrieving passed in parameters from views, etc.
    /// </summary>
    public interface IDataStore
    {
        /// <summary>
        /// Registers the specified identifier with an associated object.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="obj">The items to be stored.</param>
        void Register(string id, object obj);

        /// <summary>
        /// Gets the specified item by identifier.
        /// Note: It does not remove the item from the pool.
        /// </summary>
        /// <typeparam name="T">The parameter you want to retrieve.</typeparam>
        /// <param name="id">The identifier.</param>
        /// <returns>The item you are seeking, if not found returns null.</returns>
        T Get<T>(string id)
            where T : class;

        /// <summary>
        /// Removes the specified item by identifier.
        /// Note: Use this if you want to remove the item from the pool after retrieving.
        /// </summary>
        /// <typeparam name="T">The parameter you want to retrieve.</typeparam>
        /// <param name="id">The identifier.</param>
        /// <returns>The item you are seeking, if not found returns null.</returns>
        T Remove<T>(string id)
            where T : class;
    }
}
