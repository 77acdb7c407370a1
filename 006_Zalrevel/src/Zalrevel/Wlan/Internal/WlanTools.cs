using System;
using ElteNo.Startup;
using Zalrevel.Startup; // Log
using System.Net.NetworkInformation;
using System.Text;
using System.Xml;
using System.IO;
using Wlan;

namespace Zalrevel.Wlan.Internal
{
	/// <summary>
	/// Set of utilities related to local wireless networking.
	/// </summary>
	internal static class WlanTools
	{
        internal static string GetCurrentlyConnectedSSID(NetworkInterface nif)
        {       
            try
            {
                // NetworkInterface.Id holds the adapter GUID as text, which is compared with the
                // WLAN interface GUID.
                var nifId = new Guid(nif.Id);
                var client = new WlanClient();
                foreach (WlanClient.WlanInterface iface in client.Interfaces)
                {
                    if (iface.InterfaceGuid.Equals(nifId))
                    {
                        // Only interested in currently connected wifi networks
                        var ssid = iface.CurrentConnection.wlanAssociationAttributes.dot11Ssid;
                        // Decoded as ASCII, unlike ToDisplayName which uses UTF-8, so non-ASCII
                        // SSID bytes come out differently here.
                        return new String(Encoding.ASCII.GetChars(ssid.SSID, 0 , (int)ssid.SSIDLength));
                    }
                }
                return null;
            }
            catch            
            {
                // Any failure, including a disconnected interface or a bad Id, returns null the
                // same as "not found".
                return null;
            }
        }

        internal static WlanAvailability AnalyseException(System.ComponentModel.Win32Exception ex)
        {
            Log.Info(ex, string.Format("Win32Exception ErrorCode={0:x} NativeErrorCode={1:x}", (UInt32)ex.ErrorCode, (UInt32)ex.NativeErrorCode));

            // Only the combination of an unspecified HRESULT with a known native code is mapped;
            // anything else becomes GeneralError.
            if (ex.ErrorCode == unchecked((Int32)0x80004005)) 
            {
                // 0x80004005 == Unspecified Error
                // http://www.microsoft.com/msdownload/platformsdk/sdkupdate/errors_5e74789a-378e-40c3-b02d-63aa16ef83c3.html#C1012296

                // This issue occurs when the WLAN AutoConfig service is not started or has not been installed.
                // http://support.microsoft.com/kb/904321/en-us
                if (ex.NativeErrorCode == 0x00000426)
                {
                    // 0x00000426 = ERROR_SERVICE_NOT_ACTIVE
                    // http://msdn.microsoft.com/en-us/library/windows%252fdesktop/ms681389(v=vs.85).aspx

                    Log.Info("WLAN AutoConfig service has not been started");
                    return WlanAvailability.ServiceNotStarted;
                }
                else if (ex.NativeErrorCode == unchecked((Int32)0x80342002))
                {
                    // 0x80342002 = adapter radio is powered down
                    Log.Info("The wireless local area network interface is powered down and doesn't support the requested operation");
                    return WlanAvailability.PoweredDown;
                }
            }

            return WlanAvailability.GeneralError;
        }

        /// <summary>
        /// Creates wireless network (client) with device.
        /// </summary>
        /// <param name="availability">True if has opened adapter, false if disabled or not functioning.</param>
        /// <returns>WlanClient</returns>
        internal static WlanClient CreateWlanClient(out WlanAvailability availability)
        {
            // Stays GeneralError if the constructor throws something other than Win32Exception,
            // which then propagates with availability unset in the caller.
            availability = WlanAvailability.GeneralError;
            WlanClient client = null;
            try
            {
                client = new WlanClient();
                availability = WlanAvailability.Available;
            }
            catch (System.ComponentModel.Win32Exception ex)
            {
                availability = AnalyseException(ex);
            }

            // May return null; callers must check both the client and the availability.
            return client;
        }

        public static uint GetChannelFromFrequency(uint f) 
        {
            // 2.4 GHz band: for example 2412 MHz gives (2412-2407)/5 = 1 and 2472 gives 13.
            if (f > 2400 && f < 2484) 
            {
                return (f - 2407) / 5;
            } 
            // 4.9 GHz band: for example 4920 MHz gives (4920-4000)/5 = 184.
            if (f >= 4915 && f <= 4980) 
            {
                return (f - 4000) / 5;
            } 
            // 5 GHz band: for example 5180 MHz gives 36 and 5745 gives 149.
            if (f > 5000 && f < 5900) //5000 - 5885
            {
                return (f - 5000) / 5;
            } 
            // Covers the channel 14 frequency, which the first range excludes because of its upper
            // bound of 2484.
            if (f >= 2484 && f <= 2495) // 2484,2495
            {
                return 14;
            }
            // Any frequency outside the known bands gives channel 0.
            return 0;
        }
        
