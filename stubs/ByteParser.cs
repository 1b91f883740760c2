// Stand-in for the shared Obravel.ByteParser library, which can't be had: only the members this
// project calls.
using System;
using System.Collections.Concurrent;
using System.IO;

using Obravel.ByteParser.DataTypes;

namespace Obravel.ByteParser
{
    /// <summary>
    /// Binary format of values of type T.
    /// </summary>
    public abstract class BaseDataType<T>
    {
        protected virtual T DefaultObject { get { return default(T); } }

        /// <summary>
        /// Bytes a value takes; 0 where that varies.
        /// </summary>
        public abstract byte Size { get; }

        protected abstract T Read(BinaryReader reader);

        /// <summary>
        /// Writes a value.
        /// </summary>
        public abstract void WriteData(BinaryWriter writer, T data);

        /// <summary>
        /// Reads a value back.
        /// </summary>
        public T ReadData(BinaryReader reader)
        {
            return Read(reader);
        }

        /// <summary>
        /// Whether the two values differ.
        /// </summary>
        public virtual bool IsObjectsChanged(T oldObj, T newObj)
        {
            return !Equals(oldObj, newObj);
        }

        /// <summary>
        /// A value from its text.
        /// </summary>
        public virtual T CustomParse(string value)
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>
    /// The registered data types, one for each value type.
    /// </summary>
    public static class BaseLibrary
    {
        private static readonly ConcurrentDictionary<Type, object> Types = new ConcurrentDictionary<Type, object>();

        /// <summary>
        /// Format of long values.
        /// </summary>
        public static readonly LongDataType Long = new LongDataType();

        /// <summary>
        /// Format of byte values.
        /// </summary>
        public static readonly ByteDataType Byte = new ByteDataType();

        /// <summary>
        /// Format of string values.
        /// </summary>
        public static readonly StringDataType String = new StringDataType();

        /// <summary>
        /// Registers the data type of T, replacing any earlier one.
        /// </summary>
        public static void Add<T>(BaseDataType<T> dataType)
        {
            Types[typeof(T)] = dataType;
        }

        /// <summary>
        /// The registered data type of T, or null.
        /// </summary>
        public static BaseDataType<T> Get<T>()
        {
            object dataType;
            Types.TryGetValue(typeof(T), out dataType);
            return dataType as BaseDataType<T>;
        }
    }
}

namespace Obravel.ByteParser.DataTypes
{
    public class LongDataType : BaseDataType<long>
    {
        public override byte Size { get { return sizeof(long); } }

        protected override long Read(BinaryReader reader)
        {
            return reader.ReadInt64();
        }

        public override void WriteData(BinaryWriter writer, long data)
        {
            writer.Write(data);
        }
    }

    public class ByteDataType : BaseDataType<byte>
    {
        public override byte Size { get { return sizeof(byte); } }

        protected override byte Read(BinaryReader reader)
        {
            return reader.ReadByte();
        }

        public override void WriteData(BinaryWriter writer, byte data)
        {
            writer.Write(data);
        }
    }

    /// <summary>
    /// Length-prefixed UTF-8 text, so its size varies.
    /// </summary>
    public class StringDataType : BaseDataType<string>
    {
        public override byte Size { get { return 0; } }

        protected override string Read(BinaryReader reader)
        {
            return reader.ReadString();
        }

        public override void WriteData(BinaryWriter writer, string data)
        {
            writer.Write(data);
        }
    }
}
