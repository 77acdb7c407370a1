/*
 * Exercises NetClientManager through the fixture's connected Client: connection state,
 * subscriptions delivered to OnPacket and read back with Poll, server and client parameters,
 * components registered under a host name, the restore log at PlaybackManagerRef.LogFilePath, and
 * copying of data classes. The host name in each call chooses the target. "server" reaches the
 * simulator and "client" reaches local parameters, both in any letter case. Any other name reaches
 * a registered component or gets a negative code or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using NetClientLib;
using NetCommonLib;
using NetDataLib;
using NetDataLib.Commands;
using NetParamLibCS;
using NetRpcLib;
using NetRpcLib.Wcf.Server.SaveRestore;
using Xunit;

namespace Tests
{
    public class NetClientManagerTests : SimulatorFixture
    {
        /// <summary>
        /// The job text Poll reports: the list name and the formatter joined by a pipe, followed in
        /// each expected entry by ": " and the value.
        /// </summary>
        const string Vitals = "Vitals|TransxChunkedLz4";

        [Fact]
        public void ConnectsToTheSimulatorAndStops()
        {
            Assert.Equal(Environment.MachineName, Client.getServerHostName());
            Assert.Equal("127.0.0.1", Client.getServerAddress());
            Assert.True(Client.isServerConnectionOk());
            Assert.True(Client.IsConnected());
            Assert.Equal(Host.Simulator.SimulationId, Client.getSimulationID());
            // stopClient turns off both IsConnected and isServerConnectionOk.
            Client.stopClient();
            Assert.False(Client.IsConnected());
            Assert.False(Client.isServerConnectionOk());
            // Nothing listens on a port from FreePort, so startClient against it returns false.
            Assert.False(Client.startClient("http://127.0.0.1:" + TestHelpers.FreePort() + "/Simulator", "", ClientType.Other,
                FormatterType.TransxChunkedLz4, true, false, 2));
        }

        [Fact]
        public void SubscribedValuesReachTheDelegateAndSurviveAReconnect()
        {
            // addSubscription returns 0 on success, and addServerParameterToSubscription returns
            // the entries it added.
            Assert.Equal(0, Client.addSubscription("server", "Vitals", OnPacket));
            Assert.Equal("HR", Client.addServerParameterToSubscription("server", "Vitals", "HR", 0, 0).Single().mParameterName);
            Client.setParameterValue("server", "HR", 0, "72");
            // One value change gives one packet, and its single item carries index 0.
            Assert.Equal(new[] { Vitals + ": 72" }, Poll());
            Assert.Equal(0, Received.Single().mItems.Single().mIndex);
            // resendJob and resendAllParameters each send the current value once more. The empty
            // Poll that follows shows no extra copies were sent.
            Client.resendJob(Vitals);
            Assert.Equal(new[] { Vitals + ": 72" }, Poll());
            Client.resendAllParameters();
            Assert.Equal(new[] { Vitals + ": 72" }, Poll());
            Assert.Empty(Poll());
            Assert.True(Client.subscriptionExists("Vitals"));

            // After a restart with Start(true), the subscription is gone until addOldJobs
            // registers the earlier jobs again. New values then flow to the delegate as before.
            Client.stopClient();
            Assert.True(Start(true));
            Assert.False(Client.subscriptionExists("Vitals"));
            Client.addOldJobs();
            Assert.True(Client.subscriptionExists("Vitals"));
            Client.setParameterValue("server", "HR", 0, "80");
            Assert.Equal(new[] { Vitals + ": 80" }, Poll());
        }

        [Fact]
        public void ServerAndClientParametersAreSetReadAndResent()
        {
            Client.addSubscription("server", "Vitals", OnPacket);
            Client.addServerParameterToSubscription("server", "Vitals", "SpO2", 0, 0);
            // The synchronous set returns 0 once applied, so the read that follows already sees
            // 97. An empty host name reads from the server as well.
            Assert.Equal(0, Client.setParameterValueSynchronous("server", "SpO2", 0, "97"));
            Assert.Equal("97", Client.getParameterValue("server", "SpO2", 0));
            Assert.Equal("97", Client.getParameterValue("", "SpO2", 0));
            // Drains pending packets so that the next Poll holds only the resend. "SERVER" shows
            // that host names match in any case.
            Poll();
            Client.resendParameterValue("SERVER", "SpO2", 0);
            Assert.Equal(new[] { Vitals + ": 97" }, Poll());

            var delivered = new List<string>();
            // A client subscription accepts a null delegate. Local values go to the per-parameter
            // delegate instead, as index and decoded text.
            Assert.Equal(0, Client.addSubscription("client", "Local", null));
            Assert.NotNull(Client.addLocalParameterToSubscription("client", "Local", "Temp", (int)ParameterType.Real,
                (data, index) => delivered.Add(index + "=" + DataSerialization.DefaultEncoding.GetString(data))));
            Assert.Equal(0, Client.setParameterValue("Client", "Temp", (int)ParameterType.Real, "37.5"));
            Assert.Equal("37.5", Client.getParameterValue("client", "Temp", (int)ParameterType.Real));
            Client.resendParameterValue("client", "Temp", (int)ParameterType.Real);
            // Two deliveries: one from the set and one from resendParameterValue.
            Assert.Equal(new[] { "0=37.5", "0=37.5" }, delivered);
            // A client parameter is not visible through the server host, so the read gives null.
            Assert.Null(Client.getParameterValue("server", "Temp", 0));
        }

        /// <summary>
        /// A caller's component that serves parameters under its own host name.
        /// </summary>
        class Component : IGenericUserControl
        {
            /// <summary>
            /// Records set values, and under "resent" the last name resent, so the test can see
            /// which calls were routed here.
            /// </summary>
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            /// <summary>
            /// The fixed results 7 and 5 let the test tell a component's answer from the manager's
            /// own codes.
            /// </summary>
            public int AddSubscription(string aParameterListName) { return 7; }
            public VariantData[] AddLocalParameterToSubscription(string aParameterListName, string aParameterName, int aParameterType,
                ByteArrayIndexDelegate aByteArrayIndexDelegate) { return new[] { new VariantData { mParameterName = aParameterName } }; }
            public string GetParameterValue(string aParameterName, int aParameterType) { return Values[aParameterName]; }
            public int SetParameterValue(string aParameterName, int aParameterType, string aParameterValue) { Values[aParameterName] = aParameterValue; return 5; }
            public void ResendParameterValue(string aParameterName, int aParameterType) { Values["resent"] = aParameterName; }
        }

        [Fact]
        public void ComponentsServeTheirHostAndUnknownHostsAreRefused()
        {
            var component = new Component();
            Assert.Equal(0, Client.AddComponent("Monitor", component));
            // A second component under the same name still returns 0, yet the list keeps one
            // entry. Later calls reach the first component, since its Values records the resend.
            Assert.Equal(0, Client.AddComponent("Monitor", new Component()));
            Assert.True(Client.IsComponentLoaded("Monitor"));
            Assert.Equal(new[] { "Monitor" }, Client.GetComponentsNameList());
            Assert.Equal(7, Client.addSubscription("Monitor", "Screen", null));
            Assert.Equal("Pulse", Client.addLocalParameterToSubscription("Monitor", "Screen", "Pulse", 0, null).Single().mParameterName);
            Assert.Equal(5, Client.setParameterValue("Monitor", "Pulse", 0, "60"));
            Assert.Equal(5, Client.setParameterValueSynchronous("Monitor", "Pulse", 0, "61"));
            Assert.Equal("61", Client.getParameterValue("Monitor", "Pulse", 0));
            Client.resendParameterValue("Monitor", "Pulse", 0);
            Assert.Equal("Pulse", component.Values["resent"]);
            // Server parameters cannot be added to a component's list, so the call gives null.
            Assert.Null(Client.addServerParameterToSubscription("Monitor", "Screen", "Pulse", 0, 0));
            Assert.Equal(0, Client.RemoveComponent("Monitor"));

            Assert.False(Client.IsComponentLoaded("Monitor"));
            // With no component, the unknown host gets -3 from addSubscription, and it gets -3
            // again on the second try. A null list name gets -1, sets get -2, and reads and local
            // adds get null.
            Assert.Equal(-3, Client.addSubscription("Monitor", "Other", null));
            Assert.Equal(-3, Client.addSubscription("Monitor", "Other", null));
            Assert.Equal(-1, Client.addSubscription("server", null, null));
            Assert.Equal(-2, Client.setParameterValue("Monitor", "Pulse", 0, "60"));
            Assert.Equal(-2, Client.setParameterValueSynchronous("Monitor", "Pulse", 0, "60"));
            Assert.Null(Client.getParameterValue("Monitor", "Pulse", 0));
            Assert.Null(Client.addLocalParameterToSubscription("Monitor", "Screen", "Pulse", 0, null));
            // An unknown list on the client host also yields null.
            Assert.Null(Client.addLocalParameterToSubscription("client", "NoSuchList", "Pulse", 0, null));
            Client.AddComponent("Monitor", component);
            // Adding the component back makes its host answer again.
            Assert.Equal(7, Client.addSubscription("Monitor", "Other", null));
        }

        [Fact]
        public void EveryOperationButRestartDebriefIsInTheRestoreLog()
        {
            // Each operation is written to the restore log as a tab-separated line with the host,
            // the call name and its XML-serialized arguments. restartDebrief is the one call here
            // that leaves no line.
            Client.setParameterValue("server", "HR", 0, "72");
            Client.startScenario("Cardiac", "user1", "profile", "master");
            Client.restartDebrief("Cardiac", "user1", "profile", "master", 30);
            string[] log = File.ReadAllLines(PlaybackManagerRef.LogFilePath);
            Assert.Contains(log, l => l.Contains("\tCONTROLSERVER\tConnect\t<Connect "));
            Assert.Contains(log, l => l.Contains("\tSetParameterValue\t") && l.Contains("<aParameterValue>72</aParameterValue>"));
            Assert.Contains(log, l => l.Contains("\tstartScenario\t") && l.Contains("<aScenarioName>Cardiac</aScenarioName>"));
            Assert.DoesNotContain(log, l => l.Contains("restartDebrief"));

            // A write that fails doesn't keep the log's lock from the next writer.
            File.Move(PlaybackManagerRef.LogFilePath, PlaybackManagerRef.LogFilePath + ".old");
            // A directory at the log's path makes the next log write fail.
            Directory.CreateDirectory(PlaybackManagerRef.LogFilePath);
            Client.setParameterValue("server", "HR", 0, "73");
            // If the failed write still held the lock, this thread would block in doLock and the
            // Join would time out after five seconds.
            var writer = new Thread(() => { PlaybackManagerRef.sGet().doLock(); PlaybackManagerRef.sGet().doUnlock(); }) { IsBackground = true };
            writer.Start();
            Assert.True(writer.Join(5000));
        }

        [Fact]
        public void DataClassesCopyAndRoundTrip()
        {
            // Mixed non-ASCII text checks that GetValueBytes and SetValueBytes round-trip without
            // loss.
            var data = new VariantData { mParameterName = "Note", mValue = "Blodtrykk ÆØÅ µg 心拍", mEnumEntriesList = new[] { new EnumData() }, mRealRangeMax = 9.5 };
            data.SetValueBytes(data.GetValueBytes());
            Assert.Equal("Blodtrykk ÆØÅ µg 心拍", data.mValue);
            var copy = new VariantData();
            // Update copies the fields, but the enum list is shared rather than cloned, as
            // Assert.Same shows.
            copy.Update(data);
            Assert.Equal(new object[] { "Note", data.mValue, 9.5 }, new object[] { copy.mParameterName, copy.mValue, copy.mRealRangeMax });
            Assert.Same(data.mEnumEntriesList, copy.mEnumEntriesList);

            var drug = new DrugAdminInfo { indexKey = 3, drugId = DrugEnum.Morphine, defaultValue = new UnitValue { value = 2, unit = "mg" },
                maxValue = new UnitValue { value = 10, unit = "mg" }, concentrationValue = new UnitValue { value = 1, unit = "mg/ml" } };
            // deepCopy clones the nested UnitValue objects (NotSame) and keeps their values and
            // units.
            DrugAdminInfo drugCopy = drug.deepCopy();
            Assert.NotSame(drug.defaultValue, drugCopy.defaultValue);
            Assert.Equal(new object[] { 3, DrugEnum.Morphine, 2.0, "mg", 10.0, "mg/ml" }, new object[] { drugCopy.indexKey, drugCopy.drugId,
                drugCopy.defaultValue.value, drugCopy.defaultValue.unit, drugCopy.maxValue.value, drugCopy.concentrationValue.unit });
        }
    }
}
