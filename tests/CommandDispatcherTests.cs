using System.IO;
using System.Reflection;
using Xunit;

namespace Tests
{
    public class CommandDispatcherTests
    {
        const string Hosted = "Microsoft Hosted Network Virtual Adapter";
        /// <summary>
        /// A field initializer runs before the constructor, so the folder exists before devices.tsv
        /// is written into it.
        /// </summary>
        string dir = TestHelpers.NewStandinDir();

        public CommandDispatcherTests()
        {
            // Two hosted adapters, the first disabled (0) and the "#2" one enabled (1), plus one
            // adapter that is not hosted.
            File.WriteAllLines(Path.Combine(dir, "devices.tsv"), new[] {
                Hosted + "\tHosted A\t11\t0", Hosted + " #2\tHosted B\t12\t1", "Intel Wireless\tWi-Fi\t3\t1" });
        }

        static string Run(params string[] args)
        {
            MethodInfo main = Assembly.Load("CommandDispatcher").EntryPoint;
            // Main takes a single string[], so args is wrapped in an object[] to be passed as that
            // one argument.
            return TestHelpers.CaptureOut(() => main.Invoke(null, new object[] { args }));
        }

        string[] State() { return File.ReadAllLines(Path.Combine(dir, "devices.tsv")); }
        string[] Changes() { return File.ReadAllLines(Path.Combine(dir, "devices.log")); }

        [Fact]
        public void ListDevicesPrintsOnlyHostedAdapters()
        {
            string output = Run("/WiFiListDevices");
            Assert.Contains(Hosted + " #2", output);
            Assert.Contains("Hosted B", output);
            Assert.Contains("12", output);
            Assert.DoesNotContain("Intel", output);
        }

        [Fact]
        public void DeviceOffOnAndToggleChangeExactlyTheNamedDevice()
        {
            // The name is given as separate words and must be rejoined into "... #2". Row 0, whose
            // name is a prefix of it, has to stay untouched.
            Run("/WiFiDeviceOff", "Microsoft", "Hosted", "Network", "Virtual", "Adapter", "#2");
            Assert.Equal(Hosted + " #2\tHosted B\t12\t0", State()[1]);
            Assert.EndsWith("\t0", State()[0]);
            Run("/WiFiDeviceOn", Hosted, "#2");
            Assert.Equal(Hosted + " #2\tHosted B\t12\t1", State()[1]);
            // Toggling the enabled device logs a disable and then an enable, leaving four log
            // lines and the device on (1).
            Run("/WifiDeviceToggle", Hosted + " #2");
            Assert.Equal(new[] { "disabled\t" + Hosted + " #2", "enabled\t" + Hosted + " #2",
                "disabled\t" + Hosted + " #2", "enabled\t" + Hosted + " #2" }, Changes());
            Assert.EndsWith("\t1", State()[1]);
        }

        [Fact]
        public void MagicFunctionRestartsEveryHostedAdapter()
        {
            Run("/AutoConnectifyMagicFunction");
            // Every hosted adapter is disabled before any is enabled. The first adapter, disabled
            // beforehand, ends up enabled, and the Intel row gets no log line.
            Assert.Equal(new[] { "disabled\t" + Hosted, "disabled\t" + Hosted + " #2",
                "enabled\t" + Hosted, "enabled\t" + Hosted + " #2" }, Changes());
            Assert.EndsWith("\t1", State()[0]);
            Assert.EndsWith("\t1", State()[2]);
        }

        [Theory]
        [InlineData()]
        [InlineData("/wifilistdevices")]
        public void BadArgumentsAreRejected(params string[] args)
        {
            // An empty argument list and the all-lowercase switch both get only this message and
            // write no devices.log, even though "/WifiDeviceToggle" above is accepted.
            Assert.Equal("Invalid console arguments...", Run(args).Trim());
            Assert.False(File.Exists(Path.Combine(dir, "devices.log")));
        }
    }
}
