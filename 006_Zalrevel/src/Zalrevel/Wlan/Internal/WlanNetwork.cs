using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Wlan; 
using Zalrevel.Startup; // Log
using ElteNo.Startup; // Resources

namespace Zalrevel.Wlan.Internal
{
	/// <summary>
	/// Represents connectable Zalrevel WLAN network.
	/// </summary>
	internal class WlanNetwork : IWlanNetwork
	{
        /// <summary>
        /// The LinkBox network names to search for.
        /// </summary>
        private static readonly string[] LinkBoxNetworkNames = { "link box", "linkbox", "simpad", "simlink", "simnewb", "simmom", "simjunior", "simbaby" };
        /// <summary>
        /// The infrastucture network names for wrn500s to search for.
        /// </summary>
        private static readonly string[] WRN500NetworkNames = { "simman" };

		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="network"></param>
		/// <param name="wlanIface"></param>
		/// <param name="bssList"></param>
		public WlanNetwork(WlanAvailableNetwork network, WlanClient.WlanInterface wlanIface, List<WlanBssEntry> bssList)
		{
			this.network = network;
			this.bssList = bssList;
			WlanInterface = wlanIface;
			bool hidden;
            // Both a zero-length SSID and one starting with a zero byte are treated as hidden and
            // shown as the hidden-network text.
            Name = WlanTools.ToDisplayName(network.dot11Ssid, out hidden);
			IsHidden = hidden;
			isAdHoc = network.dot11BssType == Dot11BssType.Independent;
			// Type is decided from the whole BSS list, so the first BSS that is not Other wins; an
			// empty list gives Other unless the name matches.
			NetworkType = GetNetworkType(bssList, isAdHoc, Name);
			// Any algorithm other than open counts, including shared key, so WEP networks also
			// report a password need.
			NeedsPassword = network.dot11DefaultAuthAlgorithm != Dot11AuthAlgorithm.IEEE80211_Open;
			// Only WRN500 networks get a built-in password; LinkBox and Other networks rely on the
			// caller supplying one.
			DefaultPassword = NetworkType == WlanNetworkType.WRN500 ? DefaultWRN500Password : null;
		}

		/// <summary>
		/// Gets the network interface associated with connection.
		/// </summary>
		public NetworkInterface NetworkInterface
		{
			get { return WlanInterface == null ? null : WlanInterface.NetworkInterface; }
		}

		/// <summary>
		/// Gets the WLAN API interface.
		/// </summary>
		public WlanClient.WlanInterface WlanInterface { get; private set; }

		/// <summary>
		/// Gets the network type.
		/// </summary>
		public WlanNetworkType NetworkType { get; private set; }

		/// <summary>
		/// Gets displayable name of this network.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// Gets default password, or null if this network needs no authentication.
		/// </summary>
		public string DefaultPassword { get; private set; }

		/// <summary>
		/// Connecting to this kind of network needs password? 
		/// True just tells that if we know password, it can be useful (out of band).
		/// </summary>
		public bool NeedsPassword { get; private set; }

		/// <summary>
		/// Gets the ad-hoc flag.
		/// </summary>
		public bool IsAdHoc
		{
			get { return isAdHoc; }
		}

