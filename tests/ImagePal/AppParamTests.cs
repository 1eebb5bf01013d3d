using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// The start's parameter rules: the command line as App.OnStartup hands it to AppParam (parse,
    /// then VerifyParameters), and the exit code each refused combination gives. VerifyParameters'
    /// last rule (sub-categories) can show a WPF message box, so a run that passes every rule loads
    /// WPF and is not shown here (Mono has none). Settings.Default and AppParam's parsed values are
    /// shared, so these run one at a time from the defaults.
    /// </summary>
    [Collection("ImagePal settings")]
    public class AppParamTests
    {
        public AppParamTests()
        {
            Logger.InitializeDefault(string.Empty, out _);
        }

        /// <summary>
        /// A new AppParam as a new run makes it: from the default settings and no parsed values.
        /// </summary>
        private static AppParam New(params string[] args)
        {
            DefaultSettings.Restore();
            foreach (var property in typeof(AppParam).GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.CanWrite || p.SetMethod != null))
            {
                property.SetValue(null, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null);
            }
            return new AppParam(args);
        }

        private static AppParam Parse(params string[] args)
        {
            var appParameter = New(args);
            appParameter.ParseParameters();
            return appParameter;
        }

        /// <summary>
        /// What App.OnStartup does with the arguments before it opens a window or ends the run.
        /// </summary>
        private static ExitCodeType Start(params string[] args) => Parse(args).VerifyParameters();

        [Fact]
        public void SilentAnalyzeRunCarriesWhatItNames()
        {
            Parse("/Operation:Analyze", "/Action:Download", "/Category:Drivers,BIOS", "/Selection:Critical", "/Silent");

            Assert.Equal(WorkFlowType.AnalyzeImage, AppParam.Operation);
            Assert.Equal(Solutions.JobOperation.DownloadOnly, AppParam.Action);
            Assert.Contains(RecommendationCategory.Drivers, AppParam.Categories);
            Assert.Contains(RecommendationCategory.Extension, AppParam.Categories);
            Assert.Contains(RecommendationCategory.BIOS, AppParam.Categories);
            Assert.Equal(new[] { RecommendationsAnalysis.SelectComponentsOption.Critical }, AppParam.Selections);
        }

        [Fact]
        public void SilentRunWithoutAnOperationOrWithAnUnknownCategoryIsRefused()
        {
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Silent", "/Action:List"));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:Analyze", "/Category:Printers", "/Noninteractive"));
        }

        [Fact]
        public void NoLongerSupportedSwitchWinsOverEveryOtherRule()
        {
            Assert.Equal(ExitCodeType.ParameterNoLongerSupported, Start("/UseFTP", "/Silent", "/AutoCleanup"));
            Assert.Equal("/UseFTP", AppParam.ParameterThatIsNoLongerSupported);
        }

        [Fact]
        public void MissingReferenceFileHasItsOwnCodeOnlyForAnalyze()
        {
            var missing = Path.Combine(CvaSamples.NewFolder(), "ref.xml");

            Assert.Equal(ExitCodeType.ReferenceFileViaCommandLineInvalidPath, Start("/Operation:Analyze", "/ReferenceFile:" + missing));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:DownloadSoftpaqs", "/ReferenceFile:" + missing));
        }

        [Fact]
        public void InstallOnAnotherComputersCaptureAndSilentOnlySwitchesAreRefused()
        {
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:Analyze", "/Action:Install", "/Category:All", "/Selection:All", "/TargetFile:target.xml", "/Silent"));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/AutoCleanup"));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:Analyze", "/Action:UpdateCVA"));
        }

        /// <summary>
        /// An offline repository with the four folders VerifyParameters asks for.
        /// </summary>
        private static string CompleteRepository(string repo)
        {
            foreach (var relative in new[] { Settings.Default.OfflineReferenceRelativePath, Settings.Default.OfflinePlatformListRelativePath,
                                              Settings.Default.OfflineCDSRelativePath, Settings.Default.OfflineKBRelativePath })
            {
                Directory.CreateDirectory(Path.Combine(repo, relative));
            }
            return repo;
        }

        [Fact]
        public void ForceNeedsACompleteOfflineRepository()
        {
            var repo = CvaSamples.NewFolder();
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Force", "/Silent"));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Force", "/OfflineMode:" + repo));

            CompleteRepository(repo);
            // The repository now passes; the next rule refuses /Force on another computer's capture.
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Force", "/OfflineMode:" + repo, "/TargetFile:target.xml"));
        }

        [Fact]
        public void OfflineRepositoryServesOnlyAnalyzeOrForceAndIsNotCleanedUp()
        {
            var repo = CompleteRepository(CvaSamples.NewFolder());
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:DownloadSoftpaqs", "/OfflineMode:" + repo));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:Analyze", "/Action:List", "/Category:All", "/Selection:All",
                                                                "/Silent", "/AutoCleanup", "/OfflineMode:" + repo));
        }

        [Fact]
        public void DownloadSoftpaqsActionsAndSoftpaqListAreChecked()
        {
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:DownloadSoftpaqs", "/Action:Install"));
            // A CVA download names its SoftPaqs in a /SPList file, and that file must exist.
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:DownloadSoftpaqs", "/Action:DownloadCVA"));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/Operation:Analyze", "/SPList:" + Path.Combine(CvaSamples.NewFolder(), "splist.txt")));
        }

        [Fact]
        public void SoftpaqListRunKeepsTheFoldersOfItsConfigurationFile()
        {
            string folder = CvaSamples.NewFolder(), config = Path.Combine(folder, "my.config");
            DefaultSettings.Restore();
            Settings.Default.DownloadFolder = Path.Combine(folder, "sp");
            Settings.Default.UnpackFolder = Path.Combine(folder, "unpacked");
            CfgSettings.Default.SaveToUserNamedFile(config);

            Parse("/File:" + config, "/Operation:DownloadSoftpaqs", "/Action:Download", "/SPList:" + Path.Combine(folder, "splist.txt"), "/Silent");
            CfgSettings.Default.SPListFolders(out string downloadFolder, out string unpackFolder);

            Assert.Equal(Path.Combine(folder, "sp"), downloadFolder);
            Assert.Equal(Path.Combine(folder, "unpacked"), unpackFolder);
        }

        [Fact]
        public void BiosPasswordSourcesExcludeEachOther()
        {
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/BIOSPwdData:c2VjcmV0", "/BIOSPwdFile:pwd.bin"));
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/BIOSPwdData:c2VjcmV0", "/BIOSPwdEnv:PATH"));
            // An environment variable that is not set gives no password.
            Assert.Equal(ExitCodeType.InvalidParameters, Start("/BIOSPwdEnv:IMAGEPAL_UNSET_" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void QuotedProxyUserWithoutItsPasswordIsDropped()
        {
            New("'/ProxyUser:bob'", "'/ProxyDomain:corp'");
            Assert.Equal(string.Empty, Settings.Default.ProxyUser);
            Assert.Equal(string.Empty, Settings.Default.ProxyDomain);

            New("'/ProxyUser:bob'", "'/ProxyPassword:pw'");
            Assert.Equal("bob", Settings.Default.ProxyUser);
        }
    }
}
