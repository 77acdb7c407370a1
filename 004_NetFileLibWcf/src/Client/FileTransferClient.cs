/*
 * Transfers files with the file service over streamed HTTP. Each call gets its own channel from
 * one shared ChannelFactory, and the channel is closed or aborted when the call ends. UploadFile
 * and DownloadFile queue the blocking UploadFileAndWait or DownloadFileAndWait on the thread pool
 * and report the outcome to a completion delegate. Both wrap the bytes in ProgressStream, which
 * reports reads to the delegate set by SetTransferProgressCallback.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Threading;

namespace NetFileLib.Wcf.Client
{
    /// <summary>
    /// Moves files to and from the server's file service (IFileTransferService), streamed. An
    /// upload the service answers with RETRANSMIT is sent again (at most MaxAttempts times); FAIL
    /// ends it.
    /// </summary>
    public class FileTransferClient
    {
        public delegate void FileTransferCompleteDelegate(bool aSuccess, object aData);

        /// <summary>
        /// On upload the name passed is the local file name, and on download it is the remote one;
        /// the total is the file's length or the download's Length header.
        /// </summary>
        public delegate void TransferProgressChangedDelegate(string aFileName, long aBytesTransferred, long aTotalBytes);

        /// <summary>
        /// Counts every send including the first, so an upload is retransmitted at most twice.
        /// </summary>
        public const int MaxAttempts = 3;

        private readonly ChannelFactory<IFileTransferService> mFactory;
        /// <summary>
        /// Read when each transfer builds its ProgressStream, so a callback set mid-transfer
        /// applies from the next transfer on; it runs on the transferring thread.
        /// </summary>
        private TransferProgressChangedDelegate mTransferProgressChanged;

        public FileTransferClient(string aServiceAddress)
        {
            mFactory = new ChannelFactory<IFileTransferService>(CreateBinding(), new EndpointAddress(aServiceAddress));
        }

        /// <summary>
        /// The binding of the file service, for the client and the service alike.
        /// </summary>
        public static BasicHttpBinding CreateBinding()
        {
            // Streamed mode sends the body without buffering it whole, and the size limit of
            // long.MaxValue leaves received files effectively uncapped.
            return new BasicHttpBinding
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = long.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(10),
                ReceiveTimeout = TimeSpan.FromMinutes(10)
            };
        }

        public void SetTransferProgressCallback(TransferProgressChangedDelegate aTransferProgressChanged)
        {
            mTransferProgressChanged = aTransferProgressChanged;
        }

        public void UploadFile(string aLocalFileName, string aRemoteFileName, FileTransferCompleteDelegate aTransferComplete, object aData)
        {
            RunAsync(() => UploadFileAndWait(aLocalFileName, aRemoteFileName), aTransferComplete, aData);
        }

        public void DownloadFile(string aRemoteFileName, string aLocalFileName, FileTransferCompleteDelegate aTransferComplete, object aData)
        {
            RunAsync(() => DownloadFileAndWait(aRemoteFileName, aLocalFileName), aTransferComplete, aData);
        }

        public bool UploadFileAndWait(string aLocalFileName, string aRemoteFileName)
        {
            // Hashed once, before any attempt, and the same hash is sent with each attempt.
            string hash = Hash(aLocalFileName);
            IFileTransferService service = mFactory.CreateChannel();
            try
            {
                for (int attempt = 1; attempt <= MaxAttempts; attempt++)
                {
                    // The file is reopened for every attempt because ProgressStream can't seek
                    // back to the start; disposing it closes the file before the next try.
                    using (var file = new ProgressStream(File.OpenRead(aLocalFileName), aLocalFileName, mTransferProgressChanged))
                    {
                        var info = new RemoteFileInfo { FileName = aRemoteFileName, Length = file.Length, Hash = hash, FileByteStream = file };
                        StreamResult result = service.UploadFile(info).Result;
                        // OK gives true and FAIL gives false at once; only RETRANSMIT loops. For
                        // example, RETRANSMIT, RETRANSMIT, OK returns true, while three
                        // RETRANSMITs in a row fall through to false.
                        if (result != StreamResult.RETRANSMIT)
                            return result == StreamResult.OK;
                    }
                }
                return false;
            }
            finally
            {
                // Runs on every exit, including an exception from the service call.
                Close(service);
            }
        }

        public bool DownloadFileAndWait(string aRemoteFileName, string aLocalFileName)
        {
            IFileTransferService service = mFactory.CreateChannel();
            try
            {
                // Nothing is written locally unless the answer is OK; File.Create then replaces
                // any existing file of that name.
                using (DownloadResult result = service.DownloadFile(new DownloadRequest { FileName = aRemoteFileName }))
                {
                    if (result.Result != StreamResult.OK)
                        return false;
                    // The Length header is passed so the progress total does not depend on the
                    // received stream's own Length.
                    using (var source = new ProgressStream(result.FileByteStream, aRemoteFileName, mTransferProgressChanged, result.Length))
                    using (FileStream target = File.Create(aLocalFileName))
                        source.CopyTo(target);
                }
                return true;
            }
            finally
            {
                Close(service);
            }
        }

        public static string Hash(string aFileName)
        {
            // Returns 32 uppercase hex digits: BitConverter joins the byte pairs with dashes, and
            // the dashes are removed.
            using (MD5 md5 = MD5.Create())
            using (FileStream file = File.OpenRead(aFileName))
                return BitConverter.ToString(md5.ComputeHash(file)).Replace("-", "");
        }

        private static void RunAsync(Func<bool> aTransfer, FileTransferCompleteDelegate aTransferComplete, object aData)
        {
            // The completion delegate is called on the pool thread. Any exception from the
            // transfer is reported as success false, with aData handed back unchanged.
            ThreadPool.QueueUserWorkItem(state =>
            {
                bool success = false;
                try
                {
                    success = aTransfer();
                }
                catch (Exception)
                {
                }
                if (aTransferComplete != null)
                    aTransferComplete(success, aData);
            });
        }

        private static void Close(IFileTransferService aService)
        {
            var channel = (ICommunicationObject)aService;
            // A faulted channel is aborted because Close on a faulted channel throws.
            if (channel.State == CommunicationState.Faulted)
                channel.Abort();
            else
                channel.Close();
        }

        /// <summary>
        /// A read-only stream that reports how much of it has been read.
        /// </summary>
        private class ProgressStream : Stream
        {
            private readonly Stream mInner;
            private readonly string mFileName;
            private readonly TransferProgressChangedDelegate mProgress;
            private readonly long mLength;
            private long mRead;

            public ProgressStream(Stream aInner, string aFileName, TransferProgressChangedDelegate aProgress, long aLength = -1)
            {
                mInner = aInner;
                mFileName = aFileName;
                mProgress = aProgress;
                // A negative aLength, the default, takes the total from the inner stream, as with
                // an upload's FileStream.
                mLength = aLength >= 0 ? aLength : aInner.Length;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                int read = mInner.Read(buffer, offset, count);
                mRead += read;
                // Only reads that return bytes are reported, so the zero-length read at the end
                // adds no call. For example, reads of 4096, 4096 and 100 bytes from an 8292-byte
                // file report 4096, 8192 and 8292 of 8292.
                if (read > 0 && mProgress != null)
                    mProgress(mFileName, mRead, mLength);
                return read;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { return mLength; } }
            public override long Position { get { return mRead; } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

            protected override void Dispose(bool disposing)
            {
                // Disposing this stream also disposes the stream it wraps.
                if (disposing)
                    mInner.Dispose();
                base.Dispose(disposing);
            }
        }
    }
}
