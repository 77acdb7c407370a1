using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Timers;
using Zalrevel.Startup;
using Wlan;

namespace Zalrevel.Wlan.Internal
{
    /// <summary>
    /// Watches disconnected interfaces for networks that were previously joined ad-hoc, and
    /// reconnects by profile when one appears again.
    /// </summary>
    internal class WlanReconnection : IWlanReconnection, IDisposable
    {
        #region Member variables

        private WlanClient client;
        private List<Tuple<WlanClient.WlanInterface, WlanReconnect>> monitoredReconnectList = new List<Tuple<WlanClient.WlanInterface, WlanReconnect>>();
        private Timer scanningTimer = new Timer(ScanningInterval); // Timer doing the scanning of a WLAN network.
        private const double ScanningInterval = 5000; // Milleseconds

        #endregion

        /// <summary>
        /// Starts reconnection scanning with the given network connections.
        /// </summary>
        /// <param name="reconnectList">The reconnect list.</param>
        public void StartScanning(List<WlanReconnect> reconnectList)
        {
            try
            {
                // An empty or null list starts nothing and leaves any earlier monitoring in place,
                // because StopScanning is not reached.
                if (reconnectList == null || reconnectList.Count == 0) return;

                if (!SetupClient())
                    return;

                // Clear old
                StopScanning();

                var wlanInterfaceNotConnected = false;

                // Scan for all reconnections in all interfaces
                foreach (WlanClient.WlanInterface wlanInterface in client.Interfaces)
                {
                    // Check if wlan interface is connected to any network
                    // Don't monitor this interface if it is connected to a network
                    if (wlanInterface.InterfaceState == WlanInterfaceState.Connected)
                    {
                        Log.Info("Already connected to wireless network on interface '{0}'", wlanInterface.InterfaceName);
                        continue;
                    }

                    lock (monitoredReconnectList)
                    {
                        foreach (WlanReconnect reconnect in reconnectList)
                        {
                            // Matching is by interface name only; several entries for one
                            // interface each add a tuple and another handler subscription.
                            if (wlanInterface.InterfaceName == reconnect.InterfaceName)
                            {
                                monitoredReconnectList.Add(new Tuple<WlanClient.WlanInterface, WlanReconnect>(wlanInterface, reconnect));
                                wlanInterface.WlanNotification += WlanNotification;
                                wlanInterface.Scan();
                                wlanInterfaceNotConnected = true;
                            }
                        }
                    }
                }

                // Using a timer to scan the list of wireless networks and search for a matching network.
                // This is probably not the most optimal way to do it, but it is because the native API
                // doesn't raise an event when a wireless network is found.
                if (wlanInterfaceNotConnected)
                {                    
                    // Removing before adding keeps exactly one Elapsed handler across repeated
                    // starts.
                    scanningTimer.Elapsed -= ScanningTimerElapsed;
                    scanningTimer.Elapsed += ScanningTimerElapsed;
                    scanningTimer.Start();                  
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                var availablity = WlanTools.AnalyseException(ex);
                Log.Info(ex, string.Format("WlanReconnection.StartScanning: {0}", availablity));
            }
        }

        /// <summary>
        /// Called when the scanning timer elapsed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">Event arguments</param>
        private void ScanningTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (client == null)
                    return;

                // The timer is stopped while scans are issued and only restarted if entries
                // remain, so once the list empties the timer stays stopped.
                scanningTimer.Stop();

                lock (monitoredReconnectList)
                {
                    // Check that wlan interfaces still is in the wireless network list
                    var rescanInterface = false;
                    // Scan only requests a refresh; the result comes back as a NetworkAvailable
                    // notification handled in WlanNotification.
                    foreach (var wlanInterfaceReconnectInfo in monitoredReconnectList)
                    {
                        rescanInterface = true;
                        wlanInterfaceReconnectInfo.Item1.Scan();
                    }

                    if (rescanInterface)
                        scanningTimer.Start();
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                var availablity = WlanTools.AnalyseException(ex);
                Log.Info(ex, string.Format("WlanReconnection.ScanningTimerElapsed: {0}", availablity));
            }
        }