        public static int GetSignalQualityFromDbm(int signalStrengthDbm) 
        {
            // RSSI to 0-100 % signal quality conversion (taken from somewhere over the Internet)
            // -50 dBm is an amazing signal, that's the maximum you can usually get when standing next to your Access Point.
            // -60 dBm is a very good signal
            // -67 dBm is an okay signal, VoIP / Streaming Video should work fine at this level.
            // -70 dBm is below average but you can usually still get work done.
            // -80 dBm is pretty bad, that's the lowest you want to get for just basic connectivity.
            // -100 dBm is unusable.
            var signalQuality = (int)((signalStrengthDbm + 100.0) / (50.0) * 100.0);
            if (signalQuality < 0) 
            {
                signalQuality = 0;
            } 
            else 
            {
                if (signalQuality > 100) 
                {
                    signalQuality = 100;
                }
            }

            return signalQuality;
        }

        /// <summary>
        /// Gets the display name for network to user.
        /// </summary>
        /// <param name="ssid">Name in form of SSID.</param>
        /// <param name="hidden">True if this network is hidden (not broadcasted).</param>
        /// <returns>Displayable name.</returns>
        public static string ToDisplayName(Dot11Ssid ssid, out bool hidden)
        {
            hidden = false;
            // The length is checked before the first byte is read, so the SSID array is never
            // indexed for an empty SSID.
            if (ssid.SSIDLength == 0 || (ssid.SSIDLength > 0 && ssid.SSID[0] == 0))
            {
                hidden = true;
                return Resources.Wlan_HiddenNetwork; // (no name)
            }
            return Encoding.UTF8.GetString(ssid.SSID, 0, (int) ssid.SSIDLength);
        }

        /// <summary>
        /// Gets the profile name blob for network.
        /// This MUST stay fixed regardless of renaming, or new networks appear on list when SetProfile is called. Renaming means changing display name, not profile name.
        /// Unfortunately, we can't be sure Encoding.UTF8.GetString(ssid.SSID) alone.
        /// </summary>
        /// <param name="ssid">The ssid object.</param>
        /// <returns>Display name.</returns>
        public static string ToProfile(Dot11Ssid ssid)
        {
            if (ssid.SSIDLength == 0)
                return null;
            // Two hex digits per byte with no separators, e.g. bytes 0x41 0x42 become "4142"; an
            // empty SSID gives null.
            return BitConverter.ToString(ssid.SSID, 0, (int) ssid.SSIDLength).Replace("-", string.Empty); // this is the actually hash value for profile name
        }

        private static string ToProfile(Dot11AuthAlgorithm auth)
        {
            switch (auth)
            {
                case Dot11AuthAlgorithm.IEEE80211_Open:
                    return "open";
                case Dot11AuthAlgorithm.IEEE80211_SharedKey:
                    return "shared";
                case Dot11AuthAlgorithm.RSNA:
                    return "WPA2";
                case Dot11AuthAlgorithm.RSNA_PSK:
                    return "WPA2PSK";
                case Dot11AuthAlgorithm.WPA:
                    return "WPA";
                case Dot11AuthAlgorithm.WPA_PSK:
                    return "WPAPSK";
                default:
                    throw new ApplicationException(
                        string.Format("Unable to write authentication algorithm to profile: '{0}'", auth.ToString()));
            }
        }

        private static string ToProfile(Dot11CipherAlgorithm cipher)
        {
            switch (cipher)
            {
                case Dot11CipherAlgorithm.None:
                    return "none";
                case Dot11CipherAlgorithm.WEP40:
                case Dot11CipherAlgorithm.WEP104:
                case Dot11CipherAlgorithm.WEP:
                    return "WEP";
                case Dot11CipherAlgorithm.TKIP:
                    return "TKIP";
                case Dot11CipherAlgorithm.CCMP:
                    return "AES";
                default:
                    throw new ApplicationException(
                        string.Format("Unable to write cipher algorithm to profile: '{0}'", cipher.ToString()));
            }
        }

        private static string ToKeyType(Dot11CipherAlgorithm cipher)
        {
			// Every WEP value gives a raw network key.
			if (cipher == Dot11CipherAlgorithm.WEP || cipher == Dot11CipherAlgorithm.WEP40 || cipher == Dot11CipherAlgorithm.WEP104)
				return "networkKey";
			return "passPhrase";
        }

