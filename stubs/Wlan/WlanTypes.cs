// Part of the Wlan stand-in (see WlanClient.cs): the API's types as its callers use them.
using System;

namespace Wlan
{
    public enum Dot11BssType
    {
        Infrastructure = 1,
        Independent = 2,
        Any = 3
    }

    public enum Dot11AuthAlgorithm
    {
        IEEE80211_Open = 1,
        IEEE80211_SharedKey = 2,
        WPA = 3,
        WPA_PSK = 4,
        RSNA = 6,
        RSNA_PSK = 7
    }

    public enum Dot11CipherAlgorithm
    {
        None = 0,
        WEP40 = 1,
        TKIP = 2,
        CCMP = 4,
        WEP104 = 5,
        WEP = 0x101
    }

    [Flags]
    public enum WlanAvailableNetworkFlags
    {
        Connected = 1,
        HasProfile = 2
    }

    [Flags]
    public enum WlanGetAvailableNetworkFlags
    {
        IncludeAllAdhocProfiles = 1
    }

    public enum WlanProfileFlags
    {
        AllUser = 0
    }

    public enum WlanConnectionMode
    {
        Profile
    }

    /// <summary>
    /// Only two of the real interface states; states such as associating or authenticating are
    /// never reported here.
    /// </summary>
    public enum WlanInterfaceState
    {
        Connected = 1,
        Disconnected = 4
    }

    public enum WlanNotificationSource
    {
        ACM = 8,
        MSM = 16
    }

    /// <summary>
    /// The codes this stand-in raises, numbered as its callers read them (WlanNotificationEnum).
    /// </summary>
    public enum WlanNotificationCodeAcm
    {
        NetworkAvailable = 8,
        ConnectionComplete = 10,
        ScanComplete = 12,
        ConnectionAttemptFail = 14,
        Disconnected = 16
    }

    public struct WlanNotificationData
    {
        public WlanNotificationSource notificationSource;
        public int notificationCode;
        public Guid interfaceGuid;

        public object NotificationCode
        {
            // Always read as an ACM code here, whatever the source, whereas the managed API reads
            // MSM codes as MSM codes and gives other sources' codes as plain numbers.
            get { return (WlanNotificationCodeAcm)notificationCode; }
        }
    }

    public struct Dot11Ssid
    {
        public uint SSIDLength;
        public byte[] SSID;
    }

    public struct WlanAvailableNetwork
    {
        public string profileName;
        public Dot11Ssid dot11Ssid;
        public Dot11BssType dot11BssType;
        public bool networkConnectable;
        public Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;
        public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
        public WlanAvailableNetworkFlags flags;
    }

    public struct WlanBssEntry
    {
        public Dot11Ssid dot11Ssid;
        public byte[] dot11Bssid;
        public int rssi;
        public uint chCenterFrequency;
    }

    public struct WlanAssociationAttributes
    {
        public Dot11Ssid dot11Ssid;
        public Dot11BssType dot11BssType;
    }

    public struct WlanConnectionAttributes
    {
        public WlanConnectionMode wlanConnectionMode;
        public string profileName;
        public WlanAssociationAttributes wlanAssociationAttributes;
    }
}
