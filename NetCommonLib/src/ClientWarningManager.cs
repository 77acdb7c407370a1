/*
 * Appends timestamped lines to a per-user text file through a single shared instance.
 * reportException writes the log line first and then forwards the exception to
 * ExceptionHandlingClient.
 */
using System;
using System.IO;

namespace NetCommonLib
{
    /// <summary>
    /// The client's local log (ClientWarnings.log in the user's local application data, folder
    /// NetCommonLib). Reported exceptions are logged and handed on to ExceptionHandlingClient.
    /// Logging never throws.
    /// </summary>
    public class ClientWarningManager
    {
        private static readonly ClientWarningManager sThis = new ClientWarningManager();

        public static ClientWarningManager get()
        {
            return sThis;
        }

        public static string LogFilePath
        {
            get
            {
                // The path is rebuilt on every call, so it follows the current user's local
                // application data folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "NetCommonLib", "ClientWarnings.log");
            }
        }

        public void addDataToLocalLog(string aData)
        {
            Write("DATA", aData);
        }

        public void reportTrace(string aTrace)
        {
            Write("TRACE", aTrace);
        }

        public void reportException(Exception aException)
        {
            Write("EXCEPTION", aException.ToString());
            ExceptionHandlingClient.sGet().ReportException(aException);
        }

        private void Write(string aKind, string aText)
        {
            try
            {
                // The folder is created on each write, so the first write works on a profile where
                // the folder does not exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
                // The lock stops threads of this process from interleaving their appends. Each
                // line holds a timestamp to the millisecond, the kind, the text and a newline.
                lock (this)
                    File.AppendAllText(LogFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}{3}", DateTime.Now, aKind, aText, Environment.NewLine));
            }
            catch (Exception)
            {
            }
        }
    }
}
