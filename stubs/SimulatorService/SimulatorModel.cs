// Part of the simulator stand-in (see Program.cs): trends, handlers, states, variables, clients,
// windows, the server itself and the devices. The baseboard is a loopback: what is written or
// simulated is read back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml.Serialization;
using NetCommonLib;
using NetRpcLib;
using NetRpcLib.Wcf;

namespace SimulatorService
{
    public partial class Simulator
    {
        private class TrendState
        {
            public Catalog.Trend Trend;
            public bool Running;
            public bool Paused;
            public double Played;
            public readonly Stopwatch Clock = new Stopwatch();

            public int PlayedSeconds
            {
                get { return (int)Math.Min(Trend.length, Played + Clock.Elapsed.TotalSeconds); }
            }

            public void Hold()
            {
                Played += Clock.Elapsed.TotalSeconds;
                Clock.Reset();
            }
        }

        private readonly List<TrendState> mTrends = new List<TrendState>();
        private readonly List<NamedId> mHandlers = new List<NamedId>();
        private int mHandlerIds;
        private readonly List<ExtendedStateInfo> mStates;
        private readonly Dictionary<string, string> mVariables = new Dictionary<string, string>();
        private readonly List<KeyValuePair<string, ClientInfo>> mClientInfos = new List<KeyValuePair<string, ClientInfo>>();
        private TimeSpan mServerTimeOffset;
        private readonly Queue<BaseboardPacket> mBaseboard = new Queue<BaseboardPacket>();
        private uint mBaseboardState;
        private string mDebriefingSystem;

        private TrendState Trend(int trendID)
        {
            TrendState trend = mTrends.FirstOrDefault(t => t.Trend.id == trendID);
            if (trend == null)
            {
                Catalog.Trend known = mCatalog.Trends.FirstOrDefault(t => t.id == trendID);
                if (known == null)
                    throw new FaultException("Unknown trend " + trendID);
                mTrends.Add(trend = new TrendState { Trend = known });
            }
            return trend;
        }

        public void startTrend(int trendID)
        {
            TrendState trend = Trend(trendID);
            trend.Running = true;
            trend.Paused = false;
            trend.Clock.Start();
        }

        public void stopTrend(int trendID)
        {
            TrendState trend = Trend(trendID);
            trend.Hold();
            trend.Running = false;
        }

        public void restartTrend(int trendID)
        {
            TrendState trend = Trend(trendID);
            trend.Played = 0;
            trend.Clock.Reset();
            startTrend(trendID);
        }

        public void pauseTrend(int trendID)
        {
            TrendState trend = Trend(trendID);
            if (trend.Running)
            {
                trend.Hold();
                trend.Paused = true;
            }
        }

        public void resumeTrend(int trendID)
        {
            TrendState trend = Trend(trendID);
            if (trend.Running && trend.Paused)
            {
                trend.Paused = false;
                trend.Clock.Start();
            }
        }

        public void pauseAllTrends()
        {
            foreach (TrendState trend in mTrends)
                pauseTrend(trend.Trend.id);
        }

        public void resumeAllTrends()
        {
            foreach (TrendState trend in mTrends)
                resumeTrend(trend.Trend.id);
        }

        /// <summary>
        /// Adds a trend file of this machine, one sample a line and a second a sample; -1 when
        /// there is no such file.
        /// </summary>
        public int addTrendFromClient(string trendNameFullPath)
        {
            if (!File.Exists(trendNameFullPath))
                return -1;
            var trend = new Catalog.Trend
            {
                id = mCatalog.Trends.Select(t => t.id).DefaultIfEmpty(0).Max() + 1,
                displayName = Path.GetFileNameWithoutExtension(trendNameFullPath),
                length = File.ReadAllLines(trendNameFullPath).Count(l => l.Trim().Length > 0)
            };
            mCatalog.Trends.Add(trend);
            return trend.id;
        }

        public int getTrendLength(int trendID)
        {
            return Trend(trendID).Trend.length;
        }

        public int getTrendPlayedLength(int trendID)
        {
            return Trend(trendID).PlayedSeconds;
        }

        public bool isTrendRunning(int trendID)
        {
            TrendState trend = Trend(trendID);
            return trend.Running && trend.PlayedSeconds < trend.Trend.length;
        }

        public NamedId[] getRunningTrends()
        {
            return mTrends.Where(t => isTrendRunning(t.Trend.id)).Select(t => new NamedId { id = t.Trend.id, displayName = t.Trend.displayName }).ToArray();
        }

