// Part of the simulator stand-in (see Program.cs): the engine's file service over its folder.
using System;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using NetFileLib.Wcf;

namespace SimulatorService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class FileService : IFileTransferService
    {
        private readonly string mFolder;

        public FileService(string aFolder)
        {
            mFolder = aFolder;
        }

        private string PathOf(string aName)
        {
            return Path.Combine(mFolder, aName);
        }

        /// <summary>
        /// Stores the file when its bytes match the hash sent; RETRANSMIT when they don't.
        /// </summary>
        public UploadResult UploadFile(RemoteFileInfo remoteFileInfo)
        {
            string target = PathOf(remoteFileInfo.FileName);
            string temp = target + ".part";
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            string hash;
            using (FileStream file = File.Create(temp))
            using (MD5 md5 = MD5.Create())
            using (var hashing = new CryptoStream(file, md5, CryptoStreamMode.Write))
            {
                remoteFileInfo.FileByteStream.CopyTo(hashing);
                hashing.FlushFinalBlock();
                hash = BitConverter.ToString(md5.Hash).Replace("-", "");
            }
            if (!hash.Equals(remoteFileInfo.Hash, StringComparison.OrdinalIgnoreCase))
            {
                File.Delete(temp);
                return new UploadResult { Result = StreamResult.RETRANSMIT };
            }
            File.Delete(target);
            File.Move(temp, target);
            return new UploadResult { Result = StreamResult.OK };
        }

        /// <summary>
        /// A bare stream carries no name to store it under.
        /// </summary>
        public StreamResult SetUploadStream(Stream remoteStream)
        {
            return StreamResult.FAIL;
        }

        public DownloadResult DownloadFile(DownloadRequest request)
        {
            string file = PathOf(request.FileName);
            if (!File.Exists(file))
                return new DownloadResult { Result = StreamResult.FAIL, FileByteStream = new MemoryStream() };
            string hash;
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
                hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "");
            return new DownloadResult { Result = StreamResult.OK, Length = new FileInfo(file).Length, Hash = hash, FileByteStream = File.OpenRead(file) };
        }

        public Stream GetDownloadStream(string filename)
        {
            return File.OpenRead(PathOf(filename));
        }

        public bool RenameFile(string name, string newName)
        {
            if (!File.Exists(PathOf(name)) || File.Exists(PathOf(newName)))
                return false;
            File.Move(PathOf(name), PathOf(newName));
            return true;
        }
    }
}
