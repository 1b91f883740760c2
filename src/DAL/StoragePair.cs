namespace Obravel.Storage.DAL
{
    /// <summary>
    /// One stored value of a key at a version. The newest row of a key has the highest Id.
    /// </summary>
    public class StoragePair
    {
        /// <summary>
        /// Identity key, growing with every row written.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// The storage key.
        /// </summary>
        public long Key { get; set; }

        /// <summary>
        /// The storage version the value was written in.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// The value.
        /// </summary>
        public byte[] Value { get; set; }
    }
}
