using System;
using System.IO;
using Zalrevel.Startup;
using Zalrevel.Wlan.Internal;

namespace WifiNetworkSelector
{
    /// <summary>
    /// The selector's settings, in one file that the selector and every runner process share:
    /// Settings.xml in the user's local application data, folder WifiNetworkSelector.
    /// </summary>
    public class Settings
    {
        public string SelectedNetwork { get; set; }
        public WlanNetworkType SelectedNetworkType { get; set; } = WlanNetworkType.Other;
        public bool ConnectSelectedNetworkAtLogon { get; set; }
        public bool StartHostedNetworkAtLogon { get; set; }
        public bool ShareInternet { get; set; }
        public bool Force2GHzChecked { get; set; }
        public bool AlertIf5GHzWifiConnected { get; set; }

        public static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "WifiNetworkSelector", "Settings.xml");
            }
        }

        /// <summary>
        /// The stored settings, or the defaults when none are stored or the file can't be read.
        /// </summary>
        public static Settings Load()
        {
            try
            {
                if (File.Exists(FilePath))
                    return Tools.FromXml<Settings>(File.ReadAllText(FilePath)) ?? new Settings();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to read " + FilePath);
            }
            return new Settings();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, Tools.ToXml(this));
        }
    }
}
