using System;
using System.Collections.Generic;

namespace NetDataLib
{
    [Serializable]
    public class JobData
    {
        /// <summary>
        /// The job's name, "list|formatter".
        /// </summary>
        public string mName;
    }

    /// <summary>
    /// One value of a packet: the parameter's index (its ParameterListEntry id) and its value
    /// in DataSerialization.DefaultEncoding.
    /// </summary>
    [Serializable]
    public class DataPacketItem
    {
        public int mIndex;
        public byte[] mValue;
    }

    /// <summary>
    /// Values of one job's parameters.
    /// </summary>
    [Serializable]
    public class DataPacket
    {
        public JobData mJobData = new JobData();
        public List<DataPacketItem> mItems = new List<DataPacketItem>();
    }
}
