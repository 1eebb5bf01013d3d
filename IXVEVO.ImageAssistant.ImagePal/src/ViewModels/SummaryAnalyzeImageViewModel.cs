using CommunityToolkit.Mvvm.Input;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRBIOSSettings;
using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRDevices;
using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRFirmware;
using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRQFEs;
using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRSecurityCenter;
using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRSoftwareInstalled;
using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRSystemInfo;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System.Windows;
using System.Windows.Input;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// ViewModel for the Summary of Analyze Image tab in the UI.
    /// </summary>
    public class SummaryAnalyzeImageViewModel : SummaryBaseViewModel
    {
        private Visibility _qfeVisibility = Visibility.Collapsed;
        private Visibility _securityWindowsVisibility = Visibility.Collapsed;
        private TRSystemInfo.SummaryDisplay _systemInfoSummaryDisplay;
        private TRSecurityCenter.SummaryDisplay _securityCenter;
        private TRSoftwareInstalled.SummaryDisplay _installedSoftware;
        private TRQFEs.SummaryDisplay _installedQfes;
        private TRBIOSSettings.SummaryDisplay _biosSettings;
        private TRDevices.SummaryDisplay _devicesInfo;
        private TRFirmware.SummaryDisplay _firmwareInfo;
        private CompareResultOverallType _overallQuality;
        private CompareResultOverallType _overallSecurity;
        private Visibility _biosSettingsVisibility;

        /// <summary>
        /// Click event for the BIOS Settings - Mismatched statistic
        /// </summary>
        public ICommand ClickBiosSettingsMismatchedCommand { get; }

        /// <summary>
        /// Click event for the BIOS Settings - Added statistic
        /// </summary>
        public ICommand ClickBiosSettingsAddedCommand { get; }

        /// <summary>
        /// Click event for the BIOS Settings - Missing statistic
        /// </summary>
        public ICommand ClickBiosSettingsMissingCommand { get; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public SummaryAnalyzeImageViewModel()
        {
            // The BIOS section is hidden only when BIOS settings are skipped. Otherwise the field
            // keeps its default value, which is Visible.
            if (Settings.Default.SkipBIOSSettings)
            {
                BiosSettingsVisibility = Visibility.Collapsed;
            }

            // Each command passes null as the item and exactly one true flag, selecting the
            // mismatched, added or missing BIOS rows in that order.
            ClickBiosSettingsMismatchedCommand = new RelayCommand(() =>
            {
                ViewModelLocator.AnalyzeImageBiosSettings.SelectItem(null, true, false, false);
            });
            ClickBiosSettingsAddedCommand = new RelayCommand(() =>
            {
                ViewModelLocator.AnalyzeImageBiosSettings.SelectItem(null, false, true, false);
            });
            ClickBiosSettingsMissingCommand = new RelayCommand(() =>
            {
                ViewModelLocator.AnalyzeImageBiosSettings.SelectItem(null, false, false, true);
            });
        }

        /// <summary>
        /// Set up the Summary tab with all the information from the files and/or registry.
        /// </summary>
        public override void SetDisplayData(bool showData = true)
        {
            // With showData false, the section summaries and ratings keep their previous values.
            // Only the visibility settings below are refreshed.
            if (showData)
            {
                Logger.Default.WriteLine("Setting up Summary Tab information");
                // The system info summary is built from the BIOS settings, so those settings must
                // already be loaded before this call.
                SystemInfoSummaryDisplay = SystemInfo.GetSummary(WorkFlowType.AnalyzeImage, ViewModelLocator.AnalyzeImageBiosSettings.BiosSettings);
                SecurityCenter = ViewModelLocator.AnalyzeImageSecurity.SecurityCenter.GetSummary(WorkFlowType.AnalyzeImage);
                InstalledSoftware = ViewModelLocator.AnalyzeImageSoftware.SoftwareInstalled.GetSummary(_workflowCtrl);
                InstalledQfes = ViewModelLocator.AnalyzeImageQfes.Qfes.GetSummary(WorkFlowType.AnalyzeImage);
                BiosSettings = ViewModelLocator.AnalyzeImageBiosSettings.BiosSettings.GetSummary(WorkFlowType.AnalyzeImage);
                DevicesInfo = ViewModelLocator.AnalyzeImageDrivers.DevicesInfo.GetSummary(_workflowCtrl);
                FirmwareInfo = ViewModelLocator.AnalyzeImageFirmware.Firmware.GetSummary(_workflowCtrl);

                OverallQuality = CompareResultOverallType.Good;
                // Overall quality is the worst of the section results, compared by the enum's
                // numeric value, so higher values must mean worse results. Starting at Good means
                // a section can only lower the rating; for example, drivers at the second level
                // and firmware at the third give the third.
                if ((int)ViewModelLocator.AnalyzeImageDrivers.DevicesInfo.OverallResult > (int)OverallQuality) OverallQuality = ViewModelLocator.AnalyzeImageDrivers.DevicesInfo.OverallResult;
                if ((int)ViewModelLocator.AnalyzeImageSoftware.SoftwareInstalled.OverallResult > (int)OverallQuality) OverallQuality = ViewModelLocator.AnalyzeImageSoftware.SoftwareInstalled.OverallResult;
                // QFE results count toward quality only when the reference configuration is not
                // from IXVEVO, matching the QFE section being hidden in that case.
                if ((int)ViewModelLocator.AnalyzeImageQfes.Qfes.OverallResult > (int)OverallQuality && !TRService.Default.ReferenceGeneralInfo.FromHP)
                {
                    OverallQuality = ViewModelLocator.AnalyzeImageQfes.Qfes.OverallResult;
                }
                if ((int)ViewModelLocator.AnalyzeImageBiosSettings.BiosSettings.OverallResult > (int)OverallQuality) OverallQuality = ViewModelLocator.AnalyzeImageBiosSettings.BiosSettings.OverallResult;
                if ((int)SystemInfo.OverallResult > (int)OverallQuality) OverallQuality = SystemInfo.OverallResult;
                if ((int)ViewModelLocator.AnalyzeImageFirmware.Firmware.OverallResult > (int)OverallQuality) OverallQuality = ViewModelLocator.AnalyzeImageFirmware.Firmware.OverallResult;

                // Security is rated apart from quality and is taken directly from the Security
                // Center result, so it never affects OverallQuality.
                OverallSecurity = ViewModelLocator.AnalyzeImageSecurity.SecurityCenter.OverallResult;

                SecurityWindowsVisibility = Visibility.Visible;
            }

            // The QFE section is hidden both when there is no data and when the reference is from
            // IXVEVO. The same FromHP rule also applies to the HTML report below.
            QfeVisibility = (showData && !TRService.Default.ReferenceGeneralInfo.FromHP) ?
                Visibility.Visible : Visibility.Collapsed;
            // The tab is always shown and selected, even without data, so the user can see that
            // analysis results are absent.
            ContentVisibility = showData ? Visibility.Visible : Visibility.Collapsed;
            UiVisibility = Visibility.Visible;
            IsSelected = true;
        }

        /// <summary>
        /// Summary of the system and graphics information
        /// </summary>
        public TRSystemInfo.SummaryDisplay SystemInfoSummaryDisplay
        {
            get => _systemInfoSummaryDisplay;
            set => SetProperty(ref _systemInfoSummaryDisplay, value);
        }

        /// <summary>
        /// Security section reflecting the Security Center
        /// </summary>
        public TRSecurityCenter.SummaryDisplay SecurityCenter
        {
            get => _securityCenter;
            set => SetProperty(ref _securityCenter, value);
        }

        /// <summary>
        /// Software summary section
        /// </summary>
        public TRSoftwareInstalled.SummaryDisplay InstalledSoftware
        {
            get => _installedSoftware;
            set => SetProperty(ref _installedSoftware, value);
        }

        /// <summary>
        /// QFEs Summary section
        /// </summary>
        public TRQFEs.SummaryDisplay InstalledQfes
        {
            get => _installedQfes;
            set => SetProperty(ref _installedQfes, value);
        }

        /// <summary>
        /// BIOS Settings summary section
        /// </summary>
        public TRBIOSSettings.SummaryDisplay BiosSettings
        {
            get => _biosSettings;
            set => SetProperty(ref _biosSettings, value);
        }

        /// <summary>
        /// Devices summary section
        /// </summary>
        public TRDevices.SummaryDisplay DevicesInfo
        {
            get => _devicesInfo;
            set => SetProperty(ref _devicesInfo, value);
        }

        /// <summary>
        /// Firmware summary section
        /// </summary>
        public TRFirmware.SummaryDisplay FirmwareInfo
        {
            get => _firmwareInfo;
            set => SetProperty(ref _firmwareInfo, value);
        }

        /// <summary>
        /// The overall compare result for the entire Analyze Image process
        /// </summary>
        public CompareResultOverallType OverallQuality
        {
            get => _overallQuality;
            set => SetProperty(ref _overallQuality, value);
        }

        /// <summary>
        /// The overall compare result for the security section
        /// </summary>
        public CompareResultOverallType OverallSecurity
        {
            get => _overallSecurity;
            set => SetProperty(ref _overallSecurity, value);
        }

        /// <summary>
        /// The GUI Visibility of the QFE result summary
        /// </summary>
        public Visibility QfeVisibility
        {
            get => _qfeVisibility;
            set => SetProperty(ref _qfeVisibility, value);
        }

        /// <summary>
        /// The GUI Visibility of the Security Center results
        /// </summary>
        public Visibility SecurityWindowsVisibility
        {
            get => _securityWindowsVisibility;
            set => SetProperty(ref _securityWindowsVisibility, value);
        }

        /// <summary>
        /// The GUI Visibility of the BIOS Settings results
        /// </summary>
        public Visibility BiosSettingsVisibility
        {
            get => _biosSettingsVisibility;
            set => SetProperty(ref _biosSettingsVisibility, value);
        }

        /// <summary>
        /// Write all the information from all sections to the HTML report.
        /// </summary>
        /// <param name="s">Stream to write the results to</param>
        /// <param name="targetConfig">Target operating system and language label</param>
        /// <param name="baseConfig">Base operating system and language label</param>
        /// <param name="notification">Possible notification to the user</param>
        public override void SaveResults(ResultsHTML s, string targetConfig, string baseConfig, string notification = null)
        {
            // When any link in the workflow chain is null, an empty name is used so the report
            // header can still be written.
            string computerName = ViewModelLocator.MainViewModel?.CurrentWorkFlow?.TargetInfo?.ComputerName ?? string.Empty;
            s.BeginHTML(computerName, true, null, notification);

            s.StartCard(Strings.SYSTEM_INFORMATION);
            s.ConfigurationSources(Strings.LIST_HDR_TARGET_CONFIG2, targetConfig, Strings.LIST_HDR_REFERENCE_CONFIG2, baseConfig);
            // The overall ratings go on the first card, and they reflect the last SetDisplayData
            // call with data.
            s.OverallResults(OverallQuality, OverallSecurity);
            s.EndCard();

            s.StartCard(Strings.PLATFORM_DETAILS);
            s.StartResourcesTable();
            s.WriteLine(SystemInfo.ResultsInHtml);
            s.EndResourcesTable();
            s.EndCard();

            s.StartCard(Strings.DRIVERS_AND_SOFTWARE);
            s.AddCardSubSectionLabel(Strings.DRIVERS);
            s.StartResourcesTable();
            s.WriteLine(ViewModelLocator.AnalyzeImageDrivers.DevicesInfo.ResultsInHtml);
            s.EndResourcesTable();
            s.AddCardSubSectionLabel(Strings.SOFTWARE);
            s.StartResourcesTable();
            s.WriteLine(ViewModelLocator.AnalyzeImageSoftware.SoftwareInstalled.ResultsInHtml);
            s.EndResourcesTable();
            // The QFE table is left out of the report for IXVEVO references, which matches how
            // the tab display and the quality rating treat them.
            if (!TRService.Default.ReferenceGeneralInfo.FromHP)
            {
                s.AddCardSubSectionLabel(Strings.QFES);
                s.StartResourcesTable();
                s.WriteLine(ViewModelLocator.AnalyzeImageQfes.Qfes.ResultsInHtml);
                s.EndResourcesTable();
            }

            s.EndCard();

            s.StartCard(Strings.SECURITY_SETTINGS);
            s.AddCardSubSectionLabel(Strings.WINDOWS);
            s.StartResourcesTable();
            s.WriteLine(ViewModelLocator.AnalyzeImageSecurity.SecurityCenter.ResultsInHtml);
            s.EndResourcesTable();
            s.AddCardSubSectionLabel(Strings.BIOS);
            s.StartResourcesTable();
            // The security card writes two result sets from the same Security Center source: the
            // Windows part and the BIOS part.
            s.WriteLine(ViewModelLocator.AnalyzeImageSecurity.SecurityCenter.ResultsInHtml2);
            s.EndResourcesTable();
            s.EndCard();

            s.StartCard(Strings.BIOS_AND_FIRMWARE);
            // This report section follows the SkipBIOSSettings setting read at save time. The
            // constructor's visibility follows the value read at construction.
            if (!Settings.Default.SkipBIOSSettings)
            {
                s.AddCardSubSectionLabel(Strings.BIOS_CONFIGURATION);
                s.StartResourcesTable();
                s.WriteLine(ViewModelLocator.AnalyzeImageBiosSettings.BiosSettings.ResultsInHtml);
                s.EndResourcesTable();
            }

            s.AddCardSubSectionLabel(Strings.FIRMWARE);
            s.StartResourcesTable();
            s.WriteLine(ViewModelLocator.AnalyzeImageFirmware.Firmware.ResultsInHtml);
            s.EndResourcesTable();
            s.EndCard();
        }
    }
}
