using System;

sealed class CommandDispatcher
{
    static void Main(string[] args)
    {
        // Command matching is case-sensitive, so each switch must be typed exactly as written,
        // including "/WifiDeviceToggle".
        if (args.Length == 1 && args[0].Equals("/AutoConnectifyMagicFunction"))
        {
            HardwareHelperLib.HH_Lib HHLib = new HardwareHelperLib.HH_Lib();
            HHLib.ConnectifyMagicFunction();
        }
        else if (args.Length == 1 && args[0].Equals("/WiFiListDevices"))
        {
            HardwareHelperLib.HH_Lib HHLib = new HardwareHelperLib.HH_Lib();

            foreach (var HHlibListedDevices in HHLib.GetDevices())
            {
                // Any name containing this text is listed.
                if (HHlibListedDevices.HardwareName.Contains("Microsoft Hosted Network Virtual Adapter"))
                {
                    Console.WriteLine(HHlibListedDevices.HardwareName);
                    Console.WriteLine("  DescriptionText: " + HHlibListedDevices.Description);
                    Console.WriteLine("  DescriptionText: " + HHlibListedDevices.DeviceInfoData.devInst);
                }
            }
        }
        else if (args.Length >= 2 && (args[0].Equals("/WiFiDeviceOn") || args[0].Equals("/WiFiDeviceOff") || args[0].Equals("/WifiDeviceToggle")))
        {
            bool blDisable = false;
            bool blToggle = false;
            string szDeviceNameInstance = string.Empty;

            switch (args[0])
            {
                case "/WiFiDeviceOff":
                    blDisable = true;
                    blToggle = false;
                    break;
                case "/WiFiDeviceOn":
                    blDisable = false;
                    blToggle = true;
                    break;
                case "/WifiDeviceToggle":
                    blDisable = true;
                    blToggle = true;
                    break;
            }

            // Device names contain spaces, so every argument after the command is rejoined with
            // single spaces: ["/WiFiDeviceOn", "My", "Adapter"] targets "My Adapter".
            szDeviceNameInstance = string.Join(" ", args, 1, (args.Length - 1)); // Change HardwareHelper targeted device.

            HardwareHelperLib.HH_Lib HHLib = new HardwareHelperLib.HH_Lib();

            // Disable runs before enable, so the toggle command restarts the adapter, while On
            // only enables and Off only disables.
            if (blDisable) HHLib.SetDeviceState(new string[] { szDeviceNameInstance }, false); // Disable
            if (blToggle)  HHLib.SetDeviceState(new string[] { szDeviceNameInstance }, true);  // Enable
        }
        else
        {
            Console.WriteLine("Invalid console arguments...");
        }
    }
}
