// Stand-in for System.ServiceProcess.ServiceController, whose Mono version throws; compiled in
// only off Windows. A service's status is the "service" line of <name>.txt in the stand-in
// folder (connectify.txt for the Connectify service, the hotspot stand-in's state); a service
// with no such line is not installed, and reading its status throws, as on Windows.
namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending,
        StopPending,
        Running,
        ContinuePending,
        PausePending,
        Paused
    }

    public class ServiceController
    {
        private readonly string mName;

        public ServiceController(string name)
        {
            mName = name;
        }

        public ServiceControllerStatus Status
        {
            get
            {
                string status;
                if (!StandinState.Read(mName.ToLowerInvariant() + ".txt").TryGetValue("service", out status))
                    throw new InvalidOperationException("Service " + mName + " was not found on computer '.'.");
                return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), status);
            }
        }

        public void Close()
        {
        }
    }
}
