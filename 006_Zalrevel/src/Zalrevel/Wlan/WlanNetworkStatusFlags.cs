using System;

namespace Zalrevel.Wlan
{
    /// <summary>
    /// What a scan found: an adapter, any network, a network of ours.
    /// </summary>
    [Flags]
    public enum WlanNetworkStatusFlags
    {
        HasAdapter = 1,
        HasAnyNetwork = 2,
        HasZalrevelNetwork = 4
    }
}
