/*
 * Holds a lazily created database context per thread and runs the storage layer's one-time
 * startup. Initialize stores the version cache window, registers the data types and hands Storage
 * a StorageInstanceCache and a StoragePersistence. StorageContextDispose releases the calling
 * thread's context, so the next StorageContextCurrent call creates a fresh one.
 */
using Obravel.Common;
using Obravel.ByteParser;
using Obravel.Logger;
using Obravel.Storage.DAL;
using Obravel.Storage.Logic.StorageDataTypes;

namespace Obravel.Storage.Logic
{
	public static class StorageServer
	{
        /// <summary>
        /// ThreadStatic gives each thread its own context.
        /// </summary>
        [System.ThreadStatic]
		private static StorageContext _current;

		public static StorageContext StorageContextCurrent()
		{
            if (_current != null)
                return _current;

			_current = new StorageContext();
			// Change auto-detection and lazy loading are switched off on every new context.
			_current.ChangeTracker.AutoDetectChangesEnabled = false;
			_current.ChangeTracker.LazyLoadingEnabled = false;

			return _current;
		}

		public static void StorageContextDispose()
		{
            if (_current == null)
                return;

			_current.Dispose();
			_current = null;
		}
		
		private static bool _initialized;
	    internal static int CacheKeySeconds;

	    public static void Initialize(ILog log, int cacheKeySeconds)
		{
            // Later calls return without changes, so the first cacheKeySeconds stays in effect.
            if (_initialized)
                return;

	        CacheKeySeconds = cacheKeySeconds;
            DataTypes.Init();
			Log.i("Storage : Initialize");
			Storage.Init(new StorageInstanceCache(), new StoragePersistence(), log);
			Log.i("Storage : Initialized");
			_initialized = true;
		}
	}
}
