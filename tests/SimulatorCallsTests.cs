/*
 * Calls NetClientManager's remaining server operations through Client against the fixture's
 * simulator, one group per test. The groups are sessions, clinical actions, event logging, trends
 * and states, clients and windows, and devices and discovery. Each test checks returned values
 * and, in some tests, ClientLog for exception lines. The last test closes Host first, so each call
 * shows the value it returns when the server is gone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using NetCommonLib;
using NetRpcLib;
using SimulatorService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NetClientManager's other server calls, a group a test, through the proxy to the stand-in.
    /// </summary>
    public class SimulatorCallsTests : SimulatorFixture
    {
        [Fact]
        public void SessionStartsRestartsAndIsSummarized()
        {
            // startScenario gives a new simulation ID, so the earlier one is kept to compare.
            int simulation = Client.getSimulationID();
            Assert.Equal(new[] { "adult", "trauma" }, Client.getPatients().Select(p => p.id));
            Assert.Equal(ExecutionMode.LOCAL, Client.getExecutionMode());
            // Elapsed time is in whole seconds. After a 1.1 second sleep it is at least 1, a
            // restart sets it back to 0, and restartDebrief with 30 starts it at 30.
            Assert.Equal(0, Client.getElapsedScenarioTime());
            Client.restartScenario("user1", "master");
            Assert.Equal(0, Client.startScenario("Cardiac", "user1", "profile", "master"));
            Assert.NotEqual(simulation, Client.getSimulationID());
            Thread.Sleep(1100);
            Assert.True(Client.getElapsedScenarioTime() >= 1);
            Client.restartScenario("user1", "master");
            Assert.Equal(0, Client.getElapsedScenarioTime());
            Client.restartDebrief("Cardiac", "user1", "profile", "master", 30);
            Assert.Equal(30, Client.getElapsedScenarioTime());
            // Starting the "trauma" patient makes this a bleeding session. restartPatient and an
            // unknown patient leave it on, and prepareForNewSession clears it.
            Assert.False(Client.isBleedingSession());
            Client.startPatient("trauma", "profile", "master");
            Assert.True(Client.isBleedingSession());
            Client.restartPatient("master");
            Client.startPatient("nobody", "profile", "master");
            Assert.True(Client.isBleedingSession());
            // switchTheme returns 0 for Night and 1 for Sepia.
            Assert.Equal(0, Client.switchTheme("Night"));
            Assert.Equal(1, Client.switchTheme("Sepia"));
            // Two saved sessions. The first ends with the scenario, user, profile and master names
            // given to startScenario, joined by pipes.
            Assert.Equal(2, Client.getSavedSessionSummaryInfo().Length);
            Assert.EndsWith("|Cardiac|user1|profile|master", Client.getSavedSessionSummaryInfo()[0]);
            Client.prepareForNewSession();
            Assert.False(Client.isBleedingSession());
            Assert.Equal(0, Client.getElapsedScenarioTime());
            Assert.DoesNotContain("EXCEPTION", ClientLog());
        }

        [Fact]
        public void ClinicalActionsChangeWhatTheServerReports()
        {
            // The action with a delay is held back: getMedia lists only chest.png, and
            // getMediaDelayed holds the other one.
            Client.addMediaAction(new MediaAction { fileName = "chest.png" }, MediaAction.MediaType.RADIOLOGY);
            Client.addMediaAction(new MediaAction { fileName = "ct.png", delay = 30 }, MediaAction.MediaType.RADIOLOGY);
            Assert.Equal("chest.png", Client.getMedia(MediaAction.MediaType.RADIOLOGY).Single().fileName);
            Assert.Empty(Client.getMedia(MediaAction.MediaType.LAB));
            // The index counts the actions added. Index 0, the undelayed one, is refused, and
            // index 1 is updated and renamed CT.
            Assert.False(Client.updateDelayedMediaAction(new MediaActionUpdate { index = 0, newDelay = 5 }, MediaAction.MediaType.RADIOLOGY));
            Assert.True(Client.updateDelayedMediaAction(new MediaActionUpdate { index = 1, newDelay = 10, newMediaName = "CT" }, MediaAction.MediaType.RADIOLOGY));
            Assert.Equal("CT", Client.getMediaDelayed(MediaAction.MediaType.RADIOLOGY).Single().mediaName);

            Client.setECG31(new EcgAction { basicRhythm = "Sinus", hrData = 70 });
            Client.SetWaitEcgData(new EcgAction { basicRhythm = "VF" });
            // true returns the rhythm from setECG31, and false returns the waiting one from
            // SetWaitEcgData.
            Assert.Equal("Sinus", Client.syncECGDataStructs(true).basicRhythm);
            Assert.Equal("VF", Client.syncECGDataStructs(false).basicRhythm);
            // The first three values are stored under NumericParameter5, joined by semicolons:
            // 120;80;93.
            Client.setNumericParameter(5, 120, 80, 93, 10, 0);
            Assert.Equal("120;80;93", Client.getParameterValue("server", "NumericParameter5", 0));

            Assert.Equal(3, Client.getDrugAdminInfo().Length);
            // Index 2 with a pump and RFID becomes the infusion and sets the current tag, index 3
            // shows up as a nebulizer with dose 5, and index 99 is refused.
            Assert.True(Client.administerDrug(new DrugAdministration { indexKey = 2, adminDose = 150, usingPump = true, activatedByRFID = true }));
            Assert.True(Client.administerDrug(new DrugAdministration { indexKey = 3, adminDose = 5 }));
            Assert.False(Client.administerDrug(new DrugAdministration { indexKey = 99 }));
            Assert.Equal("04B2", Client.getCurrentRFIDTag().rfid);
            // Sets the infusion's rate to 200 ml/h, its cap to 500 and hold on. Ending it a second
            // time fails, and index 3 cannot be changed.
            Assert.True(Client.changeDrugAdministration(2, 200, 500, true));
            InfusionInfo infusion = Client.getActiveInfusions().Single();
            Assert.Equal(new object[] { 200.0, "ml/h", 500.0, true }, new object[] { infusion.rate.value, infusion.rate.unit, infusion.capTotal, infusion.putOnHold });
            Assert.Equal(5.0, Client.getActiveNebulizers().Single().dose.value);
            Assert.Empty(Client.getActiveDermals());
            Assert.True(Client.endDrugAdministration(2));
            Assert.False(Client.endDrugAdministration(2));
            Assert.False(Client.changeDrugAdministration(3, 1, 1, false));
            Assert.Empty(Client.getActiveInfusions());

            // Reports are named VBG1 and VBG2 in order. Removing VBG2 leaves VBG1 with its panel
            // count and lab list, and removing VBG1 returns false.
            Client.orderVenousBloodTest(3, new[] { 1, 2 });
            Client.orderVenousBloodTest(1, new int[0]);
            Assert.True(Client.removeUnprocessedLabReport("VBG2"));
            Assert.Equal(new[] { "VBG1: panels=3 labs=1,2" }, Client.getLabReport("VenousBlood"));
            Assert.False(Client.removeUnprocessedLabReport("VBG1"));
            Assert.Equal(new List<string> { "Normal", "Murmur" }, Client.getAuscultationPresets("heart"));
            Assert.Equal("HeartRate", Client.getModelControlVariables().Single().name);
        }

        [Fact]
        public void EventsAreLoggedInOrderAndCounted()
        {
            // The reporter and role are stamped on later entries, such as the drug event.
            Client.setReporterName("Anna");
            Client.setEventReportingRole("Instructor");
            var cpr = new EventValue { eventId = "CPR", values = new[] { "30" } };
            var drug = new UnifiedDrugAdministration { drugEvent = "Adrenaline", route = "IV", doseAndUnitAsRegistered = "1 mg" };
            Client.eventOccurred(cpr);
            Client.drugEventOccurred(drug);
            Client.compositeEventOccurred("ABC", new[] { new EventValue { eventId = "Airway" } });
            Client.eventChecked(1, cpr);
            Client.drugEventChecked(2, drug);
            Client.compositeEventChecked(3, "ABC", new[] { cpr });
            Client.compositeEventsChecked(4, "ABC", new[] { new EventKeyAndValues { eventId = "CPR", eventKey = 1 } });
            Client.logComment("Good compressions", new[] { new LogArgument { name = "rate", value = "110" } });
            Client.logInstructorFeedback("Debrief", null);
            Client.registerSessionBookmark();
            // Replaces entry 1 in place: it stays first and its value becomes 40.
            Client.changeLogElement(1, "<Entry type=\"event\" name=\"CPR\"><Value>40</Value></Entry>");

            XElement[] log = XElement.Parse(Client.getEventsViewAsXML()).Elements().ToArray();
            // Each logging call adds one entry of its own type, in call order.
            Assert.Equal(new[] { "event", "drugEvent", "compositeEvent", "eventChecked", "drugEventChecked", "compositeEventChecked",
                "compositeEventsChecked", "comment", "instructorFeedback", "bookmark" }, log.Select(e => (string)e.Attribute("type")));
            Assert.Equal(new[] { "1", "40" }, new[] { (string)log[0].Attribute("id"), log[0].Value });
            Assert.Equal(new[] { "Anna", "Instructor" }, new[] { (string)log[1].Attribute("reporter"), (string)log[1].Attribute("role") });

            EventInfo[] infos = Client.getEventInfos(new[] { "CPR", "Airway", "Defib" });
            // Answers come in the order asked. Defib never occurred so its count is 0, and the CPR
            // info keeps the values logged first (30), not the changed 40.
            Assert.Equal(new[] { 1, 1, 0 }, infos.Select(i => i.count));
            Assert.True(infos[0].hasSensorOnManikin);
            Assert.Equal(new[] { "30" }, infos[0].values);
            Assert.Equal(1, Client.getAllKnownEventInfos().Single().count);
            Assert.Equal(1, Client.getProbableEvents().Single().nrDone);
        }

        [Fact]
        public void TrendsHandlersStatesAndVariablesKeepTheirState()
        {
            // Played length counts seconds. After a 1.1 second run it is 1, and while paused it
            // does not grow.
            Assert.Equal(600, Client.getTrendLength(1));
            Client.startTrend(1);
            Assert.True(Client.isTrendRunning(1));
            Assert.Equal("Sepsis", Client.getRunningTrends().Single().displayName);
            Thread.Sleep(1100);
            Client.pauseAllTrends();
            int played = Client.getTrendPlayedLength(1);
            Assert.Equal(1, played);
            Thread.Sleep(1100);
            Assert.Equal(played, Client.getTrendPlayedLength(1));
            Client.resumeAllTrends();
            Client.pauseTrend(1);
            Client.resumeTrend(1);
            Client.stopTrend(1);
            Assert.False(Client.isTrendRunning(1));
            Assert.Empty(Client.getRunningTrends());
            Client.restartTrend(1);
            // restartTrend sets the played length back to 0.
            Assert.Equal(0, Client.getTrendPlayedLength(1));
            string trendFile = Path.Combine(dir, "Bleed.trend");
            // Five lines with one blank give a length of 4, and a missing file returns -1.
            File.WriteAllLines(trendFile, new[] { "1", "2", "3", "", "4" });
            int added = Client.addTrendFromClient(trendFile);
            Assert.Equal(4, Client.getTrendLength(added));
            Assert.Equal(-1, Client.addTrendFromClient(Path.Combine(dir, "none.trend")));

            Client.startHandler("Shock");
            NamedId handler = Client.getRunningHandlers().Single();
            Assert.Equal("Shock", handler.displayName);
            // stopHandler takes the id reported by getRunningHandlers.
            Client.stopHandler(handler.id);
            Assert.Empty(Client.getRunningHandlers());

            // Changes to the returned info take effect only through UpdateState. The new state
            // then lists as active next to Baseline.
            int state = Client.CreateState("Arrest", "en");
            ExtendedStateInfo info = Client.GetResponsesInState(state);
            info.description = "No pulse";
            Client.UpdateState(info, "en");
            Client.SetActiveState(state, 30, "Linear");
            Client.SetWaitingForShocksState(state, 3, 150);
            Assert.Equal(new[] { "Baseline:False", "Arrest:True" }, Client.GetAvailableStates().Select(s => s.displayName + ":" + s.isActive));
            info = Client.GetResponsesInState(state);
            Assert.Equal(new object[] { "No pulse", 30, "Linear", 3, 150 }, new object[] { info.description, info.transitionTime, info.transitionTypeEnum,
                info.defaultNrShocksToEnterState, info.defaultShockThreshold });
            // The returned name is relative to Folder.
            string scenario = Client.CreateScenarioFileFromCurrentStates();
            Assert.Contains("Arrest", File.ReadAllText(Path.Combine(Folder, scenario)));
            // Deleting the state leaves only Baseline.
            Client.DeleteState(state);
            Assert.Equal("Baseline", Client.GetAvailableStates().Single().displayName);

            // Score is the only variable, and unknown names return -1 from set and subscribe.
            Assert.Equal(new[] { "Score" }, Client.GetUserDefinedVariables());
            Assert.Equal(0, Client.SetUserDefinedVariableValue("Score", "5"));
            Assert.Equal("5", Client.GetUserDefinedVariableValue("Score"));
            Assert.Equal(-1, Client.SetUserDefinedVariableValue("Level", "1"));
            Assert.Equal(0, Client.SetUserDefinedVariableSubscription("Score", true));
            Assert.Equal(-1, Client.SetUserDefinedVariableSubscription("Level", true));
        }

        [Fact]
        public void ClientsWindowsAndServerCallsReachTheirTargets()
        {
            var window = new List<string>();
            // The properties callback gets one enum per flag, and the expected string joins their
            // names.
            Client.SetModifyWindowPropertiesCallback((id, visible, floating, active, enabled, selected) => window.Add(id + ":" + visible + floating + active + enabled + selected));
            Client.SetModifyWindowLayoutCallback(layout => window.Add(layout));
            int shutDowns = 0, reconnects = 0;
            Client.SetOnShutDownCallback(() => shutDowns++);
            Client.SetOnReconnectCallback(() => reconnects++);
            Client.registerClientInfo(new ClientInfo { clientId = "station-1", clientName = "Station", hostName = "pc1" });
            Assert.Equal("Station", Client.getRegisteredClientInfos().Single().clientName);
            Client.ModifyWindowProperties("station-1", "Monitor", SetWindowPropertyEnum.Set, SetWindowPropertyEnum.Clear,
                SetWindowPropertyEnum.NoChange, SetWindowPropertyEnum.Set, SetWindowPropertyEnum.Clear);
            Client.ModifyWindowLayout("station-1", "layout.xml");
            // A layout for another client id does not reach this callback.
            Client.ModifyWindowLayout("station-2", "other.xml");
            // The callbacks are checked only after Poll.
            Poll();
            Assert.Equal(new[] { "Monitor:SetClearNoChangeSetClear", "layout.xml" }, window);
            // An exception thrown in a callback ends up in the client log instead of failing the
            // call.
            Client.SetModifyWindowLayoutCallback(layout => { throw new FileNotFoundException("No layout " + layout); });
            Client.ModifyWindowLayout("station-1", "missing.xml");
            Poll();
            Assert.Contains("No layout missing.xml", ClientLog());
            Client.removeClient("station-1");
            Assert.Empty(Client.getRegisteredClientInfos());

            Client.setMonitorLayout("Neonatal");
            Assert.Equal(new[] { "Standard", "Neonatal" }, Client.getMonitorLayoutNames());
            Assert.Equal("Neonatal", Client.getParameterValue("server", "MonitorLayout", 0));
            Directory.CreateDirectory(Path.Combine(Folder, "sub"));
            foreach (string file in new[] { "a.txt", "c.bin", Path.Combine("sub", "b.txt") })
                File.WriteAllText(Path.Combine(Folder, file), "x");
            // Paths come back relative to the given folder. The recursive form includes sub/b.txt,
            // and the pattern leaves out c.bin.
            Assert.Equal(new[] { "a.txt", Path.Combine("sub", "b.txt") }, Client.getFilesInDirectory("", true, "*.txt"));
            Assert.Equal(new[] { "a.txt" }, Client.getFilesInDirectory("", false, "*.txt"));
            Client.SetServerTime(new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc), DateTime.Now, 0, null, null);
            // GetServerTime returns the time just set, in sortable text.
            Assert.StartsWith("2030-01-02T03:04", Client.GetServerTime());
            Assert.Equal(Environment.MachineName, Client.GetServerAliveData().mSender);

            foreach (var p in new[] { "Flag=true", "Count=3", "Ratio=0.5", "Name=Ward" })
                Client.setParameterValue("server", p.Split('=')[0], 0, p.Split('=')[1]);
            // The easyGet calls turn the stored strings into bool, int, double and string.
            Assert.Equal(new object[] { true, 3, 0.5, "Ward" }, new object[] { Client.easyGetBool("Flag", ""), Client.easyGetInt("Count", ""),
                Client.easyGetDouble("Ratio", ""), Client.easyGetGString("Name", "") });
            Client.addServerParameterToSubscription("server", "Vitals", "HR", 0, 0);
            Client.traceParameter("HR", 0, true);
            Assert.True(Client.getParameterListEntries("Vitals").Single().mData.mTraceOn);
            // Each call returns one more than the call before.
            Assert.Equal(Client.getNewLockId() + 1, Client.getNewLockId());
            Assert.True(Client.setException(new ExceptionData(new InvalidOperationException("x"))) > 0);

            // One shutdown announcement reaches the callback once, even across two Polls.
            Host.Simulator.AnnounceShutDown();
            Poll();
            Poll();
            Assert.Equal(1, shutDowns);
            Host.Close();
            Assert.False(Client.isServerConnectionOk());
            // A new host on the same Url makes the connection good again and fires the reconnect
            // callback once. The finally block closes that host so it does not outlive the test.
            var again = new SimulatorHost(Url, Path.Combine(TestHelpers.RepoRoot, "examples", "NetClientExample", "catalog.xml"), Folder);
            try
            {
                Assert.True(Client.isServerConnectionOk());
                Assert.Equal(1, reconnects);
            }
            finally
            {
                again.Close();
            }
        }

        [Fact]
        public void DevicesAndDiscoveryAnswer()
        {
            // Simulated and written packages both come back from BaseboardRead, in order, and
            // reading drains them.
            Client.BaseboardSimulatePackage(1, 2, new byte[] { 3 });
            Client.BaseboardWrite(4, 5, new byte[] { 6 });
            Client.BaseboardSetReadTimeout(100);
            Assert.Equal(new[] { "1.2.3", "4.5.6" }, Client.BaseboardRead().Select(p => p.classId + "." + p.msgId + "." + p.data.Single()));
            Assert.Empty(Client.BaseboardRead());
            Client.BaseboardSetState(5, true);
            Client.BaseboardSetState(1, false);
            Assert.Equal(4u, Client.BaseboardGetState());

            // A discovery update with true reports one host, and with false returns none.
            Assert.Equal("monitor.local.", Client.UpdateMDNSDiscovery(true).Single().hostName);
            Assert.Empty(Client.UpdateMDNSDiscovery(false));
            // The second candidate is preferred here, and a single candidate is returned as it is.
            Assert.Equal("127.0.0.5", Client.GetBestIP(new[] { "198.51.100.7", "127.0.0.5" }));
            Assert.Equal("198.51.100.7", Client.GetBestIP(new[] { "198.51.100.7" }));
            // While one address holds the debriefing system, another is refused and cannot release
            // it. After release by the holder, the other succeeds.
            Assert.True(Client.SetDebriefingSystem("127.0.0.2", false));
            Assert.False(Client.SetDebriefingSystem("127.0.0.3", true));
            Assert.False(Client.ReleaseDebriefingSystem("127.0.0.3"));
            Assert.True(Client.ReleaseDebriefingSystem("127.0.0.2"));
            Assert.True(Client.SetDebriefingSystem("127.0.0.3", true));
        }

        [Fact]
        public void WithTheServerGoneEachCallGivesItsFallbackAndReportsTheException()
        {
            // With the host closed, processBufferedData notices the lost connection, and each call
            // below returns its fallback value instead of throwing.
            Host.Close();
            Client.processBufferedData(null, EventArgs.Empty);
            Assert.False(Client.IsConnected());
            Assert.Equal(1, Client.startScenario("Cardiac", "user1", "profile", "master"));
            Assert.Null(Client.getDrugAdminInfo());
            Assert.Null(Client.getEventsViewAsXML());
            Assert.Equal(-1, Client.getTrendLength(1));
            Assert.Equal(-1, Client.CreateState("Arrest", "en"));
            Assert.Equal(0, Client.getNewLockId());
            Assert.Equal(ExecutionMode.SERVER, Client.getExecutionMode());
            Assert.Equal(0u, Client.BaseboardGetState());
            Assert.False(Client.SetDebriefingSystem("127.0.0.2", false));
            Client.registerSessionBookmark();
            // Ten calls, and the first report's own attempt to hand its exception to the server.
            Assert.Equal(11, ClientLog().Split('\n').Count(l => l.Contains("EXCEPTION System.ServiceModel.EndpointNotFoundException")));
        }
    }
}
