using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ApplicationInsight;
using IngestionService;
using Microsoft.ApplicationInsights.Extensibility;
using UnifiedTools;
using Xunit;
using Severity = ApplicationInsight.ApplicationInsightClient.SeverityLevel;

namespace Tests
{
    public class ApplicationInsightTests : IDisposable
    {
        readonly IngestionServer server = new IngestionServer();
        /// <summary>
        /// This is the shared Instance, not a per-test object, so Dispose must close it for the
        /// next test to start from an uninitialized client.
        /// </summary>
        readonly ApplicationInsightClient client = ApplicationInsightClient.Instance;

        public ApplicationInsightTests()
        {
            TestHelpers.NewStandinDir();
            int port = TestHelpers.FreePort();
            server.Start("http://127.0.0.1:" + port + "/");
            // This sets the global Active configuration, so every item the client sends after this
            // point goes to this test's server on the /v2/track path.
            TelemetryConfiguration.Active.TelemetryChannel.EndpointAddress = "http://127.0.0.1:" + port + "/v2/track";
        }

        public void Dispose()
        {
            client.Close();
            server.Stop();
        }

        static void SetVerbosity(string verbosity)
        {
            // The verbosity is stored as an installation entry, and the theory below also passes
            // null through here.
            TestHelpers.SetInstallationEntry(InstallationManager.InstallationEnum.OperatingSystem, "ApplicationInsight", verbosity);
        }

        void Initialize(Dictionary<string, string> custom = null)
        {
            client.Initialize("11111111-2222-3333-4444-555555555555", "TestApp", "2.1", "nb-NO", "800x600",
                custom ?? new Dictionary<string, string> { { "Site", "Ward 4" } });
        }

        /// <summary>
        /// Walks an item's data.baseData; an item of another shape makes this throw instead of
        /// returning null.
        /// </summary>
        static Dictionary<string, object> BaseData(Dictionary<string, object> item)
        {
            return (Dictionary<string, object>)((Dictionary<string, object>)item["data"])["baseData"];
        }

        List<string> SentNames()
        {
            // Gives names in the order the server holds them: events carry "name", while traces
            // carry their text under "message", so both end up in one list.
            lock (server.Items)
                return server.Items.Select(i => (string)(BaseData(i).ContainsKey("name") ? BaseData(i)["name"] : BaseData(i)["message"])).ToList();
        }

        Dictionary<string, object> Sent(string name)
        {
            // Single needs exactly one item with this name and throws on none or on duplicates.
            lock (server.Items)
                return server.Items.Single(i => name.Equals(BaseData(i)["name"]));
        }

        [Fact]
        public void InitializeSendsApplicationStart()
        {
            SetVerbosity("Default");
            Initialize();
            // The assertions below rely on Flush having delivered the buffered Application Start
            // item to the server.
            client.Flush();
            var start = Sent("Application Start");
            var props = (Dictionary<string, object>)BaseData(start)["properties"];
            Assert.Equal("TestApp", props["App Name"]);
            Assert.Equal("2.1", props["Version"]);
            Assert.Equal("nb-NO", props["Language"]);
            Assert.Equal("800x600", props["Screen Resolution"]);
            Assert.Equal("Ward 4", props["Site"]);
            Assert.Equal(Environment.OSVersion.ToString(), props["OS Version"]);
            Assert.True(props.ContainsKey("OS Architecture"));
            var tags = (Dictionary<string, object>)start["tags"];
            Assert.True(Guid.TryParse((string)tags["ai.user.id"], out _));
            Assert.True(Guid.TryParse((string)tags["ai.session.id"], out _));
        }

        [Fact]
        public void CustomPropertyNamedAppNameReplacesTheName()
        {
            SetVerbosity("Verbose");
            // The custom "App Name" property wins over the "TestApp" passed to Initialize.
            Initialize(new Dictionary<string, string> { { "App Name", "x" } });
            client.Flush();
            Assert.Equal("x", ((Dictionary<string, object>)BaseData(Sent("Application Start"))["properties"])["App Name"]);
        }

        /// <summary>
        /// Under Default, the Information event and the Warning trace are sent, but the Verbose
        /// event and the Information trace are not. MDT and Verbose send all items, while None,
        /// null and the unknown "Loud" send only the forced event, with no start or duration item.
        /// </summary>
        [Theory]
        [InlineData("None", "Forced")]
        [InlineData(null, "Forced")]
        [InlineData("Loud", "Forced")]
        [InlineData("Default", "Application Start,Info event,Warning trace,Forced,Application Duration")]
        [InlineData("MDT", "Application Start,Verbose event,Info event,Info trace,Warning trace,Forced,Application Duration")]
        [InlineData("Verbose", "Application Start,Verbose event,Info event,Info trace,Warning trace,Forced,Application Duration")]
        public void TrackCallsObeyVerbosity(string verbosity, string expected)
        {
            SetVerbosity(verbosity);
            Initialize();
            client.TrackEvent("Verbose event", Severity.Verbose, null, null);
            client.TrackEvent("Info event", Severity.Information, null, null);
            client.TrackTrace("Info trace");
            client.TrackTrace("Warning trace", Severity.Warning);
            client.TrackEventForced("Forced", null, null);
            // Close is what sends Application Duration last, so it is the final name in each
            // expected list.
            client.Close();
            Assert.Equal(expected.Split(','), SentNames());
        }

        [Fact]
        public void CloseSendsDurationAndAllowsNewInitialize()
        {
            SetVerbosity("MDT");
            Initialize();
            client.Close();
            var measurements = (Dictionary<string, object>)BaseData(Sent("Application Duration"))["measurements"];
            // The duration is reported as the "Elapsed Time (ms)" measurement, which must not be
            // negative.
            Assert.True(Convert.ToDouble(measurements["Elapsed Time (ms)"]) >= 0);
            // A second Initialize after Close must send a new start, so four items arrive in two
            // start and duration pairs.
            Initialize();
            client.Close();
            Assert.Equal(new[] { "Application Start", "Application Duration", "Application Start", "Application Duration" }, SentNames());
        }
    }
}
