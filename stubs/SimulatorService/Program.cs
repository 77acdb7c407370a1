// Stand-in for the simulation engine (the server that drives the manikins), which is not rebuilt
// here. It hosts the engine's service (ISapsManikinService) over BasicHttpBinding at the URL on
// its command line, and the file service (IFileTransferService) at URL/FileTransfer over a
// folder of its own, with plain in-memory state and no manikin. The catalogues a real engine
// would hold come from a data file (Catalog.cs). Every call is stored in the restore log
// (SaveRestoreAble). "q" and Enter announce the shutdown to the clients and stop it.
//   SimulatorService.exe http://127.0.0.1:8733/Simulator catalog.xml folder
using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using NetFileLib.Wcf;
using NetFileLib.Wcf.Client;
using NetRpcLib.Wcf;
using NetRpcLib.Wcf.Client;
using NetRpcLib.Wcf.Server;

namespace SimulatorService
{
    public class SimulatorHost
    {
        private readonly ServiceHost mService;
        private readonly ServiceHost mFiles;

        public Simulator Simulator { get; private set; }

        public SimulatorHost(string aUrl, string aCatalogFile, string aFolder)
        {
            Directory.CreateDirectory(aFolder);
            Simulator = new Simulator(Catalog.Load(aCatalogFile), aFolder);
            mService = new ServiceHost(Simulator, new Uri(aUrl));
            mService.AddServiceEndpoint(typeof(ISapsManikinService), SapsManikinProxy.CreateBinding(), "");
            // Mono's ServiceHost does not apply the behaviour attribute of the service class itself.
            if (mService.Description.Behaviors.Find<SaveRestoreAbleAttribute>() == null)
                mService.Description.Behaviors.Add(new SaveRestoreAbleAttribute());
            mFiles = new ServiceHost(new FileService(aFolder), new Uri(aUrl.TrimEnd('/') + "/FileTransfer"));
            mFiles.AddServiceEndpoint(typeof(IFileTransferService), FileTransferClient.CreateBinding(), "");
            mService.Open();
            mFiles.Open();
        }

        /// <summary>
        /// Tells every client, at its next poll, that the server stops; then stops after a grace time.
        /// </summary>
        public void ShutDown(int aGraceMs)
        {
            Simulator.AnnounceShutDown();
            Thread.Sleep(aGraceMs);
            Close();
        }

        public void Close()
        {
            mService.Abort();
            mFiles.Abort();
        }

        static void Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: SimulatorService.exe URL CATALOG.xml FOLDER");
                Environment.Exit(2);
            }
            var host = new SimulatorHost(args[0], args[1], args[2]);
            Console.WriteLine("Simulator stand-in at " + args[0] + " (q and Enter stop it)");
            string line;
            while ((line = Console.ReadLine()) == null || line.Trim() != "q")
                if (line == null)
                    Thread.Sleep(Timeout.Infinite);
            host.ShutDown(3000);
        }
    }
}
