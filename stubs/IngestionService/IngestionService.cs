// Stand-in for the telemetry ingestion service (a server that can't be had here). It listens on
// the URL prefix given on its command line (e.g. http://127.0.0.1:4318/), takes the SDK's POSTs
// (gzip or plain, one JSON item a line), prints each item's type, name, user and session,
// properties and measurements, and answers that all items were accepted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace IngestionService
{
    public class IngestionServer
    {
        private readonly HttpListener mListener = new HttpListener();

        /// <summary>
        /// Every item received so far, as parsed from its JSON line.
        /// </summary>
        public readonly List<Dictionary<string, object>> Items = new List<Dictionary<string, object>>();

        public event Action<string> ItemPrinted;

        public void Start(string prefix)
        {
            mListener.Prefixes.Add(prefix);
            mListener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            mListener.Close();
        }

        private void Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try { context = mListener.GetContext(); }
                catch (Exception) { return; }
                Stream body = context.Request.InputStream;
                if ("gzip".Equals(context.Request.Headers["Content-Encoding"], StringComparison.OrdinalIgnoreCase))
                    body = new GZipStream(body, CompressionMode.Decompress);
                string text = new StreamReader(body, Encoding.UTF8).ReadToEnd();
                int count = 0;
                foreach (string line in text.Split('\n').Where(l => l.Trim().Length > 0))
                {
                    var item = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(line);
                    lock (Items)
                        Items.Add(item);
                    count++;
                    string printed = Describe(item);
                    Console.WriteLine(printed);
                    ItemPrinted?.Invoke(printed);
                }
                byte[] answer = Encoding.UTF8.GetBytes(
                    "{\"itemsReceived\":" + count + ",\"itemsAccepted\":" + count + ",\"errors\":[]}");
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// One line: type, name (or message, or exception type), severity, user, session,
        /// properties and measurements.
        /// </summary>
        public static string Describe(Dictionary<string, object> item)
        {
            var data = (Dictionary<string, object>)item["data"];
            var baseData = (Dictionary<string, object>)data["baseData"];
            var tags = item.ContainsKey("tags") ? (Dictionary<string, object>)item["tags"] : new Dictionary<string, object>();
            object name = baseData.ContainsKey("name") ? baseData["name"] : baseData.ContainsKey("message") ? baseData["message"] : null;
            if (baseData.ContainsKey("exceptions"))
                name = ((Dictionary<string, object>)((ArrayList)baseData["exceptions"])[0])["typeName"];
            return string.Format("{0} \"{1}\" severity={2} user={3} session={4} properties={{{5}}} measurements={{{6}}}",
                data["baseType"], name, Get(baseData, "severityLevel"), Get(tags, "ai.user.id"), Get(tags, "ai.session.id"),
                Join(baseData, "properties"), Join(baseData, "measurements"));
        }

        private static object Get(Dictionary<string, object> d, string key)
        {
            return d.ContainsKey(key) ? d[key] : "";
        }

        private static string Join(Dictionary<string, object> d, string key)
        {
            if (!d.ContainsKey(key))
                return "";
            return string.Join(", ", ((Dictionary<string, object>)d[key]).Select(p => p.Key + "=" + p.Value));
        }

        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:4318/";
            new IngestionServer().Start(prefix);
            Console.WriteLine("Ingestion stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
