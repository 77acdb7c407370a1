// Stand-in for the managed Wi-Fi API (Wlan) over the adapter (a device). The adapter's
// interfaces, the networks in range, the stored profiles and each interface's connection are
// read from wlan.xml in the stand-in folder ($STANDIN_DIR, else <temp>/standins; format in
// WlanState.cs) on every call, and profiles and connections are written back there, so a later
// process sees them. Scan, Connect and Disconnect raise their notifications, as the adapter
// does, on another thread to every interface object of this process with the same name.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Wlan
{
    public class WlanClient
    {
        public delegate void WlanNotificationEventHandler(WlanNotificationData notifyData);

        private static readonly List<WeakReference<WlanInterface>> sLiveInterfaces = new List<WeakReference<WlanInterface>>();

        /// <summary>
        /// Fixed once, from wlan.xml, when the client is built, whereas the managed API enumerates
        /// the interfaces again on each read of this property.
        /// </summary>
        public WlanInterface[] Interfaces { get; private set; }

        public WlanClient()
        {
            Interfaces = WlanState.Load().Interfaces.Select(i => new WlanInterface(i.Name)).ToArray();
            lock (sLiveInterfaces)
            {
                sLiveInterfaces.RemoveAll(r => !r.TryGetTarget(out _));
                sLiveInterfaces.AddRange(Interfaces.Select(i => new WeakReference<WlanInterface>(i)));
            }
        }

        private static Dot11Ssid ToSsid(string ssid)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(ssid);
            return new Dot11Ssid { SSID = bytes, SSIDLength = (uint)bytes.Length };
        }

        public class WlanInterface
        {
            public event WlanNotificationEventHandler WlanNotification;

            internal WlanInterface(string name)
            {
                InterfaceName = name;
                // Here the GUID is a hash of the name, so the same name gives the same GUID in
                // every process; the real API takes it from the interface data the system reports.
                InterfaceGuid = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name)));
            }

            public string InterfaceName { get; private set; }

            public Guid InterfaceGuid { get; private set; }

            public NetworkInterface NetworkInterface
            {
                // Matched by name here, whereas the managed API looks for the network interface
                // whose Id equals InterfaceGuid.
                get { return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n => n.Name == InterfaceName); }
            }

            private WlanState.InterfaceState Own(WlanState state)
            {
                return state.Interfaces.First(i => i.Name == InterfaceName);
            }

            private WlanState.NetworkState Connected(WlanState state)
            {
                string ssid = Own(state).ConnectedSsid;
                return state.Networks.FirstOrDefault(n => ssid != null && n.Ssid == ssid);
            }

            public WlanInterfaceState InterfaceState
            {
                get { return Connected(WlanState.Load()) != null ? WlanInterfaceState.Connected : WlanInterfaceState.Disconnected; }
            }

            /// <summary>
            /// The BSS type of the network connected to; Any when not connected.
            /// </summary>
            public Dot11BssType BssType
            {
                get
                {
                    WlanState.NetworkState network = Connected(WlanState.Load());
                    return network == null ? Dot11BssType.Any : network.BssType;
                }
            }

            public WlanConnectionAttributes CurrentConnection
            {
                get
                {
                    WlanState state = WlanState.Load();
                    WlanState.NetworkState network = Connected(state);
                    if (network == null)
                        throw new Win32Exception(0x139F); // ERROR_INVALID_STATE: not connected
                    return new WlanConnectionAttributes
                    {
                        wlanConnectionMode = WlanConnectionMode.Profile,
                        profileName = Own(state).ConnectedProfile,
                        wlanAssociationAttributes = new WlanAssociationAttributes { dot11Ssid = ToSsid(network.Ssid), dot11BssType = network.BssType }
                    };
                }
            }

            public WlanAvailableNetwork[] GetAvailableNetworkList(WlanGetAvailableNetworkFlags flags)
            {
                // The flags are ignored, so IncludeAllAdhocProfiles adds nothing here, unlike the
                // real call.
                WlanState state = WlanState.Load();
                string connected = Own(state).ConnectedSsid;
                return state.Networks.Select(n =>
                {
                    WlanState.ProfileState profile = state.Profiles.FirstOrDefault(p => p.Interface == InterfaceName && p.Ssid == n.Ssid);
                    return new WlanAvailableNetwork
                    {
                        profileName = profile == null ? "" : profile.Name,
                        dot11Ssid = ToSsid(n.Ssid),
                        dot11BssType = n.BssType,
                        networkConnectable = n.Connectable,
                        dot11DefaultAuthAlgorithm = n.Auth,
                        dot11DefaultCipherAlgorithm = n.Cipher,
                        flags = (n.Ssid == connected ? WlanAvailableNetworkFlags.Connected : 0)
                            | (profile != null ? WlanAvailableNetworkFlags.HasProfile : 0)
                    };
                }).ToArray();
            }

            public WlanBssEntry[] GetNetworkBssList()
            {
                return WlanState.Load().Networks.SelectMany(n => n.Bss.Select(b => new WlanBssEntry
                {
                    dot11Ssid = ToSsid(n.Ssid),
                    dot11Bssid = b.Bssid.Split('-', ':').Select(x => Convert.ToByte(x, 16)).ToArray(),
                    rssi = b.Rssi,
                    chCenterFrequency = b.FrequencyKHz
                })).ToArray();
            }

            /// <summary>
            /// Raises ScanComplete, then NetworkAvailable when a connectable network is in range and
            /// the interface is not connected.
            /// </summary>
            public void Scan()
            {
                WlanState state = WlanState.Load();
                Notify(WlanNotificationCodeAcm.ScanComplete);
                if (Connected(state) == null && state.Networks.Any(n => n.Connectable))
                    Notify(WlanNotificationCodeAcm.NetworkAvailable);
            }

            /// <summary>
            /// Stores a profile; its name and SSID are read from the profile XML.
            /// </summary>
            public void SetProfile(WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                // The flags argument is ignored here; only the overwrite check and the profile XML
                // decide what is stored.
                XElement root = XElement.Parse(profileXml);
                string name = root.Elements().First(e => e.Name.LocalName == "name").Value;
                string hex = root.Descendants().First(e => e.Name.LocalName == "hex").Value;
                byte[] ssid = Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
                WlanState state = WlanState.Load();
                if (!overwrite && state.Profiles.Any(p => p.Interface == InterfaceName && p.Name == name))
                    throw new Win32Exception(0xB7); // ERROR_ALREADY_EXISTS
                state.Profiles.RemoveAll(p => p.Interface == InterfaceName && p.Name == name);
                state.Profiles.Add(new WlanState.ProfileState { Interface = InterfaceName, Name = name, Ssid = Encoding.UTF8.GetString(ssid), Xml = profileXml });
                state.Save();
            }

            public void DeleteProfile(string profileName)
            {
                WlanState state = WlanState.Load();
                state.Profiles.RemoveAll(p => p.Interface == InterfaceName && p.Name == profileName);
                state.Save();
            }

            /// <summary>
            /// Connects by a stored profile to its network when that is in range and connectable:
            /// ConnectionComplete, else ConnectionAttemptFail.
            /// </summary>
            public void Connect(WlanConnectionMode mode, Dot11BssType bssType, string profile)
            {
                // The mode and bssType arguments are not used; the stored profile alone picks the
                // network, whereas the real call hands both to the system.
                WlanState state = WlanState.Load();
                WlanState.ProfileState stored = state.Profiles.FirstOrDefault(p => p.Interface == InterfaceName && p.Name == profile);
                if (stored == null)
                    throw new Win32Exception(0x490); // ERROR_NOT_FOUND
                WlanState.NetworkState network = state.Networks.FirstOrDefault(n => n.Ssid == stored.Ssid && n.Connectable);
                if (network == null)
                {
                    Notify(WlanNotificationCodeAcm.ConnectionAttemptFail);
                    return;
                }
                Own(state).ConnectedSsid = network.Ssid;
                Own(state).ConnectedProfile = profile;
                state.Save();
                Notify(WlanNotificationCodeAcm.ConnectionComplete);
            }

            public void Disconnect()
            {
                WlanState state = WlanState.Load();
                Own(state).ConnectedSsid = null;
                Own(state).ConnectedProfile = null;
                state.Save();
                Notify(WlanNotificationCodeAcm.Disconnected);
            }

            private void Notify(WlanNotificationCodeAcm code)
            {
                var data = new WlanNotificationData { notificationSource = WlanNotificationSource.ACM, notificationCode = (int)code, interfaceGuid = InterfaceGuid };
                var targets = new List<WlanInterface>();
                lock (sLiveInterfaces)
                    foreach (WeakReference<WlanInterface> r in sLiveInterfaces)
                        if (r.TryGetTarget(out WlanInterface i) && i.InterfaceName == InterfaceName)
                            targets.Add(i);
                ThreadPool.QueueUserWorkItem(o =>
                {
                    foreach (WlanInterface target in targets)
                        target.WlanNotification?.Invoke(data);
                });
            }
        }
    }
}
