/*
 * Holds one WlanManager instance shared by all callers.
 */
using VirtualRouter.Wlan;

namespace WifiNetworkSelector
{
    public class WlanHost
    {
        public static WlanManager Manager = new WlanManager();
    }
}
