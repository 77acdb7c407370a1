// Part of the simulator stand-in (see Program.cs): the session, clinical actions and the event log.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using NetCommonLib;
using NetRpcLib;
using NetRpcLib.Wcf;

namespace SimulatorService
{
    public partial class Simulator
    {
        private class LabReport
        {
            public string Id;
            public string Type;
            public string Text;
            public bool Processed;
        }

        private readonly Stopwatch mSessionClock = new Stopwatch();
        private readonly List<string> mSessionSummaries = new List<string>();
        private PatientDescription mPatient;
        private bool mSessionRunning;
        private int mElapsedOffset;
        private string mTheme;
        private readonly Dictionary<MediaAction.MediaType, List<MediaAction>> mMedia = new Dictionary<MediaAction.MediaType, List<MediaAction>>();
        private EcgAction mEcg;
        private EcgAction mWaitEcg;
        private readonly List<InfusionInfo> mInfusions = new List<InfusionInfo>();
        private readonly List<NebulizerInfo> mNebulizers = new List<NebulizerInfo>();
        private readonly List<DermalInfo> mDermals = new List<DermalInfo>();
        private PendingRFID mRfid;
        private readonly List<LabReport> mLabReports = new List<LabReport>();
        private readonly List<XElement> mLog = new List<XElement>();
        private readonly Dictionary<string, EventInfo> mOccurred = new Dictionary<string, EventInfo>();
        private int mLogIds;
        private string mReporterName;
        private string mReportingRole;

        private static FaultException<InvalidStateForgetException> Forget(string aMessage)
        {
            return new FaultException<InvalidStateForgetException>(new InvalidStateForgetException(aMessage), aMessage);
        }

        private void StartSession(string aSummary, PatientDescription aPatient)
        {
            mPatient = aPatient;
            mSessionRunning = true;
            mElapsedOffset = 0;
            mSessionClock.Restart();
            SimulationId++;
            mSessionSummaries.Add(DateTime.Now.ToString("s") + "|" + aSummary);
        }

        public int startScenario(string aScenarioName, string aUserId, string aProfileName, string aClientMasterId)
        {
            StartSession(string.Join("|", aScenarioName, aUserId, aProfileName, aClientMasterId), null);
            return 0;
        }

        public void restartScenario(string aUserId, string aClientMasterId)
        {
            if (!mSessionRunning)
                throw Forget("No scenario to restart");
            mElapsedOffset = 0;
            mSessionClock.Restart();
        }

        /// <summary>
        /// Goes on from aRestartTime seconds into the session.
        /// </summary>
        public void restartDebrief(string aDebriefName, string aUserId, string aProfileName, string aClientMasterId, int aRestartTime)
        {
            if (!mSessionRunning)
                throw Forget("No session to debrief");
            mElapsedOffset = aRestartTime;
            mSessionClock.Restart();
        }

        public void startPatient(string aPatientName, string aProfileName, string aClientMasterId)
        {
            PatientDescription patient = mCatalog.Patients.FirstOrDefault(p => p.id == aPatientName || p.name == aPatientName);
            if (patient == null)
                throw Forget("Unknown patient " + aPatientName);
            StartSession(string.Join("|", patient.name, aProfileName, aClientMasterId), patient);
        }

        public void restartPatient(string aClientMasterId)
        {
            if (mPatient == null)
                throw Forget("No patient to restart");
            mElapsedOffset = 0;
            mSessionClock.Restart();
        }

        /// <summary>
        /// 0 when switched to a theme of the catalogue, 1 for an unknown one.
        /// </summary>
        public int switchTheme(string aThemeName)
        {
            if (!mCatalog.Themes.Contains(aThemeName))
                return 1;
            mTheme = aThemeName;
            return 0;
        }

        public void prepareForNewSession()
        {
            mSessionRunning = false;
            mPatient = null;
            mSessionClock.Reset();
            mElapsedOffset = 0;
            mMedia.Clear();
            mInfusions.Clear();
            mNebulizers.Clear();
            mDermals.Clear();
            mLabReports.Clear();
            mLog.Clear();
            mOccurred.Clear();
            mRfid = null;
        }

