using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnifiedTools;

namespace Tests
{
    /// <summary>
    /// Runs ZalrevelNetworkRunner as its users do, from the selector's installation folder, on
    /// stand-in data of its own; with wifi, under stubs/wifi-adapter.sh.
    /// </summary>
    public abstract class RunnerFixture
    {
        protected static readonly string InstallPath = Path.Combine(TestHelpers.RepoRoot, "006_Zalrevel", "bin",
#if DEBUG
            "Debug");
#else
            "Release");
#endif
        protected static readonly string Iface = Directory.GetFileSystemEntries("/sys/class/net").Select(Path.GetFileName)
            .Where(n => n != "lo").OrderBy(n => n != "eth0").First();

        protected readonly string dir = TestHelpers.NewStandinDir();

        protected RunnerFixture()
        {
            TestHelpers.SetInstallationEntry(InstallationManager.InstallationEnum.ZalrevelNetworkSelector, "InstallPath", InstallPath);
            TestHelpers.SetInstallationEntry(InstallationManager.InstallationEnum.SetNetworkConfiguration, "InstallPath", InstallPath);
        }

        private static readonly string Host = Path.Combine(InstallPath, "WifiNetworkSelector", "ZalrevelNetworkRunner");

        private static string File(bool wifi)
        {
            return wifi ? Path.Combine(TestHelpers.RepoRoot, "stubs", "wifi-adapter.sh") : Host;
        }

        private static string Command(bool wifi, string[] args)
        {
            string[] words = wifi ? new[] { Iface, Host, Host + ".exe" } : new[] { Host + ".exe" };
            return string.Join(" ", words.Concat(args).Select(a => "\"" + a + "\""));
        }

        protected static Tuple<int, string> Run(bool wifi, params string[] args)
        {
            return TestHelpers.RunProcess(File(wifi), Command(wifi, args));
        }

        protected static Process Start(params string[] args)
        {
            return Process.Start(new ProcessStartInfo(File(true), Command(true, args)) { UseShellExecute = false });
        }

        protected static Tuple<int, string> Run(params string[] args)
        {
            return Run(true, args);
        }

        protected void WriteFile(string name, string text)
        {
            System.IO.File.WriteAllText(Path.Combine(dir, name), text);
        }

        protected string ReadFile(string name)
        {
            string path = Path.Combine(dir, name);
            return System.IO.File.Exists(path) ? System.IO.File.ReadAllText(path) : "";
        }

        /// <summary>
        /// The adapter's data: the interface connected to `connected` (or nothing), then the
        /// networks in range.
        /// </summary>
        protected void WriteWlan(string connected, params string[] networks)
        {
            string connection = connected == null ? "" : " ConnectedSsid=\"" + connected + "\" ConnectedProfile=\"" + connected + "\"";
            WriteFile("wlan.xml", "<WlanState><Interface Name=\"" + Iface + "\"" + connection + " />" + string.Join("", networks) + "</WlanState>");
        }

        protected static string Network(string ssid, string bssid, uint kHz, string attributes = "")
        {
            return "<Network Ssid=\"" + ssid + "\" " + attributes + "><Bss Bssid=\"" + bssid + "\" Rssi=\"-60\" FrequencyKHz=\"" + kHz + "\" /></Network>";
        }

        protected static bool WaitFor(Func<bool> condition, int timeoutMs = 15000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                System.Threading.Thread.Sleep(200);
            }
            return true;
        }
    }
}
