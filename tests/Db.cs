using System.Threading;

using Microsoft.EntityFrameworkCore;
using Obravel.Logger;
using Obravel.Storage.DAL;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obravel.Storage.Logic.Tests
{
    public class TestLog : ILog
    {
        public void i(string message)
        {
        }
    }

    /// <summary>
    /// Starts the server as its program does, and fills the database the tests read.
    /// </summary>
    public static class Db
    {
        public static readonly ILog Log = new TestLog();

        public static void Start()
        {
            StorageServer.Initialize(Log, 0);
        }

        /// <summary>
        /// Replaces the stored history with rows given as key, version, value byte; then waits
        /// (the version is reloaded at most once a second) until the server's version is theirs.
        /// </summary>
        public static void Seed(params long[] rows)
        {
            Start();
            int version = 0;
            using (var context = new StorageContext())
            {
                context.Database.EnsureCreated();
                context.Database.ExecuteSqlRaw(@"TRUNCATE ""dbo"".""StoragePairs""");
                for (int i = 0; i < rows.Length; i += 3)
                {
                    context.StoragePairs.Add(new StoragePair { Key = rows[i], Version = (int)rows[i + 1], Value = new[] { (byte)rows[i + 2] } });
                    version = System.Math.Max(version, (int)rows[i + 1]);
                }
                context.SaveChanges();
            }
            for (int i = 0; i < 30 && StorageLogic.GetVersion() != version; i++)
                Thread.Sleep(100);
        }

        public static byte[] B(byte value)
        {
            return new[] { value };
        }
    }
}
