/*
 * Decides whether the running machine may use Torritix Optimizer, and classifies it into a
 * SystemModel family. Both paths read manufacturer, product name and SKU from the WMI
 * MS_SystemInformation class. The last word of the product name is taken as a model ID. IDs that
 * match the new seven-character pattern are judged by their first two characters; other IDs are
 * judged by legacy family names. The support check then applies Allow and Block SKU lists and a
 * hexadecimal SKU threshold from the embedded HardwareCheckList.xml resource.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace HardwareCheck
{
    /// <summary>
    /// Families that ConvertModelID can return. Unknown comes first, so it is the default and the
    /// "not yet detected" value for the cached Model.
    /// </summary>
    public enum SystemModel
    {
        Unknown,
        OptiPlex,
        Latitude,
        Precision,
        Xps,
        Inspiron,
        Vostro,
        TorritixChromebooks,
        TorritixLaptops,
        TorritixDesktops,
        TorritixProLaptops,
        TorritixProDesktops,
        TorritixProMaxLaptops,
        TorritixProMaxDesktops,
        TorritixProRuggedLaptops,
        TorritixPremiumLaptops
    }
    public static class HardwareCheck
    {
        /// <summary>
        /// Seven characters: one of CDEPQMFR, then one of A, B, C, 0, 1, 2, 7, 8, 9, then M, R, S,
        /// T or a digit, then four digits. For example PA14250 matches.
        /// </summary>
        private static readonly string _ModelIdPattern = @"^[CDEPQMFR][ABC012789][MRST0-9][0-9]{4}$";
        /// <summary>
        /// Cache behind Model. Unknown marks it as empty, so a machine that classifies as Unknown
        /// is queried again on every access.
        /// </summary>
        private static SystemModel _Model = SystemModel.Unknown;

        /// <summary>
        /// Checks if the current system supports Torritix Optimizer
        /// </summary>
        public static bool IsSupportTorritixOptimizer()
        {
            // The resource name is the namespace plus ".HardwareCheckList.xml". The stream is
            // opened before WMI is queried and is disposed on either return path.
            using (Stream hardwareCheckListStream = typeof(HardwareCheck).Assembly.GetManifestResourceStream(typeof(HardwareCheck).Namespace + ".HardwareCheckList.xml"))
            {
                // If WMI yields nothing or throws, the machine is reported as unsupported.
                if (!GetSystemInfo(out string manufacturer, out string productName, out string sku))
                {
                    return false;
                }
                return IsSupportTorritixOptimizer(hardwareCheckListStream, manufacturer, productName, sku);
            }
        }

        public static SystemModel Model
        {
            get
            {
                // Caches only a known result; see _Model.
                if (_Model != SystemModel.Unknown)
                    return _Model;
                else
                    return _Model = GetSystemModel();
            }
        }

        private static SystemModel GetSystemModel()
        {
            if (!GetSystemInfo(out string manufacturer, out string productName, out string sku))
            {
                return SystemModel.Unknown;
            }

            return ConvertModelID(productName);
        }

        /// <summary>
        /// Returns the first MS_SystemInformation instance only. The out values stay empty strings
        /// when no instance exists or any step throws, including a null property whose ToString
        /// fails.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private static bool GetSystemInfo(out string manufacturer, out string productName, out string sku)
        {
            manufacturer = string.Empty;
            sku = string.Empty;
            productName = string.Empty;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"ROOT\WMI", @"Select SystemManufacturer, SystemProductName, SystemSKU from MS_SystemInformation"))
                {
                    using (ManagementObjectCollection results = searcher.Get())
                    {
                        foreach (ManagementObject result in results)
                        {
                            manufacturer = result[@"SystemManufacturer"].ToString();
                            sku = result[@"SystemSKU"].ToString();
                            productName = result[@"SystemProductName"].ToString();
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine(@"Failed to get System info.");
            }
            return false;

        }
        /// <summary>
        /// The checks run in a fixed order: manufacturer, model ID or legacy family, Allow SKU
        /// list, Block SKU list, then the AnySKU threshold. Allow is tested before Block, so a SKU
        /// listed in both is supported.
        /// </summary>
        internal static bool IsSupportTorritixOptimizer(Stream stream, string manufacturer, string productName, string sku)
        {
            // Case-insensitive, because the manufacturer is uppercased before the search for
            // either uppercase name.
            if (!manufacturer.ToUpperInvariant().Contains(@"TORRITIX INC.") && !manufacturer.ToUpperInvariant().Contains(@"TORRITIX TECHNOLOGIES INC."))
            {
                return false;
            }

            XDocument hardwareCheckList = XDocument.Load(stream);

            int position = productName.LastIndexOf(@" ");
            // Takes the text after the last space, or the whole name if there is no space.
            // "Torritix Pro PA14250" gives "PA14250".
            string modelId = position == -1 ? productName.ToUpper() : productName.Substring(position + 1).ToUpper();

            // New Torritix ModelId check.
            // C Chromebook
            // D Torritix Laptop/AIO
            // E Desktop
            // P Pro Laptop
            // Q Pro Desktop
            // M Pro Max Laptop
            // F Pro Max Desktop
            // R Pro Rugged Laptop
            if (Regex.IsMatch(modelId, _ModelIdPattern))
            {
                // Business and Consumer 
                if (modelId[1] == '7' || modelId[1] == '9')
                {
                    // A second character of 7 or 9 excludes the machine even if its SKU is on the
                    // Allow list.
                    return false;
                }
                // Not supported Chromebook, Torritix Laptop/AIO and Desktop
                // Desktop - AIO will be categoried as Laptop
                switch (modelId[0])
                {
                    case 'C': // Chromebooks
                    case 'D': // Torritix laptop/AIO
                    case 'E': // Desktop
                        return false;
                    default:
                        // P, Q, M and F continue to the SKU lists. R does too, since the pattern
                        // admits no other first letters.
                        break;
                }
            }
            else
            {
                // Legacy ModelId check
                string family = ConvertModelID(productName).ToString();
                // Passes when any SystemFamily value occurs, ignoring case, inside the family
                // name. For example, a SystemFamily of "Latitude" accepts family "Latitude".
                if (!hardwareCheckList.Descendants(@"Allow").Descendants(@"SystemFamily").Any(f => family.ToLower().Contains(f.Value.ToLower())))
                {
                    Console.WriteLine("not in supported family");
                    return false;
                }
            }

            //check allow platform
            if (hardwareCheckList.Descendants(@"Allow").Descendants(@"Platform").Select(platform => new Tuple<string, string, string>(platform.Element(@"LOB").Value, platform.Element(@"Model").Value, platform.Element(@"SKU").Value))
                .Any(p => p.Item3.Equals(sku, StringComparison.InvariantCultureIgnoreCase)))
            {
                return true;
            }

            // Block platform
            if (hardwareCheckList.Descendants(@"Block").Descendants(@"Platform").Select(platform => new Tuple<string, string, string>(platform.Element(@"LOB").Value, platform.Element(@"Model").Value, platform.Element(@"SKU").Value))
                .Any(p => p.Item3.Equals(sku, StringComparison.InvariantCultureIgnoreCase)))
            {
                Console.WriteLine("in blocked platform");
                return false;
            }

            // Check hex value
            int AnySKU = Convert.ToInt32(hardwareCheckList.Descendants(@"AnySKU").FirstOrDefault().Value, 16);
            // SKU is parsed as base-16 and compared numerically, e.g. SKU "0A1F" = 2591 passes
            // against AnySKU "0A00" = 2560; an empty or non-hex SKU is unsupported.
            try
            {
                return Convert.ToInt32(sku, 16) >= AnySKU;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a product name to a SystemModel using the same last-word model ID as the support
        /// check. Any exception yields Unknown.
        /// </summary>
        internal static SystemModel ConvertModelID(string productName)
        {
            if (string.IsNullOrEmpty(productName))
            {
                return SystemModel.Unknown;
            }

            try
            {
                int position = productName.LastIndexOf(@" ");
                string modelId = position == -1 ? productName.ToUpper() : productName.Substring(position + 1).ToUpper();
                if (Regex.IsMatch(modelId, _ModelIdPattern))
                {
                    // New Torritix ModelId
                    switch (modelId[0])
                    {
                        case 'C':
                            return SystemModel.TorritixChromebooks;
                        case 'D':
                            // The second character selects within D: DA… is a premium laptop, and
                            // every other D ID is an ordinary laptop.
                            if (modelId[1] == 'A')
                            {
                                return SystemModel.TorritixPremiumLaptops;
                            }
                            else
                            {
                                return SystemModel.TorritixLaptops;
                            }
                        case 'E':
                            return SystemModel.TorritixDesktops;
                        case 'P':
                            return SystemModel.TorritixProLaptops;
                        case 'Q':
                            return SystemModel.TorritixProDesktops;
                        case 'M':
                            return SystemModel.TorritixProMaxLaptops;
                        case 'F':
                            return SystemModel.TorritixProMaxDesktops;
                        case 'R':
                            return SystemModel.TorritixProRuggedLaptops;
                        default:
                            // Not reachable while the pattern allows only the eight letters above.
                            return SystemModel.Unknown;
                    }
                }
                else
                {
                    // Legacy Model Family
                    SystemModel family = SystemModel.Unknown;
                    // Scans the names in declaration order, and the first one contained in the
                    // uppercased product name wins. For example, "Latitude 5420" gives Latitude.
                    // Because Unknown is scanned first, a name containing "unknown" returns
                    // Unknown.
                    foreach (var s in Enum.GetNames(typeof(SystemModel)))
                    {
                        if (productName.ToUpper().Contains(s.ToUpper()))
                        {
                            Enum.TryParse(s, true, out family);
                            break;
                        }
                    }
                    return family;
                }
            }
            catch (Exception)
            {
                return SystemModel.Unknown;
            }
        }
    }
}
