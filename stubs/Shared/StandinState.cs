// Shared by the stand-ins in stubs/ (compiled into each that needs it): the folder that keeps
// their state ($STANDIN_DIR, else <temp>/standins) and its key=value state files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class StandinState
{
    public static string PathOf(string file)
    {
        string dir = Environment.GetEnvironmentVariable("STANDIN_DIR") ?? Path.Combine(Path.GetTempPath(), "standins");
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, file);
    }

    /// <summary>
    /// The key=value lines of a state file; empty when the file is missing.
    /// </summary>
    public static Dictionary<string, string> Read(string file)
    {
        string path = PathOf(file);
        if (!File.Exists(path))
            return new Dictionary<string, string>();
        return File.ReadAllLines(path).Where(l => l.Contains("="))
            .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1));
    }

    public static void Set(string file, string key, string value)
    {
        Dictionary<string, string> values = Read(file);
        values[key] = value;
        File.WriteAllLines(PathOf(file), values.Select(p => p.Key + "=" + p.Value));
    }
}