        public PatientDescription[] getPatients()
        {
            return mCatalog.Patients.ToArray();
        }

        public int getElapsedScenarioTime()
        {
            return mSessionRunning ? mElapsedOffset + (int)mSessionClock.Elapsed.TotalSeconds : 0;
        }

        public ExecutionMode getExecutionMode()
        {
            return mCatalog.ExecutionMode;
        }

        public bool isBleedingSession()
        {
            return mPatient != null && !string.IsNullOrEmpty(mPatient.bleedingType);
        }

        public string[] getSavedSessionSummaryInfo()
        {
            return mSessionSummaries.ToArray();
        }

        private List<MediaAction> Media(MediaAction.MediaType aType)
        {
            List<MediaAction> media;
            if (!mMedia.TryGetValue(aType, out media))
                mMedia.Add(aType, media = new List<MediaAction>());
            return media;
        }

        public void addMediaAction(MediaAction mA, MediaAction.MediaType type)
        {
            mA.index = Media(type).Count;
            Media(type).Add(mA);
        }

        /// <summary>
        /// Changes the delayed media action of that index; false when there is none.
        /// </summary>
        public bool updateDelayedMediaAction(MediaActionUpdate mA, MediaAction.MediaType type)
        {
            MediaAction media = Media(type).FirstOrDefault(m => m.index == mA.index && m.delay > 0);
            if (media == null)
                return false;
            media.introduceTime = mA.newIntroduceTime;
            media.introduceTimeReal = mA.newIntroduceTimeReal;
            media.showed = mA.newShowed;
            media.mediaName = mA.newMediaName;
            media.delay = mA.newDelay;
            return true;
        }

        public MediaAction[] getMedia(MediaAction.MediaType type)
        {
            return Media(type).Where(m => m.delay <= 0).ToArray();
        }

        public MediaAction[] getMediaDelayed(MediaAction.MediaType type)
        {
            return Media(type).Where(m => m.delay > 0).ToArray();
        }

        public void setECG31(EcgAction ecgData)
        {
            mEcg = ecgData;
        }

        /// <summary>
        /// The running ECG, or the one waiting to be applied.
        /// </summary>
        public EcgAction syncECGDataStructs(bool running)
        {
            return running ? mEcg : mWaitEcg;
        }

        public void SetWaitEcgData(EcgAction waitEcgData)
        {
            mWaitEcg = waitEcgData;
        }

        /// <summary>
        /// Sets parameter "NumericParameter{numId}" to "val1;val2;val3".
        /// </summary>
        public void setNumericParameter(int numId, int val1, int val2, int val3, int seconds, int trendshape)
        {
            SetParameterValue("NumericParameter" + numId, 0, string.Join(";", val1, val2, val3));
        }

        public DrugAdminInfo[] getDrugAdminInfo()
        {
            return mCatalog.Drugs.ToArray();
        }

        /// <summary>
        /// Gives a drug of the catalogue; infusions, nebulizers and dermal drugs stay active.
        /// </summary>
        public bool administerDrug(DrugAdministration drugAdmin)
        {
            DrugAdminInfo drug = mCatalog.Drugs.FirstOrDefault(d => d.indexKey == drugAdmin.indexKey);
            if (drug == null)
                return false;
            var dose = new UnitValue { value = drugAdmin.adminDose, unit = drug.defaultValue == null ? null : drug.defaultValue.unit };
            switch (drug.adminType)
            {
                case AdminType.Infusion:
                    mInfusions.Add(new InfusionInfo { indexKey = drug.indexKey, rate = dose, accDose = new UnitValue { unit = dose.unit },
                        usingPump = drugAdmin.usingPump, capTotal = drugAdmin.capTotal });
                    break;
                case AdminType.Nebulizer:
                    mNebulizers.Add(new NebulizerInfo { indexKey = drug.indexKey, dose = dose });
                    break;
                case AdminType.Dermal:
                    mDermals.Add(new DermalInfo { indexKey = drug.indexKey, dose = dose });
                    break;
            }
            if (drugAdmin.activatedByRFID)
                mRfid = new PendingRFID { rfid = drug.RFID, id = drug.indexKey, useTag = true, skipFlowMeasure = !drugAdmin.usingPump };
            return true;
        }

