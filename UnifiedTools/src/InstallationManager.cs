using Microsoft.Win32;

namespace UnifiedTools
{
    /// <summary>
    /// Finds the maker's installations on this machine. Each installation has one registry key,
    /// HKEY_LOCAL_MACHINE\SOFTWARE\UnifiedTools\{InstallationEnum name}, whose values describe it
    /// ("InstallPath" and any product entry). The registry is read on every call.
    /// </summary>
    public class InstallationManager
    {
        public const string RegistryRoot = @"SOFTWARE\UnifiedTools";

        public enum InstallationEnum
        {
            OperatingSystem,
            ZalrevelNetworkSelector,
            SetNetworkConfiguration
        }

        private static readonly InstallationManager sInstance = new InstallationManager();

        public static InstallationManager Instance
        {
            get { return sInstance; }
        }

        public InstallationProductInfo GetInstallation(InstallationEnum installation)
        {
            return new InstallationProductInfo(RegistryRoot + @"\" + installation);
        }
    }

    /// <summary>
    /// One installation: installed when its registry key exists.
    /// </summary>
    public class InstallationProductInfo
    {
        private readonly string mKeyPath;

        internal InstallationProductInfo(string keyPath)
        {
            mKeyPath = keyPath;
        }

        public bool Installed
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(mKeyPath))
                {
                    return key != null;
                }
            }
        }

        public string InstallPath
        {
            get { return GetProductRegistryEntry("InstallPath"); }
        }

        /// <summary>
        /// The named value of the installation's key as text, or null when the key or value is
        /// missing.
        /// </summary>
        public string GetProductRegistryEntry(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(mKeyPath))
            {
                object value = key == null ? null : key.GetValue(name);
                return value == null ? null : value.ToString();
            }
        }
    }
}
