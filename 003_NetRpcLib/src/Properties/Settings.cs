using System.Configuration;

namespace NetRpcLib.Properties 
{
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        public Settings() 
        {
        }

        /// <summary>
        /// The server's restore log (PlaybackManagerRef); a relative name is taken in the user's
        /// local application data, folder NetRpcLib.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("SaveRestore.log")]
        public string RestoreLogFile
        {
            get { return (string)this["RestoreLogFile"]; }
        }
    }
}
