/*
 * Tests StorageServer: that Initialize registers the StorageInfo format and hands the cache,
 * persistence and log to Storage, and that each thread gets its own database context until it is
 * disposed.
 */
using System;
using System.Linq;
using System.Threading;

using Obravel.ByteParser;
using Obravel.Storage.DAL;
using Obravel.Storage.DAL.Models;
using Obravel.Storage.Logic.StorageDataTypes;
using Xunit;

namespace Obravel.Storage.Logic.Tests
{
    public class StorageServerTests
    {
        [Fact]
        public void InitializeRegistersFormatAndHandsPartsToStorageOnce()
        {
            Db.Start();
            // A second start with a different log leaves Storage.Log as the first one, as the last
            // assertion checks.
            StorageServer.Initialize(new TestLog(), 5);

            Assert.IsType<StorageInfoDataType>(BaseLibrary.Get<StorageInfo>());
            Assert.IsType<StorageInstanceCache>(Storage.InstanceCache);
            Assert.IsType<StoragePersistence>(Storage.Persistence);
            Assert.Same(Db.Log, Storage.Log);
        }

        [Fact]
        public void ContextIsOnePerThreadUntilDisposed()
        {
            var context = StorageServer.StorageContextCurrent();
            StorageContext other = null;
            // A context taken on another thread must be a different instance.
            var thread = new Thread(() => other = StorageServer.StorageContextCurrent());
            thread.Start();
            thread.Join();

            Assert.Same(context, StorageServer.StorageContextCurrent());
            Assert.NotSame(context, other);

            StorageServer.StorageContextDispose();
            // The disposed context refuses queries, and the next call on this thread creates a new
            // one.
            Assert.Throws<ObjectDisposedException>(() => context.StoragePairs.Count());
            Assert.NotSame(context, StorageServer.StorageContextCurrent());
        }
    }
}
