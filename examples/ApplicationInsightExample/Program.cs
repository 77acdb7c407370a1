/*
 * Example console program that sends each kind of telemetry once through the
 * ApplicationInsightClient singleton. It sets the channel endpoint from the IngestionEndpoint app
 * setting first, then initializes the client, makes the tracking calls, and closes the client
 * last.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Threading;
using ApplicationInsight;
using Microsoft.ApplicationInsights.Extensibility;
using Severity = ApplicationInsight.ApplicationInsightClient.SeverityLevel;

namespace ApplicationInsightExample
{
    /// <summary>
    /// Sends one of each kind of telemetry to the endpoint of the IngestionEndpoint setting. The
    /// first argument, if any, names the custom property.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            TelemetryConfiguration.Active.TelemetryChannel.EndpointAddress = ConfigurationManager.AppSettings["IngestionEndpoint"];
            ApplicationInsightClient client = ApplicationInsightClient.Instance;
            client.Initialize("11111111-2222-3333-4444-555555555555", "Example", "1.0.0", "en-US", "1920x1080",
                new Dictionary<string, string> { { args.Length > 0 ? args[0] : "Site", "Ward 4" } });
            client.TrackEvent("Example Event", Severity.Verbose, new Dictionary<string, string> { { "Step", "1" } }, null);
            // The watch has been running for at least 100 ms by the time it is passed to
            // TrackTimedEvent.
            Stopwatch watch = Stopwatch.StartNew();
            Thread.Sleep(100);
            client.TrackTimedEvent("Example Timed Event", Severity.Information, watch, null, null);
            client.TrackTrace("Example trace");
            client.TrackException(new InvalidOperationException("Example exception"));
            client.TrackPage("Example Page");
            client.TrackEventForced("Example Forced Event", null, null);
            // Close comes after every tracking call.
            client.Close();
            // This prints the setting's value, so the line ends with no address when the setting
            // is missing.
            Console.WriteLine("Telemetry sent to " + ConfigurationManager.AppSettings["IngestionEndpoint"]);
        }
    }
}
