/*
 * Runs as a command-line tool that drives a hosted Wi-Fi network through the manager returned by
 * HostedNetworkViewModel.GetWlanManager(), and watches the machine's Wi-Fi connection against a
 * selected network saved in Settings. Run handles its arguments left to right, so host SSID and
 * key given earlier on the command line are used by a later /starthost. The /startrunner and
 * /starthost paths poll in long loops, calling CheckForUpdatedWifi, which clears the saved
 * selection once another network is connected. Notify keeps one tray icon in static fields, and
 * Run waits for its balloon to time out before returning. StartHost, StopHost and Launch start
 * ZalrevelNetworkRunner.exe from this assembly's folder with these same arguments.
 */
using Zalrevel.Startup;
using Zalrevel.Wlan;
using Zalrevel.Wlan.Internal;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.ServiceProcess;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using UnifiedTools;
using WifiNetworkSelector.Properties;
using MessageBox = System.Windows.MessageBox;
using MessageBoxOptions = System.Windows.MessageBoxOptions;
using Application = System.Windows.Forms.Application;

namespace WifiNetworkSelector
{
	public static class NetworkRunner
	{
		/// <summary>
		/// All messages passed to Notify pile up here, so each balloon shows every message of this
		/// process, not just the newest.
		/// </summary>
		static string baloonMessage = "";
		/// <summary>
		/// MinValue means no balloon has been shown yet; Notify sets it to the time of the latest
		/// message, and Run waits until baloonTimeout has passed since then.
		/// </summary>
		static DateTime baloonStart = DateTime.MinValue;
		/// <summary>
		/// Milliseconds, used both as the balloon display time and as the length of Run's final
		/// wait.
		/// </summary>
		static int baloonTimeout = 5000;
		static NotifyIcon baloon;

		/// <summary>
		/// Writes to the console and to the startup log; Out below writes only to the console, for
		/// results that callers read.
		/// </summary>
		private static void Log(string txt)
		{
            Console.WriteLine(txt);
			Zalrevel.Startup.Log.Info(txt);
		}
		private static void Out(string txt)
		{
			Console.WriteLine(txt);
		}
		public static void Run(string[] args)
		{
			String ssid = "";
			String pass = "";

			bool wifiFound = false;

			try
			{
				// An 802.11 interface counts as Wi-Fi when it is Up or Down; other states such as
				// NotPresent do not. If enumeration throws, wifiFound stays false and Run returns.
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
					{
						if (ni.OperationalStatus == OperationalStatus.Up || ni.OperationalStatus == OperationalStatus.Down)
						{
							wifiFound = true;
							break;
						}
					}
				}

			}
			catch
            {
			}

			if (wifiFound == false)
			{
				Console.WriteLine("Cannot manage hosted network since wifi is not found");
				return;
			}


			// Starts from the hosted network's current SSID and key, so /starthost without
			// /sethostssid or /sethostkey reuses them. If the manager is missing or throws, both
			// stay empty strings.
			if (HostedNetworkViewModel.GetWlanManager() != null)
			{
				try
				{
					if (HostedNetworkViewModel.GetWlanManager() != null)
					{
						var settings = HostedNetworkViewModel.GetWlanManager().settings();
						ssid = settings.Ssid;
						pass = settings.Password;
					}
				}
				catch { }
			}

