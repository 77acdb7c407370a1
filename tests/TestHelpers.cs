using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Microsoft.Win32;
using UnifiedTools;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Shared test plumbing: a fresh stand-in folder per test and console capture.
    /// </summary>
    static class TestHelpers
    {
        /// <summary>
        /// Mono keeps HKEY_LOCAL_MACHINE where MONO_REGISTRY_PATH points; the tests use their own.
        /// </summary>
        static TestHelpers()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "standin-tests", "registry"));
        }

        public static void SetInstallationEntry(InstallationManager.InstallationEnum installation, string name, string value)
        {
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(InstallationManager.RegistryRoot + @"\" + installation))
            {
                if (value == null) k.DeleteValue(name, false);
                else k.SetValue(name, value);
            }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static string NewStandinDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "standin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("STANDIN_DIR", dir);
            return dir;
        }

        public static string CaptureOut(Action action)
        {
            TextWriter old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try { action(); }
            finally { Console.SetOut(old); }
            return sw.ToString();
        }
    }
}
