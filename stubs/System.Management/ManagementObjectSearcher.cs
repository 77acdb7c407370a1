// Stand-in for WMI (System.Management), whose classes throw NotImplementedException under Mono.
// Compiled in only off Windows. It answers the one query the code makes,
// "Select UUID From Win32_ComputerSystemProduct", with this machine's UUID: the firmware's
// product UUID where the system shows it, else the machine id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string mQuery;

        public ManagementObjectSearcher(string query)
        {
            mQuery = query;
        }

        public ManagementObjectCollection Get()
        {
            var result = new ManagementObjectCollection();
            if (!mQuery.Equals("Select UUID From Win32_ComputerSystemProduct", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("Query not served by the stand-in: " + mQuery);
            string uuid = ReadFirst("/sys/class/dmi/id/product_uuid");
            if (uuid == null && (uuid = ReadFirst("/etc/machine-id")) != null)
                uuid = Guid.ParseExact(uuid, "N").ToString();
            if (uuid != null)
                result.Add(new ManagementObject { { "UUID", uuid.ToUpperInvariant() } });
            return result;
        }

        private static string ReadFirst(string path)
        {
            try { return File.ReadAllText(path).Trim(); }
            catch (Exception) { return null; }
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : List<ManagementObject>, IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ManagementObject : Dictionary<string, object>
    {
    }
}