			for (int i = 0; i < args.Length; i++)
			{
				// Each argument has its own try, so an exception is logged and the next argument
				// is still processed.
				try
				{

					Settings settings = null;
					string arg = args[i];
					if (arg.StartsWith("/sethostssid="))
					{
						Log("Setting ssid");
						ssid = arg.Substring("/sethostssid=".Length);
						Log("Done");
					}
					else if (arg.StartsWith("/sethostkey="))
					{
						Log("Setting pass");
						pass = arg.Substring("/sethostkey=".Length);
						Log("Done");
					}
					else if (arg.StartsWith("/setnetwork="))
					{
						Log("Setting network");
						// The new selection is saved at once, so a later /connectnetwork or
						// /startrunner in the same call reads it.
						settings = Settings.Load();
						settings.SelectedNetwork = arg.Substring("/setnetwork=".Length);
						settings.Save();
						Log("Done");
					}
					else
					{
						// An argument that matches no case, such as the /nohost that Launch
						// passes, does nothing.
						switch (arg)
						{
							case "/?":
								ShowHelp();
								break;
							case "/startrunner":
								Log("Starting runner");
								settings = Settings.Load();
								// Connects only when both a network is selected and the logon flag
								// is set; the monitoring loop below runs whenever a network is
								// selected.
								if (settings.SelectedNetwork != null && settings.ConnectSelectedNetworkAtLogon)
								{
									ConnectNetwork(settings.SelectedNetwork);
								}
								// Each pass checks the Wi-Fi, then pumps messages for about one
								// second (20 × 50 ms) so tray events run, then reloads settings.
								// The loop ends when the saved selection becomes null, which
								// CheckForUpdatedWifi does after seeing another network connected.
								while (settings.SelectedNetwork != null)
								{
									CheckForUpdatedWifi();
									for (int loops = 0; loops < 20; loops++)
									{
										Application.DoEvents();
										Thread.Sleep(50);
									}
									settings = Settings.Load();
								}
								break;
							case "/connectnetwork":
								settings = Settings.Load();
								if (settings.SelectedNetwork == null)
								{
									Log("No network chosen");
									break;
								}
								ConnectNetwork(settings.SelectedNetwork);
								break;
							case "/starthost":
								settings = Settings.Load();
								RunHost(settings, true, ssid, pass);
								break;
							case "/stophost":
								settings = Settings.Load();
								// Other runner processes, which may be sitting in the RunHost
								// loop, are killed before the hosted network is stopped.
								KillOthers();
								Log("Stopping host");
								if (HostedNetworkViewModel.GetWlanManager() != null)
								{
									HostedNetworkViewModel.GetWlanManager().stop();
								}
								if (settings.Force2GHzChecked)
								{
									// Passing true runs the revert script, undoing what /starthost
									// did with the same setting.
									ForceHostedNetworkChannels(true);
								}
								HostedNetworkViewModel.GetWlanManager()?.setStartup(ConnectifyHotspotAPI.StartupResume.None);
								Log("Done");
								break;
							case "/ishostactive":
								{
									bool result = false;
									if (HostedNetworkViewModel.GetWlanManager() != null)
									{
										result = (HostedNetworkViewModel.GetWlanManager().status() == ConnectifyHotspotAPI.ConnectifyStatus.Active);
									}
									Out(result ? "1" : "0");
									// The exit code matches the printed digit: 1 when active, 0
									// otherwise.
									Environment.Exit(result ? 1 : 0);
									return;
								}
							case "/getactivessid":
								try
								{
									bool result = false;
									if (HostedNetworkViewModel.GetWlanManager() != null)
									{
										result = (HostedNetworkViewModel.GetWlanManager().status() == ConnectifyHotspotAPI.ConnectifyStatus.Active);
									}
									if (result)
									{
										Out(HostedNetworkViewModel.GetWlanManager().settings().Ssid);
									}
									// Unlike /ishostactive, success here is exit code 0; nothing
									// is printed when the host is not active, and any exception
									// gives exit code 1.
									Environment.Exit(result ? 0 : 1);
								}
								catch
								{
									Environment.Exit(1);
								}
								return;
							case "/getactivestatus":
								try
								{
									bool result = false;
									if (HostedNetworkViewModel.GetWlanManager() != null)
									{
										// Any status other than Inactive counts, and its enum name
										// is printed.
										result = (HostedNetworkViewModel.GetWlanManager().status() != ConnectifyHotspotAPI.ConnectifyStatus.Inactive);
									}
									if (result)
									{
										Out(HostedNetworkViewModel.GetWlanManager().status().ToString());
									}
									Environment.Exit(result ? 0 : 1);
								}
								catch
								{
									Environment.Exit(1);
								}
								return;
							case "/getconnectedstatus":
								try
								{
									var list = WlanFactory.CreateWlanNetworkList();
									WlanNetworkStatusFlags flags;
									var result = list.GetAvailableNetworks(out flags);
									bool found = false;
									// Prints tab-separated name/value lines for each connected
									// network; an error on one network is printed and the loop
									// moves on to the next.
									foreach (var network in result)
									{
										try
										{
											if (network.IsConnected)
											{
												found = true;
												Console.WriteLine("Name\t" + network.Name);
												Console.WriteLine("Type\t" + network.NetworkType);
												Console.WriteLine("Freq[MHz]\t" + network.GetCurrentFrequencyMHz());
												Console.WriteLine("Interface\t" + network.NetworkInterface.Name);
												Console.WriteLine("Speed\t" + network.NetworkInterface.Speed);
												Console.WriteLine("Multicast\t" + network.NetworkInterface.SupportsMulticast.ToString());
	
											}
										}
										catch (Exception ex) { Console.WriteLine(ex); }
									}
									if (found == false)
									{
										Console.WriteLine("No connected wifi found");
									}
								}
								catch (Exception ex)
								{
									Console.WriteLine(ex);
								}
								// Returning here ends Run, so later arguments and the balloon wait
								// below are skipped.
								return;
						}
					}
				}
				catch (Exception ex) { Log(ex.ToString()); }
			}
			if (baloonStart != DateTime.MinValue && baloon != null)
			{
				// Pumps messages every 500 ms (5000 / 10) until 5000 ms have passed since the last
				// Notify. Example: a message at 12:00:00 keeps the process alive until about
				// 12:00:05. Disposing then removes the tray icon.
				while ((DateTime.Now - baloonStart).TotalMilliseconds < baloonTimeout)
				{
					Application.DoEvents();
					Thread.Sleep(baloonTimeout / 10);
				}
				baloon.Dispose();
			}
		}
		static void RequireElevation()
		{
			// A non-administrator gets a message box and the process exits with code 1.
			var identity = WindowsIdentity.GetCurrent();
			var principal = new WindowsPrincipal(identity);

			if (principal.IsInRole(WindowsBuiltInRole.Administrator) == false)
			{
				MessageBox.Show("To alter the given settings, you need to run this application elevated");
				Environment.Exit(1);
			}
		}
		static void KillOthers()
		{
			Log("Looking for running named " + Process.GetCurrentProcess().ProcessName);
			// Kills every process with this process's name except the current one; a failed kill
			// is ignored.
			foreach (Process p in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
			{
				if (p.Id != Process.GetCurrentProcess().Id)
				{
					Log(p.ProcessName);
					try
					{
						Log("Found it, so kill it");
						p.Kill();
					}
					catch { }
				}
			}
		}
		/// <summary>
		/// The message box blocks until the user closes it, and only then is the PowerShell script
		/// started. true picks the revert script, false the force script; both must sit beside this
		/// assembly.
		/// </summary>
		static void ForceHostedNetworkChannels(bool revertBack)
		{
			MessageBox.Show(revertBack ? Resources.Force2GHzOffText : Resources.Force2GHzOnText, Resources.Force2GHzTitle);
			var location = Assembly.GetExecutingAssembly().Location;
			var psfile = Path.Combine(Path.GetDirectoryName(location), "force-hosted-network-mode.ps1");
			if(revertBack)
			{
				psfile = Path.Combine(Path.GetDirectoryName(location), "revert-hosted-network-mode.ps1");
			}
			Log("Force hostednetworkchannels, revert ? " + revertBack.ToString());
			Process p = Process.Start(new ProcessStartInfo()
			{
				CreateNoWindow = true,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				FileName = "PowerShell",
				Arguments = "-ExecutionPolicy ByPass -File \"" + psfile + "\""
			});
			// Reads until standard output ends, logging each line, which in practice waits for the
			// script to finish.
			while (p.StandardOutput.EndOfStream == false)
			{
				Log(p.StandardOutput.ReadLine());
			}
		}
		static void RunHost(Settings settings, bool adjustSharing, String ssid, String pass)
		{
			Log("Starting host of " + ssid);
			// Killing other instances first leaves this process as the only one running the host
			// loop.
			KillOthers();
			try
			{
				try
				{
					if (settings.Force2GHzChecked)
					{
						ForceHostedNetworkChannels(false);
					}
					Log("Start the Hosted Network");

					if (HostedNetworkViewModel.GetWlanManager() != null)
					{
						// The manager calls run in this order: pause policy, firewall, startup,
						// DHCP, then start. Sharing internet selects "routed" and "auto";
						// otherwise null and "none".
						HostedNetworkViewModel.GetWlanManager().setPause(ConnectifyHotspotAPI.PausePolicy.Never);
						HostedNetworkViewModel.GetWlanManager().setFirewall(settings.ShareInternet, true, false);
						HostedNetworkViewModel.GetWlanManager().setStartup(settings.StartHostedNetworkAtLogon ? ConnectifyHotspotAPI.StartupResume.Force : ConnectifyHotspotAPI.StartupResume.None);
						HostedNetworkViewModel.GetWlanManager().setDhcp(true, null);
						HostedNetworkViewModel.GetWlanManager().start(ssid, pass, (settings.ShareInternet) ? "routed" : null, (settings.ShareInternet) ? "auto" : "none");
					}
					Log(ssid + " started");
				}
				catch { }

				Log("Now keeping process alive...");

				string lastSSID = "";
				uint lastFreq = 0;
				// The 5 GHz warning is shown at most once per RunHost, because notifyWarning is
				// cleared after the first warning.
				bool notifyWarning = settings.AlertIf5GHzWifiConnected;

				while (true)
				{
					if (notifyWarning && CheckForFrequencyChange(ref lastSSID, ref lastFreq))
					{
						notifyWarning = false;
					}
					CheckForUpdatedWifi();
					// About five seconds per pass (100 × 50 ms), pumping messages so tray events
					// are handled.
					for (int i = 0; i < 100; i++)
					{
						Application.DoEvents();
						Thread.Sleep(50);
					}
				}
			}
			catch { }
		}
		private static bool IsSimLink(IPAddress address)
		{
			if (address.AddressFamily != AddressFamily.InterNetwork)
			{
				return false;
			}
			var b = address.GetAddressBytes();
			return b[0] == 172 && b[1] == 26;
		}
		/// <summary>
		/// Treats 3000 MHz and above as 5 GHz, so 2437 counts as 2.4 GHz and 5180 as 5 GHz. It
		/// warns and returns true when a connected network is at 5 GHz and either the previous
		/// frequency was below 3000 or the SSID differs. lastFreq changes only when a warning is
		/// shown. With nothing connected, lastSSID is reset, so reconnecting to the same 5 GHz
		/// network warns again.
		/// </summary>
		public static bool CheckForFrequencyChange(ref string lastSSID, ref uint lastFreq)
		{
			try
			{
				var list = WlanFactory.CreateWlanNetworkList();
				WlanNetworkStatusFlags flags;
				var result = list.GetAvailableNetworks(out flags);
				bool connectedFound = false;
				foreach (var network in result)
				{
					try
					{
						if (network.IsConnected)
						{
							connectedFound = true;
							var freq = network.GetCurrentFrequencyMHz();
							bool newIs5GHz = freq >= 3000;
							bool oldIs5GHz = lastFreq >= 3000;
							if (newIs5GHz == true)
							{
								if (oldIs5GHz == false || !lastSSID.Equals(network.Name))
								{
									// change from 2 to 5 GHz
									lastFreq = freq;
									lastSSID = network.Name;
									MessageBox.Show(Resources.Detected5GHzWarningText, Resources.Detected5GHzWarningTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk, MessageBoxResult.OK, MessageBoxOptions.None);
									return true;
								}
							}
						}
					}
					catch (Exception ex)
					{
						Log(ex.ToString());
					}
				}

				if (connectedFound == false)
				{
					lastSSID = "";
				}
			}
			catch (Exception ex) { Log(ex.ToString()); }
			return false;
		}
		public static bool StartAndStopConnectify()
		{
			// Always true, so the Connectify branches in ConnectNetwork always run, and true is
			// passed on to SetNetworkConfiguration.
			return true;
		}

		private static uint GetMajorVersion()
		{
			dynamic ver;
			// Uses the DWORD major version if it exists; otherwise it parses a two-part
			// CurrentVersion such as "6.1" into 6. It returns 0 when neither value can be read.
			if (TryGetRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentMajorVersionNumber", out ver))
			{
				return (uint)ver;
			}
			dynamic str;
			if (TryGetRegistryKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentVersion", out str))
			{
				var parts = ((string)str).Split('.');
				if (parts.Length == 2)
				{
					uint val;
					if (uint.TryParse(parts[0], out val))
					{
						return val;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Returns false when the HKLM subkey is missing, the value is missing, or reading throws;
		/// value is null in each of these cases.
		/// </summary>
		static bool TryGetRegistryKey(string path, string key, out object value)
		{
			value = null;
			try
			{
				RegistryKey rk = Registry.LocalMachine.OpenSubKey(path);
				if (rk == null) return false;
				value = rk.GetValue(key);
				return (value != null);
			}
			catch { return false; }
		}

		public static void CheckForUpdatedWifi(bool allowNotification = true)
		{
			try
			{
				Settings settings = Settings.Load();
				if (settings.SelectedNetwork == null)
				{
					return;
				}
				// While any process named WifiNetworkSelector exists, nothing is checked or
				// changed.
				var p = Process.GetProcessesByName("WifiNetworkSelector");
				if (p.Length > 0)
				{
					return;
				}
				string newSSID = settings.SelectedNetwork;
				var list = WlanFactory.CreateWlanNetworkList();
				WlanNetworkStatusFlags flags;
				var result = list.GetAvailableNetworks(out flags);
				foreach (var network in result)
				{
					try
					{
						if (network.IsConnected)
						{
							// The name comparison is case-sensitive here, while ConnectNetwork
							// matches names case-insensitively.
							if (!network.Name.Equals(newSSID))
							{
								// Clearing the saved selection also ends the /startrunner loop on
								// its next reload.
								settings.SelectedNetwork = null; // so that we don't try again
								settings.Save();

								if (settings.SelectedNetworkType == WlanNetworkType.LinkBox)
								{
									foreach (UnicastIPAddressInformation ip in network.NetworkInterface.GetIPProperties().UnicastAddresses)
									{
										// Each 172.26.x.x IPv4 address on the interface causes a 5
										// s wait and a switch to DHCP, so two such addresses mean
										// two attempts and two notifications.
										if (ip.Address.AddressFamily == AddressFamily.InterNetwork && IsSimLink(ip.Address))
										{
											// cleanup in case this host is the remains from simlink
											Thread.Sleep(5000);
											if (LocalNetworkTools.SetNetworkConfiguration(network.NetworkInterface, true, IPAddress.Any, IPAddress.Any, StartAndStopConnectify()))
											{
												if (allowNotification)
												{
													Notify(Resources.Notify_RemovedLinkboxIP);
												}
											}
											else
											{
												if (allowNotification)
												{
													Notify(Resources.Notify_FailedRemovedLinkboxIP, true);
												}
											}
										}
									}
								}
							}
						}
					}
					catch { }
				}
			}
			catch (Exception ex) { Log(ex.ToString()); }
		}
		static void ConnectNetwork(String networkSSID)
		{
			Log("Looking for " + networkSSID);
			var list = WlanFactory.CreateWlanNetworkList();
			WlanNetworkStatusFlags flags;
			var result = list.GetAvailableNetworks(out flags);
			foreach (var network in result)
			{
				// The first available network whose name matches case-insensitively is used; the
				// method returns after handling it.
				if (network.Name.ToLower().Equals(networkSSID.ToLower()))
				{
					bool forceConnect = false;

					try
					{
						Log("Check connectify status");
						ServiceController sc = new ServiceController("Connectify");
						bool isRunning, isStopped;
						try
						{
							// The service is closed in finally even if reading Status throws. If
							// it throws, the outer catch logs the error and forceConnect stays
							// false.
							isRunning = (sc.Status == ServiceControllerStatus.Running);
							isStopped = (sc.Status == ServiceControllerStatus.Stopped);
						}
						finally
						{
							sc.Close();
						}
						var settings = Settings.Load();

						if (NetworkRunner.StartAndStopConnectify())
						{
							// LinkBox with the service running gets a suggested static address in
							// the LinkBox network. Other network types with the service stopped go
							// back to DHCP. Either case forces a reconnect even when already
							// connected.
							if (settings.SelectedNetworkType == WlanNetworkType.LinkBox && isRunning)
							{
								Log("Must try to stop connectify");
								// stop connectify, it will disturb
								// set manual address, we are going to be linked locallly
								var address = NetDataLib.NetworkTools.SuggestAddress(NetDataLib.NetworkTools.LinkBoxIPv4Network, NetDataLib.NetworkTools.LinkBoxIPv4Mask);
								Log("Suggested address: " + address.ToString());

								LocalNetworkTools.SetNetworkConfiguration(network.NetworkInterface, false, address, NetDataLib.NetworkTools.LinkBoxIPv4Mask, NetworkRunner.StartAndStopConnectify());

								forceConnect = true;
							}


							if (settings.SelectedNetworkType != WlanNetworkType.LinkBox && isStopped)
							{
								Log("Must try to start connectify");

								LocalNetworkTools.SetNetworkConfiguration(network.NetworkInterface, true, IPAddress.Any, IPAddress.Any, NetworkRunner.StartAndStopConnectify());

								forceConnect = true;
							}
						}
					}
					catch (Exception ex) { Log("Exception: " + ex.ToString()); }

					if (network.IsConnected == true && forceConnect == false)
					{
						Log("Already connected");
						return;
					}
					Log("Connecting to " + networkSSID);
					var connect = new WlanConnectViewModel(new WlanSelectItem(list, network, null), "", true);
					var doneEvent = new ManualResetEvent(false);
					// The first step event decides the outcome: the connection counts as OK if the
					// saved selection is still non-null. The WaitOne(0) check and the lock make
					// later or concurrent calls do nothing once doneEvent is set.
					connect.NextEvent += new Action<WizardStep>((step) =>
					{
						if (doneEvent.WaitOne(0, false)) return; // we are already done
						// this is not done in the UI thread, so if we just kill the app we might have a deadlock here
						lock (doneEvent) // this shield that all other operations containing Set must be done prior deadlock attempt
						{
							if (Settings.Load().SelectedNetwork != null)
							{
								Log("Connection OK");
								Notify(String.Format(Resources.Notify_ChangedWifiOKFormat, network.Name), false);
							}
							else
							{
								Log("Connection failed");
								Notify(String.Format(Resources.Notify_ChangedWifiFailFormat, network.Name), true);
							}
							doneEvent.Set();
						}
					});
					connect.Start(default(CancellationToken));
					// Returns after at most 5 s whether or not the handler has run.
					doneEvent.WaitOne(5000, false); // don't just exit the process instantly, let the event handle complete
					return;
				}
			}
			// Reached only when no available network matches the name.
			Notify(String.Format(Resources.Notify_WifiNotFound, networkSSID), true);
            Log("Network not found");
		}
		static void Notify(string msg, bool error = false)
		{
			// The first call creates the tray icon and its menu: a title item, a separator, Open,
			// Exit and another separator. Every call appends the message to the balloon text, adds
			// a timestamped menu entry, shows the balloon again and resets baloonStart.
			if (baloon == null)
			{
				baloon = new NotifyIcon();
				baloon.Visible = true;
				baloon.BalloonTipTitle = Resources.Notify_GenericTitle;
				baloonMessage += Environment.NewLine + msg + Environment.NewLine;
				baloon.BalloonTipText = baloonMessage + Environment.NewLine + Resources.Notify_ClickToOpen;
				baloon.Icon = System.Drawing.Icon.FromHandle(Resources.Image_WifiSelect_OK.GetHicon());
				baloon.BalloonTipClicked += new EventHandler(baloon_Click);
				baloon.ShowBalloonTip(baloonTimeout);

				baloon.ContextMenu = new ContextMenu();
				baloon.ContextMenu.MenuItems.Add("Network Runner");
				baloon.ContextMenu.MenuItems.Add("-");
				MenuItem openItem = new MenuItem("Open Network Selector");
				openItem.Click += new EventHandler(baloon_Click);

				MenuItem exitItem = new MenuItem("Exit");
				// Exit disposes the icon, kills other runner instances, then ends this process
				// with code 0.
				exitItem.Click += new EventHandler((o, e) =>
				{
					baloon.Dispose();
					KillOthers();
					Environment.Exit(0);
				});

				baloon.ContextMenu.MenuItems.Add(openItem);
				baloon.ContextMenu.MenuItems.Add(exitItem);
				baloon.ContextMenu.MenuItems.Add("-");


				baloon.DoubleClick += new EventHandler((o, e) =>
				{
					baloon.ShowBalloonTip(5000);
				});
			}
			else
			{
				baloonMessage += Environment.NewLine + msg + Environment.NewLine;
				baloon.BalloonTipText = baloonMessage + Environment.NewLine + Resources.Notify_ClickToOpen;
				baloon.ShowBalloonTip(baloonTimeout);
			}
			baloon.ContextMenu.MenuItems.Add(DateTime.Now.ToString() + " : " + msg);
			baloonStart = DateTime.Now;

			// Once set, the error icon stays; a later call without error does not switch it back.
			if (error)
			{
				baloon.Icon = System.Drawing.Icon.FromHandle(Resources.Image_WifiSelect_Error.GetHicon());
			}
		}

		private static void baloon_Click(object sender, EventArgs e)
		{
			// Starts WifiNetworkSelector.exe only when the product is installed and the file
			// exists; otherwise the click does nothing.
			InstallationProductInfo wifiSelector = InstallationManager.Instance.GetInstallation(InstallationManager.InstallationEnum.ZalrevelNetworkSelector);
			if (wifiSelector.Installed)
			{
				var executeWifiSelectorAppPath = Path.Combine(wifiSelector.InstallPath, "WifiNetworkSelector", "WifiNetworkSelector.exe");
				if (File.Exists(executeWifiSelectorAppPath))
				{
					Process.Start(executeWifiSelectorAppPath);
				}
			}
		}

		public static void ShowHelp()
		{
			// The help text goes through Log, so it reaches both the console and the startup log.
			Log("WifiNetworkSelector manages locally hosted networks and wifi selection");
			Log("Must be called with start /wait WifiNetworkSelector or the user must press enter to continue");
			Log("Usage:");
			Log("WifiNetworkSelector [command]");
			Log("/sethostssid=SSID\tSets host ssid. Requires elevation.");
			Log("/sethostkey=KEY\tSets host key. Requires elevation.");
			Log("/starthost\tStarts the configured locally hosted wifi network and continously monitors wifi network");
			Log("/stophost\tStops the configured locally hosted wifi network");
			Log("/startrunner\tStarts the host if config is set to autostart and continously monitors wifi network");
			Log("/startrunner /nohost\tAs above, but no hosted network is started.");
			Log("/ishostactive\tReturns '1' if host is active and '0' if not and sets exit code to the same");
			Log("/getactivessid\tReturns ssid of active host or null if not active");
			Log("/getactivestatus\tReturns an xml with status or null if not active");
			
			Log("/setnetwork=NAME\tSets selected wifi network name");
			Log("/connectnetwork\tConnect to selected wifi network");
			Log("/getconnectedstatus\tShows status of the currently connected wifi");
			Log("");
		}

		static bool SetNetworkConfiguration(NetworkInterface networkInterface, bool dhcp, IPAddress address, IPAddress mask)
		{
			// Runs SetAlternateConfiguration.exe with either "SetDHCP name" or "SetStatic name
			// address mask", and returns true only on exit code 0. It returns false when the
			// product is not installed, the exe is missing, or starting it raises Win32Exception.
			// Other exceptions reach the caller.
			InstallationProductInfo wifiSelector = InstallationManager.Instance.GetInstallation(InstallationManager.InstallationEnum.ZalrevelNetworkSelector);
			if (wifiSelector.Installed)
			{
				var executeSetConfigAppPath = Path.Combine(wifiSelector.InstallPath, "WifiNetworkSelector", "SetAlternateConfiguration.exe");
				if (File.Exists(executeSetConfigAppPath) == false)
				{
					return false;
				}

				ProcessStartInfo info = new ProcessStartInfo();
				info.FileName = executeSetConfigAppPath;
				if (dhcp)
				{
					info.Arguments = String.Format("SetDHCP \"{0}\"", EscapeArgument(networkInterface.Name));
				}
				else
				{
					info.Arguments = String.Format("SetStatic \"{0}\" {1} {2}", EscapeArgument(networkInterface.Name), address, mask);
				}
				Log(String.Format("Executing: {0} {1}", executeSetConfigAppPath, info.Arguments));

				try
				{
					Process p = Process.Start(info);
					p.WaitForExit();
					var exitcode = p.ExitCode;
					Log("Exit code: " + exitcode);
					return exitcode == 0;
				}
				catch (System.ComponentModel.Win32Exception wex)
				{
					// Catch: System.ComponentModel.Win32Exception (0x80004005): The operation was canceled by the user	at System.Diagnostics.Process.StartWithCreateProcess(ProcessStartInfo startInfo)
					Log(String.Format("SetNetworkConfiguration. Did the user cancel the UAC prompt? {0}", wex));
				}
				return false;

			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Escapes text for use inside a double-quoted Windows command-line argument; the caller
		/// adds the quotes. Backslashes before a quote are doubled and the quote gets one more
		/// backslash, so a\"b becomes a\\\"b. Trailing backslashes are doubled so they do not
		/// escape the closing quote, so C:\dir\ becomes C:\dir\\.
		/// </summary>
		static string EscapeArgument(string value)
		{
			var sb = new StringBuilder();
			int backslashes = 0;
			foreach (char c in value)
			{
				if (c == '\\')
				{
					backslashes++;
					continue;
				}
				if (c == '"')
				{
					sb.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					sb.Append('\\', backslashes);
				}
				backslashes = 0;
				sb.Append(c);
			}
			sb.Append('\\', backslashes * 2);
			return sb.ToString();
		}

		public static void StartHost(string name, string pass)
		{
			var location = Assembly.GetExecutingAssembly().Location;
			var runner = Path.Combine(Path.GetDirectoryName(location), "ZalrevelNetworkRunner.exe");
			if (File.Exists(runner) == false)
			{
				MessageBox.Show("Couldn't find " + runner);
				return;
			}

			ProcessStartInfo inf = new ProcessStartInfo();
			inf.CreateNoWindow = true;
			inf.FileName = runner;
			inf.Arguments = "";
			// The key and SSID are placed before /starthost, so Run sets them before starting the
			// host. Each is wrapped in quotes with its content escaped.
			if (pass != null)
			{
				inf.Arguments += "\"/sethostkey=" + EscapeArgument(pass) + "\" ";
			}
			if (name != null)
			{
				inf.Arguments += "\"/sethostssid=" + EscapeArgument(name) + "\" ";
			}

			try
			{
				inf.Arguments += "/starthost";
				if (Settings.Load().Force2GHzChecked)
				{
					// Requests elevation when the 2 GHz option is set; a cancelled prompt or any
					// other start failure is swallowed.
					inf.Verb = "runas";
				}
				Process.Start(inf);
			}
			catch
			{
			}
		}
		public static void StopHost()
		{
			var location = Assembly.GetExecutingAssembly().Location;
			var runner = Path.Combine(Path.GetDirectoryName(location), "ZalrevelNetworkRunner.exe");
			if (File.Exists(runner) == false)
			{
				MessageBox.Show("Couldn't find " + runner);
			}
			else
			{
				ProcessStartInfo inf = new ProcessStartInfo(runner);
				inf.Arguments = "/stophost";
				if (Settings.Load().Force2GHzChecked)
				{
					inf.Verb = "runas";
				}
				try
				{
					// The stop ends first, so Launch doesn't take it for a running runner.
					using (Process stop = Process.Start(inf))
					{
						stop.WaitForExit();
					}
				}
				catch
				{
				}
			}

			// Afterwards a monitoring runner without a host is started, unless a runner process
			// still exists.
			Launch(false, false);
		}
		public static void Launch(bool forceNewProcess = false, bool allowHost = false)
		{
			// Unless forceNewProcess is true, nothing is started while any ZalrevelNetworkRunner
			// process exists.
			if (forceNewProcess == false)
			{
				var p = Process.GetProcessesByName("ZalrevelNetworkRunner");
				if (p.Length > 0)
				{
					return;
				}
			}

			var location = Assembly.GetExecutingAssembly().Location;
			var runner = Path.Combine(Path.GetDirectoryName(location), "ZalrevelNetworkRunner.exe");
			if (File.Exists(runner) == false)
			{
				MessageBox.Show("Couldn't find " + runner);
				return;
			}

			ProcessStartInfo inf = new ProcessStartInfo();
			inf.CreateNoWindow = true;
			inf.FileName = runner;
			inf.Arguments = "";
			try
			{
				inf.Arguments += "/startrunner ";
				// With allowHost false, the arguments are "/startrunner /nohost"; otherwise just
				// "/startrunner ".
				if (allowHost == false)
				{
					inf.Arguments += "/nohost";
				}
				Process.Start(inf);
			}
			catch
			{
			}

		}
	}
}
