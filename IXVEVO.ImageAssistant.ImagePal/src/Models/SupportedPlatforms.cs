using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.Manageability.Data.DAL.PlatformListDAL;
using PlatformListModels = IXVEVO.Manageability.Data.Models.PlatformListModels;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// The platforms the service supports, read from the platform list through the data
    /// library's PlatformListDal. Items holds the list the application downloaded last.
    /// </summary>
    public class SupportedPlatforms
    {
        public const string ColSystemId = "SystemID";
        public const string ColFamily = "SystemFamily";
        public const string ColProductName = "ProductName";
        public const string ColOs = "OS";

        /// <summary>
        /// The supported platforms downloaded last; null until a download succeeded.
        /// </summary>
        public static Platform[] Items { get; set; }

        /// <summary>
        /// Reads the platform list XML.
        /// </summary>
        public SupportedPlatforms(StringBuilder xml)
        {
            string text = xml.ToString();
            Encoding encoding = text.Substring(0, Math.Min(text.Length, 100)).IndexOf("utf-16", StringComparison.OrdinalIgnoreCase) >= 0 ? Encoding.Unicode : Encoding.UTF8;
            var content = new MemoryStream();
            var preamble = encoding.GetPreamble();
            content.Write(preamble, 0, preamble.Length);
            var bytes = encoding.GetBytes(text.TrimStart('\uFEFF'));
            content.Write(bytes, 0, bytes.Length);
            content.Position = 0;

            var dal = new PlatformListDal(content);
            Platforms = dal.GetPlatforms(p => true).Select(p => new Platform(p)).ToArray();
        }

        public Platform[] Platforms { get; }

        /// <summary>
        /// One row per platform, product name and operating system, for the supported platforms
        /// grid; platforms null is the downloaded list.
        /// </summary>
        public static DataTable CreateTable(Platform[] platforms)
        {
            var table = new DataTable(nameof(SupportedPlatforms));
            table.Columns.Add(ColSystemId, typeof(string));
            table.Columns.Add(ColFamily, typeof(string));
            table.Columns.Add(ColProductName, typeof(string));
            table.Columns.Add(ColOs, typeof(string));

            foreach (var platform in platforms ?? Items ?? new Platform[0])
            {
                foreach (var product in platform.ProductNames)
                {
                    foreach (var os in platform.OSes.Where(o => o.SupportsProduct(product.ID)))
                    {
                        table.Rows.Add(platform.SystemID, platform.SystemFamily, product.Name, os.DisplayName);
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// The platforms that have the product id (or, with isProductId off, the system id).
        /// </summary>
        public static Platform[] PlatformInfoFromId(Platform[] platforms, string id, bool isProductId)
        {
            return (platforms ?? new Platform[0])
                .Where(p => isProductId ? p.ProductNames.Any(n => string.Equals(n.ID, id, StringComparison.OrdinalIgnoreCase))
                                        : string.Equals(p.SystemID, id, StringComparison.OrdinalIgnoreCase))
                .ToArray();
        }

        /// <summary>
        /// The name Windows 10 and later show for a release id ("20H2" for "2009"), as the list
        /// gives it; the release id itself when the list has no other name.
        /// </summary>
        public static string Win10GetReleaseDisplayFromReleaseId(Platform[] platforms, string releaseId)
        {
            if (string.IsNullOrEmpty(releaseId))
            {
                return string.Empty;
            }
            var display = (platforms ?? new Platform[0]).SelectMany(p => p.OSes)
                .FirstOrDefault(o => string.Equals(o.OSReleaseId, releaseId, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(o.OSReleaseIdDisplay))?.OSReleaseIdDisplay;
            return display ?? releaseId;
        }

        /// <summary>
        /// The release part of a file name for this Windows: its display version, else the name
        /// of its release id; empty when neither is known.
        /// </summary>
        public static string Win10GetVersionFilename(Platform[] platforms, string releaseId, string displayVersion)
        {
            return string.IsNullOrEmpty(displayVersion) ? Win10GetReleaseDisplayFromReleaseId(platforms, releaseId) : displayVersion;
        }

        /// <summary>
        /// A platform of the list with the names the application uses.
        /// </summary>
        public class Platform
        {
            private readonly PlatformListModels.Platform _platform;

            public Platform(PlatformListModels.Platform platform)
            {
                _platform = platform;
                ProductNames = (platform.ProductNames ?? new List<PlatformListModels.PlatformProductName>()).Select(n => new ProductName(n)).ToArray();
                OSes = (platform.Oses ?? new List<PlatformListModels.PlatformOs>()).Select(o => new OS(o)).ToArray();
            }

            public string SystemID => _platform.SystemId;

            public string SystemFamily => _platform.SystemFamily;

            public ProductName[] ProductNames { get; }

            public OS[] OSes { get; }

            /// <summary>
            /// True when one of the platform's operating systems is the given one: version
            /// ("10.0.22621"), architecture, release (display version or release id, where the
            /// list names one) and, when given, branch (LTSC...). For the download workflows an
            /// operating system whose support is still in progress counts too.
            /// </summary>
            public bool IsSupported(string osVersion, string osArchitecture, string releaseId, string displayVersion, string osBranch, WorkFlowType workFlowType = WorkFlowType.AnalyzeImage)
            {
                var candidates = OSes.AsEnumerable();
                if (workFlowType != WorkFlowType.AnalyzeImage && _platform.OsInProgress != null)
                {
                    candidates = candidates.Concat(_platform.OsInProgress.Select(o => new OS(new PlatformListModels.PlatformOs
                    {
                        Id = o.Id, OsVersion = o.OsVersion, OsArchitecture = o.OsArchitecture, OsDescription = o.OsDescription, OsReleaseId = o.OsReleaseId,
                    })));
                }
                return candidates.Any(os => os.Matches(osVersion, osArchitecture, releaseId, displayVersion, osBranch));
            }
        }

        public class ProductName
        {
            private readonly PlatformListModels.PlatformProductName _name;

            public ProductName(PlatformListModels.PlatformProductName name)
            {
                _name = name;
            }

            public string ID => _name.Id;

            public string Name => _name.Name;

            public bool DPBCompliant => _name.DriverPackBuildCompliant;
        }

        /// <summary>
        /// An operating system of a platform. The list's version ("10.0.22621") is split into
        /// the version ("10.0") and the build ("22621"); the architecture is given by its bits
        /// ("64", "ARM64").
        /// </summary>
        public class OS
        {
            private readonly PlatformListModels.PlatformOs _os;

            public OS(PlatformListModels.PlatformOs os)
            {
                _os = os;
                string[] version = (os.OsVersion ?? string.Empty).Split('.');
                OSVersion = version.Length >= 2 ? version[0] + "." + version[1] : os.OsVersion ?? string.Empty;
                OSBuild = version.Length >= 3 ? version[2] : string.Empty;
                OSArchitecture = (os.OsArchitecture ?? string.Empty).Replace("-bit", string.Empty).Replace("Processor", string.Empty).Replace(" ", string.Empty);
            }

            public string ID => _os.Id;

            public string OSVersion { get; }

            public string OSBuild { get; }

            public string OSArchitecture { get; }

            public string OSDescription => _os.OsDescription;

            public string OSReleaseId => _os.OsReleaseId;

            public string OSReleaseIdDisplay => _os.OsReleaseIdDisplay;

            /// <summary>
            /// "Windows 11 22H2 (64)": description, release and architecture.
            /// </summary>
            public string DisplayName => string.Join(" ", new[] { OSDescription, string.IsNullOrEmpty(OSReleaseIdDisplay) ? OSReleaseId : OSReleaseIdDisplay, string.IsNullOrEmpty(OSArchitecture) ? null : $"({OSArchitecture})" }
                .Where(part => !string.IsNullOrEmpty(part)));

            /// <summary>
            /// An operating system without a list of products is there for all of them.
            /// </summary>
            public bool SupportsProduct(string productId)
            {
                return _os.SupportedProductNames == null || _os.SupportedProductNames.Count == 0 ||
                       _os.SupportedProductNames.Any(id => string.Equals(id, productId, StringComparison.OrdinalIgnoreCase));
            }

            public bool Matches(string osVersion, string osArchitecture, string releaseId, string displayVersion, string osBranch)
            {
                string[] version = (osVersion ?? string.Empty).Split('.');
                if (version.Length < 2 || version[0] + "." + version[1] != OSVersion ||
                    (version.Length >= 3 && !string.IsNullOrEmpty(OSBuild) && version[2] != OSBuild))
                {
                    return false;
                }

                string architecture = (osArchitecture ?? string.Empty).Replace("-bit", string.Empty).Replace("Processor", string.Empty).Replace(" ", string.Empty);
                if (!string.IsNullOrEmpty(architecture) && !string.IsNullOrEmpty(OSArchitecture) && !architecture.Equals(OSArchitecture, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                var releases = new[] { OSReleaseIdDisplay, OSReleaseId }.Where(r => !string.IsNullOrEmpty(r)).ToArray();
                if (releases.Length > 0 && !releases.Any(r => r.Equals(displayVersion ?? string.Empty, StringComparison.OrdinalIgnoreCase) || r.Equals(releaseId ?? string.Empty, StringComparison.OrdinalIgnoreCase)))
                {
                    return false;
                }

                return string.IsNullOrEmpty(osBranch) || (OSDescription ?? string.Empty).IndexOf(osBranch, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
    }
}
