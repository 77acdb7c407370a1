// Stand-in for the API of the Connectify hotspot program (a host program). One hotspot for all
// processes: its state is kept in connectify.txt in the stand-in folder ($STANDIN_DIR, else
// <temp>/standins), key=value lines: service (the Windows service: Running or Stopped; no line
// means not installed), status (Running or Idle), ssid, password, mode, sharing, startup, pause,
// firewall and dhcp.
using System;

namespace ConnectifyHotspotAPI
{
    /// <summary>
    /// Active and Inactive are other names of Running and Idle.
    /// </summary>
    public enum ConnectifyStatus
    {
        ConnectifyStatus_NotInstalled,
        ConnectifyStatus_Idle,
        ConnectifyStatus_Running,
        ConnectifyStatus_Unavailable,
        ConnectifyStatus_Failed,
        ConnectifyStatus_ShuttingDown,
        ConnectifyStatus_FWUpdating,
        Active = ConnectifyStatus_Running,
        Inactive = ConnectifyStatus_Idle
    }

    public enum StartupResume
    {
        None,
        Force
    }

    public enum PausePolicy
    {
        Never
    }

    public class HotspotSettings
    {
        public string Ssid;
        public string Password;
    }

    public class ConnectifyHotspot
    {
        private const string StateFile = "connectify.txt";

        private static string Get(string key)
        {
            string value;
            return StandinState.Read(StateFile).TryGetValue(key, out value) ? value : null;
        }

        public ConnectifyStatus status()
        {
            if (Get("service") == null)
                return ConnectifyStatus.ConnectifyStatus_NotInstalled;
            return Get("status") == "Running" ? ConnectifyStatus.ConnectifyStatus_Running : ConnectifyStatus.ConnectifyStatus_Idle;
        }

        public HotspotSettings settings()
        {
            return new HotspotSettings { Ssid = Get("ssid"), Password = Get("password") };
        }

        /// <summary>
        /// Starts the hotspot; a null name or password keeps the one set before.
        /// </summary>
        public void start(string ssid, string password, string mode, string sharing)
        {
            if (ssid != null)
                StandinState.Set(StateFile, "ssid", ssid);
            if (password != null)
                StandinState.Set(StateFile, "password", password);
            StandinState.Set(StateFile, "mode", mode);
            StandinState.Set(StateFile, "sharing", sharing);
            StandinState.Set(StateFile, "status", "Running");
        }

        public void stop()
        {
            StandinState.Set(StateFile, "status", "Idle");
        }

        public void setStartup(StartupResume startup)
        {
            StandinState.Set(StateFile, "startup", startup.ToString());
        }

        public void setPause(PausePolicy pause)
        {
            StandinState.Set(StateFile, "pause", pause.ToString());
        }

        public void setFirewall(bool internetAccess, bool localAccess, bool advanced)
        {
            StandinState.Set(StateFile, "firewall", string.Join(",", internetAccess, localAccess, advanced));
        }

        public void setDhcp(bool enabled, string address)
        {
            StandinState.Set(StateFile, "dhcp", enabled + "," + address);
        }
    }
}
