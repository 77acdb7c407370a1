/*
 * Turns a DataPacket into one LZ4-pickled byte array and back again. The constructor writes a
 * binary layout and GetDataPacket reads the fields in the same order, so the two must change
 * together.
 */
using System;
using System.IO;
using K4os.Compression.LZ4;

namespace NetDataLib
{
    /// <summary>
    /// A DataPacket as it travels (FormatterType.TransxChunkedLz4): the job name, then each item's
    /// index, length and value bytes, compressed with LZ4.
    /// </summary>
    [Serializable]
    public class CompressedDataPacket
    {
        public byte[] mData;

        public CompressedDataPacket()
        {
        }

        public CompressedDataPacket(DataPacket aDataPacket)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream, DataSerialization.DefaultEncoding);
            writer.Write(aDataPacket.mJobData.mName);
            // The item count lets the reader know how many index, length and value groups follow.
            writer.Write(aDataPacket.mItems.Count);
            foreach (DataPacketItem item in aDataPacket.mItems)
            {
                writer.Write(item.mIndex);
                // The length prefix tells the reader exactly how many value bytes to take. For
                // example, index 7 with 3 value bytes takes 4 + 4 + 3 = 11 bytes.
                writer.Write(item.mValue.Length);
                writer.Write(item.mValue);
            }
            writer.Flush();
            // ToArray copies only the bytes written, and the whole layout is compressed as one
            // block.
            mData = LZ4Pickler.Pickle(stream.ToArray());
        }

        /// <summary>
        /// Expands the packet; aRelease drops the compressed bytes afterwards.
        /// </summary>
        public DataPacket GetDataPacket(bool aRelease)
        {
            var reader = new BinaryReader(new MemoryStream(LZ4Pickler.Unpickle(mData)), DataSerialization.DefaultEncoding);
            var packet = new DataPacket();
            packet.mJobData.mName = reader.ReadString();
            // The loop counts down from the stored count, so a count of zero gives a packet with
            // no items.
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                var item = new DataPacketItem { mIndex = reader.ReadInt32() };
                // The length is read before the bytes, matching the order the constructor wrote
                // them.
                item.mValue = reader.ReadBytes(reader.ReadInt32());
                packet.mItems.Add(item);
            }
            if (aRelease)
                mData = null;
            return packet;
        }
    }
}
