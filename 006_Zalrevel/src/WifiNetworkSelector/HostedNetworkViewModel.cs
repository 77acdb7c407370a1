/*
 * Drives a wizard step that shows and controls a Connectify hosted Wi-Fi network, and checks
 * whether the Wi-Fi driver supports hosted networks at all. Start loads saved options, probes the
 * adapter with PowerShell, and starts a timer whose handler polls the service, sets StatusText,
 * CanStart and CanStop, and on its first direct call fills in the name and password. The start and
 * stop commands pause polling, call NetworkRunner, and resume five seconds later. The static
 * CheckIfPatchIsNeeded combines netsh output with the WLAN API and can offer to run an elevated
 * driver replacement script.
 */
using System;
using System.Windows.Input;
using Zalrevel.Startup;
using System.ServiceProcess;
using System.Net;
using ConnectifyHotspotAPI;
using System.Net.NetworkInformation;
using System.Timers;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using VirtualRouter.Wlan;
using System.Windows.Threading;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;

namespace WifiNetworkSelector
{
    public class HostedNetworkViewModel : WizardStep
    {
        /// <summary>
        /// Used only around the driver script launch, where redirection is turned off and then
        /// restored in a finally block.
        /// </summary>
        [DllImport("Kernel32.Dll",
        EntryPoint = "Wow64EnableWow64FsRedirection")]
        public static extern bool
        EnableWow64FSRedirection(bool enable);

        private System.Timers.Timer _updateTimer;

        /// <summary>
        /// Shared by all instances and created lazily in GetWlanManager, then reused on later
        /// calls.
        /// </summary>
        private static ConnectifyHotspotAPI.ConnectifyHotspot _manager = null;
        private static VirtualRouter.Wlan.WlanManager _winAPI = null;
        private bool _showShareInternet = false;

        /// <summary>
        /// Held while the driver replacement script runs; the flag is set inside the lock and reset
        /// in finally even if the launch throws.
        /// </summary>
        public static  object IsPerformingDriverDowngradeLock = new object();
        public static bool IsPerformingDriverDowngrade = false;


        // Use this property to control if we show the option to allow connection sharing when starting the hosted network
        public bool ShowShareInternet
        {
            get  { return _showShareInternet; }
            set { _showShareInternet = value; NotifyPropertyChanged(() => ShowShareInternet); }
        }


        /// <summary>
        /// Resetting the static _patchedChecked here means each new view model lets the next
        /// non-forced CheckIfPatchIsNeeded call run its checks again.
        /// </summary>
        public HostedNetworkViewModel()
        {
            StartCommand = new RelayCommand(OnStartCommand);
            StopCommand = new RelayCommand(OnStopCommand);
            _patchedChecked = false;
        }

