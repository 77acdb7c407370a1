// Part of the Wlan stand-in (see WlanClient.cs): the data file wlan.xml in the stand-in folder.
//   <WlanState>
//     <Interface Name="eth0" ConnectedSsid="SimLink-7" ConnectedProfile="SimLink-7" />
//     <Network Ssid="SimLink-7" BssType="Independent" Auth="IEEE80211_Open" Cipher="None" Connectable="true">
//       <Bss Bssid="20-20-CF-00-00-01" Rssi="-55" FrequencyKHz="2437000" />
//     </Network>
//     <Profile Interface="eth0" Name="SimLink-7" Ssid="SimLink-7">(profile XML)</Profile>
//   </WlanState>
// Interfaces are the adapter's (named as this machine's network interfaces), networks are those
// in range, profiles are those stored.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Wlan
{
    public class WlanState
    {
        [XmlElement("Interface")] public List<InterfaceState> Interfaces = new List<InterfaceState>();
        [XmlElement("Network")] public List<NetworkState> Networks = new List<NetworkState>();
        [XmlElement("Profile")] public List<ProfileState> Profiles = new List<ProfileState>();

        public class InterfaceState
        {
            [XmlAttribute] public string Name;
            [XmlAttribute] public string ConnectedSsid;
            [XmlAttribute] public string ConnectedProfile;
        }

        public class NetworkState
        {
            [XmlAttribute] public string Ssid;
            [XmlAttribute] public Dot11BssType BssType = Dot11BssType.Infrastructure;
            [XmlAttribute] public Dot11AuthAlgorithm Auth = Dot11AuthAlgorithm.IEEE80211_Open;
            [XmlAttribute] public Dot11CipherAlgorithm Cipher = Dot11CipherAlgorithm.None;
            [XmlAttribute] public bool Connectable = true;
            [XmlElement("Bss")] public List<BssState> Bss = new List<BssState>();
        }

        public class BssState
        {
            [XmlAttribute] public string Bssid;
            [XmlAttribute] public int Rssi;
            [XmlAttribute] public uint FrequencyKHz;
        }

        public class ProfileState
        {
            [XmlAttribute] public string Interface;
            [XmlAttribute] public string Name;
            [XmlAttribute] public string Ssid;
            [XmlText] public string Xml;
        }

        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(WlanState));

        public static WlanState Load()
        {
            string path = StandinState.PathOf("wlan.xml");
            if (!File.Exists(path))
                return new WlanState();
            using (var reader = File.OpenText(path))
                return (WlanState)Serializer.Deserialize(reader);
        }

        public void Save()
        {
            using (var writer = File.CreateText(StandinState.PathOf("wlan.xml")))
                Serializer.Serialize(writer, this);
        }
    }
}
