// Part of the simulator stand-in (see Program.cs): connections, parameters and their data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using NetCommonLib;
using NetDataLib;
using NetDataLib.Commands;
using NetRpcLib;
using NetRpcLib.Wcf;
using NetRpcLib.Wcf.Server;

namespace SimulatorService
{
    [SaveRestoreAble]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    public partial class Simulator : ISapsManikinService
    {
        private class Subscription
        {
            public string List;
            public bool SendOnChange;
        }

        private class Connection
        {
            public readonly Dictionary<string, Subscription> Jobs = new Dictionary<string, Subscription>();
            public readonly List<CompressedDataPacket> Packets = new List<CompressedDataPacket>();
            public readonly List<WindowPropertiesChange> WindowProperties = new List<WindowPropertiesChange>();
            public readonly List<string> WindowLayouts = new List<string>();
            public bool ToldShutDown;
        }

        private readonly Catalog mCatalog;
        private readonly string mFolder;
        private readonly Dictionary<string, Connection> mConnections = new Dictionary<string, Connection>();
        private readonly Dictionary<string, VariantData> mParameters = new Dictionary<string, VariantData>();
        private readonly Dictionary<string, List<string>> mLists = new Dictionary<string, List<string>>();
        private readonly List<ExceptionData> mExceptions = new List<ExceptionData>();
        private volatile bool mShuttingDown;
        private int mLockIds;

        public Simulator(Catalog aCatalog, string aFolder)
        {
            mCatalog = aCatalog;
            mFolder = aFolder;
            mStates = aCatalog.States.ToList();
            foreach (Catalog.Variable variable in aCatalog.Variables)
                mVariables[variable.Name] = variable.Value;
        }

        /// <summary>
        /// The current simulation's id: new at the start and with each scenario or patient started.
        /// </summary>
        public int SimulationId { get; private set; } = new Random().Next(1, int.MaxValue);

        public void AnnounceShutDown()
        {
            mShuttingDown = true;
        }

        public int Connect(string aClientId, ClientType aClientType)
        {
            Console.WriteLine("Client " + aClientId + " (" + aClientType + ") connected");
            mConnections[aClientId] = new Connection();
            return 0;
        }

        public void Disconnect(string aClientId)
        {
            mConnections.Remove(aClientId);
            mClientInfos.RemoveAll(c => c.Key == aClientId);
        }

        public AliveData GetServerAliveData()
        {
            return new AliveData { mSender = Environment.MachineName };
        }

        public int getSimulationID()
        {
            return SimulationId;
        }

        private Connection ConnectionOf(string aClientId)
        {
            Connection connection;
            if (!mConnections.TryGetValue(aClientId, out connection))
                throw new FaultException("Unknown client " + aClientId);
            return connection;
        }

        public ClientUpdates GetClientUpdates(string aClientId)
        {
            Connection connection = ConnectionOf(aClientId);
            var updates = new ClientUpdates
            {
                mPackets = connection.Packets.ToArray(),
                mWindowProperties = connection.WindowProperties.ToArray(),
                mWindowLayouts = connection.WindowLayouts.ToArray(),
                mShutDown = mShuttingDown && !connection.ToldShutDown
            };
            connection.ToldShutDown = mShuttingDown;
            connection.Packets.Clear();
            connection.WindowProperties.Clear();
            connection.WindowLayouts.Clear();
            return updates;
        }

        /// <summary>
        /// 0 when subscribed; the list is made (empty) if there is none of that name.
        /// </summary>
        public int AddSubscription(string aClientId, string aDataTarget, FormatterType aFormatter, bool aSendOnChange, int aSendIntervalMs,
            string aJobName, string aParameterListName)
        {
            if (!mLists.ContainsKey(aParameterListName))
                mLists.Add(aParameterListName, new List<string>());
            ConnectionOf(aClientId).Jobs[aJobName] = new Subscription { List = aParameterListName, SendOnChange = aSendOnChange };
            return 0;
        }

        public void RemoveSubscription(string aClientId, string aJobName, string aDataTarget)
        {
            ConnectionOf(aClientId).Jobs.Remove(aJobName);
        }

        public void ResendJob(string aClientId, string aJobName)
        {
            Connection connection = ConnectionOf(aClientId);
            Subscription subscription;
            if (connection.Jobs.TryGetValue(aJobName, out subscription))
                Queue(connection, aJobName, subscription, mLists[subscription.List]);
        }

        /// <summary>
        /// Queues a packet of the named parameters' values (those of the job's list that have one).
        /// </summary>
        private void Queue(Connection aConnection, string aJobName, Subscription aSubscription, IEnumerable<string> aNames)
        {
            var packet = new DataPacket();
            packet.mJobData.mName = aJobName;
            List<string> list = mLists[aSubscription.List];
            foreach (string name in aNames.Where(n => mParameters[n].mValue != null))
                packet.mItems.Add(new DataPacketItem { mIndex = list.IndexOf(name), mValue = mParameters[name].GetValueBytes() });
            if (packet.mItems.Count > 0)
                aConnection.Packets.Add(new CompressedDataPacket(packet));
        }

        private void Send(string aParameterName, bool aChangeOnly)
        {
            foreach (Connection connection in mConnections.Values)
                foreach (KeyValuePair<string, Subscription> job in connection.Jobs)
                    if ((job.Value.SendOnChange || !aChangeOnly) && mLists[job.Value.List].Contains(aParameterName))
                        Queue(connection, job.Key, job.Value, new[] { aParameterName });
        }

        private VariantData Parameter(string aParameterName, int aParameterType)
        {
            VariantData data;
            if (!mParameters.TryGetValue(aParameterName, out data))
                mParameters.Add(aParameterName, data = new VariantData { mHostName = "server", mParameterName = aParameterName, mParameterType = aParameterType });
            return data;
        }

        public VariantData[] AddParameterToSubscription(string aParameterListName, string aParameterName, int aParameterType, int aSendBehavior)
        {
            List<string> list;
            if (!mLists.TryGetValue(aParameterListName, out list))
                mLists.Add(aParameterListName, list = new List<string>());
            Parameter(aParameterName, aParameterType).mSendBehavior = aSendBehavior;
            if (!list.Contains(aParameterName))
                list.Add(aParameterName);
            return list.Select(n => mParameters[n]).ToArray();
        }

        public ParameterListEntry[] GetParameterListEntries(string aParameterListName)
        {
            List<string> list;
            if (!mLists.TryGetValue(aParameterListName, out list))
                return null;
            return list.Select((n, i) => new ParameterListEntry { mId = i, mData = mParameters[n] }).ToArray();
        }

        public string GetParameterValue(string aParameterName, int aParameterType)
        {
            VariantData data;
            return mParameters.TryGetValue(aParameterName, out data) ? data.mValue : null;
        }

        public int SetParameterValue(string aParameterName, int aParameterType, string aParameterValue)
        {
            VariantData data = Parameter(aParameterName, aParameterType);
            data.mValue = aParameterValue;
            if (data.mTraceOn)
                Console.WriteLine("Trace: " + aParameterName + " = " + aParameterValue);
            Send(aParameterName, true);
            return 0;
        }

        public int SetParameterValueSynchronous(string aParameterName, int aParameterType, string aParameterValue)
        {
            return SetParameterValue(aParameterName, aParameterType, aParameterValue);
        }

        public void ResendParameterValue(string aParameterName, int aParameterType)
        {
            if (mParameters.ContainsKey(aParameterName))
                Send(aParameterName, false);
        }

        public void traceParameter(string aParameterName, int aParameterType, bool traceOn)
        {
            Parameter(aParameterName, aParameterType).mTraceOn = traceOn;
        }

        /// <summary>
        /// The stand-in has one parameter store, so the location names no other place to look.
        /// </summary>
        private string EasyGet(string aid, string alocation)
        {
            string value = GetParameterValue(aid, 0);
            if (value == null)
                throw new FaultException("Unknown parameter " + aid);
            return value;
        }

        public bool easyGetBool(string aid, string alocation)
        {
            return bool.Parse(EasyGet(aid, alocation));
        }

        public int easyGetInt(string aid, string alocation)
        {
            return int.Parse(EasyGet(aid, alocation), CultureInfo.InvariantCulture);
        }

        public double easyGetDouble(string aid, string alocation)
        {
            return double.Parse(EasyGet(aid, alocation), CultureInfo.InvariantCulture);
        }

        public string easyGetGString(string aid, string alocation)
        {
            return EasyGet(aid, alocation);
        }

        public int GetNewLockId()
        {
            return ++mLockIds;
        }

        public long SetException(ExceptionData aException)
        {
            mExceptions.Add(aException);
            Console.WriteLine("Client exception from " + aException.mMachineName + ": " + aException.mType + ": " + aException.mMessage);
            return mExceptions.Count;
        }
    }
}
