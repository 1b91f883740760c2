/*
 * Seeds the storage database with a short history of keys and versions, starts the storage server
 * on it and prints what the library returns for each kind of call. The rows are written through a
 * StorageContext before StorageServer.Initialize, so the server starts with them already saved.
 * After that the program asks for client syncs through StorageLogic, reads single keys and
 * versions through Storage.Persistence, uses Storage.InstanceCache, and round-trips a StorageInfo
 * through its binary format. It ends by disposing the server's context for the calling thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Obravel.Logger;
using Obravel.Storage.DAL;
using Obravel.Storage.DAL.Models;
using Obravel.Storage.DAL.Services;
using Obravel.Storage.Logic;
using Obravel.Storage.Logic.StorageDataTypes;

namespace Obravel.Storage.Example
{
    /// <summary>
    /// Plays the server program that calls the library, on the local PostgreSQL.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Hands every line the library logs to the console.
        /// </summary>
        private class ConsoleLog : ILog
        {
            public void i(string message)
            {
                Console.WriteLine(message);
            }
        }

        public static void Main()
        {
            // The data source's part: the schema, and values written after the current version.
            // Key 0x105 is in group 5.
            int v;
            using (var context = new StorageContext())
            {
                context.Database.EnsureCreated();
                // The highest stored version, or 0 on an empty table, so the new rows come after
                // any history already there; on an empty database they land at versions 1, 2 and
                // 3.
                v = StorageVersionManagerService.GetVersion(context);
                Write(context, 1, v + 1, "apple");
                Write(context, 2, v + 1, "pear");
                Write(context, 1, v + 2, "apple 2");
                Write(context, 0x105, v + 2, "group 5");
                Write(context, 2, v + 3, "pear 3");
                // The five rows are queued by Write and committed together here.
                context.SaveChanges();
            }

            StorageServer.Initialize(new ConsoleLog(), 1);
            IDictionary<long, byte[]> values;
            int last;
            // A client at version 0 asks for everything it lacks, with no group excluded; last
            // receives the server's version.
            StorageLogic.SyncStorage(0, out values, out last, null);
            Show(string.Format("client at 0, server at {0}", last), values);
            StorageLogic.SyncStorage(v + 1, out values, out last, new HashSet<byte> { 5 });
            Show(string.Format("client at {0}, group 5 not synced", v + 1), values);
            // The client now claims the server's own version, which the tests expect to return
            // null values, so Show prints "nothing to send".
            StorageLogic.SyncStorage(last, out values, out last, null);
            Show(string.Format("client at {0}", last), values);
            StorageLogic.SyncStorageToVersion(v + 2, v + 1, out values, null);
            Show(string.Format("from {0} to {1}", v + 1, v + 2), values);

            var one = new StorageKey(1);
            var two = new StorageKey(2);
            // LoadKey reads only a row at exactly the given version; key 1 was written at v + 1,
            // so this prints "apple".
            Console.WriteLine("key 1 at {0}: {1}", v + 1, Text(Storage.Persistence.LoadKey(one, v + 1)));
            // Key 1's newest version at or below v + 2 is v + 2, and key 2's is v + 1, because its
            // v + 3 row lies above the limit.
            foreach (var pair in Storage.Persistence.GetVersions(new HashSet<StorageKey> { one, two }, v + 2))
                Console.WriteLine("key {0} at or below {1}: version {2}", pair.Key, v + 2, pair.Value);
            // Keys compare by number, so these new StorageKey instances match the stored rows.
            foreach (var pair in Storage.Persistence.LoadKeys(new Dictionary<StorageKey, int> { { one, last }, { two, last } }))
                Console.WriteLine("key {0}: {1}", pair.Key, Text(pair.Value));

            BaseStorageItem item;
            Storage.InstanceCache.Add(one, last, new BaseStorageItem());
            // The same key and version that Add used, so the item is found.
            Console.WriteLine("cached item of key 1 found: {0}", Storage.InstanceCache.TryGetInstance(one, last, out item));

            var dataType = new StorageInfoDataType();
            var stream = new MemoryStream();
            dataType.WriteData(new BinaryWriter(stream), new StorageInfo(7, 1, 2, null));
            stream.Position = 0;
            var info = dataType.ReadData(new BinaryReader(stream));
            // The text was written as null; the tests expect it to read back as an empty string.
            Console.WriteLine("StorageInfo read back: {0} {1} {2} \"{3}\"", info.StorageGridKey, info.Type, info.Index, info.Text);

            StorageServer.StorageContextDispose();
        }

        /// <summary>
        /// Only adds the row to the context; nothing reaches the database until SaveChanges.
        /// </summary>
        private static void Write(StorageContext context, long key, int version, string text)
        {
            context.StoragePairs.Add(new StoragePair { Key = key, Version = version, Value = Encoding.UTF8.GetBytes(text) });
        }

        private static void Show(string client, IDictionary<long, byte[]> values)
        {
            // Null values mean the client needs nothing.
            Console.WriteLine("{0}: {1}", client, values == null ? "nothing to send" : string.Join(", ", values.Select(x => x.Key + "=" + Text(x.Value))));
        }

        private static string Text(byte[] value)
        {
            // Null is what LoadKey gives when a key has no row at that exact version.
            return value == null ? "none" : Encoding.UTF8.GetString(value);
        }
    }
}
