using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Checks the files a reference configuration's SoftPaqs install (their UpdateInfo's
    /// DetailFileInformation) on this computer, and adds what was found to a captured
    /// configuration.
    /// </summary>
    internal static class DetailFileInformationAnalyzer
    {
        private const string ELEMENT = "DetailFileInformation";

        /// <summary>
        /// The operating system as the file details name it: W11_ and the release for Windows 11,
        /// WT64_ (WT32_) and the release for Windows 10, e.g. "W11_23H2".
        /// </summary>
        public static string BuildTargetOSTag(TRKey key)
        {
            return BuildTargetOSTag(key.DisplayVersion, key.ReleaseId, key.OSBuildId, key.OSArchitecture);
        }

        /// <summary>
        /// The tag of an operating system given by its release (display version, else release ID),
        /// build and architecture; the CVA's INF folder lists name the driver pack's OS by it too.
        /// </summary>
        public static string BuildTargetOSTag(string displayVersion, string releaseId, string buildId, string architecture)
        {
            string release = string.IsNullOrEmpty(displayVersion) ? releaseId : displayVersion;
            string os = PlatformList.OsWin11.IsWindows11(buildId) ? "W11" : (architecture ?? string.Empty).Contains("32") ? "WT32" : "WT64";
            return string.IsNullOrEmpty(release) ? os : $"{os}_{release.ToUpperInvariant()}";
        }

        /// <summary>
        /// The files of the reference's SoftPaqs for the operating system: those whose OS is the
        /// tag, the tag's Windows without a release, or not given.
        /// </summary>
        public static DetailFileInformationCollection LoadFromReferenceFile(StreamReader referenceXml, string targetOSTag)
        {
            var files = new DetailFileInformationCollection(targetOSTag);
            foreach (var updateInfo in Load(referenceXml).Descendants("UpdateInfo"))
            {
                string id = (string)updateInfo.Element("Id");
                string category = (string)updateInfo.Element("Category");
                foreach (var detail in updateInfo.Elements(ELEMENT).Elements("FileDetail"))
                {
                    string os = ((string)detail.Element("OS") ?? string.Empty).Trim();
                    if (os.Length == 0 || os.Equals(targetOSTag, StringComparison.OrdinalIgnoreCase) ||
                        targetOSTag.StartsWith(os + "_", StringComparison.OrdinalIgnoreCase))
                    {
                        files.Add(new DetailFileInfo(id, category, (string)detail.Element("FileName"), (string)detail.Element("Directory"), (string)detail.Element("Version"), os));
                    }
                }
            }
            return files;
        }

        /// <summary>
        /// Looks for each file on this computer: whether it is there, its version and whether
        /// that is older than the version the SoftPaq installs.
        /// </summary>
        public static void CheckFilesOnTargetSystem(DetailFileInformationCollection files)
        {
            foreach (var file in files.GetSoftPaqIds().SelectMany(files.GetBySoftPaqId))
            {
                string path = ExpandDirectory(file.FullPath);
                file.Exists = File.Exists(path);
                file.InstalledVersion = string.Empty;
                file.IsOutdated = false;
                if (!file.Exists)
                {
                    continue;
                }

                var info = FileVersionInfo.GetVersionInfo(path);
                file.InstalledVersion = $"{info.FileMajorPart}.{info.FileMinorPart}.{info.FileBuildPart}.{info.FilePrivatePart}";
                file.IsOutdated = Version.TryParse(file.ExpectedVersion, out var expected) && Version.TryParse(file.InstalledVersion, out var installed) && installed < expected;
            }
            files.MarkCheckResultsComplete();
        }

        /// <summary>
        /// The captured configuration with the checked files added under its root, replacing any
        /// added before.
        /// </summary>
        public static StreamReader InjectIntoTargetXml(StreamReader targetXml, DetailFileInformationCollection files)
        {
            var document = Load(targetXml);
            document.Root.Element(ELEMENT)?.Remove();
            document.Root.Add(new XElement(ELEMENT, new XAttribute("TargetOS", files.TargetOSVersion),
                files.GetSoftPaqIds().Select(id => new XElement("SoftPaq", new XAttribute("Id", id),
                    files.GetBySoftPaqId(id).Select(f => new XElement("File",
                        new XAttribute("Name", f.FileName), new XAttribute("Directory", f.Directory), new XAttribute("ExpectedVersion", f.ExpectedVersion),
                        new XAttribute("InstalledVersion", f.InstalledVersion), new XAttribute("Exists", f.Exists), new XAttribute("IsOutdated", f.IsOutdated)))))));

            var text = new StringBuilder();
            using (var writer = new Utf16StringWriter(text))
            {
                document.Save(writer);
            }
            return new StreamReader(new MemoryStream(Encoding.Unicode.GetBytes(text.ToString())), Encoding.Unicode);
        }

        private static XDocument Load(StreamReader xml)
        {
            xml.DiscardBufferedData();
            xml.BaseStream.Seek(0, SeekOrigin.Begin);
            return XDocument.Parse(XmlHelper.RemoveInvalidChars(xml.ReadToEnd()));
        }

        /// <summary>
        /// The folder tokens of the file details (&lt;WINDIR&gt;, &lt;WINSYSDIR&gt;,
        /// &lt;PROGRAMFILESDIR&gt;) and environment variables, expanded.
        /// </summary>
        private static string ExpandDirectory(string path)
        {
            string windows = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            return Environment.ExpandEnvironmentVariables(path
                    .Replace("<WINSYSDIR>", Environment.GetFolderPath(Environment.SpecialFolder.System))
                    .Replace("<WINDIR>", windows)
                    .Replace("<PROGRAMFILESDIR>", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)))
                .Replace('\\', Path.DirectorySeparatorChar);
        }

        private class Utf16StringWriter : StringWriter
        {
            public Utf16StringWriter(StringBuilder text) : base(text)
            {
            }

            public override Encoding Encoding => Encoding.Unicode;
        }
    }
}
