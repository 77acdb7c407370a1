using Zalrevel.Wlan.Internal;

namespace Zalrevel.Wlan
{
    /// <summary>
    /// Creates the WLAN objects; callers see them through their interfaces only.
    /// </summary>
    public static class WlanFactory
    {
        public static IWlanNetworkList CreateWlanNetworkList()
        {
            return new WlanNetworkList();
        }

        public static IWlanReconnection CreateWlanReconnection()
        {
            return new WlanReconnection();
        }
    }
}
