/*
 * Tests the server's instance cache with one flow: replacing an item, removing all versions of a
 * key and clearing the cache.
 */
using Xunit;

namespace Obravel.Storage.Logic.Tests
{
    public class StorageInstanceCacheTests
    {
        [Fact]
        public void AddsReplacesFindsAndClearsItemsByKeyAndVersion()
        {
            Db.Start();
            var cache = Storage.InstanceCache;
            var key = new StorageKey(5);
            var first = new BaseStorageItem();
            var second = new BaseStorageItem();
            BaseStorageItem found;

            cache.Add(key, 1, first);
            // A separate StorageKey with the same number reaches the same entry, and Add returns
            // the item it was given.
            Assert.Same(second, cache.Add(new StorageKey(5), 1, second));
            Assert.True(cache.TryGetInstance(key, 1, out found));
            Assert.Same(second, found);

            cache.Add(key, 2, first);
            cache.Add(new StorageKey(55), 1, first);
            // Removing key 5 drops both its versions but leaves key 55, even though 55's text
            // starts with 5.
            Assert.True(cache.TryRemove(5));
            Assert.False(cache.TryGetInstance(key, 1, out found));
            Assert.False(cache.TryGetInstance(key, 2, out found));
            Assert.True(cache.TryGetInstance(new StorageKey(55), 1, out found));
            Assert.False(cache.TryRemove(5));

            cache.Clear();
            Assert.False(cache.TryGetInstance(new StorageKey(55), 1, out found));
        }
    }
}
