/*
 * Declares the WCF contract between the simulation engine and its clients, which the proxy opens
 * through ChannelFactory, plus the two serializable types that carry polled updates. The contract
 * names no callback contract, so the server cannot call clients. Each client instead calls
 * GetClientUpdates and receives a ClientUpdates with its job packets, window changes, layouts and
 * shutdown flag. Only the session operations declare the two state faults; a client tells those
 * apart from other faults, which arrive as plain FaultException.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using NetCommonLib;
using NetDataLib;
using NetDataLib.Commands;

namespace NetRpcLib.Wcf
{
    /// <summary>
    /// The simulation engine's service. Calls about one client carry its id; data and the
    /// server's notifications reach a client when it asks for its updates (GetClientUpdates).
    /// Operations that need the session in a fitting state can answer with a fault:
    /// InvalidStateRetryException (busy, call again later) or InvalidStateForgetException
    /// (drop the call).
    /// </summary>
    [ServiceContract]
    public interface ISapsManikinService
    {
        // Connection
        [OperationContract] int Connect(string aClientId, ClientType aClientType);
        /// <summary>
        /// Takes the id given to Connect; the proxy sends it only while it counts itself connected.
        /// </summary>
        [OperationContract] void Disconnect(string aClientId);
        /// <summary>
        /// The proxy reads a null reply as no sign of life.
        /// </summary>
        [OperationContract] AliveData GetServerAliveData();
        [OperationContract] int getSimulationID();
        /// <summary>
        /// The contract's only way for data and notifications to reach a client, because it
        /// declares no callback contract.
        /// </summary>
        [OperationContract] ClientUpdates GetClientUpdates(string aClientId);

        // Subscriptions and parameters
        [OperationContract] int AddSubscription(string aClientId, string aDataTarget, FormatterType aFormatter, bool aSendOnChange, int aSendIntervalMs, string aJobName, string aParameterListName);
        /// <summary>
        /// The argument order is job name, then data target, the reverse of AddSubscription, which
        /// takes the target before the job name.
        /// </summary>
        [OperationContract] void RemoveSubscription(string aClientId, string aJobName, string aDataTarget);
        [OperationContract] void ResendJob(string aClientId, string aJobName);
        /// <summary>
        /// Takes no client id, unlike AddSubscription; the list is named by aParameterListName
        /// alone.
        /// </summary>
        [OperationContract] VariantData[] AddParameterToSubscription(string aParameterListName, string aParameterName, int aParameterType, int aSendBehavior);
        [OperationContract] ParameterListEntry[] GetParameterListEntries(string aParameterListName);
        [OperationContract] string GetParameterValue(string aParameterName, int aParameterType);
        [OperationContract] int SetParameterValue(string aParameterName, int aParameterType, string aParameterValue);
        [OperationContract] int SetParameterValueSynchronous(string aParameterName, int aParameterType, string aParameterValue);
        [OperationContract] void ResendParameterValue(string aParameterName, int aParameterType);
        [OperationContract] void traceParameter(string aParameterName, int aParameterType, bool traceOn);
        [OperationContract] bool easyGetBool(string aid, string alocation);
        [OperationContract] int easyGetInt(string aid, string alocation);
        [OperationContract] double easyGetDouble(string aid, string alocation);
        [OperationContract] string easyGetGString(string aid, string alocation);
        [OperationContract] int GetNewLockId();
        /// <summary>
        /// The only operation here that returns a long.
        /// </summary>
        [OperationContract] long SetException(ExceptionData aException);

        // Session
        [OperationContract, FaultContract(typeof(InvalidStateRetryException)), FaultContract(typeof(InvalidStateForgetException))]
        int startScenario(string aScenarioName, string aUserId, string aProfileName, string aClientMasterId);
        /// <summary>
        /// Declaring these faults lets a client read their detail as
        /// FaultException&lt;InvalidStateRetryException&gt; or
        /// FaultException&lt;InvalidStateForgetException&gt;. The proxy retries the first and drops
        /// the second; operations without these declarations reach the client with any fault as a
        /// plain FaultException, which the proxy rethrows.
        /// </summary>
        [OperationContract, FaultContract(typeof(InvalidStateRetryException)), FaultContract(typeof(InvalidStateForgetException))]
        void restartScenario(string aUserId, string aClientMasterId);
        [OperationContract, FaultContract(typeof(InvalidStateRetryException)), FaultContract(typeof(InvalidStateForgetException))]
        void restartDebrief(string aDebriefName, string aUserId, string aProfileName, string aClientMasterId, int aRestartTime);
        [OperationContract, FaultContract(typeof(InvalidStateRetryException)), FaultContract(typeof(InvalidStateForgetException))]
        void startPatient(string aPatientName, string aProfileName, string aClientMasterId);
        [OperationContract, FaultContract(typeof(InvalidStateRetryException)), FaultContract(typeof(InvalidStateForgetException))]
        void restartPatient(string aClientMasterId);
        [OperationContract, FaultContract(typeof(InvalidStateRetryException)), FaultContract(typeof(InvalidStateForgetException))]
        int switchTheme(string aThemeName);
        /// <summary>
        /// Same fault rules as the session operations above; the proxy drops a refused call without
        /// telling its caller.
        /// </summary>
        [OperationContract, FaultContract(typeof(InvalidStateRetryException)), FaultContract(typeof(InvalidStateForgetException))]
        void prepareForNewSession();
        /// <summary>
        /// From here on, no operation declares faults.
        /// </summary>
        [OperationContract] PatientDescription[] getPatients();
        [OperationContract] int getElapsedScenarioTime();
        [OperationContract] ExecutionMode getExecutionMode();
        [OperationContract] bool isBleedingSession();
        [OperationContract] string[] getSavedSessionSummaryInfo();

        // Clinical actions
        [OperationContract] void addMediaAction(MediaAction mA, MediaAction.MediaType type);
        [OperationContract] bool updateDelayedMediaAction(MediaActionUpdate mA, MediaAction.MediaType type);
        [OperationContract] MediaAction[] getMedia(MediaAction.MediaType type);
        [OperationContract] MediaAction[] getMediaDelayed(MediaAction.MediaType type);
        [OperationContract] void setECG31(EcgAction ecgData);
        [OperationContract] EcgAction syncECGDataStructs(bool running);
        [OperationContract] void SetWaitEcgData(EcgAction waitEcgData);
        [OperationContract] void setNumericParameter(int numId, int val1, int val2, int val3, int seconds, int trendshape);
        [OperationContract] DrugAdminInfo[] getDrugAdminInfo();
        [OperationContract] bool administerDrug(DrugAdministration drugAdmin);
        [OperationContract] bool endDrugAdministration(int indexKey);
        [OperationContract] bool changeDrugAdministration(int indexKey, double newRate, double newCapTotal, bool putOnHold);
        [OperationContract] InfusionInfo[] getActiveInfusions();
        [OperationContract] NebulizerInfo[] getActiveNebulizers();
        [OperationContract] DermalInfo[] getActiveDermals();
        [OperationContract] void orderVenousBloodTest(int panels, int[] individualLabs);
        [OperationContract] string[] getLabReport(string reportType);
        [OperationContract] bool removeUnprocessedLabReport(string reportId);
        [OperationContract] PendingRFID getCurrentRFIDTag();
        /// <summary>
        /// The only operation returning a List rather than an array. The proxy's ChannelFactory
        /// uses this interface, so its callers get a List&lt;string&gt;.
        /// </summary>
        [OperationContract] List<string> getAuscultationPresets(string presetParamId);
        [OperationContract] ModelControlVariable[] getModelControlVariables();

        // Event log
        [OperationContract] void eventOccurred(EventValue eventWithValue);
        [OperationContract] void drugEventOccurred(UnifiedDrugAdministration drugAdmin);
        [OperationContract] void compositeEventOccurred(string compositeEventId, EventValue[] eventsWithValues);
        /// <summary>
        /// The checked variants put a uint key ahead of the same payload as their occurred
        /// counterparts.
        /// </summary>
        [OperationContract] void eventChecked(uint key, EventValue eventWithValue);
        [OperationContract] void drugEventChecked(uint key, UnifiedDrugAdministration drugAdmin);
        [OperationContract] void compositeEventChecked(uint key, string compositeEventId, EventValue[] eventsWithValues);
        /// <summary>
        /// The plural form takes EventKeyAndValues rather than EventValue.
        /// </summary>
        [OperationContract] void compositeEventsChecked(uint key, string compositeEventId, EventKeyAndValues[] eventsWithValues);
        [OperationContract] void logComment(string comment, LogArgument[] arguments);
        [OperationContract] void logInstructorFeedback(string msg, LogArgument[] arguments);
        [OperationContract] void registerSessionBookmark();
        [OperationContract] string getEventsViewAsXML();
        [OperationContract] void changeLogElement(int elementId, string newXMLRepresentation);
        [OperationContract] EventInfo[] getEventInfos(string[] eventIds);
        [OperationContract] EventInfo[] getAllKnownEventInfos();
        [OperationContract] ProbableEvent[] getProbableEvents();

        // Trends, handlers, states and variables
        [OperationContract] void startTrend(int trendID);
        [OperationContract] void stopTrend(int trendID);
        [OperationContract] void restartTrend(int trendID);
        [OperationContract] void pauseTrend(int trendID);
        [OperationContract] void resumeTrend(int trendID);
        [OperationContract] void pauseAllTrends();
        [OperationContract] void resumeAllTrends();
        [OperationContract] int addTrendFromClient(string trendNameFullPath);
        [OperationContract] int getTrendLength(int trendID);
        [OperationContract] int getTrendPlayedLength(int trendID);
        [OperationContract] bool isTrendRunning(int trendID);
        [OperationContract] NamedId[] getRunningTrends();
        [OperationContract] void startHandler(string handlerName);
        [OperationContract] void stopHandler(int handlerId);
        [OperationContract] NamedId[] getRunningHandlers();
        [OperationContract] StateInfo[] GetAvailableStates();
        [OperationContract] int CreateState(string newName, string language);
        [OperationContract] void UpdateState(ExtendedStateInfo newStateInfo, string language);
        [OperationContract] ExtendedStateInfo GetResponsesInState(int stateId);
        [OperationContract] void SetActiveState(int stateId, int durationSeconds, string trendCurveEnumName);
        [OperationContract] void SetWaitingForShocksState(int stateId, int nrShocksNeeded, int shockThreshold);
        [OperationContract] void DeleteState(int stateId);
        [OperationContract] string CreateScenarioFileFromCurrentStates();
        [OperationContract] string[] GetUserDefinedVariables();
        [OperationContract] string GetUserDefinedVariableValue(string name);
        [OperationContract] int SetUserDefinedVariableValue(string name, string value);
        [OperationContract] int SetUserDefinedVariableSubscription(string name, bool subscribe);

        // Clients, windows and server
        [OperationContract] void registerClientInfo(string aConnectionId, ClientInfo clientInfo);
        /// <summary>
        /// Names the client explicitly, unlike registerClientInfo, which carries the caller's
        /// connection id.
        /// </summary>
        [OperationContract] void removeClient(string clientId);
        [OperationContract] ClientInfo[] getRegisteredClientInfos();
        /// <summary>
        /// aClientId is the target client, not the caller. The record a polling client receives is
        /// WindowPropertiesChange, which carries the same five flags.
        /// </summary>
        [OperationContract] void ModifyWindowProperties(string aClientId, string aWindowId, SetWindowPropertyEnum aVisible, SetWindowPropertyEnum aFloating,
            SetWindowPropertyEnum aActive, SetWindowPropertyEnum aEnabled, SetWindowPropertyEnum aSelected);
        [OperationContract] void ModifyWindowLayout(string aClientId, string aWindowLayoutXmlFile);
        [OperationContract] string[] getMonitorLayoutNames();
        [OperationContract] void setMonitorLayout(string layoutName);
        [OperationContract] void setReporterName(string aReporterName);
        [OperationContract] void setEventReportingRole(string aRoleName);
        [OperationContract] string[] getFilesInDirectory(string path, bool recursive, string filter);
        [OperationContract] string GetServerTime();
        [OperationContract] void SetServerTime(DateTime utcTime, DateTime localTime, int bias, DayLightInfo standardPeriod, DayLightInfo daylightSavingPeriod);

        // Devices and discovery
        [OperationContract] BaseboardPacket[] BaseboardRead();
        /// <summary>
        /// classId and msgId travel as single bytes, so each ranges from 0 to 255.
        /// </summary>
        [OperationContract] void BaseboardWrite(byte classId, byte msgId, byte[] data);
        [OperationContract] void BaseboardSimulatePackage(byte classId, byte msgId, byte[] data);
        [OperationContract] void BaseboardSetState(uint state, bool enable);
        [OperationContract] uint BaseboardGetState();
        [OperationContract] void BaseboardSetReadTimeout(int timeout);
        [OperationContract] MDNSServiceItemBase[] UpdateMDNSDiscovery(bool listenToMDNS);
        [OperationContract] string GetBestIP(string[] list);
        [OperationContract] bool SetDebriefingSystem(string address, bool isAVS2Server);
        [OperationContract] bool ReleaseDebriefingSystem(string address);
    }

    /// <summary>
    /// What the server has for one client since it last asked: data packets of its jobs and the
    /// server's notifications.
    /// </summary>
    [Serializable]
    public class ClientUpdates
    {
        /// <summary>
        /// May be null; the proxy passes it on as is, so a poll may yield null even when the server
        /// answered.
        /// </summary>
        public CompressedDataPacket[] mPackets;
        /// <summary>
        /// When true, the proxy raises its shutdown callback, after handing on the window changes
        /// of the same poll.
        /// </summary>
        public bool mShutDown;
        /// <summary>
        /// The proxy treats null as empty, and each entry becomes one window-properties callback.
        /// </summary>
        public WindowPropertiesChange[] mWindowProperties;
        /// <summary>
        /// The proxy hands each string to the layout callback as given, after all property changes.
        /// </summary>
        public string[] mWindowLayouts;
    }

    /// <summary>
    /// With [Serializable], the WCF data contract serializer writes every field under its name, so
    /// renaming a field here or in ClientUpdates changes the wire format both ends must share. The
    /// fields match ModifyWindowPropertiesDelegate's parameters in order.
    /// </summary>
    [Serializable]
    public class WindowPropertiesChange
    {
        public string mWindowId;
        public SetWindowPropertyEnum mVisible;
        public SetWindowPropertyEnum mFloating;
        public SetWindowPropertyEnum mActive;
        public SetWindowPropertyEnum mEnabled;
        public SetWindowPropertyEnum mSelected;
    }
}
