/*
 * Reads storage pair values and versions through the calling thread's database context. LoadKey
 * takes an exact version. GetVersion resolves the newest version not above a given one and
 * memoizes the answer per key and version. GetVersions and LoadKeys do the same resolution for
 * many keys, with one query each.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Obravel.Storage.DAL;

namespace Obravel.Storage.Logic
{
	public class StoragePersistence : IStoragePersistence
	{
		public byte[] LoadKey(StorageKey key, int version)
		{
            // Matches the exact version only; returns null when that key has no row at that
            // version.
            return StorageServer.StorageContextCurrent().StoragePairs.Where(x => x.Key == key.Key && x.Version == version).Select(x => x.Value).FirstOrDefault();
		}

	    public void Remove(long key)
	    {
	    }

		public void Clear()
		{
		}

        public int GetVersion()
        {
            return StorageLogic.GetVersion();
        }

        private static readonly ConcurrentDictionary<string, int> VersionCache = new ConcurrentDictionary<string, int>();
		public int GetVersion(StorageKey key, int version)
		{
            // Version 0 stands for the current global version.
            if (version == 0)
                version = StorageLogic.GetVersion();

            string cacheKey = string.Format("{0}.{1}", key, version);
            int fromCache;
            // The memo is keyed "<key>.<version>"; a hit returns without a query.
            if (VersionCache.TryGetValue(cacheKey, out fromCache))
            {
                return fromCache;
            }

		    // Newest Version at or below the requested one, or 0 when the key has no such row, and
		    // that 0 is cached too. Example: rows at 2, 5 and 9 with version 7 give 5.
		    fromCache = StorageServer.StorageContextCurrent().StoragePairs.Where(x => x.Key == key.Key && x.Version <= version).OrderByDescending(x => x.Version).Select(x => x.Version).FirstOrDefault();
            VersionCache.AddOrUpdate(cacheKey, fromCache, (s, i) => fromCache);
		    return fromCache;
		}

        public IDictionary<StorageKey, int> GetVersions(HashSet<StorageKey> keys, int version)
        {
            Dictionary<StorageKey, int> data = new Dictionary<StorageKey, int>();
            if (!keys.Any()) return data;

            var lKeys = keys.Select(x => x.Key).ToList();
            // One grouped query yields each key's highest Version not above version; keys with no
            // such row are left out of the result.
            var versions = StorageServer.StorageContextCurrent().StoragePairs.Where(x => lKeys.Contains(x.Key) && x.Version <= version).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.Max(y => y.Version));

            foreach (var key in keys)
            {
                int v;
                if (versions.TryGetValue(key.Key, out v))
                {
                    data.Add(key, v);
                }
            }

            return data;
        }

        public Dictionary<StorageKey, byte[]> LoadKeys(IDictionary<StorageKey, int> keyVersions)
        {
            Dictionary<StorageKey, byte[]> data = new Dictionary<StorageKey, byte[]>();
            if (!keyVersions.Any()) return data;
            var keys = keyVersions.Keys.Select(x => x.Key).ToList();
            // All keys are filtered by the largest requested version, so each key gets its newest
            // value at or below that maximum rather than at its own version. Example: {A:3, B:7}
            // loads A's newest value at or below 7.
            var maxVersion = keyVersions.Values.Max();
            
            var lookup = StorageServer.StorageContextCurrent().StoragePairs.Where(x => keys.Contains(x.Key) && x.Version <= maxVersion).GroupBy(x => x.Key).ToDictionary(x => x.Key, x => x.OrderByDescending(y => y.Version).First().Value);

            foreach (var key in keyVersions.Keys)
            {
                byte[] bytes;
                if (lookup.TryGetValue(key.Key, out bytes))
                {
                    data.Add(key, bytes);
                }
            }

            return data;
        }
    }
}
