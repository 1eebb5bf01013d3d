using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The vendor's knowledge base: rules that add, update, remove or ignore drivers, BIOS
    /// releases and SoftPaqs beyond what the reference configuration says. The knowledge base file
    /// (common/latest.zip, or the same zip inside the signed latest.cab) holds one or more XML
    /// files, each a &lt;KnowledgeBase&gt; with any of the &lt;Urls&gt;, &lt;Drivers&gt;,
    /// &lt;BIOS&gt; and &lt;Softpaqs&gt; lists; the lists of all files are joined.
    /// A rule applies through its &lt;Info&gt; entries: the first one whose &lt;IsApplicable&gt;
    /// conditions the analysed configuration meets decides the action and its weight.
    /// </summary>
    public partial class KnowledgeBase
    {
        #region Types

        /// <summary>
        /// What a knowledge base rule does to its item.
        /// </summary>
        public enum Action
        {
            Undefined,
            /// <summary>Add the item as recommended when it is missing.</summary>
            Recommended,
            /// <summary>Add the item as critical when it is missing.</summary>
            Critical,
            /// <summary>Update the item when it is older than the rule's version.</summary>
            Update,
            /// <summary>Replace the item when it is at the rule's version.</summary>
            Remove
        }

        /// <summary>
        /// The weight of a rule's recommendation. NotSet when the rule gives none.
        /// </summary>
        public enum KnowledgeType
        {
            NotSet,
            Undefined,
            Recommended,
            Critical
        }

        /// <summary>
        /// How a driver rule is used: Include applies its action; Ignore drops matching devices
        /// from the recommendations, IgnoreExcept keeps them; InfRequired marks the SoftPaq of a
        /// matching device as needing an INF install.
        /// </summary>
        public enum KBDriverModes
        {
            Include,
            Ignore,
            IgnoreExcept,
            InfRequired
        }

        /// <summary>
        /// How a device stands against a knowledge base driver.
        /// </summary>
        public enum ComparisonOp
        {
            Undefined,
            Exist,
            NotExist,
            EqualTo,
            LessThan,
            GreaterThan
        }

        /// <summary>
        /// An item that may carry applicability conditions.
        /// </summary>
        public class KBNode
        {
            [XmlElement("IsApplicable")]
            public ConditionItems IsApplicable { get; set; }
        }

        /// <summary>
        /// One way a rule may apply: its action, weight and comments, under its conditions.
        /// </summary>
        public class KBInfo : KBNode
        {
            [XmlAttribute("Action")]
            public Action Action { get; set; }

            [XmlAttribute("Type")]
            public KnowledgeType Type { get; set; }

            public string Comments { get; set; }
        }

        /// <summary>
        /// A BIOS release rule: the release by version and/or date.
        /// </summary>
        public class KBBIOS
        {
            public string Version { get; set; }

            public string BIOSDate { get; set; }

            [XmlElement("Info")]
            public KBInfo[] Info { get; set; }
        }

        /// <summary>
        /// A driver rule: the device (by device ID prefix and class) and the driver the rule is
        /// about, its SoftPaq, and what to do.
        /// </summary>
        public partial class KBDriver
        {
            [XmlAttribute("Mode")]
            public KBDriverModes Mode { get; set; }

            public string DeviceId { get; set; }
            public string ClassGuid { get; set; }
            public string ClassName { get; set; }
            public string ClassDesc { get; set; }
            public string FriendlyName { get; set; }
            public string Manufacturer { get; set; }
            public string DriverProvider { get; set; }
            public string DriverDate { get; set; }
            public string DriverVersion { get; set; }

            /// <summary>
            /// Whether the rule is about devices that are not present (offline) on the target.
            /// </summary>
            public bool Offline { get; set; }

            public KBSoftpaq Softpaq { get; set; }

            [XmlElement("Info")]
            public KBInfo[] Info { get; set; }
        }

        /// <summary>
        /// A SoftPaq rule: a release type that overrides the SoftPaq's own, its place in the
        /// install order (higher installs first), and the recommendation lists it is left out of.
        /// </summary>
        public partial class KBSoftpaq
        {
            public string Id { get; set; }

            public string ReleaseTypeOverride { get; set; }

            [XmlAttribute("InstallSequence")]
            public int InstallSequence { get; set; }

            [XmlArray("IgnoreRecommendations")]
            [XmlArrayItem("IgnoreRecommendation")]
            public IgnoreRecommendation[] IgnoreRecommendations { get; set; }
        }

        /// <summary>
        /// Leaves a SoftPaq out of one category's recommendations in one workflow; None in either
        /// stands for all.
        /// </summary>
        public class IgnoreRecommendation
        {
            [XmlAttribute("Category")]
            public RecommendationCategory Category { get; set; }

            [XmlAttribute("Workflow")]
            public WorkFlowType Workflow { get; set; }
        }

        public class KBUrl
        {
            [XmlAttribute("Name")]
            public string Name { get; set; }

            [XmlText]
            public string Value { get; set; }
        }

        /// <summary>
        /// The rules of the knowledge base (one knowledge base file, or all of them joined).
        /// </summary>
        [XmlRoot("KnowledgeBase")]
        public class KBItems
        {
            [XmlArray("Urls")]
            [XmlArrayItem("Url")]
            public KBUrl[] Urls { get; set; } = new KBUrl[0];

            [XmlArray("Drivers")]
            [XmlArrayItem("Driver")]
            public KBDriver[] Drivers { get; set; } = new KBDriver[0];

            [XmlArray("BIOS")]
            [XmlArrayItem("BIOS")]
            public KBBIOS[] BIOS { get; set; } = new KBBIOS[0];

            [XmlArray("Softpaqs")]
            [XmlArrayItem("Softpaq")]
            public KBSoftpaq[] Softpaqs { get; set; } = new KBSoftpaq[0];

            internal void Add(KBItems other)
            {
                Urls = Urls.Concat(other.Urls ?? new KBUrl[0]).ToArray();
                Drivers = Drivers.Concat(other.Drivers ?? new KBDriver[0]).ToArray();
                BIOS = BIOS.Concat(other.BIOS ?? new KBBIOS[0]).ToArray();
                Softpaqs = Softpaqs.Concat(other.Softpaqs ?? new KBSoftpaq[0]).ToArray();
            }
        }

        /// <summary>
        /// Links the knowledge base names.
        /// </summary>
        public static class Urls
        {
            public const string UwpInstallNote = "UwpInstallNote";
            public const string UwpInstallNoteDefault = "https://support.vendor.example/document/uwp-install-notes";

            /// <summary>
            /// The link the knowledge base gives under a name, or the default when it gives none.
            /// </summary>
            public static string Get(string name, string defaultUrl)
            {
                KBUrl url = Items?.Urls.FirstOrDefault(u => string.Equals(u.Name, name, StringComparison.OrdinalIgnoreCase));
                return string.IsNullOrEmpty(url?.Value) ? defaultUrl : url.Value.Trim();
            }
        }

        #endregion Types

        private const string LOCAL_KB_FOLDER = "common";
        private const string LOCAL_KB_FILENAME = "latest.zip";

        private KnowledgeBase()
        {
        }

        public static KnowledgeBase Instance { get; } = new KnowledgeBase();

        /// <summary>
        /// The rules; null until Init has run (an unreadable knowledge base gives no rules).
        /// </summary>
        public static KBItems Items { get; private set; }

        /// <summary>
        /// Reads the knowledge base: the downloaded one, or with useLocalKB the one kept in the
        /// offline repository (&lt;repository&gt;\kb\common\latest.zip). Without a readable knowledge
        /// base there are no rules.
        /// </summary>
        public static void Init(bool useLocalKB, MemoryStream kbStream)
        {
            var items = new KBItems();
            try
            {
                if (useLocalKB)
                {
                    string path = Path.Combine(Settings.Default.OfflineRepositoryPath, Settings.Default.OfflineKBRelativePath, LOCAL_KB_FOLDER, LOCAL_KB_FILENAME);
                    Logger.Default.WriteLine($"Reading the local knowledge base {path}");
                    using (var stream = new MemoryStream(File.ReadAllBytes(path)))
                    {
                        Read(stream, items);
                    }
                }
                else if (kbStream != null)
                {
                    Read(kbStream, items);
                }
            }
            catch (Exception ex)
            {
                Logger.Default.Error("Knowledge base cannot be read.");
                Logger.Default.HandledException(ex);
                items = new KBItems();
            }

            Logger.Default.WriteLine($"Knowledge base: {items.Drivers.Length} driver, {items.BIOS.Length} BIOS and {items.Softpaqs.Length} SoftPaq rules");
            Items = items;
        }

        /// <summary>
        /// A zip of knowledge base files (or one knowledge base XML file) into items.
        /// </summary>
        private static void Read(MemoryStream stream, KBItems items)
        {
            var serializer = new XmlSerializer(typeof(KBItems));
            byte[] bytes = stream.ToArray();
            if (bytes.Length > 1 && bytes[0] == 'P' && bytes[1] == 'K')
            {
                using (var archive = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries.Where(e => e.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)))
                    {
                        using (Stream entryStream = entry.Open())
                        {
                            items.Add((KBItems)serializer.Deserialize(entryStream));
                        }
                    }
                }
            }
            else
            {
                items.Add((KBItems)serializer.Deserialize(new MemoryStream(bytes)));
            }
        }

        /// <summary>
        /// Whether the analysed configuration meets the node's conditions; a node without
        /// conditions always applies.
        /// </summary>
        public bool IsApplicable(KBNode node)
        {
            return node?.IsApplicable == null || node.IsApplicable.IsMet(TRKey.AnalysisTarget);
        }

        /// <summary>
        /// The first of a rule's Info entries that applies to the analysed configuration, with
        /// defaultAction for an entry that names no action; null when none applies.
        /// </summary>
        public KBInfo ProcessKBInfos(KBInfo[] infos, Action defaultAction)
        {
            KBInfo info = infos?.FirstOrDefault(i => IsApplicable(i));
            if (info == null)
            {
                return null;
            }

            return new KBInfo
            {
                Action = info.Action == Action.Undefined ? defaultAction : info.Action,
                Type = info.Type,
                Comments = info.Comments,
                IsApplicable = info.IsApplicable
            };
        }

        /// <summary>
        /// The conditions of an &lt;IsApplicable&gt; element, e.g.
        /// &lt;IsApplicable&gt;&lt;BIOS Family="F10"/&gt;&lt;/IsApplicable&gt;: the BIOS family, the platform
        /// (system ID) and the OS version (major.minor, "11.0" for Windows 11) and release a
        /// configuration must have. Each kind given must be met by one of its entries. A value the
        /// configuration does not have (an older capture) does not rule it out.
        /// </summary>
        [XmlRoot("IsApplicable")]
        public class ConditionItems
        {
            [XmlElement("BIOS")]
            public Condition[] BIOS { get; set; }

            [XmlElement("Platform")]
            public Condition[] Platforms { get; set; }

            [XmlElement("OS")]
            public Condition[] OSes { get; set; }

            public class Condition
            {
                [XmlAttribute("Family")]
                public string Family { get; set; }

                [XmlAttribute("SystemID")]
                public string SystemID { get; set; }

                [XmlAttribute("Version")]
                public string Version { get; set; }

                [XmlAttribute("Release")]
                public string Release { get; set; }
            }

            internal bool IsMet(TRKey target)
            {
                if (target == null)
                {
                    return true;
                }

                return Meets(BIOS, target.BIOSFamily, c => c.Family)
                    && Meets(Platforms, target.SystemID, c => c.SystemID)
                    && Meets(OSes, target.OSVersionName, c => c.Version)
                    && Meets(OSes, string.IsNullOrEmpty(target.DisplayVersion) ? target.ReleaseId : target.DisplayVersion, c => c.Release);
            }

            private static bool Meets(Condition[] conditions, string value, Func<Condition, string> conditionValue)
            {
                var named = conditions?.Select(conditionValue).Where(v => !string.IsNullOrEmpty(v)).ToArray();
                if (named == null || named.Length == 0 || string.IsNullOrEmpty(value))
                {
                    return true;
                }
                return named.Any(v => string.Equals(v.Trim(), value, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// The firmware an update carries (the &lt;Firmware&gt; of an UpdateInfo's &lt;Content&gt;).
        /// </summary>
        public class KBFirmware
        {
        }

        /// <summary>
        /// Reads a node of a configuration or knowledge base as an object.
        /// </summary>
        public class InfoBase
        {
            /// <summary>
            /// The node as a T, whatever the node's name (e.g. an UpdateInfo as a KBSoftpaq).
            /// </summary>
            public static T DeserializeNode<T>(XmlNode node)
            {
                var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(node.Name));
                using (var reader = new XmlNodeReader(node))
                {
                    return (T)serializer.Deserialize(reader);
                }
            }
        }

        /// <summary>
        /// The fields of an UpdateInfo of a configuration's solutions.
        /// </summary>
        public static class UpdateInfoFields
        {
            public const string COL_UPDATEINFO_ID = "Id";
        }
    }
}
