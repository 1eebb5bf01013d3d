/*
 * Checks the settings layer and several small mapping helpers. Settings are saved to and loaded
 * from a .config file through CfgSettings, text values are trimmed, and report and result paths
 * are worked out. CVA category text maps to recommendation categories and sub-categories, overall
 * results can only rise, and UI language names match cultures. Each test begins from the default
 * user settings and the default configuration file, because Settings.Default and
 * CfgSettings.Default are shared.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using IXVEVO.ImageAssistant.ImagePal;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// Settings.Default is shared, so these tests run one at a time and start from the defaults.
    /// </summary>
    [Collection("ImagePal settings")]
    public class FoundationTests
    {
        public FoundationTests()
        {
            DefaultSettings.Restore();
            // Loading with null sets the run back to the default configuration file, so
            // IsCustomConfigFile and ConfigFile do not carry over from an earlier test.
            CfgSettings.Default.LoadSettings(null);
        }

        [Fact]
        public void SavedConfigFileIsReadBackAsTheRunsConfiguration()
        {
            var file = Path.Combine(CvaSamples.NewFolder(), "my.config");
            Settings.Default.DownloadFolder = @"D:\sp";
            // MaxDownloadNum is unsigned, which is why the value read back is compared with 7u.
            Settings.Default.MaxDownloadNum = 7;
            Settings.Default.UseRepository = true;
            Settings.Default.Category = "Drivers,BIOS";
            CfgSettings.Default.SaveToUserNamedFile(file);

            // Each saved value is overwritten before the load, so the assertions can only pass if
            // the values come from the file.
            Settings.Default.DownloadFolder = "elsewhere";
            Settings.Default.MaxDownloadNum = 1;
            Settings.Default.UseRepository = false;
            Settings.Default.Category = string.Empty;
            CfgSettings.Default.LoadSettings(file);

            Assert.Equal(@"D:\sp", Settings.Default.DownloadFolder);
            Assert.Equal(7u, Settings.Default.MaxDownloadNum);
            Assert.True(Settings.Default.UseRepository);
            Assert.Equal("Drivers,BIOS", Settings.Default.Category);
            Assert.True(CfgSettings.Default.IsCustomConfigFile);
            Assert.Equal(Path.GetFullPath(file), CfgSettings.Default.ConfigFile);

            // The file is a .config file with the userSettings section, and no read-only setting.
            var doc = new XmlDocument();
            doc.Load(file);
            var section = doc.SelectSingleNode("/configuration/userSettings/" + typeof(Settings).FullName);
            Assert.NotNull(section.SelectSingleNode("setting[@name='HTTPURL2']/value"));
            Assert.Null(section.SelectSingleNode("setting[@name='OfflineKBRelativePath']"));
        }

        [Fact]
        public void ConfigFileSettingsOnlyReplaceWhatTheFileHolds()
        {
            var file = Path.Combine(CvaSamples.NewFolder(), "part.config");
            // The file holds only Silent and a name that Settings does not have. The unknown name
            // must not stop the load.
            File.WriteAllText(file, "<?xml version=\"1.0\"?><configuration><userSettings><" + typeof(Settings).FullName +
                "><setting name=\"Silent\" serializeAs=\"String\"><value>True</value></setting>" +
                "<setting name=\"NoSuchSetting\" serializeAs=\"String\"><value>x</value></setting>" +
                "</" + typeof(Settings).FullName + "></userSettings></configuration>");
            // Set before the load and still expected afterwards, because the file does not name
            // ReportFolder.
            Settings.Default.ReportFolder = "reports";

            CfgSettings.Default.LoadSettings(file);

            Assert.True(Settings.Default.Silent);
            Assert.Equal("reports", Settings.Default.ReportFolder);
        }

        [Fact]
        public void UnreadableConfigFileLeavesTheDefaultConfiguration()
        {
            var file = Path.Combine(CvaSamples.NewFolder(), "broken.config");
            // Cut-off XML: the load fails, the run stays on the default file, and values already
            // set are kept.
            File.WriteAllText(file, "<configuration><userSettings>");
            Settings.Default.DownloadFolder = "kept";

            CfgSettings.Default.LoadSettings(file);
            Assert.False(CfgSettings.Default.IsCustomConfigFile);
            Assert.Equal(CfgSettings.Default.DefaultConfigFile, CfgSettings.Default.ConfigFile);
            Assert.Equal("kept", Settings.Default.DownloadFolder);

            CfgSettings.Default.LoadSettings(Path.Combine(CvaSamples.NewFolder(), "missing.config"));
            Assert.False(CfgSettings.Default.IsCustomConfigFile);
        }

        [Fact]
        public void CleanTrimsQuotesAndBlanksFromTextSettings()
        {
            // Surrounding blanks and the double quotes are removed, while the quotes' content,
            // backslash included, stays.
            Settings.Default.DownloadFolder = " \"C:\\sp\" ";
            Settings.Default.Operation = "Analyze ";

            CfgSettings.Default.Clean();

            Assert.Equal(@"C:\sp", Settings.Default.DownloadFolder);
            Assert.Equal("Analyze", Settings.Default.Operation);
        }

        [Fact]
        public void ReportFolderOfASilentRunFallsBackToTheDownloadFolderAndIsCreated()
        {
            // From the defaults, with no report folder and no fallback asked for, no folder is
            // found.
            Assert.False(CfgSettings.Default.GetReportFolder(out _));

            var download = Path.Combine(CvaSamples.NewFolder(), "dl");
            Settings.Default.DownloadFolder = download;
            // With the two flags set, the download folder is taken in place of the report folder
            // and is created on disk.
            Assert.True(CfgSettings.Default.GetReportFolder(out var folder, true, true));
            Assert.Equal(download, folder);
            Assert.True(Directory.Exists(download));

            var reports = Path.Combine(CvaSamples.NewFolder(), "reports");
            Settings.Default.ReportFolder = reports;
            // An explicit report folder is returned even without the flags.
            Assert.True(CfgSettings.Default.GetReportFolder(out folder));
            Assert.Equal(reports, folder);
        }

        [Fact]
        public void ResultFileIsTheCommandLinePathElseReadmeInTheDownloadFolder()
        {
            var download = CvaSamples.NewFolder();
            // Without a command-line path, the result file is Readme.html in the folder passed in.
            Assert.Equal(Path.Combine(download, "Readme.html"), CfgSettings.Default.ResultFilePath(download, out var name));
            Assert.Equal("Readme.html", name);

            var result = Path.Combine(CvaSamples.NewFolder(), "out", "result.html");
            Settings.Default.ResultFilePath = result;
            // The command-line path wins. With the last argument true, its missing "out" folder is
            // created.
            Assert.Equal(result, CfgSettings.Default.ResultFilePath(download, out name, true));
            Assert.Equal("result.html", name);
            Assert.True(Directory.Exists(Path.GetDirectoryName(result)));
        }

        /// <summary>
        /// Mapping depends on the whole text, not its first word. "Dock - Firmware" maps to
        /// Accessories rather than Firmware, "Driverless Tool" maps to Software despite starting
        /// with "Driver", and empty text maps to None.
        /// </summary>
        [Theory]
        [InlineData("Driver - Network", RecommendationCategory.Drivers)]
        [InlineData("Driver", RecommendationCategory.Drivers)]
        [InlineData("BIOS", RecommendationCategory.BIOS)]
        [InlineData("Device - Firmware", RecommendationCategory.Firmware)]
        [InlineData("Dock - Firmware", RecommendationCategory.Accessories)]
        [InlineData("Manageability - Driver Pack", RecommendationCategory.DriverPack)]
        [InlineData("Software - Security", RecommendationCategory.Software)]
        [InlineData("Driverless Tool", RecommendationCategory.Software)]
        [InlineData("", RecommendationCategory.None)]
        public void CvaCategoriesMapToTheCategoryTheyAreFilteredBy(string cvaCategory, RecommendationCategory expected)
        {
            Assert.Equal(expected, cvaCategory.CvaCategoryToRecommendationCategory());
        }

        [Fact]
        public void EveryCategoryTextMapsBackToItsCategory()
        {
            var categories = Enum.GetValues(typeof(RecommendationCategory)).Cast<RecommendationCategory>().Where(c => c != RecommendationCategory.None).ToArray();

            // The category list holds exactly one distinct entry for each category other than
            // None.
            Assert.Equal(categories.Length, RecommendationCategoryList.ToArray().Distinct().Count());
            foreach (var category in categories)
            {
                // Localized text maps back to its category, and the enum's own name also compares
                // equal to it.
                Assert.Equal(category, RecommendationCategoryList.ToEnum(category.ToLocalizedString()));
                Assert.True(category.ToString().IsEqualTo(category));
            }
            // Text that names no category gives None rather than an error.
            Assert.Equal(RecommendationCategory.None, RecommendationCategoryList.ToEnum("Printers"));
            Assert.True(RecommendationCategory.Drivers.ToLocalizedString().IsAny(RecommendationCategory.Firmware, RecommendationCategory.Drivers));
        }

        [Theory]
        [InlineData("Driver - Keyboard, Mouse and Input Devices", true)]
        [InlineData("Driver - Storage Controller", true)]
        [InlineData("Driver - Audio", false)]
        public void SubCategoryFilterMatchesByPatternInTheCvaCategory(string cvaCategory, bool expected)
        {
            var filter = new[] { RecommendationSubCategory.InputDevices, RecommendationSubCategory.Controller };

            Assert.Equal(expected, cvaCategory.MatchesCvaSubCategory(filter));
            // An empty filter matches every CVA category.
            Assert.True(cvaCategory.MatchesCvaSubCategory(new RecommendationSubCategory[0]));
        }

        [Fact]
        public void OverallResultIsOnlyEverRaised()
        {
            // Warning raises Good but never lowers Error. Update(true) gives Error and
            // Update(false) gives Warning.
            Assert.Equal(CompareResultOverallType.Warning, CompareResultOverallType.Good.Warning());
            Assert.Equal(CompareResultOverallType.Error, CompareResultOverallType.Error.Warning());
            Assert.Equal(CompareResultOverallType.Error, CompareResultOverallType.Good.Update(true));
            Assert.Equal(CompareResultOverallType.Warning, CompareResultOverallType.Good.Update(false));
        }

        [Fact]
        public void LanguageMenuEntriesMatchTheCultureOrItsParent()
        {
            // A menu entry maps to its culture name. A neutral entry such as "English" matches a
            // specific culture such as en-US. A specific entry does not match a sibling culture,
            // so "Portuguese (Brazil)" does not match pt-PT, and an unknown entry matches nothing.
            Assert.Equal("pt-BR", UILanguages.ToCulture("Portuguese (Brazil)"));
            Assert.True(UILanguages.IsCurrentLanguage("English", "en-US"));
            Assert.False(UILanguages.IsCurrentLanguage("Portuguese (Brazil)", "pt-PT"));
            Assert.False(UILanguages.IsCurrentLanguage("Klingon", "en-US"));
        }
    }
}
