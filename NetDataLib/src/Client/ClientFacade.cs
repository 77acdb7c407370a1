using System.Collections.Generic;

namespace NetDataLib.Client
{
    public delegate void DataPacketDelegate(DataPacket aDataPacket);

    /// <summary>
    /// The client's data jobs by name. Packets a job receives are buffered until
    /// ProcessBufferedData hands them to the job's delegate on the caller's thread.
    /// </summary>
    public class ClientFacade
    {
        private static readonly ClientFacade sThis = new ClientFacade();
        private readonly Dictionary<string, DataTransmitJob> mJobs = new Dictionary<string, DataTransmitJob>();

        public static ClientFacade sGet()
        {
            return sThis;
        }

        /// <summary>
        /// The job of that name, made with the delegate if there is none yet.
        /// </summary>
        public DataTransmitJob AddJob(string aJobName, DataPacketDelegate aDataPacketDelegate)
        {
            lock (mJobs)
            {
                DataTransmitJob job;
                if (!mJobs.TryGetValue(aJobName, out job))
                    mJobs.Add(aJobName, job = new DataTransmitJob(aDataPacketDelegate));
                return job;
            }
        }

        public DataTransmitJob GetJob(string aJobName)
        {
            lock (mJobs)
            {
                DataTransmitJob job;
                return mJobs.TryGetValue(aJobName, out job) ? job : null;
            }
        }

        public void ProcessBufferedData(string aJobName)
        {
            DataTransmitJob job = GetJob(aJobName);
            if (job != null)
                job.ProcessBufferedData();
        }

        public void RemoveAllConnections()
        {
            lock (mJobs)
                mJobs.Clear();
        }
    }

    public class DataTransmitJob
    {
        private readonly DataPacketDelegate mDataPacketDelegate;
        private readonly Queue<DataPacket> mBuffer = new Queue<DataPacket>();

        public DataTransmitJob(DataPacketDelegate aDataPacketDelegate)
        {
            mDataPacketDelegate = aDataPacketDelegate;
        }

        public DataPacketDelegate GetDataPacketDelegate()
        {
            return mDataPacketDelegate;
        }

        public void Receive(DataPacket aDataPacket)
        {
            lock (mBuffer)
                mBuffer.Enqueue(aDataPacket);
        }

        /// <summary>
        /// Hands every buffered packet to the delegate, oldest first.
        /// </summary>
        public void ProcessBufferedData()
        {
            while (true)
            {
                DataPacket packet;
                lock (mBuffer)
                {
                    if (mBuffer.Count == 0)
                        return;
                    packet = mBuffer.Dequeue();
                }
                mDataPacketDelegate(packet);
            }
        }
    }
}
