/*
 * Drives the Get Drivers recommendations tab: it downloads the drivers the user picked into a new
 * numbered folder and writes an HTML readme report beside them. OnGetSolutions shows the download
 * dialog and merges the recommendations of every entry in the workflow view model's list. It marks
 * the items whose solution URI matches a download request, downloads them, then hands the results
 * to ProcessDownloadedSolutions. That method writes the driver pack, other driver, downloaded,
 * failed, return code and advisory sections, and may open the report. State is shared through
 * ViewModelLocator, chiefly WfGetDriversViewModel, which holds the request list, the selected
 * product and OS, and any driver pack build error. The SetDisplayData overloads toggle visibility
 * and forward to delegate hooks, and GetOSBitness turns a TR key into an OS tag string.
 */
using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using IXVEVO.ImageAssistant.ImagePal.Common;
using static IXVEVO.ImageAssistant.ImagePal.Common.CfgSettings;
using IXVEVO.ImageAssistant.ImagePal.Controls;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Reports;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;
using IXVEVO.ImageAssistant.ImagePal.Views;
using Microsoft.Extensions.DependencyInjection;
using static IXVEVO.ImageAssistant.ImagePal.Common.Extensions;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class RecommendationsGetDriversViewModel : RecommendationsBaseViewModel
    {
        #region Constructor

        public RecommendationsGetDriversViewModel(IDownloadSolutionService downloadSolutionService) : base(downloadSolutionService)
        {
            base.Recommendations = new RecommendationsGetDrivers(true);
            SolutionHtmlReportType = typeof(SolutionsHTMLReportDownloadSoftpaqs);
            // The message handler only clears HasData, so another part of the app can mark this
            // tab as having no data by sending this message.
            Messenger.Register<GetDriversClearComponentMultiSelectMessage>(this, OnClearSelectComponentsMultiSelect);
        }
        private void OnClearSelectComponentsMultiSelect(object recipient, GetDriversClearComponentMultiSelectMessage message)
        {
            HasData = false;
        }

        #endregion

        /// <summary>
        /// The grid is assigned from outside; until it is set, SaveResults writes nothing.
        /// </summary>
        public DataGrid DgUpdateAllSoftpaqs { get; set; }

        /// <summary>
        /// Writes the softpaq card of a results export. Column headers are taken from the grid, and
        /// the same column list is handed back to the workflow view model so the row cells line up
        /// with those headers.
        /// </summary>
        public override void SaveResults(ResultsHTML s)
        {
            WfGetDriversViewModel vm = ViewModelLocator.Locator.WfGetDriversViewModel;

            if (DgUpdateAllSoftpaqs == null)
            {
                return;
            }

            s.StartCard(Strings.TAB_SOFTPAQS, "");
            s.StartTable(vm.GetReportHeadersArray(DgUpdateAllSoftpaqs, out var columns, out var componentColumn, true, false));
            s.WriteLine(vm.ResultsInHtml(columns, componentColumn));
            s.EndTable();
            s.EndCard();
        }

        /// <summary>
        /// Writes the readme report for a finished download. Any exception, including a stored
        /// driver pack build error, is logged and shown in a popup rather than passed to the
        /// caller.
        /// </summary>
        protected override void ProcessDownloadedSolutions(string appTitle, string reportTitle, string downloadFolder, List<SolutionSoftpaq> successfullyDownloaded,
                    List<SolutionSoftpaq> failedToDownload, JobOperation jobOperation, string systemInfoSummaryHtml = null, bool useDefaultDownloadFolder = false)
        {
            SolutionSoftpaq[] solutions = null;

            try
            {
                var vm = ViewModelLocator.WfGetDriversViewModel;

                // A failure recorded while building the driver pack is rethrown here so it reaches
                // the catch below; in that case no report file is written.
                if (vm.DriverPackBuildException.IsNotNull())
                    throw vm.DriverPackBuildException;


                // Generate HTML report
                // Compose the report file name
                string readmeFileName = string.Format("{0}{1}{2}", vm.ArchiveBaseName, "Readme", ".html");
                // The name is the archive base name followed by "Readme.html", so a base name of
                // "X" gives "XReadme.html" inside the download folder.
                string reportFilePath = Path.Combine(downloadFolder, readmeFileName);

                using (FileStream fs = new FileStream(reportFilePath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    // OpenOrCreate does not truncate an existing file, so the length is reset;
                    // otherwise a shorter new report would keep the tail bytes of an older one.
                    fs.SetLength(0);

                    // The report writer's using block is nested inside the file stream's, so the
                    // writer is disposed before the stream it writes to.
                    using (SolutionsHTMLReport rpt = HtmlReportWriter(fs))
                    {
                        rpt.BeginHTML(reportTitle, true, downloadFolder);

                        // The summary string only switches the product card on; the card's row
                        // content comes from GetSelectedProductInfoHTML, not from the passed
                        // string.
                        if (!string.IsNullOrEmpty(systemInfoSummaryHtml))
                        {
                            rpt.StartCard(Strings.LIST_HDR_PRODUCT, "", false);
                            rpt.StartTable(new string[] { Strings.HP_PRODUCT_NAME_LABEL, Strings.OS_VERSION });
                            rpt.WriteLine(vm.GetSelectedProductInfoHTML());
                            rpt.EndTable();
                            rpt.EndCard();
                        }

                        // The driver pack sections are built only for DownloadAndExtract. Any
                        // exception in them is swallowed, so the downloaded, failed and advisory
                        // sections are still written.
                        try
                        {
                            if (jobOperation == JobOperation.DownloadAndExtract)
                            {
                                //Get driver pack solutions
                                var customDPDriverSols = new List<SolutionSoftpaq>(successfullyDownloaded.Where(s => s.IsDriver && s.IsDPBCompliant));
                                // Drivers marked as DPB compliant go into the driver pack card,
                                // and drivers that are not go into a separate card. Non-driver
                                // solutions appear only in the general downloaded card below.
                                if (customDPDriverSols != null && customDPDriverSols.Count > 0)
                                    CreateDriverPackReport(rpt, customDPDriverSols, downloadFolder, vm.SelectedProduct.Name);

                                //Get custom selected solutions
                                var nonDPBDriverSols = new List<SolutionSoftpaq>(successfullyDownloaded.Where(s => s.IsDriver && !s.IsDPBCompliant));
                                if (nonDPBDriverSols != null && nonDPBDriverSols.Count > 0)
                                    CreateNonDriverPackReport(rpt, nonDPBDriverSols);
                            }
                        }
                        catch
                        { }

                        rpt.StartCard(Strings.DOWNLOADED_SOFTPAQS, "");
                        rpt.DownloadedCustomSolutions(successfullyDownloaded);
                        // The array returned here is kept because it is the input for the
                        // install-all script created after the HTML is closed.
                        solutions = rpt.SuccessfullyDownloadedSolutions(successfullyDownloaded, jobOperation);
                        rpt.EndCard();

                        rpt.FailedDownloadedSolutions(failedToDownload);

                        // Return codes are listed for every job operation except
                        // DownloadAndInstall.
                        if (jobOperation != JobOperation.DownloadAndInstall)
                            rpt.DownloadedSolutionsReturnCodes(successfullyDownloaded);

                        //Fill in the Critical Alert data
                        rpt.StartCard(Strings.ADVISORIES, "", true, false);
                        rpt.StartTable(new string[3] { Strings.LIST_HDR_TYPE, Strings.LAST_UPDATED, Strings.LIST_HDR_TITLE });

                        // If the advisory data or its table is missing, the card is still written
                        // with its header row and no entries.
                        var ca = ViewModelLocator.GetDriversAdvisoriesBase.Advisories;
                        if (ca is not null && ca.DT is not null)
                        {
                            // Each row must hold strings in Type, LastUpdatedFormatted and Title
                            // and a CDSPlusDoc in CDSDoc. A row that does not fails its cast and
                            // ends the whole report through the outer catch.
                            foreach (DataRow dr in ca.DT.Rows)
                            {
                                rpt.TableRowStart();
                                rpt.TableCellStart((string)dr["Type"]);
                                rpt.TableCellEnd();
                                rpt.TableCellStart((string)dr["LastUpdatedFormatted"]);
                                rpt.TableCellEnd();

                                var link = ((CDSPlusDoc)dr["CDSDoc"]).WebLink();
                                rpt.TableCellLink((string)dr["Title"], link);
                                rpt.TableCellEnd();

                                rpt.TableRowEnd();
                            }
                        }

                        rpt.EndTable();
                        rpt.EndCard();

                        rpt.EndHTML();

                        // The script is created while the report writer is still open, after
                        // EndHTML, and uses the solutions collected above.
                        if (DownloadSolutionSrv.CreateInstallAllScript)
                            DownloadSolutionSrv.DoCreateInstallAllScript(solutions, jobOperation, downloadFolder);

                        // In silent mode the report is only written, not opened.
                        if (!Settings.Default.Silent)
                        {
                            //Note: This operation assumes default HTML viewer handler is ready on the client machine!
                            Logger.Default.WriteLine("Launching Get Solutions results using default HTML viewer");
                            Process.Start(reportFilePath);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
				// The popup carries the FailedOperation exit code type along with the exception
				// message.
				Common.PopupMsg.Show(ex.Message, Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand, TR.ExitCodeType.FailedOperation);
            }
        }

        #region Solutions

        /// <summary>
        /// Runs the whole download flow. Exceptions are only logged, and the start and end log
        /// lines are written in every case.
        /// </summary>
        public override void OnGetSolutions()
        {
            ViewModelLocator viewModelLocator = ViewModelLocator.Locator;
            WfGetDriversViewModel vm = viewModelLocator.WfGetDriversViewModel;

            Logger.Default.WriteLine("TabRecommendationGetDrivers.OnGetSolutions started.");
            try
            {
                // Nothing happens unless repository mode is on or the download service reports
                // that it can download.
                if (Settings.Default.UseRepository || DownloadSolutionSrv.CanDownload())
                {
                    // A request counts as DPB compliant only when its flag text equals "true"
                    // ignoring case, so "True" counts; the count is passed to the dialog.
                    var dpSolQty = vm.DownloadRequestList.Where(i => i.DPBCompliant.Equals("true", StringComparison.CurrentCultureIgnoreCase)).Count();
                    GetSolutionGetDriversWnd wnd = new(dpSolQty);
                    wnd.Owner = (MainWindow)Application.Current.MainWindow;

                    // The driver pack name is the product name with invalid file name characters
                    // removed. It is set before ShowDialog so the modal dialog can read it.
                    viewModelLocator.GetSolutionGetDrivers.DriverPackName = vm.SelectedProduct.Name.ReplaceByEmpty(Utilities.InvalidFileNameCharacters);
                    wnd.ShowDialog();

                    // An empty request list after the dialog closes exits the application with
                    // NoRecommendationsSelected; otherwise the download runs only if the dialog
                    // set GoDownload.
                    if (vm.DownloadRequestList.Count < 1)
                    {
                        PopupMsg.ExitApp(TR.ExitCodeType.NoRecommendationsSelected);
                    }
                    else if(wnd.ViewModel.GoDownload)
                    {
                        // Keyed by request Id; ToDictionary throws on a duplicate Id, which lands
                        // in the outer catch. Later lookups use the lower-cased solution URI, so
                        // an Id only matches if it is stored in lower case.
                        Dictionary<string, ExtendedUpdateInfo> downloadRequestDictionary =
                            viewModelLocator.WfGetDriversViewModel.DownloadRequestList.ToDictionary(r => r.Id);

                        var recommendationsList = vm.RecommendationsList;
                        // The first entry is cloned, so merging the remaining entries goes into
                        // the clone and not into the first entry's own recommendations object.
                        Recommendations recommendations = (recommendationsList != null && recommendationsList.Count > 0) ? recommendationsList[0].Recommendations.Clone() : null;
                        // The active system ID and the OS tag are taken from the first entry's TR
                        // key only.
                        vm.ActiveSystemID = recommendationsList[0].TRKey.SystemID;
                        vm.ActiveOSBitness = GetOSBitness(recommendationsList[0].TRKey);
                        if (recommendations is not null)
                        {
                            //Merge Recommendations
                            for (int i = 1; i < recommendationsList.Count; i++)
                            {
                                recommendations.Merge(recommendationsList[i].Recommendations);
                            }

                            //Highlight selected in TR returned so that unwanted don't get processed
                            foreach (var rec in recommendations.Items)
                            {
                                // An item is selected only if its URI is non-empty and its
                                // lower-cased form is a request Id. For example, "…/SP1.exe" is
                                // selected only when "…/sp1.exe" is a key; everything else is left
                                // out of the download.
                                rec.IsSelected = (!string.IsNullOrEmpty(rec.SolutionUriText)
                                                    && downloadRequestDictionary.Keys.Contains(rec.SolutionUriText.ToLower()));
                            }

                            // The folder chosen in the dialog wins; if it is empty, the configured
                            // default folder is used.
                            string downloadFolder = (string.IsNullOrEmpty(viewModelLocator.GetSolutionGetDrivers.DownloadFolder))
                                                                ? Settings.Default.DownloadFolder : viewModelLocator.GetSolutionGetDrivers.DownloadFolder;
                            FileInfo fi = new(Utilities.GetNumberedFileName(downloadFolder, "DP", string.Empty));
                            // Only the last segment of the numbered "DP" name is kept, so the new
                            // subfolder always sits directly under the chosen folder.
                            downloadFolder = Path.Combine(downloadFolder, fi.Name);

                            // Downloading and marking happen only when the subfolder could be
                            // created.
                            if (DownloadSolutionSrv.CreateFolder(downloadFolder))
                            {
                                List<SolutionSoftpaq> successfullyDownloaded = null;
                                List<SolutionSoftpaq> failedToDownload = null;
                                using (new GetDrivers())
                                {
                                    // The service fills both lists through ref. The report is
                                    // written only when the call returns true.
                                    if (DownloadSolutionSrv.DownloadSolutions(recommendations, downloadFolder,
                                                                        wnd.ViewModel.JobOperation,
                                                                        ref successfullyDownloaded, ref failedToDownload))
                                    {
                                        // Builds the product summary, for example the product
                                        // name, then a line break and the OS name indented by
                                        // three non-breaking spaces.
                                        StringBuilder sb = new();
                                        sb.AppendFormat("{0}", vm.SelectedProduct.Name);
                                        sb.AppendFormat("<br>&nbsp;&nbsp;&nbsp;{0}", vm.SelectedOS.Name);
                                        TextInfo myTI = Thread.CurrentThread.CurrentCulture.TextInfo;
                                        // The report title is title-cased with the current thread
                                        // culture's TextInfo.
                                        ProcessDownloadedSolutions(Strings.APP_TITLE, myTI.ToTitleCase(Strings.CREATE_DRIVER_PACK), downloadFolder, successfullyDownloaded,
                                                                failedToDownload, wnd.ViewModel.JobOperation, sb.ToString());
                                    }
                                }

                                //Used for marking successfully downloaded SPs
                                //Note: This can only be done after the DownloadRequestList is fully processed, cause some SPs could've been downloaded in other group tabs from the same solution URL 
                                foreach (var rec in recommendations.Items)
                                {
                                    // This marking runs even when the download call returned
                                    // false. A request is marked only when its selected
                                    // recommendation resolves to a solution with a non-empty
                                    // DownloadedPath.
                                    if (rec.IsSelected && downloadRequestDictionary.TryGetValue(rec.SolutionUriText.ToLower(), out ExtendedUpdateInfo uii))
                                    {
                                        SolutionSoftpaq s = Solutions.GetSolution(rec);
                                        if (s is not null && !string.IsNullOrEmpty(s.DownloadedPath))
                                            uii.IsDownloaded = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
            }

            Logger.Default.WriteLine("TabRecommendationsGetDrivers.OnGetSolutions completed.");
        }

        /// <summary>
        /// Writes the driver pack card. A header row links to the download folder and lists the
        /// product, then a contents separator is followed by one row per distinct solution Id.
        /// </summary>
        void CreateDriverPackReport(SolutionsHTMLReport rpt, List<SolutionSoftpaq> customDPDriverSols, string downloadFolder, string productName)
        {
            rpt.StartCard(Strings.CATEGORY_DPBDRIVERS, "");

            // With an empty list, the card holds only the closing notes paragraph.
            if (customDPDriverSols.Count > 0)
            {
                rpt.WriteParagraph(Strings.STEP_DRIVERPACK_REPORT_NOTES_P1);
                rpt.WriteParagraph(Strings.STEP_DRIVERPACK_REPORT_NOTES_P3);

                rpt.StartTable(new string[] { Strings.SOLUTION, Strings.LIST_HDR_VERSION, Strings.SUPPORTED_PLATFORMS, Strings.LIST_HDR_COMMENTS });

                rpt.TableRowStart();
                rpt.TableCellLink(Strings.CATEGORY_DPBDRIVERS, downloadFolder);
                rpt.TableCell("");
                rpt.TableCell(productName);
                rpt.TableCell("");
                rpt.TableRowEnd();

                rpt.TableRowSeparator(Strings.CONTENTS);

                // Rows are de-duplicated by Id, and the first occurrence in list order supplies
                // the row.
                HashSet<string> spIdCollection = new HashSet<string>();
                foreach (SolutionSoftpaq sol in customDPDriverSols)
                {
                    if (!spIdCollection.Contains(sol.Info.Id))
                    {
                        spIdCollection.Add(sol.Info.Id);

                        rpt.TableRowStart();

                        // The recommendation's reference version is shown when present; otherwise
                        // the solution's own version is used.
                        string versionText = sol.TheRecommendation.ReferenceVersion;
                        if (string.IsNullOrEmpty(versionText))
                            versionText = sol.Info.Version;

                        //Disabled Link for unsupported type of SP
                        string spNameLink = rpt.SolutionNameLink(sol, JobOperation.DownloadAndExtract);
                        // A null link means the solution type has no link, so the name is written
                        // as plain text.
                        if (spNameLink is null)
                        {
                            rpt.TableCellStart(sol.Info.Name);
                        }
                        else
                        {
                            rpt.TableCellStart("");
                            rpt.WriteLink(sol.Info.Name, spNameLink);
                        }
                        rpt.WriteNewLine();
                        // The Id is shown upper-cased and links to the local release notes.
                        rpt.WriteLink(sol.Info.Id.ToUpper(), rpt.LocalReleaseNotesLink(sol));
                        rpt.TableCellEnd();
                        rpt.TableCell(versionText);
                        rpt.TableCell("");
                        rpt.TableCell(rpt.Comments(sol, JobOperation.DownloadAndExtract), false, false);
                        rpt.TableRowEnd();
                    }
                }

                rpt.EndTable();
            }

            rpt.WriteParagraph(Strings.STEP_DRIVERPACK_END_REPORT_NOTES);
            rpt.EndCard();
        }

        /// <summary>
        /// Writes the card for drivers that are not DPB compliant. It reuses the standard
        /// downloaded-solutions listing with DownloadAndExtract and ignores the array that listing
        /// returns.
        /// </summary>
        void CreateNonDriverPackReport(SolutionsHTMLReport rpt, List<SolutionSoftpaq> nonDPBDriverSols)
        {
            rpt.StartCard(Strings.CATEGORY_NONDPBDRIVERS, "");

            if (nonDPBDriverSols.Count > 0)
            {
                rpt.WriteParagraph(Strings.STEP_DRIVERPACK_NONDPBDRIVERS_REPORT_NOTES);
                rpt.SuccessfullyDownloadedSolutions(nonDPBDriverSols, JobOperation.DownloadAndExtract);
            }

            rpt.WriteParagraph(Strings.STEP_DRIVERPACK_END_REPORT_NOTES);
            rpt.EndCard();
        }

        #endregion Solutions

        #region Display Data

        /// <summary>
        /// Hides the tab and clears HasData first, so showData false leaves it hidden and empty.
        /// With true, the data collected by the other Get Drivers view models is passed into
        /// Recommendations.SetInfo. The delegate hook is invoked in both cases.
        /// </summary>
        public override void SetDisplayData(bool showData = true)
        {
            UiVisibility = Visibility.Collapsed;
            ContentVisibility = Visibility.Collapsed;
            HasData = false;

            if (showData)
            {
                Logger.Default.WriteLine("Setting up Create Driver Pack Tab information");
                IsUpdated = false;
                Recommendations.SetInfo(ViewModelLocator.SummaryGetDrivers.SystemInfo, ViewModelLocator.GetDriversSecurity.SecurityCenter, ViewModelLocator.GetDriversSoftware.SoftwareInstalled,
                            ViewModelLocator.GetDriversFirmware.Firmware, ViewModelLocator.GetDriversQfes.Qfes, ViewModelLocator.GetDriversBiosSettings.BiosSettings, ViewModelLocator.GetDriversDrivers.DevicesInfo);
                UiVisibility = Visibility.Visible;
                ContentVisibility = Visibility.Visible;
                IsSelected = true; //To get it refreshed since this is an expander view
                HasData = true;
            }
            SetDisplayDataFunc?.Invoke(showData);
        }

        /// <summary>
        /// Only shows the tab and invokes the hook with true; the filters argument is not read, and
        /// HasData is left as it is.
        /// </summary>
        public override void SetDisplayData(string filters)
        {
            Logger.Default.WriteLine("Setting up Software grid filter");
            UiVisibility = Visibility.Visible;
            ContentVisibility = Visibility.Visible;

            SetDisplayDataFunc?.Invoke(true);
        }

        /// <summary>
        /// Shows the tab and forwards the compare filter to its own delegate hook.
        /// </summary>
        public void SetDisplayData(CompareFilter compareFilter)
        {
            UiVisibility = Visibility.Visible;
            ContentVisibility = Visibility.Visible;
            SetDisplayDataCompareFilterFunc?.Invoke(compareFilter);
        }

        public IEnumerable<ComboBoxMultiSelectControl.Item> SelectComponentItems
        {
            get { return _selectComponentItems; }
        }

        /// <summary>
        /// A static list shared by every instance, so the localized texts are read once when the
        /// type is initialized. All and None are exclusive choices, and separators split them from
        /// the release-type and attribute choices.
        /// </summary>
        private static readonly ComboBoxMultiSelectControl.Item[] _selectComponentItems =
        [
            new ComboBoxMultiSelectControl.Item() { Text = Strings.SELECT_COMPONENTS_ALL, IsExclusive = true },
            new ComboBoxMultiSelectControl.Item() { Text = Strings.SELECT_COMPONENTS_NONE, IsExclusive = true },
            ComboBoxMultiSelectControl.Separator,
            new ComboBoxMultiSelectControl.Item() { Text = Strings.CRITICAL },
            new ComboBoxMultiSelectControl.Item() { Text = Strings.RECOMMENDED },
            new ComboBoxMultiSelectControl.Item() { Text = Strings.RELEASE_TYPE_ROUTINE },
            ComboBoxMultiSelectControl.Separator,
            new ComboBoxMultiSelectControl.Item() { Text = Strings.LIST_HDR_DPB_COMPLIANT },
            new ComboBoxMultiSelectControl.Item() { Text = Strings.SELECT_COMPONENTS_UNATTENDED }
        ];

        /// <summary>
        /// Maps a TR key to an OS tag. A version with fewer than two dot-separated parts returns
        /// null, and any version not listed falls through to "wt64". For example, "10.0.x" on a
        /// build that is not Windows 11, not 32-bit, with DisplayVersion "22H2" gives "wt64_22H2".
        /// </summary>
        private string GetOSBitness(IXVEVO.ImageAssistant.ImagePal.Common.TR.TRKey trkey)
        {
            // The embedded flag only changes the result for version 6.1.
            bool IsEmbedded = !string.IsNullOrEmpty(trkey.OSBranch) && trkey.OSBranch == IXVEVO.ImageAssistant.ImagePal.Common.OSWindows.BRANCH_EMBEDDED;

            string[] os = trkey.OSVersion.Split('.');
            if (os.Length < 2)
                return null;

            //The TR DB considers Windows11 version 11.0. So we need to remap.
            string osv = IXVEVO.ImageAssistant.ImagePal.Models.PlatformList.OsWin11.IsWindows11(trkey.OSBuildId) ? "11.0" : os[0] + "." + os[1];

            switch (osv)
            {
                case "11.0":
                    {
                        var osCvaVerWin11 = GetOsCvaVersionName(trkey);
                        // A non-empty processor architecture selects the "w11a" prefix instead of
                        // "w11"; the version name, when present, is appended after an underscore.
                        if (osCvaVerWin11.IsNullOrEmpty())
                        {
                            if (trkey.OSArchitectureProcessor.IsNotNullOrEmpty())
                            {
                                return "w11a";
                            }
                            return "w11";
                        }
                        else
                        {
                            if (trkey.OSArchitectureProcessor.IsNotNullOrEmpty())
                            {
                                return "w11a_" + osCvaVerWin11;
                            }
                            return "w11_" + osCvaVerWin11;
                        }
                    }
                case "10.0":
                    {
                        var osCvaVer = GetOsCvaVersionName(trkey);
                        // Only an exact match with the 32-bit constant gives the "wt32" names; any
                        // other architecture value gives the "wt64" names.
                        if (trkey.OSArchitecture == IXVEVO.ImageAssistant.ImagePal.Common.OSWindows.ARCHITECTURE_32)
                        {
                            if (osCvaVer.IsNullOrEmpty())
                            {
                                return "wt32";
                            }
                            else
                            {
                                return "wt32_" + osCvaVer;
                            }
                        }
                        else
                        {
                            if (osCvaVer.IsNullOrEmpty())
                            {
                                return "wt64";
                            }
                            else
                            {
                                return "wt64_" + osCvaVer;
                            }
                        }
                    }
                case "6.3":
                    {
                        if (trkey.OSArchitecture == IXVEVO.ImageAssistant.ImagePal.Common.OSWindows.ARCHITECTURE_32)
                        {
                            return "w8132";
                        }
                        else
                        {
                            return "w8164";
                        }
                    }
                case "6.1":
                    {
                        if (trkey.OSArchitecture == IXVEVO.ImageAssistant.ImagePal.Common.OSWindows.ARCHITECTURE_32)
                        {
                            if (IsEmbedded)
                            {
                                return "posready732";
                            }
                            return "w732";
                        }
                        else
                        {
                            if (IsEmbedded)
                            {
                                return "posready764";
                            }
                            return "w764";
                        }
                    }
            }
            return "wt64";
        }

        /// <summary>
        /// Returns an empty string when the key is null or has no ReleaseId. Otherwise
        /// DisplayVersion is preferred unless it equals "20h2" ignoring case. For example,
        /// ReleaseId "2009" with DisplayVersion "20H2" gives "2009", while DisplayVersion "21H2"
        /// gives "21H2".
        /// </summary>
        private string GetOsCvaVersionName(IXVEVO.ImageAssistant.ImagePal.Common.TR.TRKey trkey)
        {
            //This is a special Windows 11 scenario, the releaseId is not enough, we need to use the DisplayVersion or ShortName
            if (trkey.IsNull() || trkey.ReleaseId.IsNullOrEmpty())
            {
                return string.Empty;
            }
            if (trkey.DisplayVersion.IsNotNullOrEmpty())
            {
                if (!trkey.DisplayVersion.EqualsIgnoreCase("20h2"))
                {
                    return trkey.DisplayVersion;
                }
                return trkey.ReleaseId;
            }

            return trkey.ReleaseId;
        }

        #endregion Display Data
    }
}
