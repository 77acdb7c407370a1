/*
 * Covers the runner's other commands and the Tools helpers: help text with and without wifi,
 * /getconnectedstatus, the hotspot commands working on connectify.txt, recent lists kept in
 * application settings, enum descriptions, and XML round trips. Run(false, ...) starts the runner
 * directly, and every other run goes through the wifi adapter script.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using WifiNetworkSelector;
using Xunit;
using Zalrevel.Startup;
using Zalrevel.Wlan;
using Zalrevel.Wlan.Internal;

namespace Tests
{
    public class NetworkRunnerTests : RunnerFixture
    {
        [Fact]
        public void WithoutWifiAdapterRunnerRefusesAndWithOneShowsHelp()
        {
            // Without the wifi wrapper the runner refuses even /?, and with it the help lists the
            // commands.
            Assert.Contains("Cannot manage hosted network since wifi is not found", Run(false, "/?").Item2);
            string help = Run("/?").Item2;
            Assert.Contains("/connectnetwork", help);
            Assert.DoesNotContain("wifi is not found", help);
        }

        [Fact]
        public void GetConnectedStatusShowsTheConnectedNetwork()
        {
            // Ward Net has two BSS entries, and the status expects the second one's 5180000 kHz,
            // shown as 5180 MHz.
            string ward = "<Network Ssid=\"Ward Net\"><Bss Bssid=\"EC-F0-0E-11-22-33\" Rssi=\"-60\" FrequencyKHz=\"2437000\" />"
                + "<Bss Bssid=\"EC-F0-0E-11-22-34\" Rssi=\"-70\" FrequencyKHz=\"5180000\" /></Network>";
            WriteWlan("Ward Net", ward, Network("My SimLink 2", "10-00-00-00-00-01", 2412000));
            string output = Run("/getconnectedstatus").Item2;
            Assert.Contains("Name\tWard Net", output);
            Assert.Contains("Type\tWRN500", output);
            Assert.Contains("Freq[MHz]\t5180", output);
            Assert.Contains("Interface\t" + Iface, output);
            Assert.Contains("Speed\t", output);
            Assert.Contains("Multicast\t", output);

            // Connecting to the other network changes the reported type.
            WriteWlan("My SimLink 2", ward, Network("My SimLink 2", "10-00-00-00-00-01", 2412000));
            Assert.Contains("Type\tLinkBox", Run("/getconnectedstatus").Item2);

            WriteWlan(null, ward);
            Assert.Contains("No connected wifi found", Run("/getconnectedstatus").Item2);
        }

        [Fact]
        public void HotspotStartsIsReportedAndStops()
        {
            WriteWlan(null);
            WriteFile("connectify.txt", "service=Running\n");
            // Arguments run in order, so the key and SSID are set before /starthost. The process
            // keeps running while the host is up.
            using (var host = Start("/sethostkey=secret123", "/sethostssid=Ward 4", "/starthost"))
            {
                Assert.True(WaitFor(() => ReadFile("connectify.txt").Contains("status=Running")));
                Assert.Contains("ssid=Ward 4", ReadFile("connectify.txt"));
                Assert.Contains("password=secret123", ReadFile("connectify.txt"));
                Assert.Contains("sharing=none", ReadFile("connectify.txt"));
                // Run returns the exit code and the output. /ishostactive exits 1 and prints 1
                // while the host is active, and /getactivessid exits 0 with the SSID.
                Assert.Equal(System.Tuple.Create(1, "1\n"), Run("/ishostactive"));
                Assert.Equal(System.Tuple.Create(0, "Ward 4\n"), Run("/getactivessid"));
                Assert.Equal(0, Run("/getactivestatus").Item1);

                Run("/stophost");
                // /stophost from a second run ends the first, monitoring process.
                Assert.True(host.WaitForExit(10000), "the monitoring runner was not ended");
            }
            Assert.Contains("status=Idle", ReadFile("connectify.txt"));
            Assert.Contains("startup=None", ReadFile("connectify.txt"));
            Assert.Equal(System.Tuple.Create(0, "0\n"), Run("/ishostactive"));
            Assert.Equal(1, Run("/getactivessid").Item1);

            // With the service stopped, a status of Running does not count as active, and
            // /stophost still completes.
            WriteFile("connectify.txt", "service=Stopped\nstatus=Running\nssid=Ward 4\n");
            Assert.Equal(System.Tuple.Create(0, "0\n"), Run("/ishostactive"));
            Assert.Equal(1, Run("/getactivestatus").Item1);
            Assert.EndsWith("Stopping host\nDone\n", Run("/stophost").Item2);
        }

        [Fact]
        public void RecentListsKeepTenNewestFirstInSettings()
        {
            // Twelve saves and a repeat of sim5 leave ten entries. sim0 and sim1 drop as oldest
            // and sim5 moves to the front. A lower value means a newer entry.
            for (int i = 0; i < 12; i++)
                Tools.SaveRecent(Tools.RecentType.SelectedSimulators, "sim" + i);
            Tools.SaveRecent(Tools.RecentType.SelectedSimulators, "sim5");
            var settings = (ApplicationSettingsBase)typeof(Tools).Assembly.GetType("ElteNo.Properties.ElteNoSettings")
                .GetProperty("Default").GetValue(null);
            // Reload rereads the stored settings, so the check proves the list was saved and not
            // only held in memory.
            settings.Reload();
            Dictionary<string, int> recent = Tools.GetRecent(Tools.RecentType.SelectedSimulators);
            Assert.Equal(new[] { "sim5", "sim11", "sim10", "sim9", "sim8", "sim7", "sim6", "sim4", "sim3", "sim2" },
                recent.OrderBy(p => p.Value).Select(p => p.Key));
            // Other recent types stay empty.
            Assert.Empty(Tools.GetRecent(Tools.RecentType.SelectedProfiles));
        }

        [Fact]
        public void NetworkTypesAreDescribedByTheirResourceElseTheirName()
        {
            // The test name has a type with a description resource show that text, and one without
            // fall back to its name.
            Assert.Equal("WRN500 router", WlanNetworkType.WRN500.GetDescription());
            Assert.Equal("LinkBox", WlanNetworkType.LinkBox.GetDescription());
        }

        [Fact]
        public void XmlRoundTripKeepsValues()
        {
            // ToXml writes no namespace declarations, and a multi-line value survives the round
            // trip.
            var list = new List<WlanReconnect> { new WlanReconnect { InterfaceName = "wlan0", Profile = "Line 1\nLine 2", SSID = "41" } };
            string xml = Tools.ToXml(list);
            Assert.DoesNotContain("xmlns", xml);
            WlanReconnect back = Tools.FromXml<List<WlanReconnect>>(xml).Single();
            Assert.Equal(new[] { "wlan0", "Line 1\nLine 2", "41" }, new[] { back.InterfaceName, back.Profile, back.SSID });
        }
    }
}
