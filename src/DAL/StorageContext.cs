using System;

using Microsoft.EntityFrameworkCore;

namespace Obravel.Storage.DAL
{
    /// <summary>
    /// Database context of the storage: the stored history of every key, on PostgreSQL.
    /// </summary>
    public class StorageContext : DbContext
    {
        /// <summary>
        /// Every stored value of every key, one row a key and version.
        /// </summary>
        public DbSet<StoragePair> StoragePairs { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(Environment.GetEnvironmentVariable("STORAGE_CONNECTION")
                ?? "Host=127.0.0.1;Port=5432;Database=storage;Username=postgres;Password=postgres");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.HasDefaultSchema("dbo");
        }
    }
}
