using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Shared test plumbing: a fresh stand-in folder per test and console capture.
    /// </summary>
    static class TestHelpers
    {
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
