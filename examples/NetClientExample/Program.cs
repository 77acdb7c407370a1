/*
 * Runs one round against the simulator: it connects to the URL in the first argument or a local
 * default, subscribes the list Vitals with HR, and sets HR to the second argument or 72. It then
 * processes buffered data once, prints HR as read back and stops. It returns 1 when the connection
 * fails, else 0.
 */
using System;
using System.Linq;
using NetClientLib;
using NetDataLib;
using NetDataLib.Commands;
using NetRpcLib;

namespace NetClientExample
{
    /// <summary>
    /// Connects to the simulator at the URL given (default http://127.0.0.1:8733/Simulator),
    /// subscribes to parameter list "Vitals" with HR, sets HR, polls and prints what arrives.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:8733/Simulator";
            NetClientManager client = NetClientManager.sGet();
            if (!client.startClient(url, "", ClientType.Other, FormatterType.TransxChunkedLz4, true, false, 3))
            {
                Console.WriteLine("Could not connect to " + url);
                return 1;
            }
            Console.WriteLine("Connected to " + client.getServerHostName() + " (" + client.getServerAddress() + "), simulation " + client.getSimulationID());

            // The lambda captures this variable, so it reads the array assigned after the
            // subscription; a packet handled before that assignment would index null.
            ParameterListEntry[] entries = null;
            int result = client.addSubscription("server", "Vitals", packet =>
            {
                foreach (var item in packet.mItems)
                    Console.WriteLine("Received " + packet.mJobData.mName + ": " + entries[item.mIndex].mData.mParameterName
                        + " = " + DataSerialization.DefaultEncoding.GetString(item.mValue));
            });
            Console.WriteLine("addSubscription: " + result);
            client.addServerParameterToSubscription("server", "Vitals", "HR", 0, 0);
            // This is fetched after HR is added, so the callback's item.mIndex can find HR's
            // entry.
            entries = client.getParameterListEntries("Vitals");
            client.setParameterValue("server", "HR", 0, args.Length > 1 ? args[1] : "72");
            client.processBufferedData(null, EventArgs.Empty);
            Console.WriteLine("HR is " + client.getParameterValue("server", "HR", 0));
            client.stopClient();
            return 0;
        }
    }
}
