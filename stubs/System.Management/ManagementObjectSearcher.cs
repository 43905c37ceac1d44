// Stand-in for WMI's System.Management where there is no WMI (off Windows). It answers a query
// from MS_SystemInformation with the machine's SMBIOS fields as Linux shows them, one file each,
// under /sys/class/dmi/id, or under the folder that the environment variable DMI_ID_DIR names.
// Only the members that HardwareCheck calls are here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _QueryString;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            _QueryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            string folder = Environment.GetEnvironmentVariable(@"DMI_ID_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = @"/sys/class/dmi/id";
            }
            List<ManagementObject> objects = new List<ManagementObject>();
            if (Regex.IsMatch(_QueryString, @"\bfrom\s+MS_SystemInformation\b", RegexOptions.IgnoreCase) && Directory.Exists(folder))
            {
                objects.Add(new ManagementObject(folder));
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _Objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _Objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _Objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        // MS_SystemInformation's properties and the DMI files that hold the same SMBIOS fields.
        private static readonly Dictionary<string, string> _DmiFiles = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { @"SystemManufacturer", @"sys_vendor" },
            { @"SystemProductName", @"product_name" },
            { @"SystemSKU", @"product_sku" }
        };
        private readonly Dictionary<string, object> _Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string folder)
        {
            foreach (KeyValuePair<string, string> property in _DmiFiles)
            {
                string path = Path.Combine(folder, property.Value);
                _Properties[property.Key] = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
            }
        }

        public object this[string propertyName]
        {
            get
            {
                return _Properties[propertyName];
            }
        }
    }
}