		/// <summary>
		/// Gets the network hidden flag.
		/// </summary>
		public bool IsHidden { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this network is connected or not.
		/// </summary>
		public bool IsConnected
		{
			get { return (network.flags & WlanAvailableNetworkFlags.Connected) == WlanAvailableNetworkFlags.Connected; }
		}

		/// <summary>
		/// Gets a value indicating whether this network has assigned profile or not.
		/// </summary>
		public bool HasProfile
		{
			get { return (network.flags & WlanAvailableNetworkFlags.HasProfile) == WlanAvailableNetworkFlags.HasProfile; }
		}

		/// <summary>
		/// Deletes profile assigned to this network.
		/// </summary>
		public void DeleteProfile()
		{
			string profileName = network.profileName;
			if (string.IsNullOrEmpty(profileName))
				return;

			Log.Info("Deleting profile for " + profileName);
			WlanInterface.DeleteProfile(profileName);
		}

		/// <summary>
		/// Gets various networking info.
		/// </summary>
		/// <returns></returns>
		public ICollection<string> GetInfo()
		{
			var info = new List<string>();
			info.Add(Resources.Wlan_InfoName + " " + Name);
			info.Add(Resources.Wlan_InfoConnected + " " + (IsConnected ? WifiNetworkSelector.Properties.Resources.Boolean_True : WifiNetworkSelector.Properties.Resources.Boolean_False));
			info.Add(Resources.Wlan_InfoHasProfile + " " + (HasProfile ? WifiNetworkSelector.Properties.Resources.Boolean_True : WifiNetworkSelector.Properties.Resources.Boolean_False));
			
		    foreach (WlanBssEntry bss in bssList)
			{
                // An empty or missing BSSID is shown as the no-name text instead of a MAC string.
                string id = bss.dot11Bssid == null || bss.dot11Bssid.Length == 0 ? Resources.Wlan_NoName : BitConverter.ToString(bss.dot11Bssid, 0, bss.dot11Bssid.Length);
				int signal = WlanTools.GetSignalQualityFromDbm(bss.rssi);
                // chCenterFrequency is in kHz; dividing by 1000 gives MHz, e.g. 2437000 becomes
                // 2437 and then channel 6.
                uint channel = WlanTools.GetChannelFromFrequency(bss.chCenterFrequency / 1000);
				info.Add(string.Format(Resources.Wlan_InfoChannel, channel, signal, id));
		    }
			return info;
		}

        /// <summary>
        /// Gets the current frequency for this network connection.
        /// </summary>
        /// <returns>The current frequency for this connection, 0 if none.</returns>
        public uint GetCurrentFrequencyMHz()
        {
            // Stays 0 when the BSS list is empty.
            uint result = 0;
            foreach (WlanBssEntry bss in bssList)
            {
                // Same kHz to MHz conversion; a 5 GHz BSS (e.g. 5180) beats a 2.4 GHz one (e.g.
                // 2412) here.
                uint bssFreq = bss.chCenterFrequency / 1000;
                // Use highest of all
                if (bssFreq > result)
                    result = bssFreq;
            }
            return result;
        }

		/// <summary>
		/// Connect to this network. Must have correct profile specified when needed (for WPA).
		/// NotifyNetworkList.Connected will fire on success/failure.
		/// </summary>
		/// <param name="password"> </param>
		/// <returns>False if failed to create profile</returns>
		public bool BeginConnect(string password)
		{
			Log.Info("Begin connection to: " + Name);
			Log.Info("Info about network: " + string.Join(Environment.NewLine, GetInfo()));

			string profileName;
			// An existing profile is reused as is, so a password passed here is ignored for
			// networks that already have one.
			if (HasProfile)
			{
				Log.Info("Reusing previous profile");
				profileName = network.profileName;
			}
			else
			{
				string profileXml;
				// Passing null for autoConnect lets CreateProfile choose: manual for ad-hoc,
				// automatic otherwise.
				if (!WlanTools.CreateProfile(network.dot11Ssid, null, network.dot11BssType, network.dot11DefaultAuthAlgorithm, network.dot11DefaultCipherAlgorithm, password, out profileXml, out profileName))
					return false;

				Log.Info("WlanNetwork setting profile: " + profileName);
                // Create profile, but real connection must be made first by profile, not network (WRN500 problem!)
				WlanInterface.SetProfile(WlanProfileFlags.AllUser, profileXml, true);
			}

			// Connect by profile
			WlanInterface.Connect(WlanConnectionMode.Profile, Dot11BssType.Any, profileName);

			return true;
		}

		/// <summary>
		/// Disconnects from this network.
		/// NotifyNetworkList.Disconnected will fire on completion.
		/// </summary>
		public bool Disconnect()
		{
			Log.Info("Disconnect " + Name);
			WlanInterface.Disconnect();

			return true;
		}

		/// <summary>
		/// Gets network type based on multiple identification methods.
		/// </summary>
		/// <param name="dot11Bssid">The DOT11 Bss id.</param>
		/// <param name="adhoc">true to check using adhoc network</param>
		/// <param name="name">The name to check.</param>
		/// <returns>WlanNetworkType enumeration.</returns>
		private static WlanNetworkType GetNetworkType(byte[] dot11Bssid, bool adhoc, string name)
		{
			// Name checks run first and are case-insensitive substring matches, so for example "My
			// SimLink 2" counts as LinkBox even on infrastructure.
			var network = name.ToLower();
			foreach (string n in LinkBoxNetworkNames)
			{
				if (network.Contains(n))
					return WlanNetworkType.LinkBox;
			}

			// WRN500 names only count on infrastructure networks; an ad-hoc "simman" falls through
			// to LinkBox below.
			if (!adhoc)
			{
				foreach (string n in WRN500NetworkNames)
				{
					if (network.Contains(n))
						return WlanNetworkType.WRN500;
				}
			}

			// Any ad-hoc network that did not match a name is still classed as LinkBox, so the MAC
			// checks below only ever see infrastructure networks.
			if (adhoc)
				return WlanNetworkType.LinkBox;

			if (dot11Bssid == null || dot11Bssid.Length == 0)
				return WlanNetworkType.Other;

			// Only the first six bytes form the MAC string, in "XX-XX-XX-XX-XX-XX" form, which the
			// prefix checks below depend on.
			string mac = BitConverter.ToString(dot11Bssid, 0, 6);
			if (!adhoc)
			{
				// Prefixes ending in a single hex digit match only half of the fourth byte, e.g.
				// "40-4A-03-C" accepts C0 through CF.
				if (mac.StartsWith("40-4A-03-C") || // Taiwan
					mac.StartsWith("00-12-0E-F") || // Netgear
					mac.StartsWith("EC-F0-0E")) // Another Netgear
				{
					return WlanNetworkType.WRN500;
				}
			}

			return WlanNetworkType.Other;
		}

		private static WlanNetworkType GetNetworkType(List<WlanBssEntry> bssList, bool adhoc, string name)
		{
			foreach (WlanBssEntry bssEntry in bssList)
			{
				var type = GetNetworkType(bssEntry.dot11Bssid, adhoc, name);
				if (type != WlanNetworkType.Other)
					return type;
			}
			return WlanNetworkType.Other;
		}

		private WlanAvailableNetwork network;
		private const string DefaultWRN500Password = "SimMan3G"; // Got from Zalrevel
		private bool isAdHoc;
        private List<WlanBssEntry> bssList;
	}
}
