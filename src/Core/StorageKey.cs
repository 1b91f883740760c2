namespace Obravel.Storage
{
    /// <summary>
    /// Key of a storage value. Its text is the key's number; equal numbers are equal keys.
    /// </summary>
    public class StorageKey
    {
        /// <summary>
        /// A key with the given number.
        /// </summary>
        public StorageKey(long key)
        {
            Key = key;
        }

        /// <summary>
        /// The key's number.
        /// </summary>
        public long Key { get; private set; }

        public override string ToString()
        {
            return Key.ToString();
        }

        public override bool Equals(object obj)
        {
            var other = obj as StorageKey;
            return other != null && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