        /// <summary>
        /// Event called when a notification is triggered by the WLAN API.
        /// </summary>
        /// <param name="notifyData">The notify data.</param>
        private void WlanNotification(WlanNotificationData notifyData)
        {
            try
            {
                if (client == null)
                    return;

                Log.Info("WlanReconnection.WlanNotification: {0} {1}", notifyData.notificationSource, notifyData.NotificationCode);

                // Only the network-available notification can start a reconnect; all others are
                // logged and ignored.
                if (WlanNetworkList.GetNotification(notifyData) != WlanNotificationEnum.Acm_NetworkAvailable)
                    return;

                lock (monitoredReconnectList)
                {
                    // Iterates over a copy because matching entries are removed from the list
                    // inside the loop.
                    foreach (var wlanInterfaceReconnectInfo in new List<Tuple<WlanClient.WlanInterface, WlanReconnect>>(monitoredReconnectList))
                    {
                        var wlanInterface = wlanInterfaceReconnectInfo.Item1;
                        var wlanReconnect = wlanInterfaceReconnectInfo.Item2;

                        // Event is not for this interface
                        if (wlanInterface.InterfaceGuid!= notifyData.interfaceGuid)
                            continue;

                        // Stop scanning if we are already connected - multiple cards
                        if (wlanInterface.InterfaceState == WlanInterfaceState.Connected)
                        {
                            Log.Info("Removing network connection because its connected now: {0}", wlanInterface.InterfaceName);

                            // Don't need to scan anymore, we have been connected to a network interface
                            monitoredReconnectList.Remove(wlanInterfaceReconnectInfo);
                            wlanInterface.WlanNotification -= WlanNotification;
                            // Returns after the first removal, so at most one entry is handled per
                            // notification.
                            return;
                        }

                        var monitoredSSID = wlanInterfaceReconnectInfo.Item2.SSID;

                        // Check if the wanted network is available
                        foreach (WlanAvailableNetwork network in wlanInterface.GetAvailableNetworkList(0))
                        {
                            // Comparison uses the hex SSID form so that it matches the SSID stored
                            // by GetReconnectionList byte for byte.
                            if (WlanTools.ToProfile(network.dot11Ssid) != monitoredSSID)
                                continue;

                            try
                            {
                                Log.Info("Connecting to wireless network profile '{0}' on interface '{1}", wlanReconnect.Profile, wlanReconnect.InterfaceName);
                                wlanInterface.Connect(WlanConnectionMode.Profile, Dot11BssType.Any, wlanReconnect.Profile);
                            }
                            catch (System.ComponentModel.Win32Exception ex)
                            {
                                Log.Info(ex, string.Format("Failed to connect to wireless network profile '{0}' on interface '{1}'", wlanReconnect.Profile, wlanReconnect.InterfaceName));
                            }

                            // The entry is removed even when Connect throws, so a failed attempt
                            // is never retried automatically.
                            monitoredReconnectList.Remove(wlanInterfaceReconnectInfo);
                            wlanInterface.WlanNotification -= WlanNotification;
                            return;
                        }
                    }
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                var availablity = WlanTools.AnalyseException(ex);
                Log.Info(ex, string.Format("WlanReconnection.WlanNotification: {0}", availablity));
            }
        }

        /// <summary>
        /// Stops reconnecting to any network.
        /// </summary>
        public void StopScanning()
        {
            lock (monitoredReconnectList)
            {
                foreach (var wlanInterfaceReconnectInfo in monitoredReconnectList)
                    wlanInterfaceReconnectInfo.Item1.WlanNotification -= WlanNotification;

                // Handlers are removed before clearing; once cleared, the tuples holding the
                // interfaces are gone.
                monitoredReconnectList.Clear();
            }

            if (scanningTimer != null)
                scanningTimer.Stop();
        }

        public void Dispose()
        {
            StopScanning();

            if (scanningTimer != null)
            {
                scanningTimer.Dispose();
                scanningTimer = null;
            }

            // Dropping the client makes pending timer and notification callbacks return early
            // through their null checks.
            client = null;
        }

        /// <summary>
        /// Gets the reconnection list with WLAN interfaces and profiles that is configured to be auto-connected.
        /// </summary>
        /// <returns>List of <see cref="WlanReconnect"/> for each WLAN interface and profile.</returns>
        public List<WlanReconnect> GetReconnectionList()
        {
            var reconnectList = new List<WlanReconnect>();
            if (!SetupClient())
                return reconnectList;

            try
            {                
                foreach (WlanClient.WlanInterface wlanInterface in client.Interfaces)
                {
                    // Infrastructure interfaces are skipped; only ad-hoc profile connections are
                    // remembered for reconnection.
                    if (wlanInterface.BssType == Dot11BssType.Infrastructure)
                        continue;

                    if (wlanInterface.InterfaceState != WlanInterfaceState.Connected)
                        continue;

                    var connection = wlanInterface.CurrentConnection;

                    // Check we are connected as a client
                    if (connection.wlanConnectionMode != WlanConnectionMode.Profile ||
                        connection.wlanAssociationAttributes.dot11BssType != Dot11BssType.Independent ||
                        string.IsNullOrEmpty(connection.profileName))
                        continue;

                    // Note: not guaranteed to be string
                    var ssid = WlanTools.ToProfile(connection.wlanAssociationAttributes.dot11Ssid);
                    reconnectList.Add(new WlanReconnect
                    {
                        InterfaceName = wlanInterface.InterfaceName,
                        Profile = connection.profileName,
                        SSID = ssid
                    });
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                var availablity = WlanTools.AnalyseException(ex);
                Log.Info(ex, string.Format("WlanReconnection.GetReconnectionList: {0}", availablity));
                // Any failure returns an empty list rather than a partial one.
                reconnectList.Clear();
            }
            return reconnectList;
        }

        /// <summary>
        /// Attempts to Setup a Wlan client.
        /// </summary>
        /// <returns>True if a Wlan client has been allocated or already is allocated, otherwise false</returns>
        private bool SetupClient()
        {
            try
            {
                // The client is created once and kept; after a failed creation the next call tries
                // again.
                if (client == null)
                {
                    var availability = WlanAvailability.GeneralError;
                    client = WlanTools.CreateWlanClient(out availability);

                    Log.Info("Setup reconnection client: {0}", availability);

                    if (client == null)
                        return false;

                    // A client that exists but is not fully available still fails setup, and is
                    // dropped, so the next call tries again.
                    if (availability != WlanAvailability.Available)
                    {
                        client = null;
                        return false;
                    }
                }

                return true;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                var availablity = WlanTools.AnalyseException(ex);
                Log.Info(ex, string.Format("WlanReconnection.SetupClient: {0}", availablity));
                return false;
            }
        }
    }
}
