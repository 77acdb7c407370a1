using System;
using Wlan;
using System.Collections.Generic;
using Zalrevel.Startup; // Log
using System.Net.NetworkInformation;
using ElteNo.Startup; // Resources

// *** IMPORTANT: this class contains native access, so must work with 32/64-bit mixed applications.

namespace Zalrevel.Wlan.Internal
{
	/// <summary>
	/// Monitors and controls availability of Wlan networks.
	/// </summary>
	internal class WlanNetworkList : IWlanNetworkList
	{
		private WlanClient client;
        private WlanAvailability availability;

		/// <summary>
        /// Gets the availability.
		/// </summary>
		public WlanAvailability Availability
		{
			get { return availability; }
		}

        /// <summary>
        /// Occurs when a network notification is triggered.
        /// </summary>
        public event Action<WlanNotificationEnum, object> Notification;

		internal static WlanNotificationEnum GetNotification(WlanNotificationData notifyData)
		{
			var source = notifyData.notificationSource;
			var code = notifyData.notificationCode;
			switch (source)
			{
				case WlanNotificationSource.ACM:
					// An ACM code of 8 gives 8+100-1 = 107, which is Acm_NetworkAvailable.
					return (WlanNotificationEnum) (code + 100 - 1);
				case WlanNotificationSource.MSM:
					// An MSM code of 7 gives 7+200-1 = 206, which is Msm_Connected.
					return (WlanNotificationEnum) (code + 200 - 1);
				default:
					// Codes from other sources are cast unshifted and may match no named value.
					return (WlanNotificationEnum) code;
			}
		}

		/// <summary>
        /// Creates live wireless network entry.
		/// </summary>
		internal WlanNetworkList()
		{
            // The client may be null after this; the other methods then throw
            // NullReferenceException, which their Win32Exception handlers do not catch.
            client = WlanTools.CreateWlanClient(out availability);
		}

		/// <summary>
		/// Enable or disable WLAN notifications.
		/// </summary>
		/// <param name="enable">True to enable, false to disable</param>
		public void EnableNotification(bool enable)
		{
            try
            {
				if (enable)
				{
				    foreach (WlanClient.WlanInterface wlanInterface in client.Interfaces)
				    {
					    // Unsubscribing first keeps a single handler per interface when this is
					    // enabled repeatedly.
					    wlanInterface.WlanNotification -= WlanNotification; // Make sure to prevent multiple
					    wlanInterface.WlanNotification += WlanNotification;
				    }
				}
				else
				{
					// By us
				    foreach (WlanClient.WlanInterface wlanInterface in client.Interfaces)
				    {
					    wlanInterface.WlanNotification -= WlanNotification;    
				    }
				}
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                availability = WlanTools.AnalyseException(ex);
            }
		}

        private void WlanNotification(WlanNotificationData notifyData)
		{
            if (Notification != null)
                Notification(GetNotification(notifyData), notifyData);
		}

		private static bool Equals(Dot11Ssid a, Dot11Ssid b)
		{
			// Byte comparison of the SSID, so names that differ only in encoding are still told
			// apart.
			if (a.SSIDLength != b.SSIDLength)
				return false;
			for (int i = 0; i < a.SSIDLength; i++)
			{
				if (a.SSID[i] != b.SSID[i])
					return false;
			}
			return true;
		}

        private static List<WlanBssEntry> GetBssList(WlanBssEntry[] list, WlanAvailableNetwork network)
        {
            var result = new List<WlanBssEntry>();
            foreach (WlanBssEntry bss in list)
            {
                // Better to check ssid, not BssIs (presumably same for multiple SSIDs) nor auth
                if (Equals(network.dot11Ssid, bss.dot11Ssid))
                    result.Add(bss);
            }

            return result;
        }

		public void Scan()
		{
            try
            {
                foreach (WlanClient.WlanInterface wlanInterface in client.Interfaces)
                {
                    wlanInterface.Scan();
                }
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                availability = WlanTools.AnalyseException(ex);
            }
		}

        public ICollection<IWlanNetwork> GetAvailableNetworks(out WlanNetworkStatusFlags flags)
        {
            // Think about: different TypeSizes Marshalling -> SYSTEM.ARGUMENTEXCEPTION/SYSTEM.RUNTIME.INTEROPSERVICES.MARSHALDIRECTIVEEXCEPTION
            // http://blogs.msdn.com/clinted/archive/2005/05/17/419018.aspx

            flags = 0;
            var result = new List<IWlanNetwork>();          

            try
            {
                foreach (WlanClient.WlanInterface iface in client.Interfaces)
                {
                    // Set for each adapter, so it is present as soon as any interface exists, even
                    // if that interface has no networks.
                    flags |= WlanNetworkStatusFlags.HasAdapter;

                    // Flags 0 leaves out hidden-network profile entries; networks that are not
                    // connectable are skipped below.
                    var networks = iface.GetAvailableNetworkList((WlanGetAvailableNetworkFlags)0);
                    var bssList = iface.GetNetworkBssList();
                    foreach (WlanAvailableNetwork network in networks)
                    {
                        if (!network.networkConnectable)
                            continue;

                        // Every network name might have multiple BBs, Bssid (MAC), just like on multiple routers all on same SSID
                        IWlanNetwork netInfo = new WlanNetwork(network, iface, GetBssList(bssList, network));
                        if (netInfo.IsHidden)
                            continue;

                        // Set after the hidden check, so hidden networks never count as any
                        // network.
                        flags |= WlanNetworkStatusFlags.HasAnyNetwork; // Discount hidden

                        if (netInfo.NetworkType != WlanNetworkType.Other) // i.e. has been detected as Zalrevel network
                            flags |= WlanNetworkStatusFlags.HasZalrevelNetwork;

                        bool add = true;
                        IWlanNetwork existing = null;
                        foreach (IWlanNetwork check in result)
                        {
                            // Entries are de-duplicated by display name across every interface and
                            // BSS type.
                            if (netInfo.Name == check.Name)
                            {
                                // Found existing item with same name
                                if (check.HasProfile) // Already has profile, so shouldn't add
                                {
                                    // An entry that already has a profile always wins and the new
                                    // one is dropped.
                                    add = false;						
                                }
                                else // Not already having profile, so now has
                                {
                                    // If eg 40-4A-03-8A-E1-FE (TPLink) has either profile or not, choose the BssId one which has
                                    existing = check;
                                }

                                break;
                            }
                        }

                        if (add)
                        {
                            if (existing != null)
                                result.Remove(existing);
                            result.Add(netInfo);
                        }
                    }
                }
                
                // sort by priority list
                result.Sort(delegate(IWlanNetwork a, IWlanNetwork b)
                {
                    if (ReferenceEquals(a, b))
                        return 0;
                    if (a == null && b != null)
                        return 1;
                    if (a != null && b == null)
                        return -1;

                    // *** PRIORITY LIST ***

                    // 1. Type
                    if (a.NetworkType != b.NetworkType)
                        return (int) a.NetworkType - (int) b.NetworkType;

                    // 2. Name
                    return a.Name.CompareTo(b.Name);
                });
                
                return result;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                availability = WlanTools.AnalyseException(ex);
                // On failure, whatever was gathered so far is returned unsorted and the flags
                // reflect only that part.
                return result;
            }
        }
	}
}