        public bool endDrugAdministration(int indexKey)
        {
            return mInfusions.RemoveAll(i => i.indexKey == indexKey) + mNebulizers.RemoveAll(n => n.indexKey == indexKey)
                + mDermals.RemoveAll(d => d.indexKey == indexKey) > 0;
        }

        public bool changeDrugAdministration(int indexKey, double newRate, double newCapTotal, bool putOnHold)
        {
            InfusionInfo infusion = mInfusions.FirstOrDefault(i => i.indexKey == indexKey);
            if (infusion == null)
                return false;
            infusion.rate.value = newRate;
            infusion.capTotal = newCapTotal;
            infusion.putOnHold = putOnHold;
            return true;
        }

        public InfusionInfo[] getActiveInfusions()
        {
            return mInfusions.ToArray();
        }

        public NebulizerInfo[] getActiveNebulizers()
        {
            return mNebulizers.ToArray();
        }

        public DermalInfo[] getActiveDermals()
        {
            return mDermals.ToArray();
        }

        public void orderVenousBloodTest(int panels, int[] individualLabs)
        {
            mLabReports.Add(new LabReport
            {
                Id = "VBG" + (mLabReports.Count + 1),
                Type = "VenousBlood",
                Text = "panels=" + panels + " labs=" + string.Join(",", individualLabs ?? new int[0])
            });
        }

        /// <summary>
        /// The reports of that type, "id: order" each; they count as processed once read.
        /// </summary>
        public string[] getLabReport(string reportType)
        {
            List<LabReport> reports = mLabReports.Where(r => r.Type == reportType).ToList();
            reports.ForEach(r => r.Processed = true);
            return reports.Select(r => r.Id + ": " + r.Text).ToArray();
        }

        public bool removeUnprocessedLabReport(string reportId)
        {
            return mLabReports.RemoveAll(r => r.Id == reportId && !r.Processed) > 0;
        }

        /// <summary>
        /// The tag of the last drug given by RFID.
        /// </summary>
        public PendingRFID getCurrentRFIDTag()
        {
            return mRfid;
        }

        public List<string> getAuscultationPresets(string presetParamId)
        {
            Catalog.Preset preset = mCatalog.AuscultationPresets.FirstOrDefault(p => p.Id == presetParamId);
            return preset == null ? null : preset.Values;
        }

        public ModelControlVariable[] getModelControlVariables()
        {
            return mCatalog.ModelControlVariables.ToArray();
        }

        /// <summary>
        /// Appends an entry to the event log, with the reporter and role set.
        /// </summary>
        private void Log(string aType, string aName, params object[] aContent)
        {
            mLog.Add(new XElement("Entry", new XAttribute("id", ++mLogIds), new XAttribute("type", aType), new XAttribute("name", aName ?? ""),
                new XAttribute("time", getElapsedScenarioTime()), new XAttribute("reporter", mReporterName ?? ""),
                new XAttribute("role", mReportingRole ?? ""), aContent));
        }

        private static IEnumerable<XElement> Values(EventValue aEvent)
        {
            return (aEvent.values ?? new string[0]).Select(v => new XElement("Value", v));
        }

        private static XElement[] Events(IEnumerable<EventValue> aEvents)
        {
            return (aEvents ?? new EventValue[0]).Select(e => new XElement("Event", new XAttribute("id", e.eventId), Values(e))).ToArray();
        }

        private void Occurred(string aEventId, string[] aValues)
        {
            EventInfo info;
            if (!mOccurred.TryGetValue(aEventId, out info))
                mOccurred.Add(aEventId, info = new EventInfo { eventId = aEventId });
            info.count++;
            info.values = aValues;
        }

        public void eventOccurred(EventValue eventWithValue)
        {
            Occurred(eventWithValue.eventId, eventWithValue.values);
            Log("event", eventWithValue.eventId, Values(eventWithValue));
        }

