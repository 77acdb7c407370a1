namespace Zalrevel.Wlan
{
    /// <summary>
    /// One connection to restore: the interface, the profile it connected by, and the network's
    /// SSID in hex (WlanTools.ToProfile).
    /// </summary>
    public class WlanReconnect
    {
        public string InterfaceName { get; set; }
        public string Profile { get; set; }
        public string SSID { get; set; }
    }
}
