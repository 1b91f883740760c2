/*
 * Tests the version sync calls against one seeded history, covering the newest-value choice, group
 * exclusion, the thread version and the null result when there is nothing to send.
 */
using System.Collections.Generic;
using System.Linq;

using Xunit;

namespace Obravel.Storage.Logic.Tests
{
    public class StorageLogicTests
    {
        /// <summary>
        /// Key 1 has rows at versions 1 and 3, keys 2 and 0x105 at 2, and key 3 at 1, so the
        /// server's version becomes 3.
        /// </summary>
        private static void SeedHistory()
        {
            // Key 0x105 is in group 5.
            Db.Seed(1, 1, 10, 1, 3, 11, 2, 2, 20, 0x105, 2, 30, 3, 1, 40);
        }

        [Fact]
        public void SyncStorageSendsNewestValueOfKeysChangedSinceClient()
        {
            SeedHistory();
            IDictionary<long, byte[]> values;
            int lastVersion;
            StorageLogic.SyncStorage(1, out values, out lastVersion, new HashSet<byte>());

            // Only rows after version 1 count, so key 3 is absent, and key 1 gets 11 from version
            // 3, not 10.
            Assert.Equal(new Dictionary<long, byte[]> { { 1, Db.B(11) }, { 2, Db.B(20) }, { 0x105, Db.B(30) } }, values);
            Assert.Equal(3, lastVersion);
            Assert.Equal(3, Storage.Version);
        }

        [Fact]
        public void SyncStorageRules()
        {
            SeedHistory();
            IDictionary<long, byte[]> values;
            int lastVersion;

            // A client ahead of the server, at 9, is sent every key.
            StorageLogic.SyncStorage(9, out values, out lastVersion, null);
            Assert.Equal(new long[] { 1, 2, 3, 0x105 }, values.Keys.OrderBy(x => x));

            StorageLogic.SyncStorage(1, out values, out lastVersion, new HashSet<byte> { 5 });
            Assert.Equal(new long[] { 1, 2 }, values.Keys.OrderBy(x => x));

            // Cleared first so the assertion shows the call sets the thread version even when it
            // sends nothing.
            Storage.Version = 0;
            StorageLogic.SyncStorage(3, out values, out lastVersion, null);
            Assert.Null(values);
            Assert.Equal(3, Storage.Version);
        }

        [Fact]
        public void SyncStorageToVersionSendsKeysChangedBetweenVersions()
        {
            SeedHistory();
            IDictionary<long, byte[]> values;

            StorageLogic.SyncStorageToVersion(2, 1, out values, null);
            Assert.Equal(new Dictionary<long, byte[]> { { 2, Db.B(20) }, { 0x105, Db.B(30) } }, values);

            // Moving down from 3 to 1 yields the values stored at version 1.
            StorageLogic.SyncStorageToVersion(1, 3, out values, null);
            Assert.Equal(new Dictionary<long, byte[]> { { 1, Db.B(10) }, { 3, Db.B(40) } }, values);

            StorageLogic.SyncStorageToVersion(2, 2, out values, null);
            Assert.Null(values);
        }

        [Fact]
        public void VersionIsHighestStoredAndSetOnThread()
        {
            Db.Seed(1, 7, 1);
            Storage.Version = 0;
            StorageLogic.UpdateThreadVersion();
            Assert.Equal(7, Storage.Version);

            // No rows: the table is emptied, and Seed waits until the reported version is 0.
            Db.Seed();
            Assert.Equal(0, StorageLogic.GetVersion());
        }
    }
}
