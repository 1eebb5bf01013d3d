/*
 * Holds the selection lists for OS partition layouts, Windows 10 releases, WinPE driver packs, TPM
 * versions and deployment tools, all exposed as static read-only lists. The WinPE list begins as a
 * built-in default the first time WinPEOSSelections is read. GetWinPEVersionsFromWeb can replace
 * that list using a page already stored in the shared HttpUrlDownloads map. It cuts out the table
 * with id WinPEDriverPacks, deserializes it through the TableRow, TableBody and
 * WinPEDriverPackInfo XML shapes, and converts each data row with the name-mapping helpers. If the
 * page is not in the map yet, the call returns false and the current list stays as it is.
 */
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// One tr of the driver-pack table, read by position: every cell is a td, so XmlSerializer
    /// tells the six fields apart only by their Order values. A row whose cells are in a different
    /// sequence will not map correctly.
    /// </summary>
    public class TableRow
    {
        [XmlElement("td", Order = 1)]
        public string driverPackVersion;
        [XmlElement("td", Order = 2)]
        public string version;
        [XmlElement("td", Order = 3)]
        public string softpaq;
        [XmlElement("td", Order = 4)]
        public string date;
        [XmlElement("td", Order = 5)]
        public ATagTableData softpaqExe;
        [XmlElement("td",Order = 6)]
        public ATagTableData releaseNotes;
    }

    /// <summary>
    /// Collects every tr under tbody in document order. Rows[0] is treated as the header row by
    /// GetWinPEVersionsFromWeb.
    /// </summary>
    public class TableBody
    {
        [XmlElement("tr")]
        public TableRow[] Rows;
    }

    /// <summary>
    /// Root shape of the cut-out table fragment. Only the tbody child is mapped; XmlSerializer
    /// ignores other elements and attributes, such as the id attribute.
    /// </summary>
    [XmlRoot("table", IsNullable = false)]
    public class WinPEDriverPackInfo
    {
        [XmlElement("tbody")]
        public TableBody Body;
    };

    public abstract class TROSMigration : TRBase
    {
        /// <summary>
        /// Display list of the twelve partition layouts, in this order. Name and Description are
        /// the same text here, and DescriptionWithRelease depends on that text starting with the
        /// two words "Windows 7" or "Windows 10".
        /// </summary>
        public static readonly IList<OSPartitionInfo> OSPartitionSelections = new ReadOnlyCollection<OSPartitionInfo>(new List<OSPartitionInfo>()
        {
            new OSPartitionInfo(OSPartition.Win7_64_GPT, "Windows 7 64-bit GPT", "Windows 7 64-bit GPT"),
            new OSPartitionInfo(OSPartition.Win7_32_MBR, "Windows 7 32-bit MBR", "Windows 7 32-bit MBR"),
            new OSPartitionInfo(OSPartition.Win7_64_MBR, "Windows 7 64-bit MBR", "Windows 7 64-bit MBR"),

            new OSPartitionInfo(OSPartition.Win7_EMBEDDED_64_GPT, "Windows 7 Embedded POSReady 64-bit GPT", "Windows 7 Embedded POSReady 64-bit GPT"),
            new OSPartitionInfo(OSPartition.Win7_EMBEDDED_32_MBR, "Windows 7 Embedded POSReady 32-bit MBR", "Windows 7 Embedded POSReady 32-bit MBR"),
            new OSPartitionInfo(OSPartition.Win7_EMBEDDED_64_MBR, "Windows 7 Embedded POSReady 64-bit MBR", "Windows 7 Embedded POSReady 64-bit MBR"),

            new OSPartitionInfo(OSPartition.Win10_64_GPT, "Windows 10 64-bit GPT", "Windows 10 64-bit GPT"),
            new OSPartitionInfo(OSPartition.Win10_32_MBR, "Windows 10 32-bit MBR", "Windows 10 32-bit MBR"),
            new OSPartitionInfo(OSPartition.Win10_64_MBR, "Windows 10 64-bit MBR", "Windows 10 64-bit MBR"),

            new OSPartitionInfo(OSPartition.Win10_IOT_64_GPT, "Windows 10 IoT 64-bit GPT", "Windows 10 IoT 64-bit GPT"),
            new OSPartitionInfo(OSPartition.Win10_IOT_32_MBR, "Windows 10 IoT 32-bit MBR", "Windows 10 IoT 32-bit MBR"),
            new OSPartitionInfo(OSPartition.Win10_IOT_64_MBR, "Windows 10 IoT 64-bit MBR", "Windows 10 IoT 64-bit MBR")
        });

        /// <summary>
        /// Key under which the downloaded driver-pack page is looked up in HttpUrlDownloads. It
        /// must match the key the downloader used when it stored the page.
        /// </summary>
        const string WINPE_DRIVERPACK_URL = "https://downloads.example/pub/caps-softpaq/cmit/WinPE_DriverPack.html";

        // Provide Win10 release Ids (builds) for supported Win10 release tokens
        public static readonly IList<WinReleaseInfo> WindowsReleases = new ReadOnlyCollection<WinReleaseInfo>(new List<WinReleaseInfo>()
         {
            new WinReleaseInfo(OSWin10.ReleaseId.TH1),
            new WinReleaseInfo(OSWin10.ReleaseId.TH2),
            new WinReleaseInfo(OSWin10.ReleaseId.RS1),
            new WinReleaseInfo(OSWin10.ReleaseId.RS2),
            new WinReleaseInfo(OSWin10.ReleaseId.RS3),
            new WinReleaseInfo(OSWin10.ReleaseId.RS4),
            new WinReleaseInfo(OSWin10.ReleaseId.RS5),
            new WinReleaseInfo(OSWin10.ReleaseId.RS6),
            new WinReleaseInfo(OSWin10.ReleaseId.RS7),
            new WinReleaseInfo(OSWin10.ReleaseId.R20H1)
         });

        /// <summary>
        /// Backing field for WinPEOSSelections. It stays null until the getter fills in the
        /// defaults or GetWinPEVersionsFromWeb stores parsed rows.
        /// </summary>
        private static IList<WinPEOSInfo> _WinPEOSSelections = null;
        public static IList<WinPEOSInfo> WinPEOSSelections
        {
            get
            {
                // The defaults are built only while the field is null. If GetWinPEVersionsFromWeb
                // has already run, its list is returned as it is and the defaults are never
                // created.
                if (_WinPEOSSelections == null)
                {
                    _WinPEOSSelections = new ReadOnlyCollection<WinPEOSInfo>(new List<WinPEOSInfo>()
                    {
                        new WinPEOSInfo(WinPEOS.WinPE30, "WinPE 3", "Windows 7-Based WinPE", "1.05", "sp71913", @"https://downloads.example/pub/softpaq/sp71501-72000/sp71913.exe"),
                        new WinPEOSInfo(WinPEOS.WinPE50, "WinPE 5", "Windows 8.1-Based WinPE","1.03", "sp71912", @"https://downloads.example/pub/softpaq/sp71501-72000/sp71912.exe"),
                        new WinPEOSInfo(WinPEOS.WinPE100, "WinPE 10", "Windows 10-Based WinPE","1.20", "sp77392", @"https://downloads.example/pub/softpaq/sp77001-77500/sp77392.exe")
                    });
                }
                return _WinPEOSSelections;
            }
        }

        /// <summary>
        /// Returns true only when a stored page was found and parsed into a table. On either
        /// failure it logs an error and leaves WinPEOSSelections untouched.
        /// </summary>
        public static bool GetWinPEVersionsFromWeb()
        {
            bool bResult = true;
            DownloadItem dlHTMLItem = null;
            Logger.Default.WriteLine("Attempting to use results of WinPE HTML download...");
            // TryGetValue leaves dlHTMLItem null when the key is absent, and the check below
            // relies on that. The page text is then taken from the item's ToString().
            Models.CustomAppMsg.HttpUrlDownloads.TryGetValue(WINPE_DRIVERPACK_URL, out dlHTMLItem);
            if (dlHTMLItem != null)
            {
                Logger.Default.WriteLine("Using results of WinPE HTML download.");
                WinPEDriverPackInfo winpeDPInfo = GetWinPEDriverPackInfo(dlHTMLItem.ToString());
                if (winpeDPInfo != null)
                {
                    List<WinPEOSInfo> newWinPE = new List<WinPEOSInfo>();
                    // Starts at 1 so the header row is not converted. Example: a table with four
                    // tr elements gives three candidate packs, and a table with only the header
                    // row gives an empty list, which still replaces the current one.
                    int count = winpeDPInfo.Body.Rows.Length;
                        for (int i = 1; i < count; i++) // Header is implied in first row as first putting in the header in HTML page caused strange doubling of the tags
                        {
                            TableRow driverPack = winpeDPInfo.Body.Rows[i];

                            // Skip WinPE 4
                            if (driverPack.driverPackVersion.StartsWith("WinPE 4"))
                                continue;

                            // The id and description come from the name-mapping helpers. Version,
                            // softpaq and URL are copied straight from the cells, and an
                            // unrecognised name still gets a row, with id UNSUPPORTED.
                            WinPEOSInfo wOS = new WinPEOSInfo(WinPEIDFromName(driverPack.driverPackVersion),
                                                                driverPack.driverPackVersion, WinPEDescriptionFromName(driverPack.driverPackVersion),
                                                                driverPack.version, driverPack.softpaq, driverPack.softpaqExe.anchorTag.href);
                            newWinPE.Add(wOS);
                        }
                    // Swaps the whole list in one assignment, so readers holding the old
                    // ReadOnlyCollection keep seeing the old entries.
                    _WinPEOSSelections = new ReadOnlyCollection<WinPEOSInfo>(newWinPE);
                }
                else
                {
                    bResult = false;
                    Logger.Default.Error("Could not get WinPE Driver Pack info.", false);
                }
            }
            else
            {
                bResult = false;
                Logger.Default.Error("Could not get WinPE Driver Pack HTML.", false);
            }
            return bResult;
        }

        /// <summary>
        /// Returns the deserialized table, or null when the opening tag with id WinPEDriverPacks or
        /// the closing table tag cannot be found. The fragment must be well-formed XML, because
        /// XmlSerializer throws InvalidOperationException otherwise.
        /// </summary>
        private static WinPEDriverPackInfo GetWinPEDriverPackInfo(string sWinPEDriverPackHTML)
        {
            WinPEDriverPackInfo winpeListing = null;
            string sTargetListing = string.Empty;
            // The search is an exact, case-sensitive ordinal match on this tag, so any other
            // attribute order or spacing in the page is not found.
            int index = sWinPEDriverPackHTML.IndexOf(@"<table id=""WinPEDriverPacks"">");
            if (index != -1)
            {
                // endIndex is measured from the start of the table, not from the start of the
                // page, so it can be used directly as a length.
                int endIndex = sWinPEDriverPackHTML.Substring(index).IndexOf("</table>");
                if (endIndex != -1)
                {
                    // Takes the text from the opening tag through the end of the first closing
                    // tag. Example: with index 100 and endIndex 50, the length is 58, covering
                    // characters 100 to 157.
                    sTargetListing = sWinPEDriverPackHTML.Substring(index, endIndex + "</table>".Length);
                    if (sTargetListing != string.Empty)
                    {
                        // The writer is not disposed, because disposing it would also close the
                        // stream before it is read. The stream itself is disposed by the using
                        // block below.
                        MemoryStream stream = new MemoryStream();
                        StreamWriter writer = new StreamWriter(stream);
                        writer.Write(sTargetListing);
                        writer.Flush();
                        // Flush pushes the written text into the stream, and rewinding lets the
                        // deserializer read from the first byte instead of the end.
                        stream.Position = 0;

                        using (stream)
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(WinPEDriverPackInfo));
                            winpeListing = (WinPEDriverPackInfo)serializer.Deserialize(stream);
                        }
                    }
                }
                else
                {
                    string sMsg = "End table tag not found in HTML.  Something is really messed up.";
                    Logger.Default.Error(sMsg, false);
                }
            }
            else
            {
                string sMsg = "'WinPEDriverPacks' table tag id not found in HTML.";
                Logger.Default.Error(sMsg, false);
            }
            return winpeListing;
        }

        /// <summary>Determine if HTML name of a WinPE version maps to our definition.</summary>
        private static WinPEOS WinPEIDFromName(string sWinPEName)
        {
            WinPEOS enumWinpe;
            // The checks run in order and test for a substring, so the first match wins. Example:
            // "WinPE 10" has no "3" or "5" and maps to WinPE100.
            if (sWinPEName.Contains("3"))
                enumWinpe = WinPEOS.WinPE30;
            else if (sWinPEName.Contains("5"))
                enumWinpe = WinPEOS.WinPE50;
            else if (sWinPEName.Contains("10"))
                enumWinpe = WinPEOS.WinPE100;
            else
            {
                Logger.Default.Error("Unsupported WinPE version: " + sWinPEName, false);
                enumWinpe = WinPEOS.UNSUPPORTED;
            }

            return enumWinpe;
        }

        /// <summary>Get a formatted description of a WinPE version given its shorted name.</summary>
        /// <remarks>
        /// On the HTML page, WinPE does not have a description associated with it.
        /// This method will give us something closer to what we display per the EDD.
        /// </remarks>
        private static string WinPEDescriptionFromName(string sWinPEName)
        {
            string sDesc;
            // Uses the same substring order as WinPEIDFromName so that the id and description of a
            // row agree. An unmatched name falls back to the raw name itself.
            if (sWinPEName.Contains("3"))
                sDesc = "Windows 7-Based WinPE";
            else if (sWinPEName.Contains("5"))
                sDesc = "Windows 8.1-Based WinPE";
            else if (sWinPEName.Contains("10"))
                sDesc = "Windows 10-Based WinPE";
            else
            {
                Logger.Default.Error("Unsupported WinPE version: " + sWinPEName, false);
                sDesc = sWinPEName;
            }

            return sDesc;
        }

        /// <summary>
        /// Every value here must also be added to the IsGPT or IsMBR, Is64bit or Is32Bit, and
        /// IsWin7 or IsWin10 predicates below, because each value is listed by hand.
        /// </summary>
        public enum OSPartition
        {
            Win7_64_GPT = 0,
            Win7_32_MBR,
            Win7_64_MBR,
            Win7_EMBEDDED_64_GPT,
            Win7_EMBEDDED_32_MBR,
            Win7_EMBEDDED_64_MBR,
            Win10_64_GPT,
            Win10_32_MBR,
            Win10_64_MBR,
            Win10_IOT_64_GPT,
            Win10_IOT_32_MBR,
            Win10_IOT_64_MBR
        }

        public class OSPartitionInfo
        {
            public OSPartition Id { get; private set; }
            public string Name { get; private set; }
            public string Description { get; private set; }

            public OSPartitionInfo(OSPartition id, string name, string description)
            {
                Id = id;
                Name = name;
                Description = description;
            }

            /// <summary>
            /// True for the four 64-bit GPT layouts. Together with IsMBR, it gives exactly one true
            /// result for each of the twelve values.
            /// </summary>
            public bool IsGPT
            {
                get
                {
                    return (Id == OSPartition.Win10_64_GPT ||
                            Id == OSPartition.Win10_IOT_64_GPT ||
                            (Id == OSPartition.Win7_64_GPT) ||
                            Id == OSPartition.Win7_EMBEDDED_64_GPT);
                }
            }

            public bool IsMBR
            {
                get
                {
                    return (Id == OSPartition.Win10_32_MBR ||
                            Id == OSPartition.Win10_IOT_32_MBR ||
                            Id == OSPartition.Win10_64_MBR ||
                            Id == OSPartition.Win10_IOT_64_MBR ||
                            Id == OSPartition.Win7_32_MBR ||
                            Id == OSPartition.Win7_EMBEDDED_32_MBR ||
                            Id == OSPartition.Win7_64_MBR ||
                            Id == OSPartition.Win7_EMBEDDED_64_MBR);
                }
            }

            /// <summary>
            /// True for the Win7 embedded and Win10 IoT layouts, which are six of the twelve
            /// values.
            /// </summary>
            public bool IsEmbedded
            {
                get { return (Id == OSPartition.Win7_EMBEDDED_32_MBR || Id == OSPartition.Win7_EMBEDDED_64_GPT || Id == OSPartition.Win7_EMBEDDED_64_MBR ||
                              Id == OSPartition.Win10_IOT_32_MBR || Id == OSPartition.Win10_IOT_64_GPT || Id == OSPartition.Win10_IOT_64_MBR); }
            }

            public bool IsWin10
            {
                get { return (Id == OSPartition.Win10_32_MBR || Id == OSPartition.Win10_64_GPT || Id == OSPartition.Win10_64_MBR ||
                              Id == OSPartition.Win10_IOT_32_MBR || Id == OSPartition.Win10_IOT_64_GPT || Id == OSPartition.Win10_IOT_64_MBR); }
            }

            public bool IsWin7
            {
                get { return (Id == OSPartition.Win7_32_MBR || Id == OSPartition.Win7_64_GPT || Id == OSPartition.Win7_64_MBR ||
                              Id == OSPartition.Win7_EMBEDDED_32_MBR || Id == OSPartition.Win7_EMBEDDED_64_GPT || Id == OSPartition.Win7_EMBEDDED_64_MBR); }
            }

            /// <summary>
            /// Together with Is32Bit, it covers all twelve values once. Every GPT layout is also
            /// 64-bit.
            /// </summary>
            public bool Is64bit
            {
                get
                {
                    return (Id == OSPartition.Win10_64_GPT || Id == OSPartition.Win10_64_MBR ||
                            Id == OSPartition.Win10_IOT_64_GPT || Id == OSPartition.Win10_IOT_64_MBR ||
                            Id == OSPartition.Win7_64_GPT || Id == OSPartition.Win7_64_MBR ||
                            Id == OSPartition.Win7_EMBEDDED_64_GPT || Id == OSPartition.Win7_EMBEDDED_64_MBR);
                }
            }

            public bool Is32Bit
            {
                get
                {
                    return (Id == OSPartition.Win10_32_MBR || Id == OSPartition.Win10_IOT_32_MBR || Id == OSPartition.Win7_32_MBR || Id == OSPartition.Win7_EMBEDDED_32_MBR);
                }
            }

            public string DescriptionWithRelease(OSWin10.ReleaseId releaseId)
            {
                // Only the leading words are handed to OSWin10 to add release text, and the
                // remaining words are appended after them.
                string desc = Description;
                // assumes it's two more words with version being first
                string[] descWords = desc.Split(' ');
                // A one-word description is returned unchanged.
                if (descWords.Length > 1)
                {
                    // Example: "Windows 10 64-bit GPT" passes "Windows 10" with the release, then
                    // appends " 64-bit GPT". A two-word description gets an empty tail, so the
                    // result ends with a trailing space.
                    desc = OSWin10.AddVersionReleaseToDescription(string.Join(" ", descWords, 0, 2), releaseId) + " " + string.Join(" ", descWords, 2, descWords.Length - 2);
                }

                return desc;
            }
        }

        public class WinReleaseInfo
        {
            public OSWin10.ReleaseId ReleaseId { get; private set; }
            public string Name { get;  private set; }

            /// <summary>
            /// Name is fixed at construction. It is the Strings.OS_RELEASEID_FMT resource filled
            /// with the text returned by OSWin10.ToVersionRelease, and the version out value is
            /// discarded.
            /// </summary>
            public WinReleaseInfo(OSWin10.ReleaseId releaseId)
            {
                ReleaseId = releaseId;
                string version; // not using it, just need the name
                Name = string.Format(Strings.OS_RELEASEID_FMT, OSWin10.ToVersionRelease(releaseId, out version, true));  // format - Version # (Release Id)
            }

            /// <summary>
            /// Linear search that returns true on the first equal id. An empty list gives false,
            /// and a null list throws NullReferenceException in the foreach.
            /// </summary>
            public bool IsMatched(List <OSWin10.ReleaseId> releaseIds)
            {
                foreach (OSWin10.ReleaseId r in releaseIds)
                {
                    if (ReleaseId == r)
                        return true;
                }
                return false;
            }

        }

        public enum WinPEOS
        {
            WinPE30,
            WinPE50,
            WinPE100,
            /// <summary>
            /// Value produced by WinPEIDFromName for a name it cannot match. Such rows still enter
            /// WinPEOSSelections.
            /// </summary>
            UNSUPPORTED
        }
        public class WinPEOSInfo
        {
            public WinPEOS Id { get; private set; }
            public string Name { get; private set; }
            public string Description { get; private set; }
            public string Version { get; private set; }
            public string Softpaq { get; private set; }
            public string Url { get; private set; }


            public WinPEOSInfo(WinPEOS id, string name, string description, string version, string softpaq, string url)
            {
                Id = id;
                Name = name;
                Description = description;
                Version = version;
                Softpaq = softpaq;
                Url = url;
            }
        }

        /// <summary>
        /// Protected constructor, so only derived types can create instances. All the selection
        /// lists above are static and can be used without an instance.
        /// </summary>
        protected TROSMigration() : base(null) { }

        public enum TPMVersion
        {
            TPM12 = 0,
            TPM20
        }
        public class TPMVersionInfo
        {
            public TPMVersion Id { get; private set; }
            public string SelectionName { get; private set; }
            public string Version { get; private set; }

            public TPMVersionInfo(TPMVersion id, string selName, string version)
            {
                Id = id;
                SelectionName = selName;
                Version = version;
            }
        }

        /// <summary>
        /// TPM choices in display order, each pairing a label with its bare version string.
        /// </summary>
        public static readonly IList<TPMVersionInfo> TPMVersionSelections = new ReadOnlyCollection<TPMVersionInfo>(new List<TPMVersionInfo>()
        {
            new TPMVersionInfo(TPMVersion.TPM12, "TPM 1.2", "1.2"),
            new TPMVersionInfo(TPMVersion.TPM20, "TPM 2.0", "2.0"),
        });

        public enum DeploymentTool
        {
            MS_SCCM = 0,
            Other
        }
        public class DeploymentToolInfo
        {
            public DeploymentTool Id { get; private set; }
            public string Name { get; private set; }
            public string Description { get; private set; }

            public DeploymentToolInfo(DeploymentTool id, string name, string description)
            {
                Id = id;
                Name = name;
                Description = description;
            }
        }

        /// <summary>
        /// Deployment tool choices in display order, where Name and Description carry the same
        /// text.
        /// </summary>
        public static readonly IList<DeploymentToolInfo> DeploymentToolSelections = new ReadOnlyCollection<DeploymentToolInfo>(new List<DeploymentToolInfo>()
        {
            new DeploymentToolInfo(DeploymentTool.MS_SCCM, "MS SCCM", "MS SCCM"),
            new DeploymentToolInfo(DeploymentTool.Other, "Other", "Other")
        });

    }
}
