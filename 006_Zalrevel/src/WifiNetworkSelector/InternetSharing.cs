/*
 * Turns Windows Internet Connection Sharing on and off by running an external helper executable
 * and waiting for it to exit. To enable sharing, it finds the adapter that carries internet
 * traffic: it resolves a fixed host name, asks the IP helper API which interface index would route
 * to the first address, and maps that index to a NetworkInterface. The hosted network's adapter ID
 * comes from the shared WlanHost manager's status query.
 */
using System;
using System.Linq;
using System.Net;
using VirtualRouter.Wlan;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.ComponentModel;

namespace WifiNetworkSelector
{
    public class InternetSharing
    {
        /// <summary>
        /// Takes a raw sockaddr buffer and, when it returns 0, writes the index of the interface
        /// that would route to that address.
        /// </summary>
        [DllImport("Iphlpapi", SetLastError = true)]
        internal static extern int GetBestInterfaceEx(byte[] socketAddress, out int pdwBestIfIndex);

        /// <summary>
        /// Runs the helper with only "disable", so no adapter lookup is needed.
        /// </summary>
        public static void DisableSharing()
        {
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "IcsManager.exe";
            startInfo.Arguments = "disable";
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = false;
            startInfo.ErrorDialog = false;

            process.StartInfo = startInfo;
            process.Start();
            // Blocks the caller until the helper finishes, and its exit code is never read.
            process.WaitForExit();
            process.Close();
        }

        public static void EnableSharing(string hostedNetworkName)
        {
            Console.Write("Get internet interface: ");
            string internetInterfaceName = GetInternetInterfaceID();
            Console.WriteLine(internetInterfaceName);
            Console.Write("Get hosted interface: ");
            string hostedInterfaceName = GetHostedInterfaceID();
            Console.WriteLine(hostedInterfaceName);

            // Sharing is attempted only when an internet adapter was found; a null hosted ID is
            // not checked and formats as an empty quoted argument.
            if (internetInterfaceName != null)
            {
                Process process = new Process();
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "IcsManager.exe";
                // Yields, for example, enable "{A}" "{B}" force, with each ID quoted.
                startInfo.Arguments = string.Format("enable \"{0}\" \"{1}\" force", internetInterfaceName, hostedInterfaceName);
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = false;
                startInfo.ErrorDialog = false;

                process.StartInfo = startInfo;
                process.Start();
                process.WaitForExit();
                process.Close();
            }
        }

        public static string GetHostedInterfaceID()
        {
            WinAPI.WLAN_HOSTED_NETWORK_STATUS Status = WlanHost.Manager.QueryStatus();
            // Wraps the device ID in braces and uppercases it.
            return ("{" + Status.IPDeviceID.ToString() + "}").ToUpper();
        }

        public static string GetInternetInterfaceID()
        {
            try
            {
                int ifIndex = 0;
                // Port 0 is used because only the address matters for routing; an empty address
                // list makes FirstOrDefault return null, the IPEndPoint constructor then throws,
                // and the catch returns null.
                int result = GetBestInterfaceEx(CopyArray(new IPEndPoint(Dns.GetHostEntry("www.vendor.example").AddressList.FirstOrDefault(), 0).Serialize()), out ifIndex);
                // Any nonzero result becomes an exception, so the catch reports it as null.
                if (result != 0)
                    throw new Win32Exception();
                // The index may match either the IPv4 or the IPv6 properties of an adapter that has
                // them; First throws when nothing matches, which the catch turns into null.
                return NetworkInterface.GetAllNetworkInterfaces().Where(ni => ni.Supports(NetworkInterfaceComponent.IPv4) && ni.GetIPProperties().GetIPv4Properties().Index == ifIndex || ni.Supports(NetworkInterfaceComponent.IPv6) && ni.GetIPProperties().GetIPv6Properties().Index == ifIndex).First().Id.ToUpper();
            }
            catch
            {
                // DNS, API or matching failures all end here, and EnableSharing checks for this
                // null.
                return null;
            }
        }

        /// <summary>
        /// Does the same lookup as GetInternetInterfaceID but returns the adapter's display Name
        /// instead of its uppercased Id.
        /// </summary>
        public static string GetInternetInterface()
        {
            try
            {
                int ifIndex=0;
                int result = GetBestInterfaceEx(CopyArray(new IPEndPoint(Dns.GetHostEntry("www.vendor.example").AddressList.FirstOrDefault(), 0).Serialize()), out ifIndex);
                if (result != 0)
                    throw new Win32Exception();
                return NetworkInterface.GetAllNetworkInterfaces().Where(ni => ni.Supports(NetworkInterfaceComponent.IPv4) && ni.GetIPProperties().GetIPv4Properties().Index == ifIndex || ni.Supports(NetworkInterfaceComponent.IPv6) && ni.GetIPProperties().GetIPv6Properties().Index == ifIndex).First().Name;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the SocketAddress bytes into a plain array for the byte[] P/Invoke parameter;
        /// Size covers every byte of the address structure.
        /// </summary>
        private static byte[] CopyArray(SocketAddress sa)
        {
            byte[] ret = new byte[sa.Size];
            for (int i = 0; i < ret.Length; i++)
                ret[i] = sa[i];
            return ret;
        }        
    }
}
