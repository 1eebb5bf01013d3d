using System;
using System.IO;
using System.Management;
using System.Xml;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// The key of a configuration: the platform (system ID, product, family) and the OS (version,
    /// bits, branch, release) it was captured on. Two configurations can be compared only when
    /// their keys agree, and a key names the reference and advisory files of its platform and OS.
    /// </summary>
    public class TRKey
    {
        #region Constants

        private const string XPATH_SYSTEM = "/ImagePal/SystemInfo/System";

        private const string ARCHITECTURE_BITS = "-bit";

        private const string FILENAME_CDS_SUFFIX = "_cds";

        #endregion

        private static TRKey _ThisComputer;

        #region Constructors

        private TRKey()
        {
        }

        /// <summary>
        /// The key of this computer, read through WMI and the registry. The platform part comes
        /// from the BIOS (SMBIOS) data, which is not read when BIOS settings are skipped unless
        /// isForceShowBios is set.
        /// </summary>
        public TRKey(bool isForceShowBios)
        {
            if (isForceShowBios || !Settings.Default.SkipBIOSSettings)
            {
                using (var search = new ManagementObjectSearcher(@"root\wmi", "SELECT * FROM MS_SystemInformation"))
                {
                    foreach (ManagementObject mo in search.Get())
                    {
                        ProductName = mo.GetPropertyValue("SystemProductName")?.ToString().Trim();
                        SystemID = mo.GetPropertyValue("BaseBoardProduct")?.ToString().Trim();
                        SystemFamily = mo.GetPropertyValue("SystemFamily")?.ToString().Trim();
                        break;
                    }
                }
            }

            using (var search = new ManagementObjectSearcher("root\\cimv2", "SELECT * FROM Win32_OperatingSystem"))
            {
                foreach (ManagementObject mo in search.Get())
                {
                    OSVersion = mo.GetPropertyValue("Version")?.ToString();
                    OSBuildId = mo.GetPropertyValue("BuildNumber")?.ToString();
                    OSDescription = mo.GetPropertyValue("Caption")?.ToString().Trim();
                    SetArchitecture(mo.GetPropertyValue("OSArchitecture")?.ToString());
                    ServicePack = mo.GetPropertyValue("ServicePackMajorVersion")?.ToString();
                    break;
                }
            }

            const string currentVersion = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            ReleaseId = Microsoft.Win32.Registry.GetValue(currentVersion, "ReleaseId", string.Empty)?.ToString().Trim();
            DisplayVersion = Microsoft.Win32.Registry.GetValue(currentVersion, "DisplayVersion", string.Empty)?.ToString().Trim();
            OSBranch = OSWindows.BranchFromDescription(OSDescription);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The key of the computer this program runs on, read once.
        /// </summary>
        public static TRKey ThisComputer
        {
            get
            {
                if (_ThisComputer == null)
                {
                    _ThisComputer = new TRKey(false);
                }
                return _ThisComputer;
            }
        }

        /// <summary>
        /// The key of the configuration being analysed (the last one read for image analysis);
        /// the knowledge base decides by it which of its rules apply.
        /// </summary>
        internal static TRKey AnalysisTarget { get; private set; }

        public string SystemID { get; private set; }

        public string ProductName { get; private set; }

        /// <summary>
        /// The product ID is not part of a configuration; it is looked up by product name and set
        /// on this computer's key.
        /// </summary>
        public string ProductId { get; set; }

        public string SystemFamily { get; private set; }

        /// <summary>
        /// The OS version as captured, e.g. "10.0.19045".
        /// </summary>
        public string OSVersion { get; private set; }

        /// <summary>
        /// The OS build number, e.g. "19045".
        /// </summary>
        public string OSBuildId { get; private set; }

        /// <summary>
        /// The bits of the OS: "32" or "64".
        /// </summary>
        public string OSArchitecture { get; private set; }

        /// <summary>
        /// The processor a non-x86 OS is built for ("ARM" for "ARM 64-bit Processor"); empty for
        /// x86 and x64.
        /// </summary>
        public string OSArchitectureProcessor { get; private set; }

        /// <summary>
        /// The architecture as shown to the user, e.g. "64-bit" or "ARM 64-bit".
        /// </summary>
        public string OSArchitectureDisplay
        {
            get
            {
                if (string.IsNullOrEmpty(OSArchitecture))
                {
                    return string.Empty;
                }
                string bits = OSArchitecture + ARCHITECTURE_BITS;
                return string.IsNullOrEmpty(OSArchitectureProcessor) ? bits : OSArchitectureProcessor + " " + bits;
            }
        }

        public string OSDescription { get; private set; }

        /// <summary>
        /// The OS description with its release, e.g. "Windows 10 Pro Version 22H2".
        /// </summary>
        public string OSDescriptionDisplay
        {
            get
            {
                return OSWin10.AddVersionReleaseToDescription(OSDescription,
                    string.IsNullOrEmpty(DisplayVersion) ? ReleaseId : DisplayVersion);
            }
        }

        /// <summary>
        /// The branch of the OS edition (see OSWindows.BranchFromDescription); empty for the
        /// general editions.
        /// </summary>
        public string OSBranch { get; private set; }

        public string ServicePack { get; private set; }

        /// <summary>
        /// The BIOS family, the first word of a free-form BIOS version such as "F10 Ver. 01.10.00";
        /// empty when the BIOS version has no family.
        /// </summary>
        internal string BIOSFamily { get; private set; }

        /// <summary>
        /// The OS version as the reference files name it: "10.0", or "11.0" for Windows 11.
        /// </summary>
        internal string OSVersionName
        {
            get { return OSVersionMajorMinor(); }
        }

        /// <summary>
        /// The Windows 10 release, e.g. "1909", or "2009" for every release from 20H2 on.
        /// </summary>
        public string ReleaseId { get; private set; }

        /// <summary>
        /// The release as Windows shows it from 20H2 on, e.g. "22H2"; empty before.
        /// </summary>
        public string DisplayVersion { get; private set; }

        /// <summary>
        /// A key names files only with its platform, OS version and bits.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(SystemID) && !string.IsNullOrEmpty(OSVersion) && !string.IsNullOrEmpty(OSArchitecture);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the key of a configuration from its system information
        /// (/ImagePal/SystemInfo/System). A configuration without one gives a key that is not
        /// valid.
        /// </summary>
        public static void Get(StreamReader xml, out TRKey key, WorkFlowType workFlow)
        {
            key = new TRKey();

            XmlNode system = XmlHelper.SelectNode(xml, XPATH_SYSTEM);
            if (system != null)
            {
                key.SystemID = Value(system, "SystemID");
                key.ProductName = Value(system, "ProductName");
                key.SystemFamily = Value(system, "SystemFamily");
                key.OSVersion = Value(system, "OSVersion");
                key.OSBuildId = Value(system, "OSBuildNumber");
                key.OSDescription = Value(system, "OSDescription");
                key.SetArchitecture(Value(system, "OSArchitecture"));
                key.ServicePack = Value(system, "ServicePack");
                key.ReleaseId = Value(system, "ReleaseId");
                key.DisplayVersion = Value(system, "DisplayVersion");
                key.OSBranch = Value(system, "OSBranch");
                key.SetBIOSFamily(string.IsNullOrEmpty(Value(system, "BiosVersion2")) ? Value(system, "BiosVersion") : Value(system, "BiosVersion2"));
                if (string.IsNullOrEmpty(key.OSBranch))
                {
                    key.OSBranch = OSWindows.BranchFromDescription(key.OSDescription);
                }
                // Older captures have no build number; it is the third part of the version.
                if (string.IsNullOrEmpty(key.OSBuildId) && !string.IsNullOrEmpty(key.OSVersion))
                {
                    string[] parts = key.OSVersion.Split('.');
                    key.OSBuildId = parts.Length >= 3 ? parts[2] : string.Empty;
                }
            }

            if (workFlow == WorkFlowType.AnalyzeImage)
            {
                AnalysisTarget = key;
            }
            Logger.Default?.Verbose($"TRKey ({workFlow}): {key}");
        }

        public void SetServicePack(int servicePack)
        {
            ServicePack = servicePack.ToString();
        }

        /// <summary>
        /// The file names of this key's reference configuration and advisories, with the given
        /// extension. The reference is named after the platform, bits, OS version and release
        /// (and branch), e.g. "8B4F_64_11.0.23H2.cab"; legacyFilename is the older name without
        /// the release and branch ("8B4F_64_11.0.cab"). An ARM OS has "ARM64" for the bits. The
        /// advisories are per platform:
        /// "8B4F_cds.cab". A service pack above 0 is named after the OS version ("_SP1").
        /// </summary>
        public string Filenames(string ext, out string legacyFilename, out string cdsFilename)
        {
            string systemId = (SystemID ?? string.Empty).ToUpperInvariant();
            cdsFilename = systemId + FILENAME_CDS_SUFFIX + ext;

            string root = systemId + "_" + OSArchitectureProcessor + OSArchitecture + "_" + OSVersionMajorMinor();
            if (int.TryParse(ServicePack, out int servicePack) && servicePack > 0)
            {
                root += "_SP" + servicePack;
            }
            legacyFilename = root + ext;

            string filename = root;
            string release = string.IsNullOrEmpty(DisplayVersion) ? ReleaseId : DisplayVersion;
            if (!string.IsNullOrEmpty(release))
            {
                filename += "." + release;
            }
            if (!string.IsNullOrEmpty(OSBranch))
            {
                filename += "." + OSBranch;
            }
            return filename + ext;
        }

        /// <summary>
        /// Where the reference configuration and the advisories of this key are kept on this
        /// computer: under the offline repository's reference and advisory folders.
        /// </summary>
        public void LocalFilePaths(out string xmlPath, out string cdsPath)
        {
            string filename = Filenames(".xml", out _, out string cdsFilename);
            xmlPath = Path.Combine(Settings.Default.OfflineRepositoryPath, Settings.Default.OfflineReferenceRelativePath, filename);
            cdsPath = Path.Combine(Settings.Default.OfflineRepositoryPath, Settings.Default.OfflineCDSRelativePath, cdsFilename);
        }

        public override string ToString()
        {
            return $"SystemID={SystemID}, ProductName={ProductName}, OSVersion={OSVersion}, OSArchitecture={OSArchitectureDisplay}, Release={DisplayVersion}/{ReleaseId}, Branch={OSBranch}";
        }

        /// <summary>
        /// "10.0" of "10.0.19045"; Windows 11 builds report "10.0" too and are named "11.0".
        /// </summary>
        private string OSVersionMajorMinor()
        {
            string[] parts = (OSVersion ?? string.Empty).Split('.');
            if (parts.Length < 2)
            {
                return OSVersion;
            }
            if (parts[0] == "10" && PlatformList.OsWin11.IsWindows11(OSBuildId))
            {
                return "11.0";
            }
            return parts[0] + "." + parts[1];
        }

        /// <summary>
        /// Splits the captured architecture into its bits and processor: "64-bit" gives "64" and
        /// no processor, "ARM 64-bit Processor" gives "64" and "ARM". A value that is only the
        /// bits ("64") is kept.
        /// </summary>
        private void SetArchitecture(string architecture)
        {
            OSArchitecture = string.Empty;
            OSArchitectureProcessor = string.Empty;
            if (string.IsNullOrEmpty(architecture))
            {
                return;
            }

            architecture = architecture.Trim();
            int index = architecture.IndexOf(ARCHITECTURE_BITS, StringComparison.OrdinalIgnoreCase);
            string beforeBits = index >= 0 ? architecture.Substring(0, index) : architecture;
            int start = beforeBits.Length;
            while (start > 0 && char.IsDigit(beforeBits[start - 1]))
            {
                start--;
            }
            OSArchitecture = beforeBits.Substring(start);
            OSArchitectureProcessor = beforeBits.Substring(0, start).Trim();
        }

        private void SetBIOSFamily(string biosVersion)
        {
            string[] words = biosVersion.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            BIOSFamily = words.Length >= 2 && words[1].StartsWith("Ver", StringComparison.OrdinalIgnoreCase) ? words[0] : string.Empty;
        }

        private static string Value(XmlNode node, string name)
        {
            return node.SelectSingleNode(name)?.InnerText.Trim() ?? string.Empty;
        }

        #endregion
    }
}
