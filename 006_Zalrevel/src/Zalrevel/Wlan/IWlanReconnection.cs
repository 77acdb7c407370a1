using System;
using System.Collections.Generic;

namespace Zalrevel.Wlan
{
    /// <summary>
    /// Remembers ad-hoc connections and restores them when their network is back in range.
    /// </summary>
    public interface IWlanReconnection : IDisposable
    {
        void StartScanning(List<WlanReconnect> reconnectList);
        void StopScanning();
        List<WlanReconnect> GetReconnectionList();
    }
}
