namespace Shared.Core.Infrastructure.Extensions
{
    using System;
    using Shared.Core.Infrastructure.DataStore;

    /// <summary>
    /// Both values live under fixed keys, so every caller reads and writes the same two entries in
    /// the data store.
    /// </summary>
    public static class IDataStoreExtensions
    {
        // Well-known identifier used to store/retrieve the navigation parameter.
        private const string NavigationParameterId = "NavigationParameterId";
        
        // Well-known identifier used to store/retrieve the navigation delegate.
        private const string NavigationDelegateId = "NavigationDelegateId";

        // Populates the data store with the navigation parameter.
        public static void RegisterNavigationParameter(this IDataStore dataStore, object obj)
        {
            dataStore.Register(NavigationParameterId, obj);
        }

        // Retrieves the navigation parameter from the data store, assuming that the navigation parameter has already been registered.
        public static T GetNavigationParameter<T>(this IDataStore dataStore) where T : class
        {
            // The class constraint limits T to reference types; it should match the type that was
            // registered.
            return dataStore.Get<T>(NavigationParameterId);
        }

        // Populates the data store with the navigation delegate.
        public static void RegisterNavigationDelegate(this IDataStore dataStore, Action action)
        {
            dataStore.Register(NavigationDelegateId, action);
        }

        // Retrieves the navigation delegate from the data store, assuming that the navigation delegate has already been registered.
        public static Action GetNavigationDelegate(this IDataStore dataStore)
        {
            // Returns whatever the store holds under the delegate key, as an Action.
            return dataStore.Get<Action>(NavigationDelegateId);
        }
    }
}