        /// <summary>
        /// Returns null unless the Connectify service exists and is Running. A missing service
        /// makes reading Status throw, and the catch turns that into null. The controller is closed
        /// in finally on every path.
        /// </summary>
        public static ConnectifyHotspot GetWlanManager()
        {
            ServiceController controller = null;
            try
            {
                controller = new ServiceController("Connectify");
                if (controller != null)
                {
                    switch (controller.Status)
                    {
                        case ServiceControllerStatus.Running:
                            break;
                        case ServiceControllerStatus.Stopped:
                            return null;
                        case ServiceControllerStatus.Paused:
                            return null;
                        case ServiceControllerStatus.StopPending:
                            return null;
                        case ServiceControllerStatus.StartPending:
                            return null;
                        default:
                            return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if (controller != null)
                {
                    controller.Close();
                }
            }

            // The hotspot object is created once and cached; if its constructor throws, null is
            // returned and the next call tries again.
            if (_manager == null)
            {
                try
                {
                    _manager = new ConnectifyHotspot();
                    return _manager;
                }
                catch
                {
                    return null;
                }
            }
            else
            {
                return _manager;
            }
        }
        

        #region Abstract stuff

        /// <summary>
        /// Stops polling and drops the timer so pending command callbacks skip re-enabling it. If
        /// Start never ran, the null timer throws and the empty catch swallows it.
        /// </summary>
        public override void Stop(StopMethod method)
        {
            try
            {
                _updateTimer.Stop();
                _updateTimer = null;
            }
            catch { }
           
        }

        private Settings _settings = new Settings();

        string _statusText = "";
        string _orgPassword = "";
        string _password = "";
        string _orgNetworkName = "";
        string _networkName = "";
        public override void Start(CancellationToken token)
        {
            // Fields are set directly rather than through the properties, so loading does not
            // trigger OnPersistChanged and write the settings back; the change notifications are
            // raised by hand below.
            _settings = Settings.Load();

            _startOnLogonChecked = _settings.StartHostedNetworkAtLogon;
            _shareInternetChecked = _settings.ShareInternet;
            _Force2GHzChecked = _settings.Force2GHzChecked;
            _ShowForce2GHzChecked = true;

            try
            {
                // The PowerShell command prints True only when the adapter named Wi-Fi matches the
                // description pattern. Any other output, including an error message, hides the 2.4
                // GHz option and saves it as off.
                Process process = new Process();
                process.StartInfo = new ProcessStartInfo()
                {
                    FileName = "powershell",
                    Arguments = string.Format("-command \"(Get-NetAdapter 'Wi-Fi').interfacedescription -like 'Intel*'\""),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                process.Start();
                process.WaitForExit();
                var str = process.StandardOutput.ReadToEnd();
                process.Close();
                if (!str.Contains("True"))
                {
                    _Force2GHzChecked = false;
                    _ShowForce2GHzChecked = false;
                    _settings.Force2GHzChecked = false;
                    _settings.Save();
                }

            }catch(Exception ex)
            {
                Zalrevel.Startup.Log.Error(ex.ToString());
            }

            NotifyPropertyChanged("StartOnLogonChecked");
            NotifyPropertyChanged("ShareInternetChecked");
            NotifyPropertyChanged("Force2GHzChecked");
            NotifyPropertyChanged("ShowForce2GHzChecked");

            IsReadyForNext = false;
            CanGoBack = true;

            // The timer first fires after 3 seconds, so the handler is also called now with a null
            // sender to show status, name and password at once. The handler then shortens the
            // interval to 500 ms.
            _updateTimer = new System.Timers.Timer(3000);
            _updateTimer.Elapsed += _updateTimer_Elapsed;
            _updateTimer.Start();
            _updateTimer_Elapsed(null, null);
        }
        #endregion
        #region Passive stuff

        /// <summary>
        /// Starting needs both a startable status and a valid password, so CanStart is re-raised
        /// from both the status and the password setters.
        /// </summary>
        bool _canStart = false; public bool CanStart { get { return _canStart &&  IsPasswordValid; } set { _canStart = value; NotifyPropertyChanged(() => CanStart); NotifyPropertyChanged(() => CanEditPassword); } }
        bool _canStop = false; public bool CanStop { get { return _canStop; } set { _canStop = value; NotifyPropertyChanged(() => CanStop); } }
        bool _Force2GHzChecked = false; public bool Force2GHzChecked
        {
            get { return _Force2GHzChecked; }
            set
            {
                _Force2GHzChecked = value;
                NotifyPropertyChanged(() => Force2GHzChecked);
                OnPersistChanged();
            }
        }

        /// <summary>
        /// Set only in Start from the adapter probe, which raises its change notification by hand.
        /// </summary>
        bool _ShowForce2GHzChecked = false; public bool ShowForce2GHzChecked { get { return _ShowForce2GHzChecked; } }

        bool _startOnLogonChecked = false; public bool StartOnLogonChecked
        {
            get { return _startOnLogonChecked; }
            set
            {
                _startOnLogonChecked = value;
                NotifyPropertyChanged(() => StartOnLogonChecked);
                OnPersistChanged();
            }
        }

        bool _shareInternetChecked = false; public bool ShareInternetChecked
        { get { return _shareInternetChecked; } set { _shareInternetChecked = value; NotifyPropertyChanged(() => ShareInternetChecked); OnPersistChanged(); } }

        public string StatusText { get { return _statusText; } set { _statusText = value; NotifyPropertyChanged(() => StatusText); } }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                NotifyPropertyChanged(() => Password);
                NotifyPropertyChanged(() => IsPasswordValid);
                NotifyPropertyChanged(() => CanEditPassword);
                NotifyPropertyChanged(() => CanStart);
            }
        }
        /// <summary>
        /// A valid password has at least 8 characters: a 7-character password makes IsPasswordValid
        /// false, so CanStart is false and CanEditPassword is true.
        /// </summary>
        public bool IsPasswordValid { get { return Password.Length >= 8; } }
        public bool CanEditPassword {
            // Editing is allowed while a start is possible, or whenever the password is invalid,
            // so the user can still correct it while the network is running.
            get { return _canStart || !IsPasswordValid; }
        }

        public string NetworkName
        {
            get { return _networkName; }
            set
            {
                _networkName = value;
                NotifyPropertyChanged(() => NetworkName);
            }
        }
        #endregion

        #region Commands
        public ICommand StartCommand { get; set; }
        public ICommand StopCommand { get; set; }
        #endregion
        
        string _statusMessage;
        public string StatusMessage
        {
            get
            {
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
                NotifyPropertyChanged(() => StatusMessage);
            }
        }
        

        private void _updateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Copies the UI thread's culture so that resource strings read on this timer
                // thread match the UI language.
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Windows.Application.Current.Dispatcher.Thread.CurrentUICulture;
                // Disabling the timer while the handler runs keeps ticks from overlapping; it is
                // enabled again on both normal exits below.
                _updateTimer.Enabled = false;
                _updateTimer.Interval = 500;

                // Show status; until the Connectify service runs, there is none, and nothing can
                // start or stop.
                var manager = GetWlanManager();
                if (manager == null)
                {
                    StatusText = Properties.Resources.HostedNetworkStatus_Unavailable;
                    CanStart = false;
                    CanStop = false;
                    _updateTimer.Enabled = true;
                    return;
                }
                // The switch has no default, so a status not listed leaves StatusText, CanStart
                // and CanStop as they were. Failed shows the starting text and FWUpdating the
                // stopping text.
                var connectStatus = manager.status();
                string warning = "";
                switch (connectStatus)
                {
                    case ConnectifyStatus.ConnectifyStatus_Idle:
                        StatusText = Properties.Resources.HostedNetworkStatus_Idle;
                        CanStop = false;
                        CanStart = true;
                        break;
                    case ConnectifyStatus.ConnectifyStatus_Running:

                        StatusText = Properties.Resources.HostedNetworkStatus_Active;

                        CanStop = true;
                        CanStart = false;
                        break;
                    case ConnectifyStatus.ConnectifyStatus_NotInstalled:
                        StatusText = Properties.Resources.HostedNetworkStatus_Idle;
                        CanStart = true;
                        CanStop = false;
                        break;
                    case ConnectifyStatus.ConnectifyStatus_Unavailable:
                        StatusText = Properties.Resources.HostedNetworkStatus_Unavailable;
                        CanStart = false;
                        CanStop = false;
                        // Only Unavailable sets a warning; every other status clears StatusMessage
                        // to an empty string.
                        warning = Properties.Resources.NetworkPatch_ConnectFail_v2;
                        break;
                    case ConnectifyStatus.ConnectifyStatus_Failed:
                        StatusText = Properties.Resources.HostedNetworkStatus_Starting;
                        CanStart = false;
                        CanStop = false;
                        break;
                    case ConnectifyStatus.ConnectifyStatus_ShuttingDown:
                        StatusText = Properties.Resources.HostedNetworkStatus_Stopping;
                        CanStart = false;
                        CanStop = false;
                        break;
                    case ConnectifyStatus.ConnectifyStatus_FWUpdating:
                        StatusText = Properties.Resources.HostedNetworkStatus_Stopping;
                        CanStart = false;
                        CanStop = false;
                        break;

                }
                StatusMessage = warning;

                // Try to find current network name and Password
                if (sender == null)
                {
                    // Try to find
                    var password = manager.settings().Password;
                    var name = manager.settings().Ssid;

                    // Only the direct call from Start has a null sender, since ticks pass the
                    // timer. So the name and password are loaded once, and later user edits are
                    // not overwritten.
                    NetworkName = name;
                    // An empty name, or the service's own default name, is replaced with one built
                    // from this machine's host name.
                    if (String.IsNullOrEmpty(NetworkName) || NetworkName == "Connectify-me")
                    {
                        NetworkName = "Zalrevel-" + Dns.GetHostName();
                    }

                    // A stored password shorter than 8 characters would fail IsPasswordValid, so a
                    // fixed default is used instead.
                    if (password == null || password.Length < 8)
                    {
                        Password = "SimNetwork";
                    }
                    else
                    {
                        Password = password;
                    }

                    // The originals keep the service's raw values, not the substitutes, so
                    // OnStartCommand sees a substituted name or password as changed. For example,
                    // a null stored name against the host-based name gets sent.
                    _orgNetworkName = name;
                    _orgPassword = password;

                }


                _updateTimer.Enabled = true;

            }
            catch(Exception ex)
            {
                try
                {
                    Log.Error(ex.ToString());
                    // On any failure the hosted network is stopped, and errors from stopping it
                    // are only logged.
                    NetworkRunner.StopHost();
                }catch(Exception e2)
                {
                    Log.Error(e2.ToString());
                }catch
                {

                }
            }
        }

