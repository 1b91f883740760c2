/*
 * Tests the persistence reads against a small history: exact-version loads, the newest version at
 * or below a limit, version 0 as current, and keys with no rows.
 */
using System.Collections.Generic;

using Xunit;

namespace Obravel.Storage.Logic.Tests
{
    public class StoragePersistenceTests
    {
        /// <summary>
        /// Key C is never seeded.
        /// </summary>
        private static readonly StorageKey A = new StorageKey(101), B = new StorageKey(102), C = new StorageKey(103);

        [Fact]
        public void ReadsStoredValuesAndVersions()
        {
            Db.Seed(101, 1, 1, 101, 3, 3, 102, 2, 2);
            var persistence = Storage.Persistence;

            Assert.Equal(Db.B(3), persistence.LoadKey(A, 3));
            // A has rows only at 1 and 3, so there is nothing at exactly 2.
            Assert.Null(persistence.LoadKey(A, 2));
            Assert.Equal(1, persistence.GetVersion(A, 2));
            // A key with no row at or below the limit gives 0.
            Assert.Equal(0, persistence.GetVersion(C, 2));
            // Keys without a version are left out of the result, not mapped to 0.
            Assert.Equal(new Dictionary<StorageKey, int> { { A, 1 }, { B, 2 } }, persistence.GetVersions(new HashSet<StorageKey> { A, B, C }, 2));
            Assert.Equal(new Dictionary<StorageKey, byte[]> { { B, Db.B(2) } }, persistence.LoadKeys(new Dictionary<StorageKey, int> { { B, 2 }, { C, 2 } }));
        }

        [Fact]
        public void VersionZeroIsCurrentAndLoadKeysReadsUpToHighestAsked()
        {
            Db.Seed(101, 1, 1, 101, 3, 3, 102, 2, 2);
            var persistence = Storage.Persistence;

            Assert.Equal(3, persistence.GetVersion(new StorageKey(101), 0));
            // A is asked at 1 but gets its version 3 value, because the highest version asked is
            // 3.
            Assert.Equal(new Dictionary<StorageKey, byte[]> { { A, Db.B(3) }, { B, Db.B(2) } }, persistence.LoadKeys(new Dictionary<StorageKey, int> { { A, 1 }, { B, 3 } }));
        }
    }
}