        public void drugEventOccurred(UnifiedDrugAdministration drugAdmin)
        {
            Occurred(drugAdmin.drugEvent, new[] { drugAdmin.doseAndUnitAsRegistered });
            Log("drugEvent", drugAdmin.drugEvent, new XAttribute("route", drugAdmin.route ?? ""), new XElement("Value", drugAdmin.doseAndUnitAsRegistered));
        }

        public void compositeEventOccurred(string compositeEventId, EventValue[] eventsWithValues)
        {
            Occurred(compositeEventId, null);
            foreach (EventValue e in eventsWithValues ?? new EventValue[0])
                Occurred(e.eventId, e.values);
            Log("compositeEvent", compositeEventId, Events(eventsWithValues));
        }

        public void eventChecked(uint key, EventValue eventWithValue)
        {
            Log("eventChecked", eventWithValue.eventId, new XAttribute("key", key), Values(eventWithValue));
        }

        public void drugEventChecked(uint key, UnifiedDrugAdministration drugAdmin)
        {
            Log("drugEventChecked", drugAdmin.drugEvent, new XAttribute("key", key), new XElement("Value", drugAdmin.doseAndUnitAsRegistered));
        }

        public void compositeEventChecked(uint key, string compositeEventId, EventValue[] eventsWithValues)
        {
            Log("compositeEventChecked", compositeEventId, new XAttribute("key", key), Events(eventsWithValues));
        }

        public void compositeEventsChecked(uint key, string compositeEventId, EventKeyAndValues[] eventsWithValues)
        {
            Log("compositeEventsChecked", compositeEventId, new XAttribute("key", key), (eventsWithValues ?? new EventKeyAndValues[0])
                .Select(e => new XElement("Event", new XAttribute("id", e.eventId), new XAttribute("key", e.eventKey), (e.values ?? new string[0]).Select(v => new XElement("Value", v)))));
        }

        private static IEnumerable<XElement> Arguments(LogArgument[] aArguments)
        {
            return (aArguments ?? new LogArgument[0]).Select(a => new XElement("Argument", new XAttribute("name", a.name ?? ""), a.value));
        }

        public void logComment(string comment, LogArgument[] arguments)
        {
            Log("comment", comment, Arguments(arguments));
        }

        public void logInstructorFeedback(string msg, LogArgument[] arguments)
        {
            Log("instructorFeedback", msg, Arguments(arguments));
        }

        public void registerSessionBookmark()
        {
            Log("bookmark", null);
        }

        public string getEventsViewAsXML()
        {
            return new XElement("Events", mLog).ToString();
        }

        /// <summary>
        /// Replaces the entry of that id by the XML given, which keeps the id.
        /// </summary>
        public void changeLogElement(int elementId, string newXMLRepresentation)
        {
            int index = mLog.FindIndex(e => (int)e.Attribute("id") == elementId);
            if (index < 0)
                throw new FaultException("No log element " + elementId);
            XElement element = XElement.Parse(newXMLRepresentation);
            element.SetAttributeValue("id", elementId);
            mLog[index] = element;
        }

        private EventInfo Info(string aEventId)
        {
            EventInfo known = mCatalog.KnownEvents.FirstOrDefault(e => e.eventId == aEventId);
            EventInfo occurred;
            mOccurred.TryGetValue(aEventId, out occurred);
            return new EventInfo
            {
                eventId = aEventId,
                values = occurred == null ? null : occurred.values,
                count = occurred == null ? 0 : occurred.count,
                hasSensorOnManikin = known != null && known.hasSensorOnManikin,
                foundInScenario = known != null && known.foundInScenario
            };
        }

        public EventInfo[] getEventInfos(string[] eventIds)
        {
            return eventIds.Select(Info).ToArray();
        }

        public EventInfo[] getAllKnownEventInfos()
        {
            return mCatalog.KnownEvents.Select(e => Info(e.eventId)).ToArray();
        }

        public ProbableEvent[] getProbableEvents()
        {
            foreach (ProbableEvent probable in mCatalog.ProbableEvents)
                probable.nrDone = Info(probable.eventName).count;
            return mCatalog.ProbableEvents.ToArray();
        }
    }
}
