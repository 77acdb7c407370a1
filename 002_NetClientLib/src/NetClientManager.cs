/*
 * Holds one shared client per process that connects to a server through a SapsManikinProxy and
 * forwards most calls to it. Forwarding members catch exceptions, report them through
 * ClientWarningManager and return a fallback value. startClient builds a new proxy and records the
 * server URIs. stopClient unsubscribes the jobs, keeps their packet delegates in mStoredJobs so
 * addOldJobs can resubscribe after a reconnect, and then drops the proxy. Subscription and
 * parameter calls are routed by host name: empty or "server" to the proxy, "client" to the
 * ParameterManager, and any other name to a registered IGenericUserControl. Job names join the
 * parameter list name and the encoding formatter with a bar, and mJobNameList tracks them for
 * resends, buffered-data processing and teardown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NetRpcLib;
using NetRpcLib.Wcf.Client;
using NetDataLib;
using NetDataLib.Client;
using NetDataLib.Commands;
using NetRpcLib.Wcf;
using NetCommonLib;
using NetParamLibCS;
using NetFileLib.Wcf.Client;

namespace NetClientLib
{
    /// <summary>
    /// Implements INetClient by delegating to one SapsManikinProxy at a time. Most members read
    /// mSapsManikinProxy directly inside a try, so calling them before startClient or after
    /// stopClient raises a NullReferenceException that is reported and turned into the member's
    /// fallback value. Disposing does not disconnect; only stopClient or terminateClient end a
    /// connection.
    /// </summary>
    public class NetClientManager : INetClient, IDisposable
    {
        #region Public members
        /// <summary>
        /// The one shared instance, installed either by sSet or lazily by sGet; once it is set,
        /// neither method replaces it.
        /// </summary>
        private static NetClientManager sThis = null;

        #endregion
        /// <summary>
        /// Data endpoint for subscriptions. It stays null unless the last successful startClient
        /// got a non-empty data target. While it is null, server subscriptions pass a null URL and
        /// stopClient skips RemoveSubscription for every job.
        /// </summary>
        private Uri mServerDataUri;
        /// <summary>
        /// RPC endpoint built from the server address in startClient. It is assigned before the
        /// connection attempt, so it already holds the new address even when startClient then
        /// returns false.
        /// </summary>
        private Uri mServerRpcUri;
        /// <summary>
        /// Encoding used for server subscriptions and the second half of every job name. It starts
        /// as TransxChunkedLz4. startClient overwrites it only after a successful connection, so a
        /// failed start leaves the previous value in place.
        /// </summary>
        private FormatterType mDataEncodingFormatter;
        /// <summary>
        /// Alive data fetched right after connecting. getServerHostName reads its sender and
        /// fetches it again only when this is null.
        /// </summary>
        private AliveData mServerAliveData;
        /// <summary>
        /// Shared facade that holds the DataTransmitJob objects. They are looked up by job name
        /// when stopping, when polling for updates and when processing buffered data.
        /// </summary>
        ClientFacade mClientFacade;
        private ParameterManager mParameterManager;
        /// <summary>
        /// Proxy for the current connection. startClient replaces it with a new instance,
        /// stopClient always nulls it, and terminateClient nulls it only when connected. Several
        /// members copy it to a local before the null check so the check and the call use the same
        /// reference.
        /// </summary>
        private SapsManikinProxy mSapsManikinProxy;
        /// <summary>
        /// Job names of current subscriptions, each built as list name, bar and formatter. Server,
        /// client and component subscriptions all land in this one list, which resendAllParameters
        /// and processBufferedData walk in full.
        /// </summary>
        private List<string>            mJobNameList;
        /// <summary>
        /// Packet delegates saved by stopClient, keyed by job name, so addOldJobs can resubscribe
        /// after a reconnect. Only a startClient that is not reconnecting clears it. addOldJobs
        /// reads it but leaves the entries in place.
        /// </summary>
        private Dictionary<string, DataPacketDelegate> mStoredJobs;
        /// <summary>
        /// Components keyed by host name. The SortedList keeps the keys ordered and compares them
        /// case-sensitively, while the "server" and "client" host names are matched after ToLower.
        /// </summary>
        private SortedList<string, IGenericUserControl> mComponentsList;
        private string mExceptionUri;

        /// <summary>
        /// Private, so outside code obtains the instance through sGet. Both URIs and the proxy
        /// start null, so members that need them fail until startClient succeeds. The formatter
        /// default set here is what job names use until a successful start changes it.
        /// </summary>
        private NetClientManager()
        {
            mJobNameList = new List<string>();
            mStoredJobs = new Dictionary<string, DataPacketDelegate>();
            mComponentsList = new SortedList<string, IGenericUserControl>();
            mServerDataUri = null;
            mServerRpcUri = null;
            mServerAliveData = null;
            mDataEncodingFormatter = FormatterType.TransxChunkedLz4;
            mClientFacade = ClientFacade.sGet();
            mParameterManager = ParameterManager.sGet();
            ExceptionHandlingClient.sGet().ReportNetworkException();
        }

        /// <summary>
        /// Installs an existing instance as the singleton. It returns 1 and changes nothing when an
        /// instance is already set, including one created by an earlier sGet. It returns -1 when
        /// the argument is null or not a NetClientManager, because the as-cast then yields null. It
        /// returns 0 after storing the instance.
        /// </summary>
        public static int sSet(INetClient aNetClient)
        {
            if (null != sThis)
            {
                return 1;
            }
            NetClientManager netClientManager = aNetClient as NetClientManager;
            if (null == netClientManager)
            {
                return -1;
            }
            sThis = netClientManager;
            return 0;
        }

        /// <summary>
        /// Returns the singleton, creating it with the private constructor on the first call when
        /// sSet has not installed one. Later sSet calls then return 1.
        /// </summary>
        public static NetClientManager sGet()
        {
            if (null == sThis)
            {
                sThis = new NetClientManager();
            }
            return sThis;
        }

        #region INetClient Members

        /// <summary>
        /// Connects to the server and returns true only when the proxy connects, alive data comes
        /// back and nothing throws. It starts with stopClient, which saves the current job
        /// delegates into mStoredJobs, so a reconnect can restore subscriptions through addOldJobs.
        /// Every exception, including a malformed address rejected by the Uri constructor, is
        /// passed to the exception client and turns into false.
        /// </summary>
        public bool startClient(string aServerTargetIP, string aServerDataTarget, ClientType clientType,
            FormatterType aEncodingFormatter, bool aUsePolling, bool reconnecting, int nrConnectionAttempts)
        {
            // Tears down any previous session first: its job names are cleared and its proxy is
            // disconnected, so a second startClient does not keep the old proxy or stale job
            // names.
            stopClient();
            try
            {
                string s = ", ";
                ClientWarningManager.get().addDataToLocalLog("NetClientManager::startClient("
                    + aServerTargetIP + s + aServerDataTarget + s + clientType.ToString() + ", " + aEncodingFormatter.ToString() + ")");

                // A fresh start resets the parameter manager and drops saved jobs. A reconnect
                // keeps both, so the old subscriptions can be added again afterwards.
                if (!reconnecting)
                {
                    mParameterManager.initializeParameters();
                    mStoredJobs.Clear();
                }

                // Needs an absolute URI string. A relative or malformed string throws here, and
                // the catch below returns false.
                mServerRpcUri = new Uri(aServerTargetIP);

                // A new proxy for every start. Polling and the attempt count are set before
                // ConnectToServer so that they apply to this connection.
                mSapsManikinProxy = new SapsManikinProxy();
                mSapsManikinProxy.usePolling = aUsePolling;
                mSapsManikinProxy.nrConnectionAttempts = nrConnectionAttempts;

                // is the server running?
                if (0 != mSapsManikinProxy.ConnectToServer(mServerRpcUri.AbsoluteUri, clientType))
                {
                    return false;
                }

                // Fetched once and cached. A null result fails the start even though the proxy
                // reported a connection, and the proxy field then keeps that connected instance
                // until the next stopClient.
                mServerAliveData = mSapsManikinProxy.GetServerAliveData();
                if (null == mServerAliveData)
                {
                    return false;
                }

                // Reset on each successful connection, so an omitted or empty data target clears
                // any URI left from the previous session.
                mServerDataUri = null;
                if (null != aServerDataTarget && 0 < aServerDataTarget.Length)
                {
                    mServerDataUri = new Uri(aServerDataTarget);
                }
                // Recorded only after a successful connection. Job names built from now on use
                // this formatter, while names already saved in mStoredJobs keep the one they were
                // built with.
                mDataEncodingFormatter = aEncodingFormatter;

                // Hands setException to the exception client as its callback. This runs only on
                // the success path, after the proxy it forwards to exists.
                ExceptionHandlingClient.sGet().Initialize(setException);
            }
            catch (Exception)
            {
                ExceptionHandlingClient.sGet().ReportNetworkException();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ends the session but keeps what is needed to resume. For each job it unsubscribes on the
        /// server when possible and saves the job's packet delegate in mStoredJobs. An exception
        /// for one job is reported and the loop goes on. Afterwards the job list is cleared, the
        /// proxy disconnects, the facade drops all connections and the proxy field becomes null. It
        /// can be called with no proxy at all.
        /// </summary>
        public void stopClient()
        {
            ClientWarningManager.get().addDataToLocalLog("NetClientManager::stopClient()");
            foreach (string jobName in mJobNameList)
            {
                try
                {
                    DataPacketDelegate dataPacketDelegate = null;

                    // The facade may no longer hold the job; in that case no delegate is found and
                    // nothing is saved for this name.
                    DataTransmitJob dataTransmitJob = mClientFacade.GetJob(jobName);
                    if (dataTransmitJob != null)
                    {
                        dataPacketDelegate = dataTransmitJob.GetDataPacketDelegate();
                    }

                    // Server unsubscription needs a data URI, a proxy and a live connection.
                    // Without all three, only the local bookkeeping below happens for this job.
                    if (mServerDataUri != null && mSapsManikinProxy != null && ExceptionHandlingClient.sGet().IsConnected())
                    {
                        mSapsManikinProxy.RemoveSubscription(jobName, mServerDataUri.AbsoluteUri);
                    }

                    // Dictionary.Add throws on a duplicate key, so a job saved by an earlier stop
                    // keeps its first delegate, and the later one is not stored.
                    if (dataTransmitJob != null && dataPacketDelegate != null && !mStoredJobs.ContainsKey(jobName))
                    {
                        mStoredJobs.Add(jobName, dataPacketDelegate);
                    }
                }
                catch (Exception ex)
                {
                    ClientWarningManager.get().reportException(ex);
                }
            }
            // Cleared even if some jobs failed above, so the next session starts with an empty
            // list.
            mJobNameList.Clear();
            try
            {
                // Local copy so the null check and DisconnectAll use the same reference.
                SapsManikinProxy sapsManikinProxy = mSapsManikinProxy;
                if (null != sapsManikinProxy)
                {
                    sapsManikinProxy.DisconnectAll();
                }
                // Runs in the same try as DisconnectAll, so if disconnecting throws, the facade
                // connections are not removed in this call.
                mClientFacade.RemoveAllConnections();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            // Nulled even when disconnecting threw, so later calls see no proxy and take their
            // no-proxy or exception fallbacks.
            mSapsManikinProxy = null;
        }

        /// <summary>
        /// A harder stop than stopClient: it neither unsubscribes nor saves delegates, so
        /// addOldJobs cannot restore these jobs. When there is no proxy or the exception client
        /// reports no connection, it does nothing, and the proxy and job list stay as they were.
        /// </summary>
        public void terminateClient()
        {
            ClientWarningManager.get().addDataToLocalLog("NetClientManager::terminateClient()");
            if (mSapsManikinProxy != null && ExceptionHandlingClient.sGet().IsConnected())
            {
                mJobNameList.Clear();
                try
                {
                    mSapsManikinProxy.DisconnectAll();
                    mClientFacade.RemoveAllConnections();
                }
                catch (Exception ex)
                {
                    ClientWarningManager.get().reportException(ex);
                }
                // Nulled whether or not disconnecting threw. The proxy is only dropped on this
                // connected path.
                mSapsManikinProxy = null;
            }
        }

        /// <summary>
        /// Resubscribes each saved job that is not currently listed, always on the server. The list
        /// name is the text before the first bar of the job name, so "Vitals|TransxChunkedLz4"
        /// gives "Vitals". A list name that itself holds a bar is cut at it: "A|B|TransxChunkedLz4"
        /// gives "A". The new job name uses the current formatter, so after a formatter change it
        /// differs from the saved key.
        /// </summary>
        public void addOldJobs()
        {
            foreach (KeyValuePair<string, DataPacketDelegate> pair in mStoredJobs)
            {
                if (!mJobNameList.Contains(pair.Key))
                {
                    Console.WriteLine("Adding old job: " + pair.Key);
                    string jobName = pair.Key;
                    // Saved keys come from makeJobName, which always inserts a bar, so IndexOf
                    // finds one here.
                    int index = jobName.IndexOf("|");
                    string parameterListName = jobName.Substring(0, index);
                    // The result is ignored. The entry stays in mStoredJobs whether or not
                    // subscribing worked, and a job already listed under the new name makes
                    // addSubscription return 1 without change.
                    addSubscription("server", parameterListName, pair.Value);
                }
            }
        }

        /// <summary>
        /// False when there is no proxy; otherwise the proxy's own check decides.
        /// </summary>
        public virtual bool isServerConnectionOk()
        {
            SapsManikinProxy sapsManikinProxy = mSapsManikinProxy;
            if (null == sapsManikinProxy)
            {
                return false;
            }
            return sapsManikinProxy.IsServerConnectionOk();
        }

        /// <summary>
        /// Does nothing without a proxy.
        /// </summary>
        public virtual void CancelServerConnectionCheck()
        {
            SapsManikinProxy sapsManikinProxy = mSapsManikinProxy;
            if (null != sapsManikinProxy)
            {
                sapsManikinProxy.CancelServerConnectionCheck();
            }
        }


        /// <summary>
        /// Passes the time and daylight-saving data to the server. It is silently skipped when
        /// there is no proxy, and exceptions from the proxy are not caught here.
        /// </summary>
        public virtual void SetServerTime(DateTime utcTime, DateTime localTime, int bias, DayLightInfo standardPeriod,
          DayLightInfo daylightSavingPeriod)
        {
            SapsManikinProxy sapsManikinProxy = mSapsManikinProxy;
            if (null != sapsManikinProxy)
            {
                sapsManikinProxy.SetServerTime(utcTime, localTime, bias, standardPeriod, daylightSavingPeriod);
            }
        }

        /// <summary>
        /// Builds the job name the way makeJobName does, so it matches only subscriptions made
        /// under the current formatter. Concatenating an enum inserts its member name, so list
        /// "Vitals" with the default formatter looks for "Vitals|TransxChunkedLz4". A null name
        /// returns false. Client and component jobs count too, since addSubscription lists them.
        /// </summary>
        public virtual bool subscriptionExists(string aParameterListName)
        {
            Enum formatter = mDataEncodingFormatter;
            string jobName = null == aParameterListName ? null : aParameterListName + "|" + formatter;
            if (null == jobName)
            {
                return false;
            }
            return mJobNameList.Contains(jobName);
        }

        /// <summary>
        /// Host part of the RPC URI. Before the first startClient the URI is null, and this throws
        /// a NullReferenceException to the caller.
        /// </summary>
        public virtual String getServerAddress()
        {
            return mServerRpcUri.Host;
        }

        /// <summary>
        /// Uses the alive data cached at connect time. When that is null it asks the proxy, which
        /// throws if there is no proxy, and a null answer then throws on the field access. Neither
        /// case is caught here.
        /// </summary>
        public virtual String getServerHostName()
        {
            if (null == mServerAliveData)
            {
                mServerAliveData = mSapsManikinProxy.GetServerAliveData();
            }
            return mServerAliveData.mSender;
        }

        /// <summary>
        /// Null until startClient has run, and it keeps the last address even after stopClient.
        /// </summary>
        public Uri getServerRpcUri()
        {
            return mServerRpcUri;
        }


        /// Description: Get the currently running simulation ID
        /// 
        public int getSimulationID()
        {
            // Any failure, including a missing proxy, yields 0. Unlike most members, the exception
            // is not reported.
            try
            {
                return mSapsManikinProxy.getSimulationID();
            }
            catch (Exception)
            {
            }

            return 0;
        }

        /// <summary>
        /// Registers a component under a host name. A name already present keeps its first
        /// component, and the call still returns 0. A null name makes the SortedList throw
        /// ArgumentNullException to the caller.
        /// </summary>
        public virtual int AddComponent(String aHostName, IGenericUserControl aComponent)
        {
            if (!mComponentsList.ContainsKey(aHostName))
            {
                mComponentsList.Add(aHostName, aComponent);
            }
            return 0;
        }

        /// <summary>
        /// Returns 0 whether or not the name was present. Job names added for that component stay
        /// in mJobNameList.
        /// </summary>
        public virtual int RemoveComponent(String aHostName)
        {
            mComponentsList.Remove(aHostName);
            return 0;
        }

        /// <summary>
        /// Exact, case-sensitive key match, unlike the ToLower matching used for "server" and
        /// "client".
        /// </summary>
        public virtual bool IsComponentLoaded(string aHostName)
        {
            return mComponentsList.ContainsKey(aHostName);
        }

        /// <summary>
        /// Returns the SortedList's key collection. It is read-only, sorted, and follows later adds
        /// and removes rather than being a snapshot.
        /// </summary>
        public virtual IList<string> GetComponentsNameList()
        {
            return mComponentsList.Keys;
        }

        /// <summary>
        /// Has no try block, so a missing proxy or a failing call throws to the caller.
        /// </summary>
        public virtual ParameterListEntry[] getParameterListEntries(String aParameterListName)
        {
            return mSapsManikinProxy.GetParameterListEntries(aParameterListName);
        }

        /// <summary>
        /// Returns -1 for a null list name, 1 if the job already exists, -3 for an unknown
        /// component host, and -4 if anything throws; the job is not kept then. Otherwise it
        /// returns the result of the target that took the subscription.
        /// </summary>
        public virtual int addSubscription(String aHostName, string aParameterListName, DataPacketDelegate aDataPacketDelegate)
        {
            string jobName = null;
            try
            {
                IGenericUserControl genericUserControl = null;
                // makeJobName returns null only for a null list name. An empty list name still
                // yields a bar plus the formatter, such as "|TransxChunkedLz4", so it passes this
                // check.
                jobName = makeJobName(aParameterListName, mDataEncodingFormatter);
                if (null == jobName || 0 >= jobName.Length)
                {
                    return -1;
                }
                // A repeat call for the same list and formatter returns 1 whatever host it names,
                // because the host is not part of the job name.
                if (mJobNameList.Contains(jobName))
                {
                    return 1;
                }
                // The job name is recorded before routing, so client and component subscriptions
                // are listed too, and a repeat call returns 1 for them. stopClient later walks this
                // whole list.
                mJobNameList.Add(jobName);

                // Null, empty or "server" in any case goes to the proxy, with a null URL when no
                // data target was given. The job name stays listed whatever the proxy returns;
                // only an exception removes it. Before startClient the proxy is null, so this
                // throws, the name is removed and the call returns -4.
                if (null == aHostName || 0 == aHostName.Length || aHostName.ToLower().Equals("server"))
                {
                    string url = null;
                    if (null != mServerDataUri)
                    {
                        url = mServerDataUri.AbsoluteUri;
                    }
                    return mSapsManikinProxy.AddSubscription(url, mDataEncodingFormatter, true, -1, jobName, aParameterListName, aDataPacketDelegate);
                }

                // "client" in any case adds a component parameter list to the parameter manager.
                // The packet delegate is not used on this path.
                if (0 < aHostName.Length && aHostName.ToLower().Equals("client"))
                {
                    return mParameterManager.AddComponentParameterList(aParameterListName);
                }

                // Unknown host: the name recorded above is taken back, so a later call with a
                // registered host can try again.
                if (!mComponentsList.TryGetValue(aHostName, out genericUserControl))
                {
                    mJobNameList.Remove(jobName);
                    return -3;
                }
                // Registered component: only the list name is passed on. Neither the job name nor
                // the delegate reaches it.
                return genericUserControl.AddSubscription(aParameterListName);
            }
            catch (Exception ex)
            {
                // Undoes the registration. Remove on a name that was never added just returns
                // false.
                mJobNameList.Remove(jobName);
                ClientWarningManager.get().reportException(ex);
            }
            return -4;
        }

        /// <summary>
        /// Handles only server-side hosts: null, empty or "server" in any case. Any other host
        /// returns null without a call. Failures are reported and also return null.
        /// </summary>
        public virtual VariantData[] addServerParameterToSubscription(
                String aHostName,
                String aParameterListName,
                String aParameterName,
                int aParameterType,
                int aSendBehavior)
        {
            try
            {
                if (null != aHostName && 0 != aHostName.Length && !aHostName.ToLower().Equals("server") )
                {
                    return null;
                }
                return mSapsManikinProxy.AddParameterToSubscription(aParameterListName, aParameterName, aParameterType, aSendBehavior);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// The local counterpart. "client" goes to the parameter manager with the type cast to
        /// ParameterType, and any other host is looked up among components, which get the raw int.
        /// There is no server branch. A null host throws on Length inside the try, which is
        /// reported and returns null.
        /// </summary>
        public virtual VariantData[] addLocalParameterToSubscription(
                String aHostName,
                String aParameterListName,
                String aParameterName,
                int aParameterType,
                ByteArrayIndexDelegate aByteArrayIndexDelegate)
        {
            try
            {
                if (0 < aHostName.Length && aHostName.ToLower().Equals("client"))
                {
                    return mParameterManager.AddParameterListParameter(aParameterListName, aParameterName,
                        (ParameterType)aParameterType, aByteArrayIndexDelegate);
                }
                IGenericUserControl genericUserControl = null;
                if (!mComponentsList.TryGetValue(aHostName, out genericUserControl))
                {
                    // An unknown host returns null without reporting anything, unlike an
                    // exception, which is reported.
                    return null;
                }
                return genericUserControl.AddLocalParameterToSubscription(aParameterListName, aParameterName, aParameterType, aByteArrayIndexDelegate);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Routes like the other parameter members: null, empty or "server" go to the proxy,
        /// "client" goes to the parameter manager, and any other host goes to its component. An
        /// unknown component and any exception both return null.
        /// </summary>
        public virtual String getParameterValue(
                String aHostName,
                String aParameterName,
                int aParameterType)
        {
            try
            {
                if (null != aHostName && 0 != aHostName.Length && !aHostName.ToLower().Equals("server") )
                {
                    if (0 < aHostName.Length && aHostName.ToLower().Equals("client"))
                    {
                        return mParameterManager.GetParameterValue(aParameterName, (ParameterType)aParameterType);
                    }
                    IGenericUserControl genericUserControl = null;
                    if (!mComponentsList.TryGetValue(aHostName, out genericUserControl))
                    {
                        return null;
                    }
                    return genericUserControl.GetParameterValue(aParameterName, aParameterType);
                }
                return mSapsManikinProxy.GetParameterValue(aParameterName, aParameterType);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Same routing as getParameterValue. An unknown component returns -2. An exception returns
        /// 0, which the caller cannot tell apart from a target that itself returned 0.
        /// </summary>
        public virtual int setParameterValue(
                String aHostName,
                String aParameterName,
                int aParameterType,
                String aParameterValue)
        {
            try
            {
                if (null != aHostName && 0 != aHostName.Length && !aHostName.ToLower().Equals("server") )
                {
                    if (0 < aHostName.Length && aHostName.ToLower().Equals("client"))
                    {
                        return mParameterManager.SetParameterValue(aParameterName, (ParameterType)aParameterType, aParameterValue);
                    }
                    IGenericUserControl genericUserControl = null;
                    if (!mComponentsList.TryGetValue(aHostName, out genericUserControl))
                    {
                        return -2;
                    }
                    return genericUserControl.SetParameterValue(aParameterName, aParameterType, aParameterValue);
                }
                return mSapsManikinProxy.SetParameterValue(aParameterName, aParameterType, aParameterValue);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0;
        }

        /// <summary>
        /// Differs from setParameterValue only on the server path, which calls the proxy's
        /// synchronous setter. Client and component hosts get the same calls as there.
        /// </summary>
        public virtual int setParameterValueSynchronous(
                String aHostName,
                String aParameterName,
                int aParameterType,
                String aParameterValue)
        {
            try
            {
                if (null != aHostName && 0 != aHostName.Length && !aHostName.ToLower().Equals("server"))
                {
                    if (0 < aHostName.Length && aHostName.ToLower().Equals("client"))
                    {
                        return mParameterManager.SetParameterValue(aParameterName, (ParameterType)aParameterType, aParameterValue);
                    }
                    IGenericUserControl genericUserControl = null;
                    if (!mComponentsList.TryGetValue(aHostName, out genericUserControl))
                    {
                        return -2;
                    }
                    return genericUserControl.SetParameterValue(aParameterName, aParameterType, aParameterValue);
                }
                return mSapsManikinProxy.SetParameterValueSynchronous(aParameterName, aParameterType, aParameterValue);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0;
        }

        /// <summary>
        /// Same routing, with no result. An unknown component is skipped silently, and exceptions
        /// are only reported.
        /// </summary>
        public virtual void resendParameterValue(
                String aHostName,
                String aParameterName,
                int aParameterType)
        {
            try
            {
                if (null != aHostName && 0 != aHostName.Length && !aHostName.ToLower().Equals("server") )
                {
                    if (0 < aHostName.Length && aHostName.ToLower().Equals("client"))
                    {
                        mParameterManager.ResendParameterValue(aParameterName, (ParameterType)aParameterType);
                    }
                    else
                    {
                        IGenericUserControl genericUserControl = null;
                        if (mComponentsList.TryGetValue(aHostName, out genericUserControl))
                        {
                            genericUserControl.ResendParameterValue(aParameterName, aParameterType);
                        }
                    }
                }
                else
                {
                    mSapsManikinProxy.ResendParameterValue(aParameterName, aParameterType);
                }
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Sends every listed job name to resendJob, client and component jobs included, since they
        /// share the list. Each job is wrapped on its own, so one failing job does not stop the
        /// others.
        /// </summary>
        public virtual void resendAllParameters()
        {
            foreach (string jobName in mJobNameList)
            {
                try
                {
                    resendJob(jobName);
                }
                catch (Exception ex)
                {
                    ClientWarningManager.get().reportException(ex);
                }
            }
        }

        /// <summary>
        /// Logs the job name locally, then asks the proxy to resend it. Failures, including a
        /// missing proxy, are reported rather than thrown.
        /// </summary>
        public virtual void resendJob(string aJobName)
        {
            ClientWarningManager.get().addDataToLocalLog("NetClientManager::resendJob(" + aJobName + ")");
            try
            {
                mSapsManikinProxy.ResendJob(aJobName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Registered with the exception client in startClient. It forwards the exception data to
        /// the server and returns -1 when forwarding fails.
        /// </summary>
        public virtual long setException(ExceptionData aException)
        {
            try
            {
                return mSapsManikinProxy.SetException(aException);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return -1;
        }


        /// Description: Get a unique lock id from server
        public virtual int getNewLockId()
        {
            // Returns 0 when the call throws or there is no proxy.
            try
            {
                // call synchronous
                return mSapsManikinProxy.GetNewLockId();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0;
        }

        /// <summary>
        /// Turns tracing of one parameter on or off on the server. Failures are only reported.
        /// </summary>
        public virtual void traceParameter(String aParameterName, int aParameterType, bool traceOn)
        {
            try
            {
                mSapsManikinProxy.traceParameter(aParameterName, aParameterType, traceOn);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Hands the upload to the proxy with the completion delegate and data object unchanged.
        /// Exceptions thrown by that call are reported, not rethrown.
        /// </summary>
        public virtual void uploadFile(string localFileName, string remoteFileName,
            FileTransferClient.FileTransferCompleteDelegate transferComplete, Object data)
        {
            try
            {
                mSapsManikinProxy.UploadFile(localFileName, remoteFileName, transferComplete, data);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Mirror of uploadFile for the other direction, with the same error handling.
        /// </summary>
        public virtual void downloadFile(string remoteFileName, string localFileName,
            FileTransferClient.FileTransferCompleteDelegate transferComplete, Object data)
        {
            try
            {
                mSapsManikinProxy.DownloadFile(remoteFileName, localFileName, transferComplete, data);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Returns the proxy's result, or false when the call throws or there is no proxy.
        /// </summary>
        public virtual bool uploadFileAndWait(string localFileName, string remoteFileName)
        {
            try
            {
                return mSapsManikinProxy.UploadFileAndWait(localFileName, remoteFileName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        /// <summary>
        /// Same contract as uploadFileAndWait, with the file names in download order.
        /// </summary>
        public virtual bool downloadFileAndWait(string remoteFileName, string localFileName)
        {
            try
            {
                return mSapsManikinProxy.DownloadFileAndWait(remoteFileName, localFileName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        /// <summary>
        /// Registers on the current proxy's file-transfer client only, and does nothing without a
        /// proxy or with a null delegate. startClient builds a new proxy, and nothing in this class
        /// registers the callback again on it.
        /// </summary>
        public void SetTransferProgressCallback(FileTransferClient.TransferProgressChangedDelegate TransferProgressChanged)
        {
            if (mSapsManikinProxy != null && TransferProgressChanged != null)
            {
                mSapsManikinProxy.GetFileTransferClient().SetTransferProgressCallback(TransferProgressChanged);
            }
        }

        /// <summary>
        /// Forwards the reporter name; failures are reported.
        /// </summary>
        public virtual void setReporterName(string aReporterName)
        {
            try
            {
                mSapsManikinProxy.setReporterName(aReporterName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Forwards the role name; failures are reported.
        /// </summary>
        public virtual void setEventReportingRole(string aRoleName)
        {
            try
            {
                mSapsManikinProxy.setEventReportingRole(aRoleName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// The easyGet members return false, 0, 0.0 or null on failure, which a caller cannot tell
        /// apart from real answers.
        /// </summary>
        public virtual bool easyGetBool(string aid, string alocation)
        {
            try
            {
                return mSapsManikinProxy.easyGetBool(aid, alocation);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        public virtual int easyGetInt(string aid, string alocation)
        {
            try
            {
                return mSapsManikinProxy.easyGetInt(aid, alocation);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0;
        }

        public virtual double easyGetDouble(string aid, string alocation)
        {
            try
            {
                return mSapsManikinProxy.easyGetDouble(aid, alocation);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0.0;
        }

        public virtual string easyGetGString(string aid, string alocation)
        {
            try
            {
                return mSapsManikinProxy.easyGetGString(aid, alocation);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }


        /// <summary>
        /// Like getSimulationID, swallows every exception without reporting it.
        /// </summary>
        public virtual void prepareForNewSession()
        {
            try
            {
                mSapsManikinProxy.prepareForNewSession();
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Traces the arguments, then starts the scenario. An exception is reported and returns 1.
        /// </summary>
        public virtual int startScenario(String aScenarioName, String aUserId, String aProfileName, string aClientMasterId)
        {
            string delimiter = ", ";
            ClientWarningManager.get().reportTrace("NetClientManager::startScenario(" + aScenarioName + delimiter + aUserId + delimiter + aProfileName + delimiter + aClientMasterId + ")");

            try
            {
                return mSapsManikinProxy.startScenario(aScenarioName, aUserId, aProfileName, aClientMasterId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
                return 1;
            }
        }

        /// <summary>
        /// Traces the user and master ids before forwarding; failures are reported.
        /// </summary>
        public virtual void restartScenario(String aUserId, string aClientMasterId)
        {
            ClientWarningManager.get().reportTrace("NetClientManager::restartScenario(" + aUserId + ", " + aClientMasterId + ")");
            try
            {
                mSapsManikinProxy.restartScenario(aUserId, aClientMasterId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Traces all arguments, restart time included, before forwarding.
        /// </summary>
        public virtual void restartDebrief(string aDebriefName, string aUserId, string aProfileName, string aClientMasterId, int aRestartTime)
        {
            string delimiter = ", ";
            ClientWarningManager.get().reportTrace("NetClientManager::restartDebrief(" + aDebriefName + delimiter + aUserId +
                delimiter + aProfileName + delimiter + aClientMasterId + delimiter + aRestartTime + ")");
            try
            {
                mSapsManikinProxy.restartDebrief(aDebriefName, aUserId, aProfileName, aClientMasterId, aRestartTime);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Returns the proxy's result, or 1 when the call throws.
        /// </summary>
        public virtual int switchTheme(string ThemeName)
        {
            ClientWarningManager.get().reportTrace("NetClientManager::switchTheme(" + ThemeName + ")");
            try
            {
                return mSapsManikinProxy.switchTheme(ThemeName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
                return 1;
            }
        }

        /// <summary>
        /// Forwards the panel selection and the lab list unchanged; failures are reported.
        /// </summary>
        public virtual void orderVenousBloodTest(int panels, int[] individualLabs)
        {
            try
            {
                mSapsManikinProxy.orderVenousBloodTest(panels, individualLabs);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }


        }

        public virtual void addMediaAction(MediaAction mA, MediaAction.MediaType type)
        {
            try
            {
                mSapsManikinProxy.addMediaAction(mA, type);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }


        /// <summary>
        /// False when the call throws or there is no proxy.
        /// </summary>
        public virtual bool updateDelayedMediaAction(MediaActionUpdate mA, MediaAction.MediaType type)
        {
            try
            {
                return mSapsManikinProxy.updateDelayedMediaAction(mA, type);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        /// <summary>
        /// Null on failure. getMediaDelayed below behaves the same way for delayed media.
        /// </summary>
        public virtual MediaAction[] getMedia(MediaAction.MediaType type)
        {
            try
            {
                return mSapsManikinProxy.getMedia(type);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }

            return null;
        }

        public virtual MediaAction[] getMediaDelayed(MediaAction.MediaType type)
        {
            try
            {
                return mSapsManikinProxy.getMediaDelayed(type);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns null when the call throws or there is no proxy.
        /// </summary>
        public virtual PendingRFID getCurrentRFIDTag()
        {
            try
            {
                return mSapsManikinProxy.getCurrentRFIDTag();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual void setECG31(EcgAction ecgData)
        {
            try
            {
                mSapsManikinProxy.setECG31(ecgData);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }


        /// <summary>
        /// Passes the running flag through and returns the proxy's ECG data, or null on failure.
        /// </summary>
        public virtual EcgAction syncECGDataStructs(bool running)
        {
            try
            {
                return mSapsManikinProxy.syncECGDataStructs(running);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual void SetWaitEcgData(EcgAction _waitEcgData)
        {
            try
            {
                mSapsManikinProxy.SetWaitEcgData(_waitEcgData);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// All six integers are forwarded as given, with no range check here.
        /// </summary>
        public virtual void setNumericParameter(int numId, int val1, int val2, int val3, int seconds, int trendshape)
        {
            try
            {
                mSapsManikinProxy.setNumericParameter(numId, val1, val2, val3, seconds, trendshape);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }

        }

        /// <summary>
        /// Null when the call throws or there is no proxy.
        /// </summary>
        public virtual PatientDescription[] getPatients()
        {
            try
            {
                return mSapsManikinProxy.getPatients();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Traces the patient, profile and master id before forwarding; failures are reported.
        /// </summary>
        public virtual void startPatient(String aPatientName, String aProfileName, string aClientMasterId)
        {
            string delimiter = ", ";
            ClientWarningManager.get().reportTrace("NetClientManager::startPatient(" + aPatientName + delimiter + aProfileName + delimiter + aClientMasterId + ")");
            try
            {
                mSapsManikinProxy.startPatient(aPatientName, aProfileName, aClientMasterId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void restartPatient(string aClientMasterId)
        {
            ClientWarningManager.get().reportTrace("NetClientManager::restartPatient(" + aClientMasterId + ")");
            try
            {
                mSapsManikinProxy.restartPatient(aClientMasterId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// The getters from here to getActiveDermals all return null when the call throws or there
        /// is no proxy.
        /// </summary>
        public virtual ModelControlVariable[] getModelControlVariables()
        {
            try
            {
                return mSapsManikinProxy.getModelControlVariables();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual DrugAdminInfo[] getDrugAdminInfo()
        {
            try
            {
                return mSapsManikinProxy.getDrugAdminInfo();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// The drug administration calls return false on failure, the same value as a proxy that
        /// refused the request.
        /// </summary>
        public virtual bool administerDrug(DrugAdministration drugAdmin)
        {
            try
            {
                return mSapsManikinProxy.administerDrug(drugAdmin);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        public virtual bool endDrugAdministration(int indexKey)
        {
            try
            {
                return mSapsManikinProxy.endDrugAdministration(indexKey);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        public virtual bool changeDrugAdministration(int indexKey, double newRate, double newCapTotal, bool putOnHold)
        {
            try
            {
                return mSapsManikinProxy.changeDrugAdministration(indexKey, newRate, newCapTotal, putOnHold);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        public virtual InfusionInfo[] getActiveInfusions()
        {
            try
            {
                return mSapsManikinProxy.getActiveInfusions();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual NebulizerInfo[] getActiveNebulizers()
        {
            try
            {
                return mSapsManikinProxy.getActiveNebulizers();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual DermalInfo[] getActiveDermals()
        {
            try
            {
                return mSapsManikinProxy.getActiveDermals();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the proxy's XML string, or null on failure.
        /// </summary>
        public virtual string getEventsViewAsXML()
        {
            try
            {
                return mSapsManikinProxy.getEventsViewAsXML();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// The logging and bookmark calls that follow forward unchanged and only report failures.
        /// </summary>
        public virtual void changeLogElement(int elementId, string newXMLRepresentation)
        {
            try
            {
                mSapsManikinProxy.changeLogElement(elementId, newXMLRepresentation);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void logComment(string comment, LogArgument[] arguments)
        {
            try
            {
                mSapsManikinProxy.logComment(comment, arguments);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void logInstructorFeedback(string msg, LogArgument[] arguments) {
            try
            {
                mSapsManikinProxy.logInstructorFeedback(msg, arguments);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void registerSessionBookmark()
        {
            try
            {
                mSapsManikinProxy.registerSessionBookmark();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// The event-info getters return null on failure.
        /// </summary>
        public virtual ProbableEvent[] getProbableEvents()
        {
            try
            {
                return mSapsManikinProxy.getProbableEvents();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual EventInfo[] getEventInfos(string[] eventIds)
        {
            try
            {
                return mSapsManikinProxy.getEventInfos(eventIds);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual EventInfo[] getAllKnownEventInfos()
        {
            try
            {
                return mSapsManikinProxy.getAllKnownEventInfos();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// The event calls that follow forward their arguments unchanged. A failure is reported and
        /// nothing is returned to the caller.
        /// </summary>
        public virtual void eventOccurred(EventValue eventWithValue)
        {
            try
            {
                mSapsManikinProxy.eventOccurred(eventWithValue);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void drugEventOccurred(UnifiedDrugAdministration drugAdmin)
        {
            try
            {
                mSapsManikinProxy.drugEventOccurred(drugAdmin);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void compositeEventOccurred(string compositeEventId, EventValue[] eventsWithValues)
        {
            try
            {
                mSapsManikinProxy.compositeEventOccurred(compositeEventId, eventsWithValues);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void eventChecked(uint key, EventValue eventWithValue)
        {
            try
            {
                mSapsManikinProxy.eventChecked(key, eventWithValue);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void drugEventChecked(uint key, UnifiedDrugAdministration drugAdmin)
        {
            try
            {
                mSapsManikinProxy.drugEventChecked(key, drugAdmin);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void compositeEventChecked(uint key, string compositeEventId, EventValue[] eventsWithValues)
        {
            try
            {
                mSapsManikinProxy.compositeEventChecked(key, compositeEventId, eventsWithValues);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void compositeEventsChecked(uint key, string compositeEventId, EventKeyAndValues[] eventsWithValues)
        {
            try
            {
                mSapsManikinProxy.compositeEventsChecked(key, compositeEventId, eventsWithValues);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Returns -1 when the call throws or there is no proxy.
        /// </summary>
        public virtual int getElapsedScenarioTime()
        {
            try
            {
                return mSapsManikinProxy.getElapsedScenarioTime();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return -1;
        }

        public virtual List<string> getAuscultationPresets(string presetParamId)
        {
            try
            {
                return mSapsManikinProxy.getAuscultationPresets(presetParamId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// The trend length getters return -1 on failure.
        /// </summary>
        public virtual int getTrendLength(int trendID)
        {
            try
            {
                return mSapsManikinProxy.getTrendLength(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return -1;
        }

        public virtual int getTrendPlayedLength(int trendID) 
        {
            try
            {
                return mSapsManikinProxy.getTrendPlayedLength(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return -1;
        }

        /// <summary>
        /// False on failure, the same value as a trend that is not running.
        /// </summary>
        public virtual bool isTrendRunning(int trendID)
        {
            try
            {
                return mSapsManikinProxy.isTrendRunning(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        /// <summary>
        /// Handler and trend control calls forward the name or id as given and only report
        /// failures.
        /// </summary>
        public virtual void startHandler(string handlerName)
        {
            try
            {
                mSapsManikinProxy.startHandler(handlerName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void stopHandler(int handlerId)
        {
            try
            {
                mSapsManikinProxy.stopHandler(handlerId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void startTrend(int trendID)
        {
            try
            {
                mSapsManikinProxy.startTrend(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void stopTrend(int trendID)
        {
            try
            {
                mSapsManikinProxy.stopTrend(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void restartTrend(int trendID)
        {
            try
            {
                mSapsManikinProxy.restartTrend(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void pauseTrend(int trendID)
        {
            try
            {
                mSapsManikinProxy.pauseTrend(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void resumeTrend(int trendID)
        {
            try
            {
                mSapsManikinProxy.resumeTrend(trendID);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void pauseAllTrends()
        {
            try
            {
                mSapsManikinProxy.pauseAllTrends();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void resumeAllTrends()
        {
            try
            {
                mSapsManikinProxy.resumeAllTrends();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Returns -1 when the call throws or there is no proxy.
        /// </summary>
        public virtual int addTrendFromClient(string trendNameFullPath)
        {
            try
            {
                return mSapsManikinProxy.addTrendFromClient(trendNameFullPath);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return -1;
        }

        /// <summary>
        /// With no proxy, or when the call throws, this returns SERVER. Only the thrown case is
        /// reported.
        /// </summary>
        public virtual ExecutionMode getExecutionMode()
        {
            try
            {
                SapsManikinProxy sapsManikinProxy = mSapsManikinProxy;
                if (null == sapsManikinProxy)
                {
                    return ExecutionMode.SERVER;
                }
                return sapsManikinProxy.getExecutionMode();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return ExecutionMode.SERVER;
        }

        /// <summary>
        /// False on failure.
        /// </summary>
        public virtual bool isBleedingSession()
        {
            try
            {
                return mSapsManikinProxy.isBleedingSession();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        /// <summary>
        /// The report, session, trend, handler, layout and file listing getters return null on
        /// failure.
        /// </summary>
        public virtual string[] getLabReport(string reportType)
        {
            try
            {
                return mSapsManikinProxy.getLabReport(reportType);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual bool removeUnprocessedLabReport(string reportId)
        {
            try
            {
                return mSapsManikinProxy.removeUnprocessedLabReport(reportId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        public virtual string[] getSavedSessionSummaryInfo()
        {
            try
            {
                return mSapsManikinProxy.getSavedSessionSummaryInfo();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual NamedId[] getRunningTrends()
        {
            try
            {
                return mSapsManikinProxy.getRunningTrends();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual NamedId[] getRunningHandlers()
        {
            try
            {
                return mSapsManikinProxy.getRunningHandlers();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual string[] getMonitorLayoutNames()
        {
            try
            {
                return mSapsManikinProxy.getMonitorLayoutNames();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual void setMonitorLayout(string layoutName)
        {
            try
            {
                mSapsManikinProxy.setMonitorLayout(layoutName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual string[] getFilesInDirectory(string path, bool recursive, string filter)
        {
            try
            {
                return mSapsManikinProxy.getFilesInDirectory(path, recursive, filter);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Client registration calls forward unchanged and report failures.
        /// </summary>
        public virtual void registerClientInfo(ClientInfo clientInfo)
        {
            try
            {
                mSapsManikinProxy.registerClientInfo(clientInfo);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void removeClient(string clientId)
        {
            try
            {
                mSapsManikinProxy.removeClient(clientId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual ClientInfo[] getRegisteredClientInfos()
        {
            try
            {
                return mSapsManikinProxy.getRegisteredClientInfos();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Baseboard calls pass their bytes and values unchanged. Failing reads return null, and
        /// BaseboardGetState returns 0.
        /// </summary>
        public virtual BaseboardPacket[] BaseboardRead()
        {
            try
            {
                return mSapsManikinProxy.BaseboardRead();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual void BaseboardWrite(byte classId, byte msgId, byte[] data)
        {
            try
            {
                mSapsManikinProxy.BaseboardWrite(classId, msgId, data);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void BaseboardSimulatePackage(byte classId, byte msgId, byte[] data)
        {
            try
            {
                mSapsManikinProxy.BaseboardSimulatePackage(classId, msgId, data);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void BaseboardSetState(uint state, bool enable)
        {
            try
            {
                mSapsManikinProxy.BaseboardSetState(state, enable);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual uint BaseboardGetState()
        {
            try
            {
                return mSapsManikinProxy.BaseboardGetState();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0;
        }

        public virtual void BaseboardSetReadTimeout(int timeout)
        {
            try
            {
                mSapsManikinProxy.BaseboardSetReadTimeout(timeout);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        #endregion

        #region COM callbacks and callers
        /// <summary>
        /// Processes buffered data for each job over a copy of the list, so changes to mJobNameList
        /// during processing do not break the loop. The first exception ends the pass. An
        /// InvalidOperationException is only logged locally with its stack trace, while other
        /// exceptions are reported. Always returns 0.
        /// </summary>
        public int processBufferedData()
        {
            try
            {
                // Snapshot of the job names; enumerating a List<T> that changes underneath throws
                // InvalidOperationException.
                List<string> list = new List<string>();
                list.AddRange(mJobNameList);
                foreach (string jobName in list)
                {
                    mClientFacade.ProcessBufferedData(jobName);
                }
            }
            catch (InvalidOperationException ex)
            {
                ClientWarningManager.get().addDataToLocalLog("ProcessBufferData: Failed with InvalidOperationException: " + ex.Message);
                ClientWarningManager.get().addDataToLocalLog("ProcessBufferData: Stack trace: " + ex.StackTrace);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }

            return 0;
        }

        /// <summary>
        /// Event-handler form. When the proxy cannot call back and is connected, it pulls
        /// compressed updates, unpacks each one and hands it to the job of the same name. Packets
        /// for unknown jobs are dropped, and a failing packet is reported without stopping the
        /// rest. It then always runs the buffered-data pass, even with no proxy.
        /// </summary>
        public void processBufferedData(object sender, EventArgs eventData)
        {
            SapsManikinProxy sapsManikinProxy = mSapsManikinProxy;
            try
            {
                // Polling happens only when the proxy cannot call back; otherwise this handler
                // just runs the buffered-data pass.
                if (null != sapsManikinProxy && !sapsManikinProxy.CanCallback && mSapsManikinProxy.IsConnected)
                {
                    CompressedDataPacket[] compressedDataPackets = mSapsManikinProxy.GetCompressedParameterListUpdates();
                    if (null != compressedDataPackets)
                    {
                        foreach (CompressedDataPacket compressedDataPacket in compressedDataPackets)
                        {
                            // The job name carried inside each unpacked packet decides which job
                            // receives it.
                            DataPacket dataPacket = compressedDataPacket.GetDataPacket(true);

                            string jobName = dataPacket.mJobData.mName;
                            try
                            {
                                // A null job means the facade no longer holds that name, and the
                                // packet is discarded.
                                DataTransmitJob dataTransmitJob = mClientFacade.GetJob(jobName);
                                if (null != dataTransmitJob)
                                {
                                    dataTransmitJob.Receive(dataPacket);
                                }
                            }
                            catch (Exception ex)
                            {
                                ClientWarningManager.get().reportException(ex);
                            }

                    	}
                    }
                }
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }

            // Runs outside the try, so it follows both the polling path and a failed poll.
            processBufferedData();
        }

        /// <summary>
        /// Registers on the current proxy only, and is ignored without a proxy or with a null
        /// delegate. The same holds for the shutdown and window callbacks below.
        /// </summary>
        public void SetOnReconnectCallback(SapsManikinProxy.OnReconnectDelegate onReconnect)
        {
            if (mSapsManikinProxy != null && onReconnect != null)
            {
                mSapsManikinProxy.SetOnReconnectCallback(onReconnect);
            }
        }

        public void SetOnShutDownCallback(SapsManikinProxy.OnShutDownDelegate onShutDown)
        {
            if (mSapsManikinProxy != null && onShutDown != null)
            {
                mSapsManikinProxy.SetOnShutDownCallback(onShutDown);
            }
        }

        public void SetModifyWindowPropertiesCallback(SapsManikinProxy.ModifyWindowPropertiesDelegate modifyWindowProperties)
        {
            if (null == mSapsManikinProxy
                || null == modifyWindowProperties)
            {
                return;
            }
            mSapsManikinProxy.SetModifyWindowPropertiesCallback(modifyWindowProperties);
        }

        public void SetModifyWindowLayoutCallback(SapsManikinProxy.ModifyWindowLayoutDelegate modifyWindowLayout)
        {
            if (null == mSapsManikinProxy
                || null == modifyWindowLayout)
            {
                return;
            }
            mSapsManikinProxy.SetModifyWindowLayoutCallback(modifyWindowLayout);
        }

        /// <summary>
        /// Returns the server time string, or null on failure.
        /// </summary>
        public virtual string GetServerTime()
        {
            try
            {
                return mSapsManikinProxy.GetServerTime();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Fetches fresh alive data but, unlike startClient, does not update the cached copy that
        /// getServerHostName reads.
        /// </summary>
        public virtual AliveData GetServerAliveData()
        {
            try
            {
                return mSapsManikinProxy.GetServerAliveData();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// User-defined variable getters return null on failure.
        /// </summary>
        public virtual string[] GetUserDefinedVariables()
        {
            try
            {
                return mSapsManikinProxy.GetUserDefinedVariables();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual string GetUserDefinedVariableValue(string name)
        {
            try
            {
                return mSapsManikinProxy.GetUserDefinedVariableValue(name);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns 0 when the call throws or there is no proxy, the same value as the subscription
        /// setter below.
        /// </summary>
        public virtual int SetUserDefinedVariableValue(string name, string value)
        {
            try
            {
                return mSapsManikinProxy.SetUserDefinedVariableValue(name, value);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0;
        }

        public virtual int SetUserDefinedVariableSubscription(string name, bool subscribe)
        {
            try
            {
                return mSapsManikinProxy.SetUserDefinedVariableSubscription(name, subscribe);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return 0;
        }

        /// <summary>
        /// State queries return null on failure, and state changes only report failures.
        /// </summary>
        public virtual StateInfo[] GetAvailableStates()
        {
            try
            {
                return mSapsManikinProxy.GetAvailableStates();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        public virtual void SetActiveState(int stateId, int durationSeconds, string trendCurveEnumName)
        {
            try
            {
                mSapsManikinProxy.SetActiveState(stateId, durationSeconds, trendCurveEnumName);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual void SetWaitingForShocksState(int stateId, int nrShocksNeeded, int shockThreshold)
        {
            try
            {
                mSapsManikinProxy.SetWaitingForShocksState(stateId, nrShocksNeeded, shockThreshold);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        public virtual ExtendedStateInfo GetResponsesInState(int stateId)
        {
            try
            {
                return mSapsManikinProxy.GetResponsesInState(stateId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the proxy's new state id, or -1 on failure.
        /// </summary>
        public virtual int CreateState(string newName, string language)
        {
            try
            {      
                return mSapsManikinProxy.CreateState(newName, language);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return -1;
        }

        public virtual void DeleteState(int stateId)
        {
            try
            {
                mSapsManikinProxy.DeleteState(stateId);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }
        /// <summary>
        /// Returns the proxy's string, or null on failure.
        /// </summary>
        public virtual string CreateScenarioFileFromCurrentStates()
        {
            try
            {
                return mSapsManikinProxy.CreateScenarioFileFromCurrentStates();
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }
        public virtual void UpdateState(ExtendedStateInfo newStateInfo, string language)
        {
            try
            {
                mSapsManikinProxy.UpdateState(newStateInfo, language);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// False with no proxy or when reading the flag throws; otherwise the proxy's IsConnected
        /// property.
        /// </summary>
        public virtual bool IsConnected()
        {
            try
            {
                SapsManikinProxy sapsManikinProxy = mSapsManikinProxy;
                if (null == sapsManikinProxy)
                {
                    return false;
                }
                return sapsManikinProxy.IsConnected;
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }


        /// <summary>
        /// Passes the listen flag through and returns the discovered services, or null on failure.
        /// </summary>
        public virtual MDNSServiceItemBase[] UpdateMDNSDiscovery(bool listenToMDNS)
        {
            try
            {
                return mSapsManikinProxy.UpdateMDNSDiscovery(listenToMDNS);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// Returns the proxy's choice from the list, or null on failure.
        /// </summary>
        public virtual string GetBestIP(string[] list)
        {
            try
            {
                return mSapsManikinProxy.GetBestIP(list);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return null;
        }

        /// <summary>
        /// The debriefing-system calls return false on failure.
        /// </summary>
        public virtual bool SetDebriefingSystem(string address, bool isAVS2Server)
        {
            try
            {
                return mSapsManikinProxy.SetDebriefingSystem(address, isAVS2Server);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        public virtual bool ReleaseDebriefingSystem(string address)
        {
            try
            {
                return mSapsManikinProxy.ReleaseDebriefingSystem(address);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
            return false;
        }

        /// <summary>
        /// Passes every window property setting through unchanged; failures are reported.
        /// </summary>
        public virtual void ModifyWindowProperties(string aClientId, string aWindowId,
            SetWindowPropertyEnum aVisible, SetWindowPropertyEnum aFloating,
            SetWindowPropertyEnum aActive, SetWindowPropertyEnum aEnabled,
            SetWindowPropertyEnum aSelected)
        {
            try
            {
                mSapsManikinProxy.ModifyWindowProperties(aClientId, aWindowId,
                    aVisible, aFloating, aActive, aEnabled, aSelected);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        /// <summary>
        /// Forwards the client id and the layout file name; failures are reported.
        /// </summary>
        public virtual void ModifyWindowLayout(string aClientId, string aWindowLayoutXmlFile)
        {
            try
            {
                mSapsManikinProxy.ModifyWindowLayout(aClientId, aWindowLayoutXmlFile);
            }
            catch (Exception ex)
            {
                ClientWarningManager.get().reportException(ex);
            }
        }

        #endregion

        #region Private Functions
        /// <summary>
        /// Builds the job key from the list name, a bar and the formatter. Concatenating an enum
        /// inserts its member name, so "Vitals" and TransxChunkedLz4 give
        /// "Vitals|TransxChunkedLz4". A null list name gives null, which addSubscription maps to
        /// -1, and an empty one gives "|TransxChunkedLz4".
        /// </summary>
        private string makeJobName(string aParameterListName, Enum aFormatter)
        {
            if (null == aParameterListName)
            {
                return null;
            }
            return aParameterListName + "|" + aFormatter;
        }

        /// <summary>
        /// Inverse of makeJobName: returns the text before the first bar. A name with no bar makes
        /// IndexOf return -1 and Substring throw ArgumentOutOfRangeException.
        /// </summary>
        private string getParameterListName(string jobName)
        {
            int index = jobName.IndexOf("|");
            return jobName.Substring(0, index);
        }
        #endregion

		#region IDisposable Members

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Calls Dispose(true) and suppresses finalization. The singleton field still refers to
		/// this instance afterwards, so sGet keeps returning it.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