        public void startHandler(string handlerName)
        {
            if (!mCatalog.Handlers.Contains(handlerName))
                throw new FaultException("Unknown handler " + handlerName);
            mHandlers.Add(new NamedId { id = ++mHandlerIds, displayName = handlerName });
        }

        public void stopHandler(int handlerId)
        {
            mHandlers.RemoveAll(h => h.id == handlerId);
        }

        public NamedId[] getRunningHandlers()
        {
            return mHandlers.ToArray();
        }

        private ExtendedStateInfo State(int stateId)
        {
            ExtendedStateInfo state = mStates.FirstOrDefault(s => s.id == stateId);
            if (state == null)
                throw new FaultException("Unknown state " + stateId);
            return state;
        }

        public StateInfo[] GetAvailableStates()
        {
            return mStates.Select(s => new StateInfo { id = s.id, displayName = s.displayName, isActive = s.isActive, description = s.description, useInOnTheFly = s.useInOnTheFly }).ToArray();
        }

        public int CreateState(string newName, string language)
        {
            var state = new ExtendedStateInfo { id = mStates.Select(s => s.id).DefaultIfEmpty(0).Max() + 1, displayName = newName };
            mStates.Add(state);
            return state.id;
        }

        public void UpdateState(ExtendedStateInfo newStateInfo, string language)
        {
            mStates[mStates.IndexOf(State(newStateInfo.id))] = newStateInfo;
        }

        public ExtendedStateInfo GetResponsesInState(int stateId)
        {
            return State(stateId);
        }

        /// <summary>
        /// Makes the state the active one, reached over durationSeconds along the curve named.
        /// </summary>
        public void SetActiveState(int stateId, int durationSeconds, string trendCurveEnumName)
        {
            ExtendedStateInfo state = State(stateId);
            mStates.ForEach(s => s.isActive = false);
            state.isActive = true;
            state.transitionTime = durationSeconds;
            state.transitionTypeEnum = trendCurveEnumName;
        }

        public void SetWaitingForShocksState(int stateId, int nrShocksNeeded, int shockThreshold)
        {
            ExtendedStateInfo state = State(stateId);
            state.defaultNrShocksToEnterState = nrShocksNeeded;
            state.defaultShockThreshold = shockThreshold;
        }

        public void DeleteState(int stateId)
        {
            mStates.Remove(State(stateId));
        }

        /// <summary>
        /// Writes the states to a scenario file in the stand-in's folder; gives its name there.
        /// </summary>
        public string CreateScenarioFileFromCurrentStates()
        {
            string name = "Scenario-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".xml";
            using (StreamWriter writer = File.CreateText(Path.Combine(mFolder, name)))
                new XmlSerializer(typeof(List<ExtendedStateInfo>)).Serialize(writer, mStates);
            return name;
        }

        public string[] GetUserDefinedVariables()
        {
            return mVariables.Keys.ToArray();
        }

