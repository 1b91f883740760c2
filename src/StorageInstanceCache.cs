using System.Collections.Concurrent;
using System.Linq;

using Obravel.Logger;

namespace Obravel.Storage.Logic
{
    /// <summary>
    /// Class for storing <see cref="BaseStorageItem"/> in a shared static cache
    /// </summary>
    public class StorageInstanceCache : IStorageInstanceCache
    {
        /// <summary>
        /// Static, so every instance shares one process-wide cache. Entries are keyed by the key's
        /// text plus version, so each version of a key has its own entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, BaseStorageItem> Cache = new ConcurrentDictionary<string, BaseStorageItem>();

        /// <summary>
        /// Trying get storage item from cache
        /// </summary>
        public bool TryGetInstance(StorageKey key, int version, out BaseStorageItem obj)
        {
            return Cache.TryGetValue(CacheKey(key, version), out obj);
        }

        /// <summary>
        /// Add or update storage item in cache
        /// </summary>
        public T Add<T>(StorageKey key, int version, T item) where T : BaseStorageItem
        {
            // The given item always replaces any existing entry for the same key and version, and
            // that item is returned.
            return (T)Cache.AddOrUpdate(CacheKey(key, version), item, (s, storageItem) => item);
        }

        /// <summary>
        /// Remove storage item from cache
        /// </summary>
        public bool TryRemove(long key)
        {
            // Entries are keyed "<key>.<version>", so every version of the key is removed.
            BaseStorageItem i;
            bool removed = false;
            foreach (var cacheKey in Cache.Keys.Where(x => x.StartsWith(key + ".")))
                removed |= Cache.TryRemove(cacheKey, out i);
            return removed;
        }

        /// <summary>
        /// Clear cache
        /// </summary>
        public void Clear()
        {
            Cache.Clear();
        }

        private static string CacheKey(StorageKey key, int version)
        {
            // The key's text, a dot, then the version.
            return string.Format("{0}.{1}", key, version);
        }
    }
}
