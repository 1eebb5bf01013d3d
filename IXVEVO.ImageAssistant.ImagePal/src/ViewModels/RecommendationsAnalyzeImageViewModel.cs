/*
 * Turns the results of the other Analyze Image tabs into the recommendations list, groups the
 * shown recommendations by SoftPaq number, writes them into the HTML results report and downloads
 * the selected SoftPaqs. SetDisplayData builds the list. OnGetSolutions takes the choices of a
 * download dialog and passes them to the download service. In a silent run, HandleSilentOperations
 * first adds the selection the command line asks for. It then either saves a JSON report or calls
 * OnGetSolutions, which executes the dialog's OK command instead of showing the dialog when
 * Settings.Default.Silent is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Reports;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.Views;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The recommendations tab of Analyze Image: what the analysed image needs, the selection of
    /// it (by the user, or by the command line in a silent run) and its download.
    /// </summary>
    public class RecommendationsAnalyzeImageViewModel : RecommendationsBaseViewModel
    {
        /// <summary>
        /// The download service goes to the base class; the constructor only prepares the analysis
        /// object and the report type used for the solutions report.
        /// </summary>
        public RecommendationsAnalyzeImageViewModel(IDownloadSolutionService downloadSolutionService) : base(downloadSolutionService)
        {
            // The BIOS update of the analysed computer may need its BIOS administrator password.
            Recommendations = new RecommendationsAnalysis(true);
            SolutionHtmlReportType = typeof(SolutionsHTMLReport);
        }

        /// <summary>
        /// The shown recommendations by SoftPaq number, so a SoftPaq that covers several
        /// components lists them together.
        /// </summary>
        public Dictionary<int, AnalyzeImageSoftpaqViewDictionaryEntry> RecommendationComponentDictionary { get; } = new Dictionary<int, AnalyzeImageSoftpaqViewDictionaryEntry>();

        /// <summary>
        /// The choices of the tab's component list: those of the command line's /Selection.
        /// </summary>
        public IEnumerable<Controls.ComboBoxMultiSelectControl.Item> SelectComponentItems { get; } = new[]
        {
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SELECT_COMPONENTS_ALL, IsExclusive = true },
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SELECT_COMPONENTS_NONE, IsExclusive = true },
            Controls.ComboBoxMultiSelectControl.Separator,
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.CRITICAL },
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.RECOMMENDED },
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.RELEASE_TYPE_ROUTINE },
            Controls.ComboBoxMultiSelectControl.Separator,
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SELECT_COMPONENTS_UNATTENDED },
        };

        /// <summary>
        /// Adds a Solution card holding a table whose rows the analysis supplies as ready-made
        /// HTML; when that HTML is null or empty, no card is written at all.
        /// </summary>
        public override void SaveResults(ResultsHTML s)
        {
            if (string.IsNullOrEmpty(Recommendations.ResultsInHtml))
            {
                return;
            }

            s.StartCard(Strings.SOLUTION);
            // Nine headers, the sixth of them blank; they must line up with the cells of each row
            // in ResultsInHtml, or the report's columns shift.
            s.StartTable(new[] { Strings.COMPONENT, Strings.LIST_HDR_COMMENTS, Strings.LIST_HDR_TARGET_CONFIG2, Strings.LIST_HDR_REFERENCE_CONFIG2,
                                 Strings.SOLUTION, string.Empty, Strings.LIST_HDR_RELEASE_TYPE, Strings.LIST_HDR_SILENT_INSTALL, Strings.LIST_HDR_INSTALL_NOTES });
            s.WriteLine(Recommendations.ResultsInHtml);
            s.EndTable();
            s.EndCard();
        }

        /// <summary>
        /// Hides the tab and drops the previous grouping first, so a call with showData false
        /// leaves the tab hidden and empty.
        /// </summary>
        public override void SetDisplayData(bool showData = true)
        {
            UiVisibility = Visibility.Collapsed;
            ContentVisibility = Visibility.Collapsed;
            HasData = false;
            RecommendationComponentDictionary.Clear();

            if (showData)
            {
                Logger.Default.WriteLine("Setting up Recommendations Tab information");
                IsUpdated = false;
                // Reads the current results of seven other Analyze Image view models, so those
                // tabs need their data before this runs.
                RecommendationsSource = Recommendations.SetInfo(ViewModelLocator.SummaryAnalyzeImage.SystemInfo,
                                                                ViewModelLocator.AnalyzeImageSecurity.SecurityCenter,
                                                                ViewModelLocator.AnalyzeImageSoftware.SoftwareInstalled,
                                                                ViewModelLocator.AnalyzeImageFirmware.Firmware,
                                                                ViewModelLocator.AnalyzeImageQfes.Qfes,
                                                                ViewModelLocator.AnalyzeImageBiosSettings.BiosSettings,
                                                                ViewModelLocator.AnalyzeImageDrivers.DevicesInfo);

                // Copied to a list so the source is enumerated once for the grouping, the count
                // and the solution check.
                var shown = RecommendationsSource.Cast<Recommendation>().ToList();
                // Rows without a positive SoftPaq number are still shown but get no dictionary
                // entry; for example, two rows with SoftPaq 12345 become one entry holding both.
                foreach (var group in shown.Where(r => r.SoftpaqIdAsInt > 0).GroupBy(r => r.SoftpaqIdAsInt))
                {
                    RecommendationComponentDictionary[group.Key] = new AnalyzeImageSoftpaqViewDictionaryEntry(group.ToList());
                }

                HasData = shown.Count > 0;
                // Getting solutions, and select-all with it, is enabled only when at least one
                // shown row has a solution link.
                CanGetSolutions = shown.Any(r => !string.IsNullOrEmpty(r.SolutionUriText));
                SelectAllEnabled = CanGetSolutions;
                NoDataLabelVisibility = HasData ? Visibility.Collapsed : Visibility.Visible;
                UiVisibility = Visibility.Visible;
                ContentVisibility = Visibility.Visible;
            }
            // The hook is invoked whether the tab was filled or hidden, with the same flag.
            SetDisplayDataFunc?.Invoke(showData);
        }

        /// <summary>
        /// Downloads (and extracts or installs) the selected recommendations' SoftPaqs and writes
        /// the report of it.
        /// </summary>
        public override void OnGetSolutions()
        {
            Logger.Default.Verbose("RecommendationsAnalyzeImage.OnGetSolutions started.");
            try
            {
                // With UseRepository set, the service's CanDownload check is skipped.
                if (!Settings.Default.UseRepository && !DownloadSolutionSrv.CanDownload())
                {
                    return;
                }

                // An empty selection ends the method with a dedicated process exit code, so a
                // scripted run can tell it apart.
                if (Recommendations.TotalItemsChecked < 1)
                {
                    Logger.Default.WriteLine("No recommendations selected");
                    Environment.ExitCode = (int)ExitCodeType.NoRecommendationsSelected;
                    return;
                }

                // Install is offered only when the analysed computer is this one.
                bool allowInstall = ViewModelLocator.MainViewModel.WrkFlowAnalyzeImage?.IsTargetThisComputer ?? false;
                // The dialog is given Use only when some recommendation needs the BIOS
                // administrator password; otherwise None.
                var biosAdminPasswordUsage = Recommendations.IsBIOSAdminPasswordRequired() ? PasswordBIOSAdmin.Usage.Use : PasswordBIOSAdmin.Usage.None;
                var wnd = new GetSolutionAnalyzeImageWnd(Settings.Default.DownloadFolder, allowInstall, biosAdminPasswordUsage);
                if (Settings.Default.Silent)
                {
                    // Nobody answers the dialog of a silent run: its choices (from the command
                    // line) are taken as they are.
                    wnd.ViewModel.OkCommand.Execute(null);
                }
                else
                {
                    wnd.Owner = Application.Current.MainWindow;
                    wnd.ShowDialog();
                }
                // Nothing is downloaded unless the dialog's view model set GoDownload.
                if (!wnd.ViewModel.GoDownload)
                {
                    return;
                }

                // Folder and operation are read back from the dialog because it may change the
                // values it was given.
                string downloadFolder = wnd.ViewModel.DownloadFolder;
                JobOperation jobOperation = wnd.ViewModel.JobOperation;
                // Stops when the download folder cannot be created.
                if (!DownloadSolutionSrv.CreateFolder(downloadFolder))
                {
                    return;
                }

                List<SolutionSoftpaq> successfullyDownloaded = null;
                List<SolutionSoftpaq> failedToDownload = null;
                // Both lists are filled through ref; they are processed, and the report written,
                // only when DownloadSolutions returns true.
                if (DownloadSolutionSrv.DownloadSolutions(Recommendations, downloadFolder, jobOperation, ref successfullyDownloaded, ref failedToDownload,
                                                          false, wnd.ViewModel.BIOSAdminPassword))
                {
                    // The summary tab's system information HTML goes into the download report
                    // alongside the SoftPaq results.
                    ProcessDownloadedSolutions(Strings.APP_TITLE, Strings.DOWNLOAD_SOLUTIONS, downloadFolder, successfullyDownloaded, failedToDownload, jobOperation,
                                               ViewModelLocator.SummaryAnalyzeImage.SystemInfo.ResultsInHtml);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the completion log line below still
                // runs.
                Logger.Default.HandledException(ex, true);
            }
            Logger.Default.Verbose("RecommendationsAnalyzeImage.OnGetSolutions completed.");
        }

        /// <summary>
        /// A silent run: selects what the command line asks for (/Category, /Selection: the
        /// critical, recommended, routine or unattended ones) and, when its action downloads,
        /// downloads them. Returns false when nothing is left to act on, so the exit code tells
        /// whether recommendations were found.
        /// </summary>
        internal override bool HandleSilentOperations(object sender)
        {
            // A false from the base ends the silent run with false before anything is selected.
            if (!base.HandleSilentOperations(sender))
            {
                return false;
            }

            // Adds to whatever is already checked; the count logged next includes both.
            SelectBasedOnCommandLine();
            Logger.Default.WriteLine($"Recommendations selected by the command line: {Recommendations.TotalItemsChecked}");

            // An action of None downloads nothing. Only /AUTOREPORT with a usable report folder
            // writes the recommendations JSON, and true is returned either way.
            if (AppParam.Action == JobOperation.None)
            {
                // /AUTOREPORT: the report of the recommendations is the result.
                if (string.Equals(Settings.Default.Action, AppParam.STR_ACTION_AUTOREPORT, StringComparison.OrdinalIgnoreCase) &&
                    CfgSettings.Default.GetReportFolder(out var reportFolder, true, true))
                {
                    var workflow = ViewModelLocator.MainViewModel.CurrentWorkFlow;
                    ViewModelLocator.MainViewModel.SaveRecommendationsJSON(reportFolder, CfgSettings.Default.ReportFilename(workflow));
                }
                return true;
            }

            // When the command line selected nothing, the status message carries the no-selection
            // key and the run returns false.
            if (Recommendations.TotalItemsChecked < 1)
            {
                OperationStatusMessage.Send(SubOperationType.DownloadSoftpaq, LastOperationStatusType.Success, "ERR_NO_RECOMMENDATIONS_SELECTED", ViewModelLocator.MainViewModel.CurrentWorkFlow);
                return false;
            }

            // OnGetSolutions decides from Settings.Default.Silent whether to show the dialog or
            // execute its OK command.
            OnGetSolutions();
            return true;
        }

        /// <summary>
        /// Adds to the categories' selection the items of the kinds /Selection names, within the
        /// categories /Category names (all without it).
        /// </summary>
        private void SelectBasedOnCommandLine()
        {
            // A null /Selection is treated as empty: every test below fails and nothing is
            // selected.
            var selections = AppParam.Selections ?? new RecommendationsAnalysis.SelectComponentsOption[0];
            var categories = AppParam.Categories;
            // Only items the analysis includes in its recommendations and that are not flagged
            // IsIgnoreFromKB are considered.
            foreach (var r in Recommendations.Items.Where(i => Recommendations.IncludeInRecommendations(i) && !i.IsIgnoreFromKB))
            {
                // A null or empty /Category list means every category; otherwise the item's
                // CategoryInt must be listed.
                if (categories != null && categories.Length > 0 && !categories.Contains(r.CategoryInt))
                {
                    continue;
                }

                // The solution is needed only by the Routine test, and a null solution never
                // matches it.
                var sol = Solutions.GetSolution(r);
                // Any one matching option selects the item; for example, Critical plus Routine
                // selects critical items and items whose SoftPaq release type is Routine.
                if ((selections.Contains(RecommendationsAnalysis.SelectComponentsOption.Critical) && r.RecommendationType.IsCritical()) ||
                    (selections.Contains(RecommendationsAnalysis.SelectComponentsOption.Recommended) && r.RecommendationType.IsRecommended()) ||
                    (selections.Contains(RecommendationsAnalysis.SelectComponentsOption.Routine) && sol != null && string.Equals(sol.Info.ReleaseType, Strings.RELEASE_TYPE_ROUTINE, StringComparison.OrdinalIgnoreCase)) ||
                    (selections.Contains(RecommendationsAnalysis.SelectComponentsOption.SSM) && r.SoftpaqSSMCompliantVisibility == Visibility.Visible))
                {
                    // Items are only ever set here, never cleared, so a selection made earlier is
                    // kept.
                    r.IsSelected = true;
                }
            }
        }
    }
}
