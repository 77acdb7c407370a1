using System;
using System.IO;
using System.Threading;

namespace NetRpcLib.Wcf.Server.SaveRestore
{
    /// <summary>
    /// The server's restore log: every stored event is appended as one line, "time, source,
    /// operation, XML" separated by tabs, to the file of Settings.RestoreLogFile. Writers take
    /// doLock before and doUnlock after.
    /// </summary>
    public class PlaybackManagerRef
    {
        public enum PlaybackSource
        {
            CONTROLSERVER
        }

        private static readonly PlaybackManagerRef sThis = new PlaybackManagerRef();
        private readonly object mLock = new object();

        public static PlaybackManagerRef sGet()
        {
            return sThis;
        }

        public static string LogFilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NetRpcLib",
                    Properties.Settings.Default.RestoreLogFile);
            }
        }

        public void doLock()
        {
            Monitor.Enter(mLock);
        }

        public void doUnlock()
        {
            Monitor.Exit(mLock);
        }

        public void storeEvent(PlaybackSource aSource, string aOperation, string aXml)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
            File.AppendAllText(LogFilePath, string.Join("\t", DateTime.Now.ToString("o"), aSource, aOperation, aXml) + Environment.NewLine);
        }
    }
}
