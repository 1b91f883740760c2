using System;

using Obravel.Logger;

namespace Obravel.Storage
{
    /// <summary>
    /// The storage core: the cache, persistence and log the server hands it, and each thread's version.
    /// </summary>
    public static class Storage
    {
        /// <summary>
        /// The storage version of the current thread.
        /// </summary>
        [ThreadStatic]
        public static int Version;

        /// <summary>
        /// Cache of storage items.
        /// </summary>
        public static IStorageInstanceCache InstanceCache { get; private set; }

        /// <summary>
        /// Store of the values of the storage keys.
        /// </summary>
        public static IStoragePersistence Persistence { get; private set; }

        /// <summary>
        /// The server's log.
        /// </summary>
        public static ILog Log { get; private set; }

        /// <summary>
        /// Keeps the cache, persistence and log the storage works with.
        /// </summary>
        public static void Init(IStorageInstanceCache instanceCache, IStoragePersistence persistence, ILog log)
        {
            InstanceCache = instanceCache;
            Persistence = persistence;
            Log = log;
        }
    }
}
