// Stand-in for WMI (System.Management), used where the build is not on Windows: the real package
// throws PlatformNotSupportedException there. It answers only the query GetUID makes,
// "SELECT * FROM Win32_DiskDrive", with one disk whose SerialNumber is /etc/machine-id.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            if (string.Equals(query.Trim(), "SELECT * FROM Win32_DiskDrive", StringComparison.OrdinalIgnoreCase))
            {
                ManagementObject disk = new ManagementObject();
                disk["SerialNumber"] = System.IO.File.ReadAllText("/etc/machine-id").Trim();
                found.Add(disk);
            }
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> found)
        {
            items = found;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
            set { properties[propertyName] = value; }
        }
    }
}
