// Stand-in for SetAlternateConfiguration.exe, the maker's helper program that changes a network
// adapter's IPv4 settings. It never touches this machine's network: it records the adapter's
// configuration in adapters.txt in the stand-in folder ($STANDIN_DIR, else <temp>/standins), a
// line "<adapter>=DHCP" or "<adapter>=Static <address> <mask>", and for the Connectify verbs
// starts or stops the Connectify stand-in service (the "service" line of connectify.txt).
//   SetDHCP "<adapter>"                            SetStatic "<adapter>" <address> <mask>
//   SetDHCPStartConnectify "<adapter>"             SetStaticStopConnectify "<adapter>" <address> <mask>
// Exits 0 when done, 2 on arguments it doesn't know.
using System;
using System.Net;

static class SetAlternateConfiguration
{
    static int Main(string[] args)
    {
        string verb = args.Length > 0 ? args[0] : "";
        bool dhcp = verb == "SetDHCP" || verb == "SetDHCPStartConnectify";
        bool isStatic = verb == "SetStatic" || verb == "SetStaticStopConnectify";
        IPAddress address, mask;
        if (!(dhcp && args.Length == 2) && !(isStatic && args.Length == 4
            && IPAddress.TryParse(args[2], out address) && IPAddress.TryParse(args[3], out mask)))
        {
            Console.Error.WriteLine("Usage: SetDHCP|SetDHCPStartConnectify \"adapter\" | SetStatic|SetStaticStopConnectify \"adapter\" address mask");
            return 2;
        }
        StandinState.Set("adapters.txt", args[1], dhcp ? "DHCP" : "Static " + args[2] + " " + args[3]);
        if (verb == "SetDHCPStartConnectify")
            StandinState.Set("connectify.txt", "service", "Running");
        if (verb == "SetStaticStopConnectify")
            StandinState.Set("connectify.txt", "service", "Stopped");
        Console.WriteLine(args[1] + ": " + string.Join(" ", args, 0, args.Length));
        return 0;
    }
}