        /// <summary>
        /// Creates WLAN profile as XML. Throws exception on fail.
        /// </summary>
        /// <param name="ssid">SSID object.</param>
        /// <param name="autoConnect">True to let system autoconnect as needed.</param>
        /// <param name="type"></param>
        /// <param name="auth"></param>
        /// <param name="cipher">Cipher algorithm used.</param>
        /// <param name="password">Password for WEP or WPA.</param>
        /// <param name="profileXml">Result XML.</param>
        /// <param name="profileName"></param>
        /// <returns>True is successful.</returns>
        internal static bool CreateProfile(Dot11Ssid ssid, bool? autoConnect, Dot11BssType type, Dot11AuthAlgorithm auth, Dot11CipherAlgorithm cipher, string password, out string profileXml, out string profileName)
        {
            profileXml = null;
            profileName = null;
            // An explicit value from the caller is kept, except for ad-hoc, which is forced to
            // manual further down.
            if (!autoConnect.HasValue)
                autoConnect = type != Dot11BssType.Independent; // adhoc must be manual on profile

            using (var ms = new MemoryStream())
            {
                var settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.Encoding = new UTF8Encoding(false); // Cannot be default! Windows should like this better.
                using (var writer = XmlWriter.Create(ms, settings))
                {
                    writer.WriteStartDocument();
                    writer.WriteStartElement("WLANProfile", "http://www.microsoft.com/networking/WLAN/profile/v1");
                    
                    // The profile name is the SSID read as UTF-8 and is also returned, so
                    // BeginConnect connects by this same name.
                    var name = Encoding.UTF8.GetString(ssid.SSID, 0, (int) ssid.SSIDLength);
                    writer.WriteStartElement("name");
                    writer.WriteCData(name);
                    writer.WriteEndElement();
                    profileName = name;
                
                    var hex = ToProfile(ssid);
                    writer.WriteStartElement("SSIDConfig");
                    writer.WriteStartElement("SSID");
                    // The SSID is written as hex so that SSIDs which are not valid text still
                    // reach Windows byte for byte.
                    writer.WriteElementString("hex", hex);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                        
                    writer.WriteElementString("connectionType", type == Dot11BssType.Independent ? "IBSS" : "ESS");
                    if (type == Dot11BssType.Independent)
                        autoConnect = false; // override
                    writer.WriteElementString("connectionMode", autoConnect == true ? "auto" : "manual");

                    writer.WriteStartElement("MSM");
                    writer.WriteStartElement("security");

                    writer.WriteStartElement("authEncryption");
                    writer.WriteElementString("authentication", ToProfile(auth));
                    writer.WriteElementString("encryption", ToProfile(cipher));
                    writer.WriteElementString("useOneX", "false");
                    writer.WriteEndElement();

                    // Open networks get no key block, so the password is not written for them.
                    if (auth != Dot11AuthAlgorithm.IEEE80211_Open)
                    {
                        writer.WriteStartElement("sharedKey");
                        writer.WriteElementString("keyType", ToKeyType(cipher));
                        // The key is written unprotected, in clear text inside the profile XML.
                        writer.WriteElementString("protected", "false");
                        writer.WriteStartElement("keyMaterial");
                        writer.WriteCData(password);
                        writer.WriteEndElement();
        
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteEndDocument();
                }

                // Decoded with UTF-8 to match the writer's encoding, which was set without a
                // byte-order mark, so the string starts straight at the XML declaration.
                profileXml = Encoding.UTF8.GetString(ms.ToArray());
                
                return true;
            }
        }
	}

    /// <summary>
    /// Values are the native notification codes shifted by 99 for ACM and 199 for MSM, matching
    /// GetNotification.
    /// </summary>
    public enum WlanNotificationEnum
	{
		Acm_BssidDisallowed = 127, // (acm notifications start)
		Acm_ConnectionAttemptFail = 113,
		Acm_ConnectionComplete = 109,
		Acm_ConnectionStart = 108,
		Acm_Disconnected = 115,
		Acm_Disconnecting = 114,
		Acm_FilterListChange = 106,
		Acm_InterfaceArrival = 125,
		Acm_InterfaceRemoval = 126,
		Acm_NetworkAvailable = 107,
		Acm_NetworkNotAvailable = 110,
		Acm_PhyStateChange = 119,
		Acm_PowerSettingChange = 128,
		Acm_ProfileBlocked = 120,
		Acm_ProfileChange = 117,
		Acm_ProfileNameChange = 118,
		Acm_ProfilesExhausted = 116,
		Acm_ProfilesUpdated = 121,
		Acm_ScanComplete = 111,
		Acm_ScanFail = 112,
		Acm_ScreenPowerChange = 129,
		Acm_ScreenUnlockSuggestion = 130,
		Acm_Scanning = 135,
		Acm_SecondaryScanningStarted = 218,
		Acm_SecondaryScanningStopped = 219,
		Acm_SecondaryScanFail = 220,
		Acm_SecondaryOperationModeFail = 221,
		Msm_Associated = 208, // (msm notifications start)
		Msm_Associating = 202,
		Msm_AuthFail = 213,
		Msm_AdhocLinkStateChange = 224,
		Msm_Connected = 206,
		Msm_Disassociating = 204,
		Msm_Disconnected = 205,
		Msm_KeyMgmtFail = 217,
		Msm_KeyMgmtStateChange = 215,
		Msm_Pmkid_Cachelist = 211,
		Msm_PreAuthSuccess = 212,
		Msm_RadiusFail = 216,
		Msm_RoamingStart = 203,
		Msm_RoamingEnd = 207,
		Msm_Roaming_PreAuthstatusChange = 209,
		Msm_Security = 201,
		Msm_StateChange = 210,
		Msm_SignalQualityChange = 214,
	}
}
