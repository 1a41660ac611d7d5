/*
 * Keeps objects in a map from string id to object, backed by a ConcurrentDictionary.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Shared.Core.Infrastructure.DataStore
{
    public class GlobalDataStore : IDataStore
    {
        private IDictionary<string, object> registry = new ConcurrentDictionary<string, object>();

        public void Register(string id, object obj)
        {
            // Overwrites any earlier object stored under the same id.
            registry[id] = obj;
        }

        public T Get<T>(string id) where T : class
        {
            object obj;
            registry.TryGetValue(id, out obj);
            // Returns null when the id is absent or when the stored object is not a T.
            return obj as T;
        }

        public T Remove<T>(string id) where T : class
        {
            T data = Get<T>(id);
            // Removes the entry even when it is not a T, in which case the method returns null.
            registry.Remove(id);
            return data;
        }
    }
}
