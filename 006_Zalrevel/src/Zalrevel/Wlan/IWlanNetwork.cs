using System.Collections.Generic;
using System.Net.NetworkInformation;
using Zalrevel.Wlan.Internal;

namespace Zalrevel.Wlan
{
    /// <summary>
    /// A wireless network in range, as the selector and the runner see it.
    /// </summary>
    public interface IWlanNetwork
    {
        string Name { get; }
        WlanNetworkType NetworkType { get; }
        string DefaultPassword { get; }
        bool NeedsPassword { get; }
        bool IsHidden { get; }
        bool IsConnected { get; }
        bool HasProfile { get; }
        NetworkInterface NetworkInterface { get; }
        uint GetCurrentFrequencyMHz();
        ICollection<string> GetInfo();
        bool BeginConnect(string password);
        void DeleteProfile();
    }
}
