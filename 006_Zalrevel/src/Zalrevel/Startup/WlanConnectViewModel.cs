/*
 * Runs one connection attempt on a worker thread and then advances the wizard. Start clears the
 * ready flag and starts a pool task that calls Connect, logs the outcome, optionally writes it to
 * Settings, and then calls Next whatever the result. Connect listens to the network list's
 * notifications only for the length of the attempt. It polls the adapter's available networks
 * until this network shows as connected, a completion or failure notification arrives, the timeout
 * passes, or cancellation is requested.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WifiNetworkSelector;
using Zalrevel.Wlan;
using Zalrevel.Wlan.Internal;

namespace Zalrevel.Startup
{
    /// <summary>
    /// Wizard step that connects to one network and moves on (NextEvent) once the attempt has
    /// ended: the adapter reported the connection, the attempt failed, or the time ran out.
    /// </summary>
    class WlanConnectViewModel : WizardStep
    {
        /// <summary>
        /// The limit on polling after BeginConnect has accepted the request. It is checked only
        /// between 250 ms waits, so giving up can happen up to about 250 ms after the 15 s have
        /// passed.
        /// </summary>
        private const int ConnectTimeoutMs = 15000;

        private readonly WlanSelectItem item;
        private readonly string password;
        private readonly bool saveSelection;

        /// <summary>
        /// With saveSelection, the outcome is stored in Settings: the network's name and type when
        /// connected, no selection otherwise.
        /// </summary>
        public WlanConnectViewModel(WlanSelectItem item, string password, bool saveSelection)
        {
            this.item = item;
            this.password = password;
            this.saveSelection = saveSelection;
        }

        public override void Start(CancellationToken cancellationToken)
        {
            IsReadyForNext = false;
            // Start returns at once, and Next is called later from the pool thread.
            Task.Run(() =>
            {
                bool connected = false;
                try
                {
                    // An exception here is logged and counts as not connected, so the selection is
                    // still saved and Next still runs.
                    connected = Connect(cancellationToken);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Connecting to " + item.Name + " failed");
                }
                Log.Info("Connection to {0}: {1}", item.Name, connected ? "connected" : "failed");
                if (saveSelection)
                {
                    Settings settings = Settings.Load();
                    // A failed attempt clears any earlier selection. The network type is written
                    // only on success, so after a failure the old type stays stored.
                    settings.SelectedNetwork = connected ? item.Name : null;
                    if (connected)
                        settings.SelectedNetworkType = item.Network.NetworkType;
                    settings.Save();
                }
                Next();
            });
        }

        private bool Connect(CancellationToken cancellationToken)
        {
            // A null or empty password on a network that needs one falls back to DefaultPassword.
            // Otherwise the given password is passed on as it is, including null or empty for an
            // open network.
            string key = string.IsNullOrEmpty(password) && item.NeedsPassword ? item.DefaultPassword : password;
            var attemptEnded = new ManualResetEvent(false);
            Action<WlanNotificationEnum, object> onNotification = (notification, data) =>
            {
                if (notification == WlanNotificationEnum.Acm_ConnectionComplete || notification == WlanNotificationEnum.Acm_ConnectionAttemptFail)
                    attemptEnded.Set();
            };
            // The handler is subscribed before BeginConnect so that a quick completion or failure
            // notification is not missed.
            item.NetworkList.Notification += onNotification;
            item.NetworkList.EnableNotification(true);
            try
            {
                if (!item.BeginConnect(key))
                    return false;
                DateTime end = DateTime.Now.AddMilliseconds(ConnectTimeoutMs);
                while (!IsAdapterConnected())
                {
                    if (DateTime.Now > end || cancellationToken.IsCancellationRequested)
                        return false;
                    // Both notifications set the same event, so the result is read back from the
                    // adapter's list and not from which notification arrived.
                    if (attemptEnded.WaitOne(250))
                        return IsAdapterConnected();
                }
                return true;
            }
            finally
            {
                // This runs on every return path, including a refused BeginConnect, so no handler
                // stays attached after the attempt.
                item.NetworkList.Notification -= onNotification;
                item.NetworkList.EnableNotification(false);
            }
        }

        private bool IsAdapterConnected()
        {
            WlanNetworkStatusFlags flags;
            // A network counts only if both its name and its connected flag match.
            return item.NetworkList.GetAvailableNetworks(out flags).Any(n => n.Name == item.Name && n.IsConnected);
        }
    }
}
