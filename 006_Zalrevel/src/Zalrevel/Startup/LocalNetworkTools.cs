/*
 * Changes a network adapter's IP configuration by running a helper executable from the install
 * path. The helper gets a command verb, the adapter name and, in static mode, the address and
 * mask. The verb depends on DHCP versus static and on whether Connectify is altered, and the name
 * is escaped to survive command-line quoting. Success means the helper exited with code 0 within
 * 30 seconds.
 */
using System;
using System.Net.NetworkInformation;
using System.Net;
using System.Diagnostics;
using System.Text.RegularExpressions;
using UnifiedTools;
using System.IO;

namespace Zalrevel.Startup
{
    internal static class LocalNetworkTools
    {
        static public bool SetNetworkConfiguration(NetworkInterface networkInterface, bool dhcp, IPAddress address, IPAddress mask, bool alterConnectify)
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            string executable = Path.Combine(InstallationManager.Instance.GetInstallation(InstallationManager.InstallationEnum.SetNetworkConfiguration).InstallPath, "WifiNetworkSelector", "SetAlternateConfiguration.exe");
            if (!File.Exists(executable))
            {
                Log.Info("SetNetworkConfiguration: Error: Unable to find {0}", executable);
                return false;
            }
            
            psi.FileName = executable;
            if (dhcp)
            {
                psi.Arguments = string.Format(alterConnectify ? "SetDHCPStartConnectify \"{0}\"" : "SetDHCP \"{0}\"", EscapeQuotedArgument(networkInterface.Name));
            }
            else
            {
                psi.Arguments = string.Format(alterConnectify ? "SetStaticStopConnectify \"{0}\" {1} {2}" : "SetStatic \"{0}\" {1} {2}", EscapeQuotedArgument(networkInterface.Name), address, mask);
            }

            Log.Info("Executing: {0} {1}", "SetAlternateConfiguration.exe", psi.Arguments);

            try
            {
                Process p = Process.Start(psi);
                // Stays int.MinValue if the helper does not finish within 30 seconds, so a timeout
                // reports failure.
                int nResult = int.MinValue;

                if (p.WaitForExit(30000))
                {
                    nResult = p.ExitCode;
                    p.Close();
                }
                else
                {
                    p.Close();
                }

                Log.Info("Exit code: " + nResult);
                return (nResult == 0);
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                // A Win32Exception from starting the process, such as a declined elevation prompt,
                // is logged and reported as failure.
                Log.Info(e, "SetNetworkConfiguration. Did the user cancel the UAC prompt?");
            }
            return false;
        }

        private static string EscapeQuotedArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Backslashes before a quote are doubled and the quote is escaped, so ab" becomes
            // ab\". Trailing backslashes are then doubled, so x\ becomes x\\ and does not escape
            // the closing quote the caller adds.
            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            return Regex.Replace(escaped, @"(\\+)$", "$1$1");
        }
    }
}
