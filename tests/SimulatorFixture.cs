using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetClientLib;
using NetCommonLib;
using NetDataLib;
using NetDataLib.Commands;
using SimulatorService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The simulator stand-in on a loopback port of its own (with the example's catalogue), and
    /// NetClientManager connected to it as a caller connects.
    /// </summary>
    public abstract class SimulatorFixture : IDisposable
    {
        protected readonly string dir = TestHelpers.NewStandinDir();
        protected readonly string Url = "http://127.0.0.1:" + TestHelpers.FreePort() + "/Simulator";
        protected readonly string Folder;
        protected readonly SimulatorHost Host;
        protected readonly NetClientManager Client = NetClientManager.sGet();
        protected readonly List<DataPacket> Received = new List<DataPacket>();

        protected SimulatorFixture()
        {
            Folder = Path.Combine(dir, "simulator");
            Host = new SimulatorHost(Url, Path.Combine(TestHelpers.RepoRoot, "examples", "NetClientExample", "catalog.xml"), Folder);
            Assert.True(Start(false));
        }

        protected bool Start(bool reconnecting)
        {
            return Client.startClient(Url, "", ClientType.Other, FormatterType.TransxChunkedLz4, true, reconnecting, 1);
        }

        public void Dispose()
        {
            Client.stopClient();
            Host.Close();
        }

        protected void OnPacket(DataPacket aPacket)
        {
            Received.Add(aPacket);
        }

        /// <summary>
        /// Polls as a caller's timer does, and gives the values received since, as "job: value".
        /// </summary>
        protected string[] Poll()
        {
            Received.Clear();
            Client.processBufferedData(null, EventArgs.Empty);
            return Received.SelectMany(p => p.mItems.Select(i => p.mJobData.mName + ": " + DataSerialization.DefaultEncoding.GetString(i.mValue))).ToArray();
        }

        protected static string ClientLog()
        {
            return File.Exists(ClientWarningManager.LogFilePath) ? File.ReadAllText(ClientWarningManager.LogFilePath) : "";
        }
    }
}
