/*
 * Serializes StorageInfo records to and from a binary stream as four fields in a fixed order: a
 * long grid key, a type byte, an index byte and a string. Read and WriteData must visit the fields
 * in the same order, because each field is read back purely by its position. IsObjectsChanged
 * compares the same four fields, using each component type's own comparison.
 */
using System.IO;

using Obravel.Storage.DAL.Models;
using Obravel.ByteParser;
using Obravel.ByteParser.DataTypes;

namespace Obravel.Storage.Logic.StorageDataTypes
{
	public class StorageInfoDataType : BaseDataType<StorageInfo>
	{
        /// <summary>
        /// Component types come from BaseLibrary; Size, Read, WriteData and IsObjectsChanged all
        /// use these four in the same order.
        /// </summary>
        private readonly LongDataType _keyDataType = BaseLibrary.Long;
        private readonly ByteDataType _typeDataType = BaseLibrary.Byte;
        private readonly ByteDataType _indexDataType = BaseLibrary.Byte;
        private readonly StringDataType _textDataType = BaseLibrary.String;

        protected override StorageInfo DefaultObject { get { return new StorageInfo(); } }

        /// <summary>
        /// Sum of the four component sizes, narrowed to a byte.
        /// </summary>
        public override byte Size { get { return (byte)(_keyDataType.Size + _typeDataType.Size + _indexDataType.Size + _textDataType.Size); } }

        protected override StorageInfo Read(BinaryReader reader)
		{
            // Constructor arguments are evaluated left to right, so the fields are read in exactly
            // the order WriteData writes them.
            return new StorageInfo(
                _keyDataType.ReadData(reader),
                _typeDataType.ReadData(reader),
                _indexDataType.ReadData(reader),
                _textDataType.ReadData(reader));
		}

		public override void WriteData(BinaryWriter writer, StorageInfo data)
		{
		    _keyDataType.WriteData(writer, data.StorageGridKey);
		    _typeDataType.WriteData(writer, data.Type);
		    _indexDataType.WriteData(writer, data.Index);
            // A null Text is written as an empty string.
            _textDataType.WriteData(writer, data.Text ?? string.Empty);
		}

		public override bool IsObjectsChanged(StorageInfo oldObj, StorageInfo newObj)
		{
		    // Returns at the first differing field; false only when all four fields compare equal.
		    if (_keyDataType.IsObjectsChanged(oldObj.StorageGridKey, newObj.StorageGridKey)) return true;
		    if (_typeDataType.IsObjectsChanged(oldObj.Type, newObj.Type)) return true;
		    if (_indexDataType.IsObjectsChanged(oldObj.Index, newObj.Index)) return true;
		    if (_textDataType.IsObjectsChanged(oldObj.Text, newObj.Text)) return true;
			return false;
		}

		public override StorageInfo CustomParse(string value)
		{
			return new StorageInfo();
		}
	}
}