        public string GetUserDefinedVariableValue(string name)
        {
            string value;
            return mVariables.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// 0 when set; -1 for a variable the scenario doesn't have.
        /// </summary>
        public int SetUserDefinedVariableValue(string name, string value)
        {
            if (!mVariables.ContainsKey(name))
                return -1;
            mVariables[name] = value;
            return 0;
        }

        /// <summary>
        /// 0 for a variable of the scenario, -1 for another; the stand-in sends no variable data.
        /// </summary>
        public int SetUserDefinedVariableSubscription(string name, bool subscribe)
        {
            return mVariables.ContainsKey(name) ? 0 : -1;
        }

        public void registerClientInfo(string aConnectionId, ClientInfo clientInfo)
        {
            removeClient(clientInfo.clientId);
            mClientInfos.Add(new KeyValuePair<string, ClientInfo>(aConnectionId, clientInfo));
        }

        public void removeClient(string clientId)
        {
            mClientInfos.RemoveAll(c => c.Value.clientId == clientId);
        }

        public ClientInfo[] getRegisteredClientInfos()
        {
            return mClientInfos.Select(c => c.Value).ToArray();
        }

        private IEnumerable<Connection> ConnectionsOfClient(string aClientId)
        {
            return mClientInfos.Where(c => c.Value.clientId == aClientId && mConnections.ContainsKey(c.Key)).Select(c => mConnections[c.Key]);
        }

        public void ModifyWindowProperties(string aClientId, string aWindowId, SetWindowPropertyEnum aVisible, SetWindowPropertyEnum aFloating,
            SetWindowPropertyEnum aActive, SetWindowPropertyEnum aEnabled, SetWindowPropertyEnum aSelected)
        {
            foreach (Connection connection in ConnectionsOfClient(aClientId))
                connection.WindowProperties.Add(new WindowPropertiesChange { mWindowId = aWindowId, mVisible = aVisible, mFloating = aFloating,
                    mActive = aActive, mEnabled = aEnabled, mSelected = aSelected });
        }

        public void ModifyWindowLayout(string aClientId, string aWindowLayoutXmlFile)
        {
            foreach (Connection connection in ConnectionsOfClient(aClientId))
                connection.WindowLayouts.Add(aWindowLayoutXmlFile);
        }

        public string[] getMonitorLayoutNames()
        {
            return mCatalog.MonitorLayouts.ToArray();
        }

        /// <summary>
        /// The layout is the value of parameter "MonitorLayout"; an unknown name changes nothing.
        /// </summary>
        public void setMonitorLayout(string layoutName)
        {
            if (mCatalog.MonitorLayouts.Contains(layoutName))
                SetParameterValue("MonitorLayout", 2, layoutName);
        }

        public void setReporterName(string aReporterName)
        {
            mReporterName = aReporterName;
        }

        public void setEventReportingRole(string aRoleName)
        {
            mReportingRole = aRoleName;
        }

        /// <summary>
        /// The files below the path in the stand-in's folder, named relative to that folder.
        /// </summary>
        public string[] getFilesInDirectory(string path, bool recursive, string filter)
        {
            string root = Path.GetFullPath(mFolder);
            return Directory.GetFiles(Path.Combine(root, path ?? ""), string.IsNullOrEmpty(filter) ? "*" : filter,
                recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .Select(f => f.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar)).OrderBy(f => f).ToArray();
        }

        public string GetServerTime()
        {
            return DateTime.UtcNow.Add(mServerTimeOffset).ToString("o");
        }

        public void SetServerTime(DateTime utcTime, DateTime localTime, int bias, DayLightInfo standardPeriod, DayLightInfo daylightSavingPeriod)
        {
            mServerTimeOffset = utcTime.ToUniversalTime() - DateTime.UtcNow;
        }

        public BaseboardPacket[] BaseboardRead()
        {
            BaseboardPacket[] packets = mBaseboard.ToArray();
            mBaseboard.Clear();
            return packets;
        }

        public void BaseboardWrite(byte classId, byte msgId, byte[] data)
        {
            BaseboardSimulatePackage(classId, msgId, data);
        }

        public void BaseboardSimulatePackage(byte classId, byte msgId, byte[] data)
        {
            mBaseboard.Enqueue(new BaseboardPacket { classId = classId, msgId = msgId, data = data });
        }

        public void BaseboardSetState(uint state, bool enable)
        {
            mBaseboardState = enable ? mBaseboardState | state : mBaseboardState & ~state;
        }

        public uint BaseboardGetState()
        {
            return mBaseboardState;
        }

        /// <summary>
        /// The stand-in's board answers at once, so a read never waits.
        /// </summary>
        public void BaseboardSetReadTimeout(int timeout)
        {
        }

        /// <summary>
        /// The services of the catalogue while listening; none when not.
        /// </summary>
        public MDNSServiceItemBase[] UpdateMDNSDiscovery(bool listenToMDNS)
        {
            return listenToMDNS ? mCatalog.Services.ToArray() : new MDNSServiceItemBase[0];
        }

        /// <summary>
        /// The first address in one of this machine's IPv4 networks, else the first one given.
        /// </summary>
        public string GetBestIP(string[] list)
        {
            IEnumerable<UnicastIPAddressInformation> local = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses).Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork && a.IPv4Mask != null);
            foreach (string candidate in list)
            {
                IPAddress address;
                if (IPAddress.TryParse(candidate, out address) && local.Any(a => SameNetwork(a.Address, address, a.IPv4Mask)))
                    return candidate;
            }
            return list.FirstOrDefault();
        }

        private static bool SameNetwork(IPAddress aLocal, IPAddress aOther, IPAddress aMask)
        {
            byte[] local = aLocal.GetAddressBytes(), other = aOther.GetAddressBytes(), mask = aMask.GetAddressBytes();
            return other.Length == 4 && Enumerable.Range(0, 4).All(i => (local[i] & mask[i]) == (other[i] & mask[i]));
        }

        /// <summary>
        /// Takes the debriefing system unless another one is taken.
        /// </summary>
        public bool SetDebriefingSystem(string address, bool isAVS2Server)
        {
            if (mDebriefingSystem != null && mDebriefingSystem != address)
                return false;
            mDebriefingSystem = address;
            return true;
        }

        public bool ReleaseDebriefingSystem(string address)
        {
            if (mDebriefingSystem != address)
                return false;
            mDebriefingSystem = null;
            return true;
        }
    }
}
