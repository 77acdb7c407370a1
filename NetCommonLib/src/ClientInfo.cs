using System;

namespace NetCommonLib
{
    /// <summary>
    /// A client registered with the server.
    /// </summary>
    [Serializable]
    public class ClientInfo
    {
        public string clientId;
        public string clientName;
        public string hostName;
    }

    /// <summary>
    /// One packet to or from the manikin's baseboard.
    /// </summary>
    [Serializable]
    public class BaseboardPacket
    {
        public byte classId;
        public byte msgId;
        public byte[] data;
    }
}
