namespace Obravel.Storage.DAL.Models
{
    /// <summary>
    /// Information on a storage item: its grid key, type, index and text.
    /// </summary>
    public class StorageInfo
    {
        /// <summary>
        /// An empty item information.
        /// </summary>
        public StorageInfo()
        {
        }

        /// <summary>
        /// Item information with all its fields.
        /// </summary>
        public StorageInfo(long storageGridKey, byte type, byte index, string text)
        {
            StorageGridKey = storageGridKey;
            Type = type;
            Index = index;
            Text = text;
        }

        /// <summary>
        /// Key of the storage grid.
        /// </summary>
        public long StorageGridKey { get; set; }

        /// <summary>
        /// Item type.
        /// </summary>
        public byte Type { get; set; }

        /// <summary>
        /// Item index.
        /// </summary>
        public byte Index { get; set; }

        /// <summary>
        /// Item text.
        /// </summary>
        public string Text { get; set; }
    }
}
