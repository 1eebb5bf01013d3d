using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The configuration file of a run and the folders derived from the settings. The settings
    /// themselves stay in Settings.Default: a configuration file holds them in the userSettings
    /// section of a .config file, as the application's own .config file does. /File: names another
    /// such file, which LoadSettings reads over the defaults.
    /// </summary>
    public partial class CfgSettings
    {
        #region Option enums

        /// <summary>
        /// How downloads are laid out under the download folder (Settings.DownloadOption).
        /// </summary>
        public enum DownloadOption
        {
            SingleFolder,
            SeparateFoldersByNames,
        }

        /// <summary>
        /// Where SoftPaqs are downloaded from (Settings.ServerOption).
        /// </summary>
        public enum ServerOption
        {
            HPFTPSite,
            FileShareServer,
            CustomServer,
        }

        /// <summary>
        /// How a custom download server is logged on to (Settings.LogonType).
        /// </summary>
        public enum LogonType
        {
            Anonymous,
            Normal,
        }

        #endregion Option enums

        private const string SETTINGS_SECTION = "userSettings";
        private const string INSTALL_ALL_FILENAME = "InstallAll.cmd";
        private const string RESULT_FILENAME = "Readme.html";
        private const string CATEGORY_ARG = "/Category:";

        private static readonly string SettingsElement = typeof(Settings).FullName;

        public static CfgSettings Default { get; } = new CfgSettings();

        private string _currentProductName;

        /// <summary>
        /// The configuration file the settings were read from.
        /// </summary>
        public string ConfigFile { get; private set; }

        /// <summary>
        /// True when /File: named the configuration file and it was read.
        /// </summary>
        public bool IsCustomConfigFile { get; private set; }

        /// <summary>
        /// True when /DownloadFolder: (or /SoftpaqDownloadFolder:) set the download folder.
        /// </summary>
        public bool IsDownloadFolderFromCmdLine { get; set; }

        /// <summary>
        /// The application's own configuration file.
        /// </summary>
        public string DefaultConfigFile => AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

        /// <summary>
        /// True when /Category: is on the command line, so the categories were chosen for this run.
        /// </summary>
        public bool IsCategoryFromCmdLine => Environment.GetCommandLineArgs().Skip(1)
            .Any(a => a.Trim('\'', '"').StartsWith(CATEGORY_ARG, StringComparison.CurrentCultureIgnoreCase));

        /// <summary>
        /// The product name (model) of this computer; empty when it cannot be read.
        /// </summary>
        public string CurrentProductName
        {
            get
            {
                if (_currentProductName == null)
                {
                    _currentProductName = string.Empty;
                    try
                    {
                        using (var searcher = new ManagementObjectSearcher("SELECT Model FROM Win32_ComputerSystem"))
                        {
                            foreach (ManagementBaseObject item in searcher.Get())
                            {
                                _currentProductName = item["Model"]?.ToString().Trim() ?? string.Empty;
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Default?.Verbose("Reading the product name failed: " + ex.Message);
                    }
                }
                return _currentProductName;
            }
        }

        #region Configuration file

        /// <summary>
        /// Reads the settings of a configuration file over the current ones. Without a file the
        /// application's own configuration, already read by Settings.Default, stays in use. A
        /// setting the file does not hold keeps its value; a file that cannot be read changes
        /// nothing.
        /// </summary>
        public void LoadSettings(string configFile)
        {
            IsCustomConfigFile = false;
            ConfigFile = DefaultConfigFile;
            if (string.IsNullOrEmpty(configFile))
                return;

            try
            {
                var path = Path.GetFullPath(configFile);
                var doc = new XmlDocument();
                doc.Load(path);
                var section = doc.SelectSingleNode($"/configuration/{SETTINGS_SECTION}/{SettingsElement}");
                if (section == null)
                    throw new ConfigurationErrorsException($"{path} has no {SETTINGS_SECTION} section.");

                foreach (XmlElement setting in section.SelectNodes("setting"))
                {
                    var property = Settings.Default.Properties[setting.GetAttribute("name")];
                    if (property == null || IsReadOnly(property) || IsRunOnly(property))
                        continue;
                    var value = setting.SelectSingleNode("value")?.InnerText ?? string.Empty;
                    Settings.Default[property.Name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value);
                }
                ConfigFile = path;
                IsCustomConfigFile = true;
            }
            catch (Exception ex)
            {
                Logger.Default?.WriteLine("Reading the configuration file {0} failed: {1}", configFile, ex.Message);
            }
        }

        /// <summary>
        /// Trims white space and enclosing quotes from the text settings, as a configuration file
        /// or a quoted argument may leave them.
        /// </summary>
        public void Clean()
        {
            foreach (SettingsProperty property in Settings.Default.Properties)
            {
                if (property.PropertyType == typeof(string) && !IsReadOnly(property) && Settings.Default[property.Name] is string value)
                {
                    Settings.Default[property.Name] = value.Trim().Trim('"').Trim();
                }
            }
        }

        /// <summary>
        /// Writes the current settings into a configuration file that /File: can read back. The
        /// file is written as the application's own configuration file with the current values.
        /// </summary>
        public void SaveToUserNamedFile(string filePath)
        {
            var doc = LoadOrNewConfig(DefaultConfigFile);
            var section = EnsureSettingsSection(doc);
            section.RemoveAll();
            foreach (SettingsProperty property in Settings.Default.Properties.Cast<SettingsProperty>().OrderBy(p => p.Name))
            {
                if (IsReadOnly(property) || IsRunOnly(property))
                    continue;
                var value = TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(Settings.Default[property.Name]);
                AppendSetting(doc, section, property.Name, value);
            }
            doc.Save(filePath);
        }

        /// <summary>
        /// True when the application's configuration file is missing, cannot be read or lacks
        /// one of the settings.
        /// </summary>
        public static bool IsDefaultConfigBad()
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load(Default.DefaultConfigFile);
                var section = doc.SelectSingleNode($"/configuration/{SETTINGS_SECTION}/{SettingsElement}");
                return section == null || MissingSettings(section).Any();
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Writes the missing settings, with their default values, into the application's
        /// configuration file; a file that cannot be read is written anew.
        /// </summary>
        public static void FixConfigDefaultFile()
        {
            try
            {
                var doc = LoadOrNewConfig(Default.DefaultConfigFile);
                var section = EnsureSettingsSection(doc);
                foreach (var property in MissingSettings(section))
                {
                    AppendSetting(doc, section, property.Name, property.DefaultValue?.ToString() ?? string.Empty);
                }
                doc.Save(Default.DefaultConfigFile);
            }
            catch (Exception ex)
            {
                Logger.Default?.WriteLine("Fixing the configuration file {0} failed: {1}", Default.DefaultConfigFile, ex.Message);
            }
        }

        private static bool IsReadOnly(SettingsProperty property)
        {
            return property.Attributes[typeof(UserScopedSettingAttribute)] == null;
        }

        /// <summary>
        /// The signature settings are set by the start itself (HPSign on, /SkipPublisherCheck), never
        /// by a configuration file.
        /// </summary>
        private static bool IsRunOnly(SettingsProperty property)
        {
            return property.Name == nameof(Settings.HPSign) || property.Name == nameof(Settings.SkipPublisherCheck);
        }

        private static SettingsProperty[] MissingSettings(XmlNode section)
        {
            return Settings.Default.Properties.Cast<SettingsProperty>()
                .Where(p => !IsReadOnly(p) && section.SelectSingleNode($"setting[@name='{p.Name}']") == null)
                .ToArray();
        }

        private static XmlDocument LoadOrNewConfig(string path)
        {
            var doc = new XmlDocument();
            try
            {
                doc.Load(path);
                if (doc.DocumentElement?.Name == "configuration")
                    return doc;
            }
            catch (Exception)
            {
            }
            doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            doc.AppendChild(doc.CreateElement("configuration"));
            return doc;
        }

        /// <summary>
        /// The userSettings section of the settings, declared in configSections as Visual Studio
        /// declares it.
        /// </summary>
        private static XmlElement EnsureSettingsSection(XmlDocument doc)
        {
            var root = doc.DocumentElement;
            var sections = root["configSections"];
            if (sections == null)
            {
                sections = doc.CreateElement("configSections");
                root.PrependChild(sections);
            }
            var group = sections.SelectSingleNode($"sectionGroup[@name='{SETTINGS_SECTION}']") as XmlElement;
            if (group == null)
            {
                group = doc.CreateElement("sectionGroup");
                group.SetAttribute("name", SETTINGS_SECTION);
                group.SetAttribute("type", typeof(UserSettingsGroup).AssemblyQualifiedName);
                sections.AppendChild(group);
            }
            if (group.SelectSingleNode($"section[@name='{SettingsElement}']") == null)
            {
                var declaration = doc.CreateElement("section");
                declaration.SetAttribute("name", SettingsElement);
                declaration.SetAttribute("type", typeof(ClientSettingsSection).AssemblyQualifiedName);
                declaration.SetAttribute("allowExeDefinition", "MachineToLocalUser");
                declaration.SetAttribute("requirePermission", "false");
                group.AppendChild(declaration);
            }

            var settingsGroup = root[SETTINGS_SECTION];
            if (settingsGroup == null)
            {
                settingsGroup = doc.CreateElement(SETTINGS_SECTION);
                root.AppendChild(settingsGroup);
            }
            var section = settingsGroup[SettingsElement];
            if (section == null)
            {
                section = doc.CreateElement(SettingsElement);
                settingsGroup.AppendChild(section);
            }
            return section;
        }

        private static void AppendSetting(XmlDocument doc, XmlNode section, string name, string value)
        {
            var setting = doc.CreateElement("setting");
            setting.SetAttribute("name", name);
            setting.SetAttribute("serializeAs", "String");
            var valueElement = doc.CreateElement("value");
            valueElement.InnerText = value ?? string.Empty;
            setting.AppendChild(valueElement);
            section.AppendChild(setting);
        }

        #endregion Configuration file

        #region Folders

        /// <summary>
        /// The folder used when the settings name none: the application's folder in the temporary
        /// folder.
        /// </summary>
        private static string DefaultRootFolder => Path.Combine(Path.GetTempPath(), typeof(CfgSettings).Assembly.GetName().Name);

        /// <summary>
        /// The report folder (/ReportFolder:). Without one, false is returned unless useDefault
        /// is set, which falls back to the download folder and then to the default folder. With
        /// create the folder is created; false when that fails.
        /// </summary>
        public bool GetReportFolder(out string reportFolder, bool create = false, bool useDefault = false)
        {
            reportFolder = Settings.Default.ReportFolder;
            if (string.IsNullOrEmpty(reportFolder) && useDefault)
            {
                reportFolder = string.IsNullOrEmpty(Settings.Default.DownloadFolder) ? DefaultRootFolder : Settings.Default.DownloadFolder;
            }
            return ResolveFolder(ref reportFolder, create);
        }

        /// <summary>
        /// The log folder (/LogFolder:). Without one the download folder is used when
        /// useDownloadFolder is set, else the default folder.
        /// </summary>
        public bool GetLogFolder(out string logFolder, bool create = false, bool useDownloadFolder = false, string downloadFolder = null)
        {
            logFolder = Settings.Default.LogFolder;
            if (string.IsNullOrEmpty(logFolder))
            {
                logFolder = useDownloadFolder && !string.IsNullOrEmpty(downloadFolder) ? downloadFolder : DefaultRootFolder;
            }
            return ResolveFolder(ref logFolder, create);
        }

        /// <summary>
        /// The results report of a download (/ResultFilePath:, else Readme.html in the download
        /// folder). useDefaultDownloadFolder, or an empty downloadFolder, takes the configured
        /// download folder. summaryFileName is the report's file name.
        /// </summary>
        public string ResultFilePath(string downloadFolder, out string summaryFileName, bool create = false, bool useDefaultDownloadFolder = false)
        {
            string fullPath = Settings.Default.ResultFilePath;
            if (string.IsNullOrEmpty(fullPath))
            {
                var folder = useDefaultDownloadFolder || string.IsNullOrEmpty(downloadFolder)
                    ? FirstNotEmpty(Settings.Default.DownloadFolder, DefaultRootFolder)
                    : downloadFolder;
                fullPath = Path.Combine(folder, RESULT_FILENAME);
            }
            fullPath = Path.GetFullPath(fullPath);
            summaryFileName = Path.GetFileName(fullPath);
            var directory = Path.GetDirectoryName(fullPath);
            ResolveFolder(ref directory, create);
            return fullPath;
        }

        /// <summary>
        /// The script that installs every downloaded SoftPaq, in the download folder. baseFolder
        /// is its folder, which the paths the script names are relative to.
        /// </summary>
        public string InstallAllFilePath(string downloadFolder, out string baseFolder)
        {
            baseFolder = FirstNotEmpty(downloadFolder, Settings.Default.DownloadFolder, DefaultRootFolder);
            return Path.Combine(baseFolder, INSTALL_ALL_FILENAME);
        }

        private static string FirstNotEmpty(params string[] values)
        {
            return values.FirstOrDefault(v => !string.IsNullOrEmpty(v));
        }

        private static bool ResolveFolder(ref string folder, bool create)
        {
            if (string.IsNullOrEmpty(folder))
                return false;
            try
            {
                folder = Path.GetFullPath(folder);
                if (create)
                    Directory.CreateDirectory(folder);
                return !create || Directory.Exists(folder);
            }
            catch (Exception ex)
            {
                Logger.Default?.WriteLine("The folder {0} cannot be used: {1}", folder, ex.Message);
                return false;
            }
        }

        #endregion Folders
    }
}
