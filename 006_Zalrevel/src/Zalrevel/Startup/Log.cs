/*
 * Formats each message with the time, process id and level, and appends it to one file in local
 * application data. The file is opened and closed for every line. Any error while writing is
 * swallowed, so a failed write loses only that line.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Zalrevel.Startup
{
    /// <summary>
    /// Appends timestamped lines to one log file shared by the selector and its runners. Logging
    /// never throws.
    /// </summary>
    public static class Log
    {
        public static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "WifiNetworkSelector", "WifiNetworkSelector.log");
            }
        }

        public static void Info(string message)
        {
            Write("INFO", message);
        }

        public static void Info(string format, params object[] args)
        {
            Write("INFO", string.Format(format, args));
        }

        public static void Info(Exception ex, string message)
        {
            // The exception's full text, including its stack trace, follows on its own line.
            Write("INFO", message + Environment.NewLine + ex);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(Exception ex, string message)
        {
            Write("ERROR", message + Environment.NewLine + ex);
        }

        private static void Write(string level, string message)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                // The time is given to the millisecond and the process id appears in brackets, so
                // lines from several processes can be told apart.
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}{4}", DateTime.Now,
                    Process.GetCurrentProcess().Id, level, message, Environment.NewLine);
                // The lock orders writers within one process only; FileShare.ReadWrite lets other
                // processes keep the file open at the same time.
                lock (typeof(Log))
                    using (var stream = new FileStream(FilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    using (var writer = new StreamWriter(stream))
                        writer.Write(line);
            }
            catch (Exception)
            {
            }
        }
    }
}
