/*
 * Keeps per-user lists of recently chosen simulators, debriefers and profiles, plus a
 * ReconnectNetworks string, all reached through the single Default instance.
 */
using System.Collections.Specialized;
using System.Configuration;

namespace ElteNo.Properties
{
    /// <summary>
    /// User settings of the startup wizard, kept by the .NET settings system (user.config).
    /// </summary>
    internal sealed class ElteNoSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes of its values are locked across
        /// threads.
        /// </summary>
        private static ElteNoSettings defaultInstance = (ElteNoSettings)Synchronized(new ElteNoSettings());

        public static ElteNoSettings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        public StringCollection RecentSelectedVirtualSimulators
        {
            // The indexer key must match the property name, because settings are looked up by that
            // name. The setter changes only the in-memory value until Save is called on the
            // instance.
            get { return (StringCollection)this["RecentSelectedVirtualSimulators"]; }
            set { this["RecentSelectedVirtualSimulators"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecentSelectedSimulators
        {
            get { return (StringCollection)this["RecentSelectedSimulators"]; }
            set { this["RecentSelectedSimulators"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecentSelectedDebriefers
        {
            get { return (StringCollection)this["RecentSelectedDebriefers"]; }
            set { this["RecentSelectedDebriefers"] = value; }
        }

        [UserScopedSetting]
        public StringCollection RecentSelectedProfiles
        {
            get { return (StringCollection)this["RecentSelectedProfiles"]; }
            set { this["RecentSelectedProfiles"] = value; }
        }

        [UserScopedSetting]
        public string ReconnectNetworks
        {
            // No default value is declared here for any of these settings.
            get { return (string)this["ReconnectNetworks"]; }
            set { this["ReconnectNetworks"] = value; }
        }
    }
}
