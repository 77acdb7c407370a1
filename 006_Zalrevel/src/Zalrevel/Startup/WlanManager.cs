/*
 * Keeps a list of networks to reconnect to in user settings as an XML string. Begin disposes any
 * previous reconnection object, creates a new one, and starts scanning only when the saved list is
 * non-empty. End stops scanning, saves the object's current list back, or null when the list is
 * empty, and then disposes it. End does nothing unless Begin ran first.
 */
using System.Collections.Generic;
using Zalrevel.Wlan;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Startup
{
    static class WlanManager
    {
        private static IWlanReconnection wlanReconnection;

        public static void BeginRestoreWirelessConnection()
        {
            // Not reentrant for now
            if (wlanReconnection != null)
                wlanReconnection.Dispose();

            // The object is created even when no list is saved. That lets End still ask it for a
            // list and overwrite the setting.
            wlanReconnection = WlanFactory.CreateWlanReconnection();

            string reconnectNetworks = ElteNo.Properties.ElteNoSettings.Default.ReconnectNetworks;
            if (string.IsNullOrEmpty(reconnectNetworks))
                return;

            // The setting holds a List<WlanReconnect> serialized by Tools.ToXml in
            // EndRestoreWirelessConnection.
            List<WlanReconnect> restoreList = Tools.FromXml<List<WlanReconnect>>(reconnectNetworks);
            if (restoreList == null || restoreList.Count == 0)
                return;

            Log.Info("Check whether to restore wireless connection: {0}", reconnectNetworks);

            wlanReconnection.StartScanning(restoreList);
        }

        public static void EndRestoreWirelessConnection()
        {
            if (wlanReconnection == null)
                return;
            wlanReconnection.StopScanning();

            List<WlanReconnect> restoreList = wlanReconnection.GetReconnectionList();

            string reconnect = null;
            if (restoreList.Count > 0)
            {
                reconnect = Tools.ToXml<List<WlanReconnect>>(restoreList);
            }

            Log.Info("Saving wireless connections: '{0}'", reconnect);
            ElteNo.Properties.ElteNoSettings.Default.ReconnectNetworks = reconnect;
            ElteNo.Properties.ElteNoSettings.Default.Save();

            wlanReconnection.Dispose();
            wlanReconnection = null;
        }
    }
}
