using System;
using System.Collections.Generic;
using Zalrevel.Wlan.Internal;

namespace Zalrevel.Wlan
{
    /// <summary>
    /// The wireless networks in range of this machine's adapters, and their notifications.
    /// </summary>
    public interface IWlanNetworkList
    {
        event Action<WlanNotificationEnum, object> Notification;
        void EnableNotification(bool enable);
        ICollection<IWlanNetwork> GetAvailableNetworks(out WlanNetworkStatusFlags flags);
    }
}
