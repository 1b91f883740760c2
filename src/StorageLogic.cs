/*
 * Computes which storage pairs changed between versions, and keeps a time-limited cached copy of
 * the current global version. SyncStorage brings a caller from its version up to the latest, and
 * SyncStorageToVersion moves between two given versions. Both return, for each changed key, the
 * value from its row with the highest Id, after SkipNotSync drops excluded keys. GetVersion
 * refreshes the cached version at most once per CacheKeySeconds window.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Microsoft.EntityFrameworkCore;

using Obravel.Storage.DAL;
using Obravel.Storage.DAL.Services;
using Obravel.Common;
using Obravel.Logger;

namespace Obravel.Storage.Logic
{
	/// <summary>
	/// Class for synchronizing storage values by version
	/// </summary>
	public static class StorageLogic
	{
	    /// <summary>
	    /// The cached global version, plus the CustomDate.Now value at which it was fetched;
	    /// LockVersion serializes refreshes.
	    /// </summary>
	    private static int _version;
	    private static int _lastVersionUpdate;
	    private static readonly object LockVersion = new object();

		/// <summary>
		/// Synchronize storage
		/// </summary>
		/// <param name="updatedValues">Updated keys</param>
		public static void SyncStorage(int version, out IDictionary<long, byte[]> updatedValues, out int lastVersion, HashSet<byte> notSyncGSI)
		{
		    lastVersion = GetVersion();

		    if (version == lastVersion)
		    {
                Storage.Version = lastVersion;
		        updatedValues = null;
		        return;
		    }

			// A caller version ahead of the server cannot be diffed, so it resyncs from 0 and
			// receives every key.
			if (version > lastVersion)
				version = 0;

            // For each key with rows newer than version, the inner query picks its largest Id, and
            // the join returns that row, so each key appears once.
            var data = StorageServer.StorageContextCurrent().StoragePairs.FromSqlRaw(
                @"SELECT DISTINCT sp.* FROM ""dbo"".""StoragePairs"" as sp JOIN (SELECT sp1.""Key"", Max(sp1.""Id"") as ""Id"" FROM ""dbo"".""StoragePairs"" as sp1 WHERE sp1.""Version"" > {0} GROUP BY sp1.""Key"") as x on x.""Id"" = sp.""Id""", version);

			updatedValues = data.ToDictionary(x => x.Key, x => x.Value);
			SkipNotSync(updatedValues, notSyncGSI);
            Storage.Version = lastVersion;
		}

        public static void SyncStorageToVersion(int version, int currentVersion, out IDictionary<long, byte[]> updatedValues, HashSet<byte> notSyncGSI)
        {
            if (version == currentVersion)
            {
                updatedValues = null;
                return;
            }

            // A diff cannot undo changes, so going backwards reads from 0 up to the target.
            // Example: currentVersion 9 and version 4 select rows with Version in (0, 4].
            if (version < currentVersion)
                currentVersion = 0;

            var data = StorageServer.StorageContextCurrent().StoragePairs.FromSqlRaw(
                @"SELECT DISTINCT sp.* FROM ""dbo"".""StoragePairs"" as sp JOIN (SELECT sp1.""Key"", Max(sp1.""Id"") as ""Id"" FROM ""dbo"".""StoragePairs"" as sp1 WHERE sp1.""Version"" > {0} AND sp1.""Version"" <= {1} GROUP BY sp1.""Key"") as x on x.""Id"" = sp.""Id""", currentVersion, version);

            updatedValues = data.ToDictionary(x => x.Key, x => x.Value);
            SkipNotSync(updatedValues, notSyncGSI);
        }

        /// <summary>
        /// Removes every key whose low byte, taken by the byte cast, is in notSyncGSI. Example: key
        /// 0x0203 has low byte 3, so it is removed when 3 is listed.
        /// </summary>
        private static void SkipNotSync(IDictionary<long, byte[]> updatedValues, HashSet<byte> notSyncGSI)
        {
            if (notSyncGSI == null || notSyncGSI.Any() == false)
                return;

            HashSet<byte> firstNS = new HashSet<byte>();

            // Keys are copied first, because removing entries while enumerating the dictionary's
            // own key collection would throw.
            foreach (var key in updatedValues.Keys.ToArray())
            {
                var first = (byte)key;

                if (firstNS.Contains(first))
                    updatedValues.Remove(key);

                if (notSyncGSI.Contains(first))
                {
                    updatedValues.Remove(key);
                    firstNS.Add(first);
                }
            }
        }

	    public static void UpdateThreadVersion()
	    {
            Storage.Version = GetVersion();
        }

		public static int GetVersion()
		{
            int dateNow = CustomDate.Now;
            // The outer test skips the lock while the cache is fresh, and the inner test stops a
            // second waiting thread from refetching. Example: with CacheKeySeconds 10 and a last
            // update at 100, a call at 110 returns the cached value and a call at 111 refetches
            // it.
            if (_lastVersionUpdate + StorageServer.CacheKeySeconds < dateNow)
            {
                lock (LockVersion)
                {
                    if (_lastVersionUpdate + StorageServer.CacheKeySeconds < dateNow)
                    {
                        _version = StorageVersionManagerService.GetVersion(StorageServer.StorageContextCurrent());
                        _lastVersionUpdate = dateNow;
                    }
                }
            }

		    return _version;
		}
	}
}
