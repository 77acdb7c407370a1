// Stand-in for HardwareHelperLib, the library over the Windows device manager (a device).
// The devices are read from devices.tsv in the stand-in folder ($STANDIN_DIR, else
// <temp>/standins), one a line: name<TAB>description<TAB>instance<TAB>enabled (1 or 0).
// Every state change is written back there and appended to devices.log beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HardwareHelperLib
{
    public struct SP_DEVINFO_DATA
    {
        public int devInst;
    }

    public class DeviceInfo
    {
        public string HardwareName;
        public string Description;
        public SP_DEVINFO_DATA DeviceInfoData;
        public bool Enabled;
    }

    public class HH_Lib
    {
        static string DeviceFile
        {
            get { return StandinState.PathOf("devices.tsv"); }
        }

        public List<DeviceInfo> GetDevices()
        {
            var devices = new List<DeviceInfo>();
            if (!File.Exists(DeviceFile))
                return devices;
            foreach (string line in File.ReadAllLines(DeviceFile).Where(l => l.Trim().Length > 0))
            {
                string[] f = line.Split('\t');
                devices.Add(new DeviceInfo
                {
                    HardwareName = f[0],
                    Description = f[1],
                    DeviceInfoData = new SP_DEVINFO_DATA { devInst = int.Parse(f[2]) },
                    Enabled = f[3] == "1"
                });
            }
            return devices;
        }

        /// <summary>
        /// Enables or disables every device whose name is one of the given names; false when none
        /// was found.
        /// </summary>
        public bool SetDeviceState(string[] names, bool enable)
        {
            List<DeviceInfo> devices = GetDevices();
            bool found = false;
            foreach (DeviceInfo device in devices.Where(d => names.Contains(d.HardwareName)))
            {
                device.Enabled = enable;
                found = true;
                File.AppendAllText(StandinState.PathOf("devices.log"),
                    (enable ? "enabled\t" : "disabled\t") + device.HardwareName + Environment.NewLine);
            }
            File.WriteAllLines(DeviceFile, devices.Select(d => string.Join("\t", d.HardwareName, d.Description,
                d.DeviceInfoData.devInst, d.Enabled ? "1" : "0")));
            return found;
        }

        /// <summary>
        /// Restarts every hosted network virtual adapter: disables it, then enables it.
        /// </summary>
        public void ConnectifyMagicFunction()
        {
            string[] adapters = GetDevices().Select(d => d.HardwareName)
                .Where(n => n.Contains("Microsoft Hosted Network Virtual Adapter")).ToArray();
            SetDeviceState(adapters, false);
            SetDeviceState(adapters, true);
        }
    }
}
