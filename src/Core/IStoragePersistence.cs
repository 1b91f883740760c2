using System.Collections.Generic;

namespace Obravel.Storage
{
    /// <summary>
    /// Reads the stored values and versions of the storage keys.
    /// </summary>
    public interface IStoragePersistence
    {
        /// <summary>
        /// The value of a key at exactly this version, or null.
        /// </summary>
        byte[] LoadKey(StorageKey key, int version);

        /// <summary>
        /// Removes a key.
        /// </summary>
        void Remove(long key);

        /// <summary>
        /// Clears the store.
        /// </summary>
        void Clear();

        /// <summary>
        /// The current storage version.
        /// </summary>
        int GetVersion();

        /// <summary>
        /// The key's newest version at or below version; 0 means the current version.
        /// </summary>
        int GetVersion(StorageKey key, int version);

        /// <summary>
        /// Each key's newest version at or below version.
        /// </summary>
        IDictionary<StorageKey, int> GetVersions(HashSet<StorageKey> keys, int version);

        /// <summary>
        /// The newest values of the keys, up to the highest version asked.
        /// </summary>
        Dictionary<StorageKey, byte[]> LoadKeys(IDictionary<StorageKey, int> keyVersions);
    }
}
