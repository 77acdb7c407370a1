// Stand-in for VirtualRouter.Wlan, the Windows hosted network API over the Wi-Fi adapter (a
// device). The hosted network is unavailable without an 802.11 interface, else idle; its device
// id is derived from that interface's name.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace VirtualRouter.Wlan
{
    public enum WlanHostedNetworkState
    {
        wlan_hosted_network_unavailable,
        wlan_hosted_network_idle,
        wlan_hosted_network_active
    }

    public static class WinAPI
    {
        public struct WLAN_HOSTED_NETWORK_STATUS
        {
            public WlanHostedNetworkState HostedNetworkState;
            public Guid IPDeviceID;
        }
    }

    public class WlanManager
    {
        public WinAPI.WLAN_HOSTED_NETWORK_STATUS QueryStatus()
        {
            NetworkInterface wifi = NetworkInterface.GetAllNetworkInterfaces()
                .FirstOrDefault(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211);
            var status = new WinAPI.WLAN_HOSTED_NETWORK_STATUS { HostedNetworkState = WlanHostedNetworkState.wlan_hosted_network_unavailable };
            if (wifi != null)
            {
                status.HostedNetworkState = WlanHostedNetworkState.wlan_hosted_network_idle;
                status.IPDeviceID = new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(wifi.Name)));
            }
            return status;
        }
    }
}
