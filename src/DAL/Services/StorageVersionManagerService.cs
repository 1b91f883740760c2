using System.Linq;

namespace Obravel.Storage.DAL.Services
{
    /// <summary>
    /// Reads the storage version from the database.
    /// </summary>
    public static class StorageVersionManagerService
    {
        /// <summary>
        /// The highest version in StoragePairs, 0 when there is none.
        /// </summary>
        public static int GetVersion(StorageContext context)
        {
            return context.StoragePairs.Max(x => (int?)x.Version) ?? 0;
        }
    }
}
