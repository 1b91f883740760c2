namespace Obravel.Storage
{
    /// <summary>
    /// Base of the storage items kept in the instance cache.
    /// </summary>
    public class BaseStorageItem
    {
    }
}
