using System;
using System.Diagnostics;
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

        /// <summary>
        /// A new stand-in folder for this test; the user's data (settings, log) goes below it too.
        /// </summary>
        public static string NewStandinDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "standin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("STANDIN_DIR", dir);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(dir, "data"));
            return dir;
        }

        public static readonly string RepoRoot = FindRepoRoot();

        private static string FindRepoRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "FrontEnd.slnx")))
                dir = Path.GetDirectoryName(dir);
            return dir;
        }

        /// <summary>
        /// Runs a program to its end (at most the timeout) and gives its exit code and output.
        /// </summary>
        public static Tuple<int, string> RunProcess(string file, string arguments, int timeoutMs = 60000)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                Assert.True(p.WaitForExit(timeoutMs), file + " " + arguments + " did not end");
                return Tuple.Create(p.ExitCode, output.Result);
            }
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
