using System;

namespace ZalrevelNetworkRunner
{
    /// <summary>
    /// The runner that the selector starts as ZalrevelNetworkRunner.exe (StartHost, StopHost,
    /// Launch); its commands are NetworkRunner.Run's.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            WifiNetworkSelector.NetworkRunner.Run(args);
        }
    }
}
