/*
 * Tests the StorageInfo binary format that server start-up registers: one value is written and
 * read back, the reported size is checked, and each of the four fields is changed in turn to check
 * change detection.
 */
using System.IO;

using Obravel.ByteParser;
using Obravel.Storage.DAL.Models;
using Xunit;

namespace Obravel.Storage.Logic.Tests
{
    public class StorageInfoDataTypeTests
    {
        [Fact]
        public void WritesReadsComparesAndSizesStorageInfo()
        {
            // The format is registered by Initialize, so Get would find nothing without this.
            Db.Start();
            var dataType = BaseLibrary.Get<StorageInfo>();
            var stream = new MemoryStream();
            // 0x123456789 needs more than 32 bits, which checks that the whole long survives.
            dataType.WriteData(new BinaryWriter(stream), new StorageInfo(0x123456789, 2, 3, null));
            stream.Position = 0;
            var read = dataType.ReadData(new BinaryReader(stream));

            Assert.Equal(0x123456789, read.StorageGridKey);
            Assert.Equal(2, read.Type);
            Assert.Equal(3, read.Index);
            Assert.Equal(string.Empty, read.Text);
            // 8 bytes of grid key plus 1 byte each for Type and Index.
            Assert.Equal(10, dataType.Size);

            var info = new StorageInfo(1, 2, 3, "a");
            Assert.False(dataType.IsObjectsChanged(info, new StorageInfo(1, 2, 3, "a")));
            Assert.True(dataType.IsObjectsChanged(info, new StorageInfo(9, 2, 3, "a")));
            Assert.True(dataType.IsObjectsChanged(info, new StorageInfo(1, 9, 3, "a")));
            Assert.True(dataType.IsObjectsChanged(info, new StorageInfo(1, 2, 9, "a")));
            Assert.True(dataType.IsObjectsChanged(info, new StorageInfo(1, 2, 3, "b")));
        }
    }
}
