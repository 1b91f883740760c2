namespace Obravel.Storage
{
    /// <summary>
    /// Cache of storage items by key and version.
    /// </summary>
    public interface IStorageInstanceCache
    {
        /// <summary>
        /// Trying get storage item from cache
        /// </summary>
        bool TryGetInstance(StorageKey key, int version, out BaseStorageItem obj);

        /// <summary>
        /// Add or update storage item in cache
        /// </summary>
        T Add<T>(StorageKey key, int version, T item) where T : BaseStorageItem;

        /// <summary>
        /// Remove storage item from cache
        /// </summary>
        bool TryRemove(long key);

        /// <summary>
        /// Clear cache
        /// </summary>
        void Clear();
    }
}
