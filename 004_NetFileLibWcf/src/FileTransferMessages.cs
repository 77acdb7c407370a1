namespace NetFileLib.Wcf
{
    using System;
    using System.IO;
    using System.ServiceModel;

    /// <summary>
    /// A file sent to the service: its name there, length and MD5 (hex) in the headers, its bytes
    /// streamed in the body.
    /// </summary>
    [MessageContract]
    public class RemoteFileInfo : IDisposable
    {
        [MessageHeader(MustUnderstand = true)]
        public string FileName;

        [MessageHeader(MustUnderstand = true)]
        public long Length;

        [MessageHeader(MustUnderstand = true)]
        public string Hash;

        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;

        public void Dispose()
        {
            if (FileByteStream != null)
                FileByteStream.Dispose();
        }
    }

    /// <summary>
    /// OK: stored; RETRANSMIT: the bytes did not arrive whole, send them again; FAIL: not stored.
    /// </summary>
    [MessageContract]
    public class UploadResult
    {
        [MessageHeader(MustUnderstand = true)]
        public StreamResult Result;
    }

    [MessageContract]
    public class DownloadRequest
    {
        [MessageBodyMember]
        public string FileName;
    }

    /// <summary>
    /// OK with the file's length, MD5 (hex) and bytes, or FAIL with no bytes.
    /// </summary>
    [MessageContract]
    public class DownloadResult : IDisposable
    {
        [MessageHeader(MustUnderstand = true)]
        public StreamResult Result;

        [MessageHeader(MustUnderstand = true)]
        public long Length;

        [MessageHeader(MustUnderstand = true)]
        public string Hash;

        [MessageBodyMember(Order = 1)]
        public Stream FileByteStream;

        public void Dispose()
        {
            if (FileByteStream != null)
                FileByteStream.Dispose();
        }
    }
}
