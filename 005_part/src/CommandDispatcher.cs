/*
 * Reads command-line switches in Main and sends each recognised one to a new
 * HardwareHelperLib.HH_Lib instance. One switch runs ConnectifyMagicFunction. Another prints only
 * devices whose hardware name contains the hosted-network adapter text. The device switches build
 * a name from the remaining arguments and pass it to SetDeviceState.
 */
using System;

sealed class CommandDispatcher
{
    static void Main(string[] args)
    {
        // Equals here compares case-sensitively, so each switch must match its exact casing,
        // including the lowercase f in "/WifiDeviceToggle".
        if (args.Length == 1 && args[0].Equals("/AutoConnectifyMagicFunction"))
        {
            HardwareHelperLib.HH_Lib HHLib = new HardwareHelperLib.HH_Lib();
            HHLib.ConnectifyMagicFunction();
        }
        else if (args.Length == 1 && args[0].Equals("/WiFiListDevices"))
        {
            HardwareHelperLib.HH_Lib HHLib = new HardwareHelperLib.HH_Lib();

            foreach (var HHlibListedDevice in HHLib.GetDevices())
            {
                if (HHlibListedDevice.HardwareName.Contains("Microsoft Hosted Network Virtual Adapter"))
                {
                    Console.WriteLine(HHlibListedDevice.HardwareName);
                    Console.WriteLine("  DescriptionText: " + HHlibListedDevice.Description);
                    Console.WriteLine("  DescriptionText: " + HHlibListedDevice.DeviceInfoData.devInst);
                }
            }
        }
        else if (args.Length >= 2 && (args[0].Equals("/WiFiDeviceOn") || args[0].Equals("/WiFiDeviceOff") || args[0].Equals("/WifiDeviceToggle")))
        {
            bool blDisable = false;
            bool blEnable = false;
            string szDeviceNameInstance = string.Empty;

            switch (args[0])
            {
                case "/WiFiDeviceOff":
                    blDisable = true;
                    blEnable = false;
                    break;
                case "/WiFiDeviceOn":
                    blDisable = false;
                    blEnable = true;
                    break;
                case "/WifiDeviceToggle":
                    // Toggle sets both flags, so the device is disabled first and then enabled
                    // again.
                    blDisable = true;
                    blEnable = true;
                    break;
            }

            // For args {"/WiFiDeviceOn", "Foo", "Bar"}, this gives "Foo Bar", so a name containing
            // spaces can be passed without quotes.
            szDeviceNameInstance = string.Join(" ", args, 1, (args.Length - 1)); // Change HardwareHelper targeted device.

            HardwareHelperLib.HH_Lib HHLib = new HardwareHelperLib.HH_Lib();

            if (blDisable) HHLib.SetDeviceState(new string[] { szDeviceNameInstance }, false); // Disable
            if (blEnable)  HHLib.SetDeviceState(new string[] { szDeviceNameInstance }, true);  // Enable
        }
        else
        {
            // This also runs when the first two switches get extra arguments, or when a device
            // switch has no name after it.
            Console.WriteLine("Invalid console arguments...");
        }
    }
}
