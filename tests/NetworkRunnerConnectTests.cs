/*
 * Drives the runner's /connectnetwork and /startrunner commands, and the restore pair on the
 * internal WlanManager, through RunnerFixture. Each test writes the adapter state with WriteWlan
 * and Network, runs the runner, and reads back what it changed in wlan.xml, adapters.txt,
 * connectify.txt and the saved Settings.
 */
using System;
using System.Reflection;
using WifiNetworkSelector;
using Xunit;
using Zalrevel.Startup;
using Zalrevel.Wlan.Internal;

namespace Tests
{
    public class NetworkRunnerConnectTests : RunnerFixture
    {
        /// <summary>
        /// The first network is independent (ad hoc) on 2412000 kHz, and the second uses WPA PSK
        /// with TKIP on 2437000 kHz.
        /// </summary>
        static readonly string SimLink = Network("SimLink-7", "20-20-CF-00-00-01", 2412000, "BssType=\"Independent\"");
        static readonly string Ward = Network("Ward Net", "EC-F0-0E-11-22-33", 2437000, "Auth=\"WPA_PSK\" Cipher=\"TKIP\"");

        [Fact]
        public void ConnectNetworkConnectsToTheSelection()
        {
            WriteWlan("Ward Net", Ward, SimLink);
            WriteFile("connectify.txt", "service=Running\n");
            // With no saved selection, the connect command refuses.
            Assert.Contains("No network chosen", Run("/connectnetwork").Item2);

            // "simlink-7" selects SimLink-7, so the match ignores case, and the saved selection
            // keeps the network's own spelling and type.
            Run("/setnetwork=simlink-7");
            Assert.Contains("Connection OK", Run("/connectnetwork").Item2);
            Assert.Contains("ConnectedSsid=\"SimLink-7\"", ReadFile("wlan.xml"));
            // The profile the runner wrote is stored entity-escaped inside wlan.xml, so its
            // elements appear as &lt; and &gt;.
            Assert.Contains("&lt;hex&gt;53696D4C696E6B2D37&lt;/hex&gt;", ReadFile("wlan.xml"));
            Assert.Equal("SimLink-7", Settings.Load().SelectedNetwork);
            Assert.Equal(WlanNetworkType.LinkBox, Settings.Load().SelectedNetworkType);
            // The first connect leaves the adapter settings file empty.
            Assert.Equal("", ReadFile("adapters.txt"));

            // A LinkBox network while Connectify runs: static LinkBox address, service stopped.
            Assert.Contains("Connection OK", Run("/connectnetwork").Item2);
            // The pattern expects the interface line with a static address in that range and a
            // 16-bit mask.
            Assert.Matches("^" + Iface + @"=Static 172\.26\.\d+\.\d+ 255\.255\.0\.0", ReadFile("adapters.txt"));
            Assert.Contains("service=Stopped", ReadFile("connectify.txt"));

            // A further connect to the current selection answers "Already connected".
            Assert.Contains("Already connected", Run("/connectnetwork").Item2);
        }

        [Fact]
        public void ConnectNetworkOfAnotherTypeRestoresDhcpWithDefaultPassword()
        {
            WriteWlan("SimLink-7", Ward, SimLink);
            WriteFile("connectify.txt", "service=Stopped\n");
            // A selection of type Other puts the interface back on DHCP and sets the service to
            // Running.
            new Settings { SelectedNetwork = "Ward Net", SelectedNetworkType = WlanNetworkType.Other }.Save();
            Assert.Contains("Connection OK", Run("/connectnetwork").Item2);
            Assert.Equal(Iface + "=DHCP\n", ReadFile("adapters.txt"));
            Assert.Contains("service=Running", ReadFile("connectify.txt"));
            Assert.Contains("ConnectedSsid=\"Ward Net\"", ReadFile("wlan.xml"));
            Assert.Contains("SimMan3G", ReadFile("wlan.xml"));
            // The WPA PSK network gets a WPAPSK authentication element in its profile.
            Assert.Contains("&lt;authentication&gt;WPAPSK&lt;/authentication&gt;", ReadFile("wlan.xml"));
        }

        [Fact]
        public void SelectionOutOfRangeIsNotFound()
        {
            // A null first argument means no interface is connected.
            WriteWlan(null, Ward);
            new Settings { SelectedNetwork = "Nowhere" }.Save();
            // A saved selection that is not in range gives "Network not found" and no connection.
            Assert.Contains("Network not found", Run("/connectnetwork").Item2);
            Assert.DoesNotContain("ConnectedSsid", ReadFile("wlan.xml"));
        }

        [Fact]
        public void StartRunnerConnectsAndEndsWhenAnotherNetworkIsJoined()
        {
            WriteWlan(null, Ward, SimLink);
            new Settings { SelectedNetwork = "SimLink-7", ConnectSelectedNetworkAtLogon = true }.Save();
            // ConnectSelectedNetworkAtLogon makes /startrunner connect and keep running.
            // WaitForExit(2500) returning false shows that it stays while on its selection.
            using (var runner = Start("/startrunner"))
            {
                Assert.True(WaitFor(() => ReadFile("wlan.xml").Contains("ConnectedSsid=\"SimLink-7\"")));
                Assert.False(runner.WaitForExit(2500), "the runner ended while connected to its selection");
                // Joining another network ends the runner and clears the saved selection.
                WriteWlan("Ward Net", Ward, SimLink);
                Assert.True(runner.WaitForExit(15000), "the runner did not end");
            }
            Assert.Null(Settings.Load().SelectedNetwork);
        }

        [Fact]
        public void WirelessConnectionIsRestoredWhenItsNetworkIsBack()
        {
            // WlanManager is reached by reflection, and its static Begin and End methods are
            // called with no arguments.
            Type manager = typeof(Tools).Assembly.GetType("Zalrevel.Startup.WlanManager");
            Action begin = () => manager.GetMethod("BeginRestoreWirelessConnection").Invoke(null, null);
            Action end = () => manager.GetMethod("EndRestoreWirelessConnection").Invoke(null, null);
            string profile = "<Profile Interface=\"" + Iface + "\" Name=\"SimLink-7\" Ssid=\"SimLink-7\" />";
            WriteWlan("SimLink-7", SimLink, profile);
            begin();
            end();

            // With the network out of range, nothing connects within 1.5 seconds. Once it
            // reappears, the pending restore connects to it through the saved profile.
            WriteWlan(null, Ward, profile);
            begin();
            Assert.False(WaitFor(() => ReadFile("wlan.xml").Contains("ConnectedSsid"), 1500));
            WriteWlan(null, Ward, SimLink, profile);
            Assert.True(WaitFor(() => ReadFile("wlan.xml").Contains("ConnectedSsid=\"SimLink-7\"")));
            end();
        }
    }
}
