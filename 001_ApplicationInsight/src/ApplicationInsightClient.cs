/*
 * Wraps an Application Insights TelemetryClient in a single shared instance that sends start,
 * duration, event, trace, exception and page telemetry. Initialize sets up the client once, reads
 * a verbosity from a registry entry, records a start event and starts the session stopwatch. Close
 * sends the elapsed session time, flushes and drops the client. While the client is null, because
 * Initialize has not run, a debugger was attached or Close was called, every track call does
 * nothing. Track calls swallow any exception, so telemetry failures never reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Management;
using Microsoft.ApplicationInsights;
using UnifiedTools;

namespace ApplicationInsight
{
	public class ApplicationInsightClient
	{
		/// <summary>
		/// Created on the first read of Instance and reused by every later read.
		/// </summary>
		private static ApplicationInsightClient _instance;
		public static ApplicationInsightClient Instance
		{
			get {
				if (_instance == null)
				{
					_instance = new ApplicationInsightClient();
				}
				return _instance;
			}
		}

		// Telemetry client
		private TelemetryClient _client;
		/// <summary>
		/// Restarted at the end of Initialize and stopped when Close passes it to TrackTimedEvent,
		/// so it measures one session.
		/// </summary>
		Stopwatch _watch = new Stopwatch();
		string _appName = "";
		/// <summary>
		/// Stays None until Initialize parses the registry value; while it is None, every track
		/// method except TrackEventForced returns without sending.
		/// </summary>
		VerbosityEnum _verbosity = VerbosityEnum.None;

		protected ApplicationInsightClient()
        {
		}

		/// <summary>
		/// Sends "Application Duration" before flushing, so that event is included in the flush;
		/// with no client it does nothing.
		/// </summary>
		public void Close()
		{
			if (_client != null)
			{
				// Track end event via timer
				TrackTimedEvent("Application Duration", SeverityLevel.Critical, _watch, new Dictionary<string, string>() { { "App Name", _appName } }, null);

				// Flush and close
				_client.Flush();
				_client.Flush();
				System.Threading.Thread.Sleep(1000);

				_client = null;
			}
		}
		/// <summary>
		/// Throws only when a client already exists; after a debugger-attached return the client is
		/// still null, so a second call does not throw.
		/// </summary>
		public void Initialize(string instrumentationKey, string name, string version, string language,
			string screenResolution = null, Dictionary<string, string> customProperties = null)
		{
			if (_client != null)
			{
				throw new Exception("You can only call ApplicationInsight.Initialize once");
			}

			// The name is stored after the duplicate check and before the debugger exit.
			_appName = name;

			// If running under a debugger - no telemetry
			if (Debugger.IsAttached)
			{
				return;
			}

			// Get the verbosity
			string verbosity = InstallationManager.Instance.GetInstallation(
				InstallationManager.InstallationEnum.OperatingSystem).GetProductRegistryEntry("ApplicationInsight");

			VerbosityEnum verbosityEnum;
			// A missing or unrecognised value gives None, which turns tracking off. For example
			// "Default" gives Default and "abc" gives None; Enum.TryParse also accepts numeric
			// strings such as "2".
			if (!Enum.TryParse<VerbosityEnum>(verbosity, out verbosityEnum))
			{
				verbosityEnum = VerbosityEnum.None;
			}
			_verbosity = verbosityEnum;

			// Create client
			_client = new TelemetryClient();

			// Initialize
			_client.InstrumentationKey = instrumentationKey;

			// Get the UUID of the computer, it is the client ID
			ManagementObjectSearcher managementObjSearcher = new ManagementObjectSearcher("Select UUID From Win32_ComputerSystemProduct");
			ManagementObjectCollection managementObjCollection = managementObjSearcher.Get();

			string result = "";
			foreach (ManagementObject mgtObj in managementObjCollection)
			{
				// Only the first returned UUID is used; if the query returns nothing the user Id
				// stays the empty string.
				result = mgtObj["UUID"].ToString();
				break;
			}
			managementObjCollection.Dispose();
			managementObjSearcher.Dispose();

			_client.Context.User.Id = result;

			// Get session
			_client.Context.Session.Id = Guid.NewGuid().ToString();

			// Get device information
			_client.Context.Device.OperatingSystem = Environment.OSVersion.ToString();

			if (screenResolution != null)
			{
				_client.Context.Device.ScreenResolution = screenResolution;
			}

			CultureInfo ci = CultureInfo.InstalledUICulture;
			_client.Context.Device.Language = ci.Name;

			// Component
			if (version != null)
			{
				_client.Context.Component.Version = version;
			}

			// Event data
			Dictionary<string, string> eventData = new Dictionary<string, string>()
			{
				   { "App Name", _appName },
				   { "Installed Culture", _client.Context.Device.Language },
				   { "Language", language },
				   { "Version", version },
				   { "OS Version", Environment.OSVersion.ToString() },
				   { "OS Architecture", Environment.Is64BitOperatingSystem ? "x64" : "x86" },
				   { "Screen Resolution", screenResolution },
			};

			// Add more event data as needed
			if (customProperties != null)
			{
			    foreach (var property in customProperties)
			    {
			        // A key that repeats a built-in one, such as "App Name", replaces its value.
			        eventData[property.Key] = property.Value;
			    }
			}

			// Track start event
			TrackEvent("Application Start", SeverityLevel.Critical, eventData, null);

			// Init stop watch; a session after Close starts from zero.
			_watch.Restart();
		}
		/// <summary>
		/// Traces use AllowTrackingTrace, which filters more strictly than the event filter.
		/// </summary>
		public void TrackTrace(string message, SeverityLevel lvl = SeverityLevel.Information, Dictionary<string,string> props = null)
		{
			// Finish off
			try
			{
				if (_client != null && _verbosity != VerbosityEnum.None)
				{
					if (!AllowTrackingTrace(lvl))
					{
						return;
					}

					// Now track
					if (props != null)
					{
						// The cast works because this class's SeverityLevel uses the same numbers
						// as the library's, from Verbose 0 to Critical 4.
						_client.TrackTrace(message, (Microsoft.ApplicationInsights.DataContracts.SeverityLevel)lvl, props);
					}
					else
					{
						_client.TrackTrace(message, (Microsoft.ApplicationInsights.DataContracts.SeverityLevel)lvl);
					}
				}
			}
			catch
			{
			}
		}
		public void TrackException(Exception e)
		{
			// Finish off
			try
			{
				// Exceptions skip the severity filter and are sent whenever verbosity is not None
				// and a client exists.
				if (_verbosity == VerbosityEnum.None)
				{
					return;
				}

				if (_client != null && _verbosity != VerbosityEnum.None)
				{
					// Track
					_client.TrackException(e, null, null);
				}
			}
			catch
			{
			}
		}
		/// <summary>
		/// The watch is stopped and not restarted, so its elapsed time stays fixed; Close relies on
		/// this to report the session length.
		/// </summary>
		public void TrackTimedEvent(string name, SeverityLevel lvl, Stopwatch stopWatch, Dictionary<string, string> props, Dictionary<string, double> values)
		{
			if (stopWatch.IsRunning)
			{
				stopWatch.Stop();
			}

			TrackTimedEvent(name, lvl, stopWatch.ElapsedMilliseconds, props, values);
		}
		/// <summary>
		/// time is in milliseconds and is added to values under "Elapsed Time (ms)"; props and
		/// values go to the client as given.
		/// </summary>
		public void TrackTimedEvent(string name, SeverityLevel lvl, long time, Dictionary<string, string> props, Dictionary<string, double> values)
		{
			// Finish off
			try
			{
				if (_verbosity == VerbosityEnum.None)
				{
					return;
				}

				if (_client == null)
				{
					return;
				}

				if (!AllowTracking(lvl))
				{
					return;
				}

				// Add elapsed time
				if (values == null)
				{
					values = new Dictionary<string, double>();
				}
				// This sets the time in the caller's dictionary, replacing one from an earlier event.
				values["Elapsed Time (ms)"] = time;
				_client.TrackEvent(name, props, values);
			}
			catch
			{
			}
		}
		public void TrackEvent(string name, SeverityLevel lvl, Dictionary<string, string> props, Dictionary<string, double> values)
		{
			// Finish off
			try
			{
				if (_verbosity == VerbosityEnum.None)
				{
					return;
				}

				if (_client == null)
				{
					return;
				}

				if (!AllowTracking(lvl))
				{
					return;
				}

				_client.TrackEvent(name, props, values);
			}
			catch
			{
			}
		}
	   /// <summary>
	   /// Sends whenever a client exists, ignoring verbosity and severity, so it still sends when
	   /// verbosity is None.
	   /// </summary>
	   public void TrackEventForced(string name, Dictionary<string, string> props, Dictionary<string, double> values)
	   {
		  // Finish off
		  try
		  {
				if (_client == null)
				{
				   return;
				}

				_client.TrackEvent(name, props, values);
		  }
		  catch
		  {
		  }
	   }

		public enum VerbosityEnum
		{
			None,
			MDT,
			Default,
			Verbose
		}

		/// <summary>
		/// Verbose is the lowest value and Critical the highest; the numbers must stay as they are
		/// for the cast in TrackTrace.
		/// </summary>
		public enum SeverityLevel
		{ 
			Critical = 4, 
			Error = 3, 
			Information = 1, 
			Verbose = 0, 
			Warning = 2
		}

		public void TrackPage(string name)
		{
			// Finish off
			try
			{
				if (_verbosity == VerbosityEnum.None)
				{
					return;
				}

				if (_client == null)
				{
					return;
				}

				if (!AllowTracking(SeverityLevel.Information))
				{
					return;
				}

				_client.TrackPageView(name);
			}
			catch
			{
			}
		}
		/// <summary>
		/// Under MDT and Verbose every level passes; under Default only Verbose is dropped. For
		/// example, Default with Information returns true.
		/// </summary>
		private bool AllowTracking(SeverityLevel lvl)
		{
			if (_verbosity == VerbosityEnum.None)
			{
				return false;
			}

			if (_verbosity == VerbosityEnum.MDT)
			{
				return true;
			}

			if (_verbosity == VerbosityEnum.Default)
			{
				if (lvl == SeverityLevel.Verbose)
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Under Default both Verbose and Information are dropped, so a TrackTrace call with its
		/// default Information level sends nothing; only Warning, Error and Critical traces pass.
		/// </summary>
		private bool AllowTrackingTrace(SeverityLevel lvl)
		{
			if (_verbosity == VerbosityEnum.None)
			{
				return false;
			}

			if (_verbosity == VerbosityEnum.MDT)
			{
				return true;
			}

			if (_verbosity == VerbosityEnum.Default)
			{
				if (lvl == SeverityLevel.Verbose || lvl == SeverityLevel.Information)
				{
					return false;
				}
			}

			return true;
		}
		/// <summary>
		/// Unlike Close, this keeps the client, so tracking continues afterwards.
		/// </summary>
		public void Flush()
		{
			if (_client != null)
			{
				_client.Flush();
			}
		}
    }
}
