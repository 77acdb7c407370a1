using System.Text;

namespace NetDataLib
{
    public static class DataSerialization
    {
        /// <summary>
        /// The encoding of every text value sent as bytes.
        /// </summary>
        public static readonly Encoding DefaultEncoding = Encoding.UTF8;
    }

    /// <summary>
    /// How a job's data packets are encoded on the wire.
    /// </summary>
    public enum FormatterType
    {
        /// <summary>
        /// The packet in chunks of index and value bytes, compressed with LZ4.
        /// </summary>
        TransxChunkedLz4
    }
}
