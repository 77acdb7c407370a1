/*
 * Exposes the operations of ISapsManikinService through a ChannelFactory that ConnectToServer
 * builds, and ConnectToServer must run before any other call. Each service call goes through
 * Call<T>, which opens a fresh channel, asks a busy server again, and turns a refused call into a
 * default value. On a transport error Call marks the server lost, and the next answer clears that
 * mark and fires the reconnect callback. Nothing comes from the server unasked: polling
 * GetCompressedParameterListUpdates feeds the window and shutdown callbacks and returns the job
 * packets. File transfers skip Call and use the FileTransferClient created on connect.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using NetCommonLib;
using NetDataLib;
using NetDataLib.Client;
using NetDataLib.Commands;
using NetFileLib.Wcf.Client;

namespace NetRpcLib.Wcf.Client
{
    /// <summary>
    /// The client's side of the simulation engine's service (ISapsManikinService) over
    /// BasicHttpBinding. There is no duplex transport: CanCallback is false, and data and the
    /// server's notifications arrive when the client polls (GetCompressedParameterListUpdates).
    /// A call that fails to reach the server marks the server lost and throws (a poll gives null
    /// instead): IsConnected is false until the next call it answers, which fires the reconnect
    /// callback. A busy server (InvalidStateRetryException) is asked again, up to
    /// nrConnectionAttempts times; a call it refuses (InvalidStateForgetException) is dropped and
    /// gives the default value.
    /// </summary>
    public class SapsManikinProxy
    {
        /// <summary>
        /// Raised from Answered, on the thread whose call is the first to get an answer after the
        /// server was marked lost.
        /// </summary>
        public delegate void OnReconnectDelegate();

        /// <summary>
        /// Raised during a poll whose updates carry mShutDown, after that poll's window changes and
        /// layouts have been handed on.
        /// </summary>
        public delegate void OnShutDownDelegate();

        /// <summary>
        /// Receives each WindowPropertiesChange of a poll, field by field, in the order the class
        /// declares them.
        /// </summary>
        public delegate void ModifyWindowPropertiesDelegate(string aWindowId, SetWindowPropertyEnum aVisible, SetWindowPropertyEnum aFloating,
            SetWindowPropertyEnum aActive, SetWindowPropertyEnum aEnabled, SetWindowPropertyEnum aSelected);

        /// <summary>
        /// Receives each entry of the polled mWindowLayouts, one call per string, in array order.
        /// </summary>
        public delegate void ModifyWindowLayoutDelegate(string aWindowLayoutXmlFile);

        /// <summary>
        /// The pause between attempts in ConnectToServer, IsServerConnectionOk and Call's busy
        /// retries. With nrConnectionAttempts at 3, a server that stays busy costs two pauses (1000
        /// ms) before the third fault is thrown.
        /// </summary>
        private const int RetryDelayMs = 500;

        public bool usePolling;
        /// <summary>
        /// Counts total tries, not extra retries: the default of 1 means one attempt and no pause.
        /// A value of 0 or less still gives one attempt in ConnectToServer and Call, but none in
        /// IsServerConnectionOk, which then returns false at once.
        /// </summary>
        public int nrConnectionAttempts = 1;

        /// <summary>
        /// Fixed for the life of the proxy, so every call that carries a client id sends this
        /// value, also after a later ConnectToServer on the same instance.
        /// </summary>
        private readonly string mClientId = Guid.NewGuid().ToString();
        /// <summary>
        /// Replaced by each ConnectToServer. Every call opens its own channel from it, so it must
        /// be set before any other method runs.
        /// </summary>
        private ChannelFactory<ISapsManikinService> mFactory;
        private FileTransferClient mFileTransferClient;
        /// <summary>
        /// Set by Call on a transport error and cleared by Answered. It is volatile because any
        /// calling thread may change it while another reads IsConnected.
        /// </summary>
        private volatile bool mLost;
        /// <summary>
        /// Written by CancelServerConnectionCheck and read by the IsServerConnectionOk loop before
        /// each attempt; volatile so the loop sees a write made on another thread.
        /// </summary>
        private volatile bool mCancelCheck;
        private OnReconnectDelegate mOnReconnect;
        private OnShutDownDelegate mOnShutDown;
        private ModifyWindowPropertiesDelegate mModifyWindowProperties;
        private ModifyWindowLayoutDelegate mModifyWindowLayout;

        /// <summary>
        /// A constant, so callers that branch on it always take the polling path with this proxy.
        /// </summary>
        public bool CanCallback
        {
            get { return false; }
        }

        /// <summary>
        /// Written only by ConnectToServer on success and by DisconnectAll; the lost state is kept
        /// apart in mLost.
        /// </summary>
        private bool mConnected;

        public bool IsConnected
        {
            // True only between a successful connect and DisconnectAll, and only while no call
            // since the last answer has failed in transport.
            get { return mConnected && !mLost; }
            private set { mConnected = value; }
        }

        /// <summary>
        /// The binding of the service, for the client and the service alike.
        /// </summary>
        public static BasicHttpBinding CreateBinding()
        {
            // Unlimited message size and reader quotas lift BasicHttpBinding's default limits
            // (65536 bytes per message), which would reject large packet arrays and strings. Both
            // ends must use the same settings.
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
            return binding;
        }

        /// <summary>
        /// 0 once the server at aUri has taken this client, tried up to nrConnectionAttempts
        /// times; -1 when it could not be reached. Its file service is at aUri/FileTransfer.
        /// </summary>
        public int ConnectToServer(string aUri, ClientType aClientType)
        {
            mFactory = new ChannelFactory<ISapsManikinService>(CreateBinding(), new EndpointAddress(aUri));
            // Attempts count from 1; the loop ends either by break once the server answers or by
            // returning -1.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    // This goes through Call, so a failed attempt also marks the server lost. When
                    // a later attempt succeeds, Answered clears that mark and fires the reconnect
                    // callback if one is already set.
                    Call(s => s.Connect(mClientId, aClientType));
                    break;
                }
                catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
                {
                    // FaultException derives from CommunicationException, so a server fault from
                    // Connect also counts as a failed attempt. For example, with 3 attempts and no
                    // server there are three tries and two 500 ms pauses, then -1, leaving
                    // IsConnected false and no file client.
                    if (attempt >= nrConnectionAttempts)
                        return -1;
                    Thread.Sleep(RetryDelayMs);
                }
            }
            // Built only after the server has answered. The file service shares the base address,
            // and a trailing '/' is trimmed first so the suffix never doubles the slash.
            mFileTransferClient = new FileTransferClient(aUri.TrimEnd('/') + "/FileTransfer");
            // Set last, so IsConnected stays false while attempts fail.
            IsConnected = true;
            return 0;
        }

        public void DisconnectAll()
        {
            // Only a proxy that counts as connected tells the server it is leaving; if a transport
            // error has marked the server lost, no Disconnect is sent.
            if (IsConnected)
            {
                // Cleared before the call, so IsConnected reads false even if Disconnect then
                // throws.
                IsConnected = false;
                Call(s => s.Disconnect(mClientId));
            }
            // Closing the factory ends the channels made from it; another ConnectToServer is
            // needed before any further call.
            mFactory.Close();
        }

        /// <summary>
        /// Asks the server for a sign of life, up to nrConnectionAttempts times unless
        /// CancelServerConnectionCheck stops it.
        /// </summary>
        public bool IsServerConnectionOk()
        {
            // Reset on entry, so a cancel made before this check started has no effect.
            mCancelCheck = false;
            // The cancel flag is read only before each attempt, so a call already waiting on its
            // timeout runs to its end.
            for (int attempt = 1; attempt <= nrConnectionAttempts && !mCancelCheck; attempt++)
            {
                try
                {
                    // A null AliveData, or the null Call gives for a forget fault, returns false
                    // at once with no further attempt.
                    return null != Call(s => s.GetServerAliveData());
                }
                catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
                {
                    // Server faults land here too, since FaultException is a
                    // CommunicationException. The pause follows every failed attempt, the last
                    // included: 2 attempts against an unreachable server give two calls and two
                    // 500 ms pauses, then false.
                    Thread.Sleep(RetryDelayMs);
                }
            }
            return false;
        }

        public void CancelServerConnectionCheck()
        {
            mCancelCheck = true;
        }

        /// <summary>
        /// Unlike IsServerConnectionOk, this makes one try only, and a transport failure marks the
        /// server lost and throws.
        /// </summary>
        public AliveData GetServerAliveData()
        {
            return Call(s => s.GetServerAliveData());
        }

        public long SetException(ExceptionData aException)
        {
            // Returns the server's long, or 0 when a forget fault drops the call.
            return Call(s => s.SetException(aException));
        }

        /// <summary>
        /// Registers the job's delegate with the ClientFacade, then subscribes the job on the server.
        /// </summary>
        public int AddSubscription(string aDataTarget, FormatterType aFormatter, bool aSendOnChange, int aSendIntervalMs,
            string aJobName, string aParameterListName, DataPacketDelegate aDataPacketDelegate)
        {
            // Done before the server call, so the job stays registered in ClientFacade even when
            // the subscription call throws. The result is the server's int, or 0 on a forget
            // fault.
            ClientFacade.sGet().AddJob(aJobName, aDataPacketDelegate);
            return Call(s => s.AddSubscription(mClientId, aDataTarget, aFormatter, aSendOnChange, aSendIntervalMs, aJobName, aParameterListName));
        }

        public void RemoveSubscription(string aJobName, string aDataTarget)
        {
            Call(s => s.RemoveSubscription(mClientId, aJobName, aDataTarget));
        }

        public void ResendJob(string aJobName)
        {
            Call(s => s.ResendJob(mClientId, aJobName));
        }

        /// <summary>
        /// Polls the server: hands its notifications to the callbacks set, and gives the data
        /// packets of this client's jobs; null when the server can't be reached.
        /// </summary>
        public CompressedDataPacket[] GetCompressedParameterListUpdates()
        {
            ClientUpdates updates;
            try
            {
                // This goes through Call, so a transport failure marks the server lost before the
                // catch below turns it into null.
                updates = Call(s => s.GetClientUpdates(mClientId));
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                // A server fault also lands here, because FaultException is a
                // CommunicationException, and also gives null. Unlike a transport error, it counts
                // as an answer and does not mark the server lost.
                return null;
            }
            // A null array counts as empty. Changes are handed on in array order on the polling
            // thread; with no callback set, they are passed over and not kept.
            foreach (WindowPropertiesChange change in updates.mWindowProperties ?? new WindowPropertiesChange[0])
                if (mModifyWindowProperties != null)
                    mModifyWindowProperties(change.mWindowId, change.mVisible, change.mFloating, change.mActive, change.mEnabled, change.mSelected);
            // Layouts follow all property changes of the same poll.
            foreach (string layout in updates.mWindowLayouts ?? new string[0])
                if (mModifyWindowLayout != null)
                    mModifyWindowLayout(layout);
            // Shutdown is raised after the window notifications, yet the packets of the same poll
            // are still returned to the caller.
            if (updates.mShutDown && mOnShutDown != null)
                mOnShutDown();
            // This is null when the server did not fill mPackets, so callers see null both for
            // that case and for an unreachable server.
            return updates.mPackets;
        }

        /// <summary>
        /// Like the other setters below, a later call replaces the earlier delegate, and null turns
        /// the notification off.
        /// </summary>
        public void SetOnReconnectCallback(OnReconnectDelegate aOnReconnect)
        {
            mOnReconnect = aOnReconnect;
        }

        public void SetOnShutDownCallback(OnShutDownDelegate aOnShutDown)
        {
            mOnShutDown = aOnShutDown;
        }

        public void SetModifyWindowPropertiesCallback(ModifyWindowPropertiesDelegate aModifyWindowProperties)
        {
            mModifyWindowProperties = aModifyWindowProperties;
        }

        public void SetModifyWindowLayoutCallback(ModifyWindowLayoutDelegate aModifyWindowLayout)
        {
            mModifyWindowLayout = aModifyWindowLayout;
        }

        /// <summary>
        /// Null until ConnectToServer has succeeded once.
        /// </summary>
        public FileTransferClient GetFileTransferClient()
        {
            return mFileTransferClient;
        }

        /// <summary>
        /// Transfers bypass Call, so their failures neither mark the server lost nor fire the
        /// reconnect callback. They need a successful ConnectToServer first.
        /// </summary>
        public void UploadFile(string aLocalFileName, string aRemoteFileName, FileTransferClient.FileTransferCompleteDelegate aTransferComplete, object aData)
        {
            mFileTransferClient.UploadFile(aLocalFileName, aRemoteFileName, aTransferComplete, aData);
        }

        public void DownloadFile(string aRemoteFileName, string aLocalFileName, FileTransferClient.FileTransferCompleteDelegate aTransferComplete, object aData)
        {
            mFileTransferClient.DownloadFile(aRemoteFileName, aLocalFileName, aTransferComplete, aData);
        }

        /// <summary>
        /// Blocks the caller until the transfer ends; the bool is the file client's result.
        /// </summary>
        public bool UploadFileAndWait(string aLocalFileName, string aRemoteFileName)
        {
            return mFileTransferClient.UploadFileAndWait(aLocalFileName, aRemoteFileName);
        }

        public bool DownloadFileAndWait(string aRemoteFileName, string aLocalFileName)
        {
            return mFileTransferClient.DownloadFileAndWait(aRemoteFileName, aLocalFileName);
        }

        private void Call(Action<ISapsManikinService> aCall)
        {
            // Adapts a void operation to the generic path by returning a dummy 0, so retry, loss
            // and answer rules are shared.
            Call(s => { aCall(s); return 0; });
        }

        /// <summary>
        /// One call on a channel of its own. A channel that failed is left alone: aborting it
        /// would end the factory under Mono.
        /// </summary>
        private T Call<T>(Func<ISapsManikinService, T> aCall)
        {
            // Each pass takes a fresh channel, and the finally below closes it before the next
            // pass or the return.
            for (int attempt = 1; ; attempt++)
            {
                ISapsManikinService service = mFactory.CreateChannel();
                try
                {
                    T result = aCall(service);
                    // Any reply counts as proof the server is reachable, as does a forget fault or
                    // a rethrown server fault below.
                    Answered();
                    return result;
                }
                catch (FaultException<InvalidStateRetryException>) when (attempt < nrConnectionAttempts)
                {
                    // When the server is busy, this pauses and loops. On the last attempt the
                    // filter is false, so the fault falls to the plain FaultException handler and
                    // is rethrown; with the default of 1, the first busy fault is thrown at once.
                    Thread.Sleep(RetryDelayMs);
                }
                catch (FaultException<InvalidStateForgetException>)
                {
                    // The call is dropped: the caller gets default(T), meaning 0, false or null,
                    // and cannot tell it from a real reply of that value.
                    Answered();
                    return default(T);
                }
                catch (FaultException)
                {
                    // This must come before the transport handler: FaultException is a
                    // CommunicationException, and a server that has answered would otherwise be
                    // marked lost.
                    Answered();
                    throw;
                }
                catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
                {
                    // Transport errors and timeouts mark the server lost and are thrown without
                    // retry; only busy faults are retried in this loop.
                    mLost = true;
                    throw;
                }
                finally
                {
                    var channel = (ICommunicationObject)service;
                    // A channel left in Created state is not closed either.
                    if (channel.State == CommunicationState.Opened)
                        channel.Close();
                }
            }
        }

        private void Answered()
        {
            // Only the change from lost to answered raises the reconnect callback, once, on the
            // calling thread, before that call's result returns.
            if (mLost)
            {
                mLost = false;
                if (mOnReconnect != null)
                    mOnReconnect();
            }
        }

        /// <summary>
        /// Like every wrapper below, this returns what Call returns: the server's value, or the
        /// type's default when a forget fault drops the call.
        /// </summary>
        public int getSimulationID()
        {
            return Call(s => s.getSimulationID());
        }

        public VariantData[] AddParameterToSubscription(string aParameterListName, string aParameterName, int aParameterType, int aSendBehavior)
        {
            return Call(s => s.AddParameterToSubscription(aParameterListName, aParameterName, aParameterType, aSendBehavior));
        }

        public ParameterListEntry[] GetParameterListEntries(string aParameterListName)
        {
            return Call(s => s.GetParameterListEntries(aParameterListName));
        }

        public string GetParameterValue(string aParameterName, int aParameterType)
        {
            return Call(s => s.GetParameterValue(aParameterName, aParameterType));
        }

        public int SetParameterValue(string aParameterName, int aParameterType, string aParameterValue)
        {
            return Call(s => s.SetParameterValue(aParameterName, aParameterType, aParameterValue));
        }

        public int SetParameterValueSynchronous(string aParameterName, int aParameterType, string aParameterValue)
        {
            return Call(s => s.SetParameterValueSynchronous(aParameterName, aParameterType, aParameterValue));
        }

        public void ResendParameterValue(string aParameterName, int aParameterType)
        {
            Call(s => s.ResendParameterValue(aParameterName, aParameterType));
        }

        public void traceParameter(string aParameterName, int aParameterType, bool traceOn)
        {
            Call(s => s.traceParameter(aParameterName, aParameterType, traceOn));
        }

        public bool easyGetBool(string aid, string alocation)
        {
            return Call(s => s.easyGetBool(aid, alocation));
        }

        public int easyGetInt(string aid, string alocation)
        {
            return Call(s => s.easyGetInt(aid, alocation));
        }

        public double easyGetDouble(string aid, string alocation)
        {
            return Call(s => s.easyGetDouble(aid, alocation));
        }

        public string easyGetGString(string aid, string alocation)
        {
            return Call(s => s.easyGetGString(aid, alocation));
        }

        public int GetNewLockId()
        {
            return Call(s => s.GetNewLockId());
        }

        /// <summary>
        /// This operation is declared with the state faults, so a busy server is asked again up to
        /// nrConnectionAttempts times before the fault reaches the caller; a refused start gives 0.
        /// </summary>
        public int startScenario(string aScenarioName, string aUserId, string aProfileName, string aClientMasterId)
        {
            return Call(s => s.startScenario(aScenarioName, aUserId, aProfileName, aClientMasterId));
        }

        /// <summary>
        /// A void session call that the server refuses returns normally, with no sign that it was
        /// dropped.
        /// </summary>
        public void restartScenario(string aUserId, string aClientMasterId)
        {
            Call(s => s.restartScenario(aUserId, aClientMasterId));
        }

        public void restartDebrief(string aDebriefName, string aUserId, string aProfileName, string aClientMasterId, int aRestartTime)
        {
            Call(s => s.restartDebrief(aDebriefName, aUserId, aProfileName, aClientMasterId, aRestartTime));
        }

        public void startPatient(string aPatientName, string aProfileName, string aClientMasterId)
        {
            Call(s => s.startPatient(aPatientName, aProfileName, aClientMasterId));
        }

        public void restartPatient(string aClientMasterId)
        {
            Call(s => s.restartPatient(aClientMasterId));
        }

        /// <summary>
        /// Gives 0 when the server refuses the switch with a forget fault.
        /// </summary>
        public int switchTheme(string aThemeName)
        {
            return Call(s => s.switchTheme(aThemeName));
        }

        public void prepareForNewSession()
        {
            Call(s => s.prepareForNewSession());
        }

        public PatientDescription[] getPatients()
        {
            return Call(s => s.getPatients());
        }

        public int getElapsedScenarioTime()
        {
            return Call(s => s.getElapsedScenarioTime());
        }

        public ExecutionMode getExecutionMode()
        {
            return Call(s => s.getExecutionMode());
        }

        public bool isBleedingSession()
        {
            return Call(s => s.isBleedingSession());
        }

        public string[] getSavedSessionSummaryInfo()
        {
            return Call(s => s.getSavedSessionSummaryInfo());
        }

        public void addMediaAction(MediaAction mA, MediaAction.MediaType type)
        {
            Call(s => s.addMediaAction(mA, type));
        }

        public bool updateDelayedMediaAction(MediaActionUpdate mA, MediaAction.MediaType type)
        {
            return Call(s => s.updateDelayedMediaAction(mA, type));
        }

        public MediaAction[] getMedia(MediaAction.MediaType type)
        {
            return Call(s => s.getMedia(type));
        }

        public MediaAction[] getMediaDelayed(MediaAction.MediaType type)
        {
            return Call(s => s.getMediaDelayed(type));
        }

        public void setECG31(EcgAction ecgData)
        {
            Call(s => s.setECG31(ecgData));
        }

        public EcgAction syncECGDataStructs(bool running)
        {
            return Call(s => s.syncECGDataStructs(running));
        }

        public void SetWaitEcgData(EcgAction waitEcgData)
        {
            Call(s => s.SetWaitEcgData(waitEcgData));
        }

        public void setNumericParameter(int numId, int val1, int val2, int val3, int seconds, int trendshape)
        {
            Call(s => s.setNumericParameter(numId, val1, val2, val3, seconds, trendshape));
        }

        public DrugAdminInfo[] getDrugAdminInfo()
        {
            return Call(s => s.getDrugAdminInfo());
        }

        public bool administerDrug(DrugAdministration drugAdmin)
        {
            return Call(s => s.administerDrug(drugAdmin));
        }

        public bool endDrugAdministration(int indexKey)
        {
            return Call(s => s.endDrugAdministration(indexKey));
        }

        public bool changeDrugAdministration(int indexKey, double newRate, double newCapTotal, bool putOnHold)
        {
            return Call(s => s.changeDrugAdministration(indexKey, newRate, newCapTotal, putOnHold));
        }

        public InfusionInfo[] getActiveInfusions()
        {
            return Call(s => s.getActiveInfusions());
        }

        public NebulizerInfo[] getActiveNebulizers()
        {
            return Call(s => s.getActiveNebulizers());
        }

        public DermalInfo[] getActiveDermals()
        {
            return Call(s => s.getActiveDermals());
        }

        public void orderVenousBloodTest(int panels, int[] individualLabs)
        {
            Call(s => s.orderVenousBloodTest(panels, individualLabs));
        }

        public string[] getLabReport(string reportType)
        {
            return Call(s => s.getLabReport(reportType));
        }

        public bool removeUnprocessedLabReport(string reportId)
        {
            return Call(s => s.removeUnprocessedLabReport(reportId));
        }

        public PendingRFID getCurrentRFIDTag()
        {
            return Call(s => s.getCurrentRFIDTag());
        }

        public List<string> getAuscultationPresets(string presetParamId)
        {
            return Call(s => s.getAuscultationPresets(presetParamId));
        }

        public ModelControlVariable[] getModelControlVariables()
        {
            return Call(s => s.getModelControlVariables());
        }

        /// <summary>
        /// Event log calls return nothing, so a failure shows only as a thrown FaultException or
        /// transport exception.
        /// </summary>
        public void eventOccurred(EventValue eventWithValue)
        {
            Call(s => s.eventOccurred(eventWithValue));
        }

        public void drugEventOccurred(UnifiedDrugAdministration drugAdmin)
        {
            Call(s => s.drugEventOccurred(drugAdmin));
        }

        public void compositeEventOccurred(string compositeEventId, EventValue[] eventsWithValues)
        {
            Call(s => s.compositeEventOccurred(compositeEventId, eventsWithValues));
        }

        public void eventChecked(uint key, EventValue eventWithValue)
        {
            Call(s => s.eventChecked(key, eventWithValue));
        }

        public void drugEventChecked(uint key, UnifiedDrugAdministration drugAdmin)
        {
            Call(s => s.drugEventChecked(key, drugAdmin));
        }

        public void compositeEventChecked(uint key, string compositeEventId, EventValue[] eventsWithValues)
        {
            Call(s => s.compositeEventChecked(key, compositeEventId, eventsWithValues));
        }

        public void compositeEventsChecked(uint key, string compositeEventId, EventKeyAndValues[] eventsWithValues)
        {
            Call(s => s.compositeEventsChecked(key, compositeEventId, eventsWithValues));
        }

        public void logComment(string comment, LogArgument[] arguments)
        {
            Call(s => s.logComment(comment, arguments));
        }

        public void logInstructorFeedback(string msg, LogArgument[] arguments)
        {
            Call(s => s.logInstructorFeedback(msg, arguments));
        }

        public void registerSessionBookmark()
        {
            Call(s => s.registerSessionBookmark());
        }

        public string getEventsViewAsXML()
        {
            return Call(s => s.getEventsViewAsXML());
        }

        public void changeLogElement(int elementId, string newXMLRepresentation)
        {
            Call(s => s.changeLogElement(elementId, newXMLRepresentation));
        }

        public EventInfo[] getEventInfos(string[] eventIds)
        {
            return Call(s => s.getEventInfos(eventIds));
        }

        public EventInfo[] getAllKnownEventInfos()
        {
            return Call(s => s.getAllKnownEventInfos());
        }

        public ProbableEvent[] getProbableEvents()
        {
            return Call(s => s.getProbableEvents());
        }

        public void startTrend(int trendID)
        {
            Call(s => s.startTrend(trendID));
        }

        public void stopTrend(int trendID)
        {
            Call(s => s.stopTrend(trendID));
        }

        public void restartTrend(int trendID)
        {
            Call(s => s.restartTrend(trendID));
        }

        public void pauseTrend(int trendID)
        {
            Call(s => s.pauseTrend(trendID));
        }

        public void resumeTrend(int trendID)
        {
            Call(s => s.resumeTrend(trendID));
        }

        public void pauseAllTrends()
        {
            Call(s => s.pauseAllTrends());
        }

        public void resumeAllTrends()
        {
            Call(s => s.resumeAllTrends());
        }

        public int addTrendFromClient(string trendNameFullPath)
        {
            return Call(s => s.addTrendFromClient(trendNameFullPath));
        }

        public int getTrendLength(int trendID)
        {
            return Call(s => s.getTrendLength(trendID));
        }

        public int getTrendPlayedLength(int trendID)
        {
            return Call(s => s.getTrendPlayedLength(trendID));
        }

        public bool isTrendRunning(int trendID)
        {
            return Call(s => s.isTrendRunning(trendID));
        }

        public NamedId[] getRunningTrends()
        {
            return Call(s => s.getRunningTrends());
        }

        public void startHandler(string handlerName)
        {
            Call(s => s.startHandler(handlerName));
        }

        public void stopHandler(int handlerId)
        {
            Call(s => s.stopHandler(handlerId));
        }

        public NamedId[] getRunningHandlers()
        {
            return Call(s => s.getRunningHandlers());
        }

        public StateInfo[] GetAvailableStates()
        {
            return Call(s => s.GetAvailableStates());
        }

        public int CreateState(string newName, string language)
        {
            return Call(s => s.CreateState(newName, language));
        }

        public void UpdateState(ExtendedStateInfo newStateInfo, string language)
        {
            Call(s => s.UpdateState(newStateInfo, language));
        }

        public ExtendedStateInfo GetResponsesInState(int stateId)
        {
            return Call(s => s.GetResponsesInState(stateId));
        }

        public void SetActiveState(int stateId, int durationSeconds, string trendCurveEnumName)
        {
            Call(s => s.SetActiveState(stateId, durationSeconds, trendCurveEnumName));
        }

        public void SetWaitingForShocksState(int stateId, int nrShocksNeeded, int shockThreshold)
        {
            Call(s => s.SetWaitingForShocksState(stateId, nrShocksNeeded, shockThreshold));
        }

        public void DeleteState(int stateId)
        {
            Call(s => s.DeleteState(stateId));
        }

        public string CreateScenarioFileFromCurrentStates()
        {
            return Call(s => s.CreateScenarioFileFromCurrentStates());
        }

        public string[] GetUserDefinedVariables()
        {
            return Call(s => s.GetUserDefinedVariables());
        }

        public string GetUserDefinedVariableValue(string name)
        {
            return Call(s => s.GetUserDefinedVariableValue(name));
        }

        public int SetUserDefinedVariableValue(string name, string value)
        {
            return Call(s => s.SetUserDefinedVariableValue(name, value));
        }

        public int SetUserDefinedVariableSubscription(string name, bool subscribe)
        {
            return Call(s => s.SetUserDefinedVariableSubscription(name, subscribe));
        }

        /// <summary>
        /// Registers the client under this connection, where the server sends its window changes.
        /// </summary>
        public void registerClientInfo(ClientInfo clientInfo)
        {
            // Sends mClientId as the connection id, tying the registered ClientInfo to the id this
            // proxy polls with.
            Call(s => s.registerClientInfo(mClientId, clientInfo));
        }

        /// <summary>
        /// Passes the id given by the caller, not mClientId.
        /// </summary>
        public void removeClient(string clientId)
        {
            Call(s => s.removeClient(clientId));
        }

        public ClientInfo[] getRegisteredClientInfos()
        {
            return Call(s => s.getRegisteredClientInfos());
        }

        /// <summary>
        /// aClientId names the target client and is passed as given, not replaced by mClientId.
        /// </summary>
        public void ModifyWindowProperties(string aClientId, string aWindowId, SetWindowPropertyEnum aVisible, SetWindowPropertyEnum aFloating, SetWindowPropertyEnum aActive, SetWindowPropertyEnum aEnabled, SetWindowPropertyEnum aSelected)
        {
            Call(s => s.ModifyWindowProperties(aClientId, aWindowId, aVisible, aFloating, aActive, aEnabled, aSelected));
        }

        public void ModifyWindowLayout(string aClientId, string aWindowLayoutXmlFile)
        {
            Call(s => s.ModifyWindowLayout(aClientId, aWindowLayoutXmlFile));
        }

        public string[] getMonitorLayoutNames()
        {
            return Call(s => s.getMonitorLayoutNames());
        }

        public void setMonitorLayout(string layoutName)
        {
            Call(s => s.setMonitorLayout(layoutName));
        }

        public void setReporterName(string aReporterName)
        {
            Call(s => s.setReporterName(aReporterName));
        }

        public void setEventReportingRole(string aRoleName)
        {
            Call(s => s.setEventReportingRole(aRoleName));
        }

        public string[] getFilesInDirectory(string path, bool recursive, string filter)
        {
            return Call(s => s.getFilesInDirectory(path, recursive, filter));
        }

        public string GetServerTime()
        {
            return Call(s => s.GetServerTime());
        }

        public void SetServerTime(DateTime utcTime, DateTime localTime, int bias, DayLightInfo standardPeriod, DayLightInfo daylightSavingPeriod)
        {
            Call(s => s.SetServerTime(utcTime, localTime, bias, standardPeriod, daylightSavingPeriod));
        }

        public BaseboardPacket[] BaseboardRead()
        {
            return Call(s => s.BaseboardRead());
        }

        public void BaseboardWrite(byte classId, byte msgId, byte[] data)
        {
            Call(s => s.BaseboardWrite(classId, msgId, data));
        }

        public void BaseboardSimulatePackage(byte classId, byte msgId, byte[] data)
        {
            Call(s => s.BaseboardSimulatePackage(classId, msgId, data));
        }

        public void BaseboardSetState(uint state, bool enable)
        {
            Call(s => s.BaseboardSetState(state, enable));
        }

        public uint BaseboardGetState()
        {
            return Call(s => s.BaseboardGetState());
        }

        public void BaseboardSetReadTimeout(int timeout)
        {
            Call(s => s.BaseboardSetReadTimeout(timeout));
        }

        public MDNSServiceItemBase[] UpdateMDNSDiscovery(bool listenToMDNS)
        {
            return Call(s => s.UpdateMDNSDiscovery(listenToMDNS));
        }

        public string GetBestIP(string[] list)
        {
            return Call(s => s.GetBestIP(list));
        }

        /// <summary>
        /// False comes both from the server's reply and from a forget fault dropping the call.
        /// </summary>
        public bool SetDebriefingSystem(string address, bool isAVS2Server)
        {
            return Call(s => s.SetDebriefingSystem(address, isAVS2Server));
        }

        public bool ReleaseDebriefingSystem(string address)
        {
            return Call(s => s.ReleaseDebriefingSystem(address));
        }
    }
}