        private void OnStartCommand(object o)
        {
            try
            {
                // Both buttons are disabled and polling paused while the start is requested, so no
                // second command can be issued before the status is read again.
                CanStart = false;
                CanStop = false;
                _updateTimer.Enabled = false;
                StatusText = Properties.Resources.Status_Starting;

                // Update network if changed
                NetworkRunner.StartHost((_orgNetworkName != NetworkName ? NetworkName : null), (_orgPassword != Password ? Password : null));
                // StartHost above received only changed values, with null meaning unchanged;
                // editing only the password sends a null name. Updating the originals here keeps a
                // later start from resending them.
                _orgPassword = Password;
                _orgNetworkName = NetworkName;

                // Polling resumes after 5 seconds from a thread-pool thread, giving the service
                // time to change state before the next status read.
                ThreadPool.QueueUserWorkItem((q) =>
                {
                    Thread.Sleep(5000);
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        // None once the step has stopped.
                        var timer = _updateTimer;
                        if (timer != null)
                        {
                            timer.Enabled = true;
                        }
                    });
                });
                
            }
            catch(Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }

        private void OnStopCommand(object o)
        {
            // Mirrors the start command: buttons off and polling paused, then StopHost and Launch
            // with false, then polling resumes 5 seconds later.
            CanStart = false;
            CanStop = false;
            _updateTimer.Enabled = false;
            StatusText = Properties.Resources.Status_Stopping;

            NetworkRunner.StopHost();
            NetworkRunner.Launch(false);

            ThreadPool.QueueUserWorkItem((q) =>
            {
                Thread.Sleep(5000);
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    var timer = _updateTimer;
                    if (timer != null)
                    {
                        timer.Enabled = true;
                    }
                });
            });

        }

        private void OnPersistChanged()
        {
            // Each change to any one of the three checkboxes writes all three options, so the
            // saved settings match the current checkboxes.
            _settings.StartHostedNetworkAtLogon = StartOnLogonChecked;
            _settings.ShareInternet = ShareInternetChecked;
            _settings.Force2GHzChecked = Force2GHzChecked;
            _settings.Save();
        }

        /// <summary>
        /// _checkingForPatch blocks re-entry while a check runs. _patchedChecked records that the
        /// downgrade dialog was offered and makes later calls return early unless force is set.
        /// </summary>
        private static bool _checkingForPatch = false;
        private static bool _patchedChecked = false;
        /// <summary>
        /// Returns false on every path, including the early exit; its work is the checks and the
        /// dialog.
        /// </summary>
        public static bool CheckIfPatchIsNeeded(bool force= false, bool dontCareAboutHotspot = false)
        {
            if (_checkingForPatch || (_patchedChecked && !force))
                return false;


            _checkingForPatch = true;
            Log.Info("Check if patch is needed");
                        bool hasWifi = false;
            // A Wi-Fi adapter counts if any 802.11 interface is in any state other than
            // NotPresent, so an adapter that is Down still counts.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    if (ni.OperationalStatus != OperationalStatus.NotPresent)
                    {
                        
                        hasWifi = true;
                        Log.Info("Found wifi");
                    }
                }
            }

            // Check WLAN support using netsh
            bool netshSupportsHostedNetwork = false;
            try
            {
                Process process = new Process();
                process.StartInfo = new ProcessStartInfo()
                {
                    FileName = "netsh",
                    Arguments = string.Format("wlan show drivers"),
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                process.Start();
                var result = "";
                // Keeps the text after the first colon of the last "Hosted network supported"
                // line: "Hosted network supported  : No" gives "No". With no such line the result
                // stays empty, which counts as unsupported.
                while (!process.StandardOutput.EndOfStream)
                {
                    string line = process.StandardOutput.ReadLine();
                    if(line != null)
                    {
                        line = line.Trim();


                        if (line.StartsWith("Hosted network supported"))
                            result = line.Substring(line.IndexOf(":") + 1).Trim();

                    }
                }

                process.Close();
                if (!result.Equals("Yes", StringComparison.OrdinalIgnoreCase))
                {
                    netshSupportsHostedNetwork = false;
                }
                else
                {
                    netshSupportsHostedNetwork = true;
                    Log.Info("Found ad hoc (netsh)");
                }
            }catch(Exception e) {
                Log.Error(e, "Checking hosted network support with netsh");
            }
            // Check if support using Windows API

            bool apiSupportsHostedNetwork = false;
            try
            {
                if (_winAPI == null)
                {
                    _winAPI = new VirtualRouter.Wlan.WlanManager();
                }

                // Any state other than unavailable counts as support. The WLAN manager is created
                // once and kept in the static field.
                apiSupportsHostedNetwork = _winAPI.QueryStatus().HostedNetworkState != VirtualRouter.Wlan.WlanHostedNetworkState.wlan_hosted_network_unavailable;
                if (apiSupportsHostedNetwork)
                    Log.Info("Found ad hoc (query)");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Checking hosted network support with the WLAN API");
            }


            // Compute wifi driver assessment
            if (hasWifi && !apiSupportsHostedNetwork && !netshSupportsHostedNetwork)
            {
                // The dialog is offered only when a Wi-Fi adapter exists and both checks report no
                // support, and a check that threw counts as no support. Marking it checked before
                // showing the dialog stops repeats whatever the user answers.
                _patchedChecked = true;
                // Invoke blocks the caller until the modal dialog closes, because the dialog has
                // to be created and shown on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var dlg = new WifiNetworkSelector.CustomDialog(Properties.Resources.NetworkPatch_Title_v3, Properties.Resources.NetworkPatch_DowngradeText, Properties.Resources.NetworkPatch_Text2, Properties.Resources.NetworkPatch_YesButton, Properties.Resources.NetworkPatch_NoButton, null, 800, 250, System.Drawing.SystemIcons.Information);
                    dlg.ShowDialog();
                    // ButtonResult 0 is the first button, the yes label. Closing the window any
                    // other way leaves DialogResult unset and skips the downgrade.
                    if (dlg.DialogResult == true)
                        if (dlg.ButtonResult == 0)
                        {
                            // Do patch
                            Log.Info("Locking IsPerformingDriverDowngradeLock");
                            
                            lock(IsPerformingDriverDowngradeLock)
                            {
                                IsPerformingDriverDowngrade = true;
                                EnableWow64FSRedirection(false); 
                                Log.Info("Perform downgrade");
                                // The runas verb asks for elevation; if the user declines, Start
                                // throws, and the redirection and downgrade flag are reset all the
                                // same.
                                try
                                {
                                    // The script path is built from this assembly's folder, and
                                    // the runas verb requests elevation. The wait is capped at 45
                                    // seconds, after which the process handle is closed whether or
                                    // not the script has finished.
                                    Process patch = Process.Start(new ProcessStartInfo
                                    {
                                        CreateNoWindow = true,
                                        FileName = "PowerShell",
                                        Arguments = "-ExecutionPolicy ByPass -File \"" + Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DriverPatch", "Replace-WifiDriver.ps1") + "\"",
                                        Verb = "runas"
                                    });
                                    patch.WaitForExit(45000);
                                    patch.Close();
                                }
                                catch (System.ComponentModel.Win32Exception wex)
                                {
                                    Log.Error(wex, "Driver replacement. Did the user cancel the UAC prompt?");
                                }
                                finally
                                {
                                    EnableWow64FSRedirection(true);
                                    IsPerformingDriverDowngrade = false;
                                }

                                Log.Info("Downgrade done");

                                // Check if it worked
                                try
                                {
                                    Process process = new Process();
                                    process.StartInfo = new ProcessStartInfo()
                                    {
                                        FileName = "netsh",
                                        Arguments = string.Format("wlan show drivers"),
                                        UseShellExecute = false,
                                        RedirectStandardOutput = true,
                                        CreateNoWindow = true
                                    };

                                    process.Start();
                                    var result = "";
                                    while (!process.StandardOutput.EndOfStream)
                                    {
                                        string line = process.StandardOutput.ReadLine();
                                        if (line != null)
                                        {
                                            line = line.Trim();


                                            if (line.StartsWith("Hosted network supported"))
                                                result = line.Substring(line.IndexOf(":") + 1).Trim();

                                        }
                                    }
                                    process.Close();
                                }
                                catch
                                {

                                }
                            }

                            try
                            {
                                // After a downgrade attempt, an open ad hoc warning dialog held by
                                // WlanSelectViewModel is closed; failures there are only logged.
                                if (Zalrevel.Startup.WlanSelectViewModel.AdHocWarningDialog != null)
                                {
                                    Log.Info("Found a warning dialog open - try to close it");
                                    Zalrevel.Startup.WlanSelectViewModel.AdHocWarningDialog.Close();
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Error(e, "Error while closing warning dialog");
                            }
                        }

                });

            }

            // Cleared only after the dialog has been handled, so a call arriving in the meantime
            // returns early.
            _checkingForPatch = false;
            return false;
        }


        public bool IsPatientMonitor { get { return false; } }
    }
}
