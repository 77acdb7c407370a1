/*
 * Declares a WCF contract for uploading, downloading and renaming files, with session mode not
 * allowed so that each call stands alone.
 */
namespace NetFileLib.Wcf
{
    using System.IO;
    using System.ServiceModel;

    [ServiceContract(SessionMode = SessionMode.NotAllowed)]
    public interface IFileTransferService
    {
        [OperationContract]
        UploadResult UploadFile(RemoteFileInfo remoteFileInfo);

        [OperationContract]
        StreamResult SetUploadStream(Stream remoteStream);

        [OperationContract]
        DownloadResult DownloadFile(DownloadRequest request);

        [OperationContract]
        Stream GetDownloadStream(string filename);

        [OperationContract]
        bool RenameFile(string name, string newName);
    }
    /// <summary>
    /// Status that SetUploadStream returns: OK, FAIL or RETRANSMIT.
    /// </summary>
    public enum StreamResult {
     OK,
     FAIL,
     RETRANSMIT
    }
}
