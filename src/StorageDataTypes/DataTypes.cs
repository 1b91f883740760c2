/*
 * Registers the StorageInfo data type with the shared BaseLibrary registry.
 */
using Obravel.ByteParser;

namespace Obravel.Storage.Logic.StorageDataTypes
{
    public static class DataTypes
    {
        public static void Init()
        {
            BaseLibrary.Add(new StorageInfoDataType());
        }
    }
}
