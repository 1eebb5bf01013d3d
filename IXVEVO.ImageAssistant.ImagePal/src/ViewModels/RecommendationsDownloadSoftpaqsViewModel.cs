/*
 * Drives the download-SoftPaqs recommendations tab: it turns the user's selected updates into a
 * download job, writes an HTML readme report of the outcome, and can also download, or download
 * and unpack, a list of package numbers read from a file. OnGetSolutions shows a modal dialog,
 * merges every recommendations list held by WfDownloadSoftpaqsViewModel, downloads the chosen
 * items and passes the results to ProcessDownloadedSolutions. It also flags which requests
 * actually downloaded, and OnGetCVAs later uses those flags to fetch only the CVA and HTML files
 * again. State is shared through ViewModelLocator singletons and through Settings.Default, which
 * supplies folders, the silent flag and connection info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Reports;
using IXVEVO.ImageAssistant.ImagePal.Common;
using CommunityToolkit.Mvvm.Messaging;
using System.Data;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Views;
using System.Diagnostics;
using IXVEVO.ImageAssistant.ImagePal.Controls;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Models;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class RecommendationsDownloadSoftpaqsViewModel : RecommendationsBaseViewModel
    {

        /// <summary>
        /// Registers for two messenger messages so that other views can clear or refresh the
        /// component multi-select without holding a reference to this view model.
        /// </summary>
        public RecommendationsDownloadSoftpaqsViewModel(IDownloadSolutionService downloadSolutionService) : base(downloadSolutionService)
        {
            // The recommendations object and the report type are set before the handlers are
            // registered, so a message arriving at once never sees them unset.
            Recommendations = new RecommendationsSoftpaqs(true);
            SolutionHtmlReportType = typeof(SolutionsHTMLReportDownloadSoftpaqs);
            Messenger.Register<DownloadSoftPaqsClearComponentMultiSelectMessage>(
                this,
                OnClearComponentsMultiSelect);
            Messenger.Register<DownloadSoftPaqsUpdateSelectedComponentsMessage>(
                this,
                OnUpdateSelectedComponents);
        }

        /// <summary>
        /// ClearSelectComponentMultiSelectionFunc is a callback that the view fills in; when no
        /// view has set it yet, the message is ignored.
        /// </summary>
        public void OnClearComponentsMultiSelect(object recipient, DownloadSoftPaqsClearComponentMultiSelectMessage message)
        {
            if (ClearSelectComponentMultiSelectionFunc.IsNotNull())
            {
                ClearSelectComponentMultiSelectionFunc();
            }
        }

        /// <summary>
        /// UpdateSelectedComponentsFunc is set from outside in the same way and is skipped while it
        /// is still null.
        /// </summary>
        public void OnUpdateSelectedComponents(object recipient, DownloadSoftPaqsUpdateSelectedComponentsMessage message)
        {
            if (UpdateSelectedComponentsFunc.IsNotNull())
            {
                UpdateSelectedComponentsFunc();
            }
        }


        /// <summary>
        /// Supplies the column layout for the SoftPaqs table in SaveResults; while it is null, that
        /// card is left out of the report.
        /// </summary>
        public DataGrid DgUpdateAllSoftpaqs { get; set; }

        /// <summary>
        /// Adds this tab's section to a combined results report; when Recommendations.ResultsInHtml
        /// is null or empty, nothing at all is written, not even the selected-products card.
        /// </summary>
        public override void SaveResults(ResultsHTML s)
        {
            if (string.IsNullOrEmpty(Recommendations.ResultsInHtml))
            {
                return;
            }
            WfDownloadSoftpaqsViewModel wfViewModel = ViewModelLocator.Locator.WfDownloadSoftpaqsViewModel;
            s.StartCard(Strings.SDM_SELECTED_PRODUCTS);
            s.StartTable(new string[] { Strings.HP_PRODUCT_NAME_LABEL, Strings.OS_VERSION });
            s.WriteLine(wfViewModel.GetSelectedProductsHTML());
            s.EndTable();
            s.EndCard();
            if (DgUpdateAllSoftpaqs.IsNotNull())
            {
                s.StartCard(Strings.TAB_SOFTPAQS, "", isExpanded: true);
                // GetReportHeadersArray returns the header texts and also hands back the columns
                // it used through out parameters; passing those same columns to ResultsInHtml
                // keeps each row's cells lined up with the headers.
                s.StartTable(wfViewModel.GetReportHeadersArray(DgUpdateAllSoftpaqs,
                                                               out List<DataGridColumn> columns,
                                                               out DataGridColumn componentColumn,
                                                               includeAdditionalColumns: true,
                                                               includeComponentColumn: false));
                s.WriteLine(wfViewModel.ResultsInHtml(columns, componentColumn));
                s.EndTable();
                s.EndCard();
            }
        }

        /// <summary>
        /// Writes the readme report for a finished download job, optionally writes an install-all
        /// script, and opens the report unless the run is silent. Any exception is logged and shown
        /// in an error popup tagged FailedOperation, and it is not rethrown.
        /// </summary>
        protected override void ProcessDownloadedSolutions(
            string appTitle,
            string reportTitle,
            string downloadFolder,
            List<SolutionSoftpaq> successfullyDownloaded,
            List<SolutionSoftpaq> failedToDownload,
            Solutions.JobOperation jobOperation,
            string systemInfoSummaryHtml = null,
            bool useDefaultDownloadFolder = false)
        {
            SolutionSoftpaq[] softpaqs = null;
            try
            {
                ViewModelLocator viewModelLocator = ViewModelLocator.Locator;
                WfDownloadSoftpaqsViewModel wfSoftpaqsViewModel = viewModelLocator.WfDownloadSoftpaqsViewModel;
                // The file name carries an eight-digit date, a space and a six-digit time, so each
                // run gets its own readme unless two runs land in the same second.
                var timeStamp = DateTime.Now.ToString("yyyyMMdd HHmmss");
                var outputHistoryFilename = $"Readme ({timeStamp}).html";
                // When no report folder is configured, the report goes next to the downloaded
                // files; a non-empty ReportFilePath setting overrides both choices and is used as
                // the full path.
                if (!CfgSettings.Default.GetReportFolder(out var reportFolder))
                {
                    reportFolder = downloadFolder;
                }
                var outputFilenameFullPath = string.IsNullOrEmpty(Settings.Default.ReportFilePath) ? Path.Combine(reportFolder, outputHistoryFilename) : Settings.Default.ReportFilePath;
                // OpenOrCreate does not truncate an existing file, so SetLength(0) on the next
                // line stops the tail of an older, longer report from surviving after the new
                // content.
                using (var outputFileStream = new FileStream(outputFilenameFullPath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    outputFileStream.SetLength(0);
                    using (var html = HtmlReportWriter(outputFileStream))
                    {
                        html.BeginHTML(reportTitle, true, downloadFolder);
                        // The selected-products card is written only for a non-empty summary
                        // string; its rows come from GetSelectedProductsHTML and not from the
                        // summary text itself.
                        if (!string.IsNullOrEmpty(systemInfoSummaryHtml))
                        {
                            html.StartCard(Strings.SDM_SELECTED_PRODUCTS);
                            html.StartTable(new string[] {Strings.HP_PRODUCT_NAME_LABEL, Strings.OS_VERSION});
                            html.WriteLine(wfSoftpaqsViewModel.GetSelectedProductsHTML());
                            html.EndTable();
                            html.EndCard();
                        }
                        html.StartCard(Strings.SUCCESSFULLY_DOWNLOADED, "", true);
                        html.DownloadedCustomSolutions(successfullyDownloaded);
                        // The array returned here is kept outside the try block's scope so that
                        // the install-all script below gets exactly the solutions the report lists
                        // as succeeded.
                        softpaqs = html.SuccessfullyDownloadedSolutions(successfullyDownloaded, jobOperation);
                        html.EndCard();
                        html.FailedDownloadedSolutions(failedToDownload);
                        // Return codes are left out for DownloadAndInstall jobs; every other job
                        // operation gets that section.
                        if (jobOperation != Solutions.JobOperation.DownloadAndInstall)
                        {
                            html.DownloadedSolutionsReturnCodes(successfullyDownloaded);
                        }
                        html.StartCard(Strings.ADVISORIES, "", true, false);
                        html.StartTable(new string[] { Strings.LIST_HDR_TYPE, Strings.LAST_UPDATED, Strings.LIST_HDR_TITLE });
                        TR.TRAdvisory advisories = viewModelLocator.DownloadSoftPaqsAdvisoriesBase.Advisories;
                        // The advisories card is always opened and closed; when there are no
                        // advisories or advisories.DT is null, it is emitted with headers only.
                        if (advisories != null && advisories.DT != null)
                        {
                            foreach (DataRow row in advisories.DT.Rows)
                            {
                                html.TableRowStart();
                                // Each row must hold string values in Type, LastUpdatedFormatted
                                // and Title and a CDSPlusDoc in CDSDoc, otherwise the casts throw
                                // and the catch below reports the failure.
                                html.TableCellStart((string)row["Type"], false);
                                html.TableCellEnd();
                                html.TableCellStart((string)row["LastUpdatedFormatted"], false);
                                html.TableCellEnd();
                                var webLink = ((Models.CDSPlusDoc)row["CDSDoc"]).WebLink();
                                // The link cell is followed by TableCellEnd just like the plain
                                // cells, so the writer gets a balanced start and end for each
                                // column.
                                html.TableCellLink((string)row["Title"], webLink);
                                html.TableCellEnd();
                                html.TableRowEnd();
                            }
                        }
                        html.EndTable();
                        html.EndCard();
                        html.EndHTML();
                        // The script is written only after EndHTML, which means a failure while
                        // building the report also stops the script from being created.
                        if (DownloadSolutionSrv.CreateInstallAllScript)
                        {
                            DownloadSolutionSrv.DoCreateInstallAllScript(softpaqs, jobOperation, downloadFolder);
                        }
                        if (!Settings.Default.Silent)
                        {
                            Logger.Default.WriteLine("Launching Get Solutions results using default HTML viewer");
                            // Passing a file path to Process.Start opens it with whatever
                            // application the shell associates with .html files.
                            Process.Start(outputFilenameFullPath);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Default.HandledException(exception, true);
                PopupMsg.Show(exception.Message,
                                Strings.APP_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error,
                                ExitCodeType.FailedOperation);
            }
        }

        /// <summary>
        /// Handles the Get Solutions command: it shows the download dialog and, if the user
        /// confirms, downloads the selected updates, reports on them and records which requests
        /// succeeded. Exceptions are logged and swallowed, so the closing verbose log line is
        /// always written.
        /// </summary>
        public override void OnGetSolutions()
        {
            Logger.Default.Verbose("TabRecommendationSofpaqs.OnGetSolutions started.");
            try
            {
                // With a repository configured, the CanDownload check is skipped entirely.
                if (Settings.Default.UseRepository ||
                   DownloadSolutionSrv.CanDownload())
                {
                    MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
                    // In silent mode the dialog has no owner window, so it does not depend on the
                    // main window being shown.
                    var wnd = new GetSolutionDownloadSoftpaqsWnd(Settings.Default.DownloadFolder)
                    {
                        Owner = Settings.Default.Silent ? null : mainWindow
                    };
                    wnd.ViewModel.Initialize(
                        AppParam.Action,
                        Recommendations.IsBIOSAdminPasswordRequired());
                    // ShowDialog blocks until the dialog closes; the user's picks are then read
                    // back from the shared WfDownloadSoftpaqsViewModel, not from the dialog.
                    wnd.ShowDialog();
                    var wfViewModel = ViewModelLocator.Locator.WfDownloadSoftpaqsViewModel;
                    // An empty request list sets the NoRecommendationsSelected exit code and
                    // returns without downloading anything.
                    if (wfViewModel.DownloadRequestList.Count < 1)
                    {
                        Logger.Default.Verbose("TabRecommendationSofpaqs.OnGetSolutions completed. No recommendations selected");
                        Environment.ExitCode = ((int)ExitCodeType.NoRecommendationsSelected);
                        return;
                    }
                    else
                    {
                        // GoDownload is false when the dialog was closed without confirming; in
                        // that case nothing further runs.
                        if (wnd.ViewModel.GoDownload)
                        {
                            // Keys are request Ids; duplicate Ids make ToDictionary throw, and the
                            // outer catch logs that.
                            var userSelected = wfViewModel.DownloadRequestList.ToDictionary(r => r.Id);
                            var recommendationsList = wfViewModel.RecommendationsList;
                            // The first list is cloned and the others are merged into the clone,
                            // so the per-product lists held by the workflow view model are not
                            // changed by the selection flags set below.
                            var recommendations = (recommendationsList != null && recommendationsList.Count > 0) ? recommendationsList[0].Recommendations.Clone() : null;
                            if (recommendations != null)
                            {
                                // first merge all the list so that dependents are found
                                for (int i = 1; i < recommendationsList.Count; i++)
                                {
                                    recommendations.Merge(recommendationsList[i].Recommendations);
                                }
                                foreach (Recommendation r in recommendations.Items)
                                {
                                    // A recommendation is selected only when its SolutionUriText,
                                    // lowercased, equals a request Id, so the Ids must already be
                                    // lowercase to match.
                                    r.IsSelected = (!string.IsNullOrEmpty(r.SolutionUriText) && (userSelected.Keys.Contains(r.SolutionUriText.ToLower())));
                                }
                                // An empty DownloadFolder setting falls back to
                                // WfDownloadSoftpaqsViewModel.DefaultDownloadFolder; OnGetCVAs
                                // uses the same rule.
                                var downloadFolder = string.IsNullOrEmpty(Properties.Settings.Default.DownloadFolder) ? WfDownloadSoftpaqsViewModel.DefaultDownloadFolder : Properties.Settings.Default.DownloadFolder;
                                if (DownloadSolutionSrv.CreateFolder(downloadFolder))
                                {
                                    // Download files and send results to HTML report
                                    List<SolutionSoftpaq> successfullyDownloaded = null;
                                    List<SolutionSoftpaq> failedToDownload = null;
                                    // The result lists are passed by ref and filled by the
                                    // service; the report is written only when this call returns
                                    // true.
                                    if (DownloadSolutionSrv.DownloadSolutions(
                                            recommendations,
                                            downloadFolder,
                                            wnd.ViewModel.JobOperation,
                                            ref successfullyDownloaded,
                                            ref failedToDownload,
                                            cvaHtmlOnly: false,
                                            wnd.ViewModel.BIOSAdminPassword, true))
                                    {
                                        StringBuilder systemInfoSummaryHtml = new StringBuilder();
                                        // Builds one entry per saved product: the name, then each
                                        // OS on its own indented line. For product A with OS X and
                                        // Y this gives
                                        // A<br>&nbsp;&nbsp;&nbsp;X<br>&nbsp;&nbsp;&nbsp;Y<br>.
                                        foreach (Models.ProductInfo productInfo in wfViewModel.SelectedOnlyUserSavedProductList)
                                        {
                                            systemInfoSummaryHtml.AppendFormat("{0}", productInfo.Name);
                                            if (productInfo.OSList != null)
                                            {
                                                foreach (var os in productInfo.OSList)
                                                {
                                                    systemInfoSummaryHtml.AppendFormat("<br>&nbsp;&nbsp;&nbsp;{0}", os.Name);
                                                }
                                            }
                                            systemInfoSummaryHtml.Append("<br>");
                                        }
                                        // Removing the last four characters drops the trailing
                                        // <br> left by the final product.
                                        systemInfoSummaryHtml.Remove(systemInfoSummaryHtml.Length - 4, 4);
                                        ProcessDownloadedSolutions(Strings.APP_TITLE, Strings.DOWNLOAD_SOFTPAQS, downloadFolder, successfullyDownloaded, failedToDownload, wnd.ViewModel.JobOperation, systemInfoSummaryHtml.ToString());
                                    }
                                    // set IsDownload flag for items that selected and CVA download is successful
                                    foreach (Recommendation r in recommendations.Items)
                                    {
                                        ExtendedUpdateInfo u;
                                        // An update is flagged downloaded only when its solution
                                        // reports a non-empty DownloadedPath; OnGetCVAs relies on
                                        // this flag to pick what to fetch again.
                                        if (r.IsSelected && userSelected.TryGetValue(r.SolutionUriText.ToLower(), out u) )
                                        {
                                            var s = Solutions.GetSolution(r);
                                            if (s != null && !string.IsNullOrEmpty(s.DownloadedPath)) 
                                            { 
                                                u.IsDownloaded = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Default.HandledException(e, true);
            }
            Logger.Default.Verbose("TabRecommendationSofpaqs.OnGetSolutions completed.");
        }

        /// <summary>
        /// Static, so every instance shares one array; the Separator entries split the choices into
        /// groups: all or none, superseded, release types, compliance and unattended, and UWP.
        /// </summary>
        private static readonly Controls.ComboBoxMultiSelectControl.Item[] _selectComponentItems = new Controls.ComboBoxMultiSelectControl.Item[]
        {
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SELECT_COMPONENTS_ALL, IsExclusive = true },
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SELECT_COMPONENTS_NONE, IsExclusive = true },
            Controls.ComboBoxMultiSelectControl.Separator,
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SOFTPAQ_SUPERSEDE },
            Controls.ComboBoxMultiSelectControl.Separator,
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.CRITICAL},
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.RECOMMENDED },
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.RELEASE_TYPE_ROUTINE},
            Controls.ComboBoxMultiSelectControl.Separator,
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.LIST_HDR_DPB_COMPLIANT},
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SELECT_COMPONENTS_UNATTENDED},
            Controls.ComboBoxMultiSelectControl.Separator,
            new Controls.ComboBoxMultiSelectControl.Item { Text = Strings.SELECT_COMPONENTS_UWP},
        };
        public IEnumerable<Controls.ComboBoxMultiSelectControl.Item> SelectComponentItems => _selectComponentItems;

        /// <summary>
        /// Makes the tab and its content visible and asks the view to show data;
        /// RecommendationsSource is not rebuilt here, unlike in SetDisplayData.
        /// </summary>
        public void SetDisplayDataOnSelectedOrReset()
        {
            UiVisibility = Visibility.Visible;
            Logger.Default.WriteLine("Setting up SDM Tab information");
            ContentVisibility = Visibility.Visible;
            SetDisplayDataFunc?.Invoke(true);
        }

        /// <summary>
        /// The tab is always collapsed first; only with showData does it rebuild
        /// RecommendationsSource from the scan sections held by ViewModelLocator and mark the tab
        /// as selected. The view callback is invoked in both cases with the same flag.
        /// </summary>
        public override void SetDisplayData(bool showData = true)
        {
            UiVisibility = Visibility.Collapsed;
            ContentVisibility = Visibility.Collapsed;
            HasData = false;
            if (showData)
            {
                Logger.Default.WriteLine("Setting up Manage Update All Updates Tab information");
                IsUpdated = false;
                HasData = true;
                RecommendationsSource =  Recommendations.SetInfo(ViewModelLocator.SummaryDownloadSoftPaqs.SystemInfo,
                                                                 ViewModelLocator.DownloadSoftPaqsSecurity.SecurityCenter,
                                                                 ViewModelLocator.DownloadSoftPaqsSoftware.SoftwareInstalled,
                                                                 ViewModelLocator.DownloadSoftPaqsFirmware.Firmware,
                                                                 ViewModelLocator.DownloadSoftPaqsQfes.Qfes,
                                                                 ViewModelLocator.DownloadSoftPaqsBiosSettings.BiosSettings,
                                                                 ViewModelLocator.DownloadSoftPaqsDrivers.DevicesInfo);
                IsSelected = true;
            }
            SetDisplayDataFunc?.Invoke(showData);
        }

        /// <summary>
        /// Tracks one file to fetch for a package: its short name, source URL, local target path
        /// and whether that download succeeded.
        /// </summary>
        internal class SPDownloadInfo
        {
            public string sShortName;
            public string sURL;
            public string sDownloadPath;
            public bool IsDownloaded;

            public SPDownloadInfo(string shortName, string url, string downloadPath)
            {
                sShortName = shortName;
                sURL = url;
                sDownloadPath = downloadPath;
                IsDownloaded = false;
            }
        }

        /// <summary>
        /// Reads package numbers one per line from AppParam.SPListFile and downloads each package's
        /// archive, CVA and HTML files, or only the CVA when cvaOnly is set. When the action is
        /// DownloadAndExtract, it also unpacks each archive. Failures set Environment.ExitCode and
        /// move on to the next file, so the code left at the end is the one from the last failure.
        /// </summary>
        public void DownloadSPList(string sDownloadFolder, string sUnpackFolder, bool cvaOnly = false)
        {
            GetHttpFilesJob job = new GetHttpFilesJob(null, null);
            job.SetConnectionInfo(Settings.Default);
            List<SolutionSoftpaq> unpackSuccessList = new List<SolutionSoftpaq>();

            // Read file contains list of SPs
            using (FileStream spStream =
                new FileStream(AppParam.SPListFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // The third argument lets a byte order mark in the list file override the UTF-8
                // default.
                StreamReader sr = new StreamReader(spStream, Encoding.UTF8, true);
                string spnum;
                int spNumber;
                string archive, cvaFile, htmlFile;
                string archiveURL, cvaURL, htmlURL;

                while ((spnum = sr.ReadLine()) != null)
                {
                    // Only whole numbers from 10000 to 999999 are accepted: 12345 passes, while
                    // 9999 and 1234567 fail the range check and a blank line or text fails the
                    // parse, each logged as an invalid argument.
                    if (int.TryParse(spnum, out spNumber) && spNumber >= 10000 && spNumber <= 999999)
                    {
                        // Get Filenames and URLs to download
                        archive = Models.Softpaq.Filenames(spnum, out cvaFile, out htmlFile);
                        archiveURL = Models.Softpaq.Uri(spnum, out cvaURL, out htmlURL);
                        string spDownloadPath = Path.Combine(sDownloadFolder, archive);
                        // The CVA and HTML paths reuse the archive's file name with a new
                        // extension, so an archive saved as name.exe has its CVA saved as
                        // name.cva, which is the path read back during extraction.
                        string cvaDownloadPath = Path.ChangeExtension(spDownloadPath, ".cva");
                        string htmlDownloadPath = Path.ChangeExtension(spDownloadPath, ".html");
                        SPDownloadInfo[] all =
                        {
                            new SPDownloadInfo(archive, archiveURL, spDownloadPath),
                            new SPDownloadInfo(cvaFile, cvaURL, cvaDownloadPath),
                            new SPDownloadInfo(htmlFile, htmlURL, htmlDownloadPath)
                        };
                        // The cvaOnly list holds separate objects, so in that mode every entry of
                        // all keeps IsDownloaded false and the extraction step below never runs.
                        SPDownloadInfo[] cvaOnlyList =
                        {
                            new SPDownloadInfo(cvaFile, cvaURL, cvaDownloadPath)
                        };
                        foreach (SPDownloadInfo file in (cvaOnly ? cvaOnlyList : all))
                        {
                            // Download Softaq & CVA
                            try
                            {
                                // FileMode.Create makes or truncates the file before the download
                                // begins, so a failed download still leaves a file at that path.
                                using (FileStream tempStream = new FileStream(file.sDownloadPath, FileMode.Create))
                                {
                                    if (!job.Download(file.sURL, tempStream, 100, null))
                                    {
                                        Logger.Default.Error($"Failed to download softpaq file '{file.sShortName}'.");
                                        Environment.ExitCode = (int)ExitCodeType.DownloadFailed;
                                    }
                                    else
                                    {
                                        file.IsDownloaded = true;
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Default.Error($"Exception downloading softpaq file '{file.sShortName}' - {e.Message}.");
                                Environment.ExitCode = (int)ExitCodeType.DownloadFailed;
                            }
                        }
                        // Extraction requires the archive itself, all[0], to have downloaded; a
                        // missing CVA or HTML file does not stop it.
                        if ((AppParam.Action == Solutions.JobOperation.DownloadAndExtract) && all[0].IsDownloaded)
                        {
                            // Extract and create script
                            string subdirName = "sp" + spnum;
                            string spUnpackFolder = Path.Combine(sUnpackFolder, subdirName);
                            var sp = new Models.Softpaq(all[0].sDownloadPath);
                            // Each CVA section line is split on '=' and keyed by the text before
                            // the first '='; only the text between the first and second '=' is
                            // kept as the value, and a repeated key makes ToDictionary throw.
                            var privateData = Solution.GetPrivateProfileSection("Private", cvaDownloadPath)
                                            .Select(q => q.Split('='))
                                            .ToDictionary(e => e[0], e => e[1]);
                            var softpaqTitle = Solution.GetPrivateProfileSection("Software Title", cvaDownloadPath)
                                            .Select(q => q.Split('='))
                                            .ToDictionary(e => e[0], e => e[1]);
                            var cvaMetaData = Solution.GetPrivateProfileSection("General", cvaDownloadPath)
                                            .Select(q => q.Split('='))
                                            .ToDictionary(e => e[0], e => e[1]);
                            var softpaqData = Solution.GetPrivateProfileSection("Softpaq", cvaDownloadPath)
                                            .Select(q => q.Split('='))
                                            .ToDictionary(e => e[0], e => e[1]);
                            // The indexers below throw KeyNotFoundException when a key is absent
                            // from the CVA; that is not caught inside this method and ends the
                            // whole loop.
                            SolutionSoftpaq solution = new SolutionSoftpaq(Solution.SolutionType.Softpaq, null, null, null)
                            {
                                BIOSAdminPasswordRequired = false,
                                CVADownloaded = (true),
                                Info = new Solution.UpdateInfo
                                {
                                    SSMCompliant = privateData["Private_SSMCompliant"],
                                    DPBCompliant = privateData["DPB_Compliant"],
                                    Name = softpaqTitle["US"],
                                    Category = cvaMetaData["Category"],
                                    Id = softpaqData["SoftpaqNumber"],
                                },
                                UnpackFolderPath = (sUnpackFolder),
                                DownloadedPath = sDownloadFolder,
                                CreateInstallScript = (true),
                                HPSign = true
                            };
                            // Fills the rest of the solution's information from the downloaded CVA
                            // file before extraction uses it.
                            solution.SetInfoFromCVA(cvaDownloadPath, cvaDownloadPath, true);
                            if (!sp.Extract(
                                    solution,
                                    spUnpackFolder,
                                    true,
                                    false,
                                    true))
                            {
                                Logger.Default.Error($"Failed to extract softpaq '{subdirName}' to '{spUnpackFolder}'");
                                Environment.ExitCode = (int)ExitCodeType.UnpackFailed;
                            }
                            // The solution is added whether or not extraction succeeded, and the
                            // whole list feeds the install-all script after the loop.
                            unpackSuccessList.Add(solution);
                        }
                    }
                    else
                    {
                        Logger.Default.Error($"Invalid softpaq number in SPList file: '{spnum}'.");
                        Environment.ExitCode = (int)ExitCodeType.InvalidArg;
                    }
                }
            }
            if (DownloadSolutionSrv.CreateInstallAllScript)
            {
                DownloadSolutionSrv.DoCreateInstallAllScript(unpackSuccessList.ToArray(), AppParam.Action, sDownloadFolder);
            }
        }

        /// <summary>
        /// Fetches CVA and HTML files again, and only for updates that OnGetSolutions flagged as
        /// downloaded. No dialog or report is involved, and exceptions are logged and swallowed.
        /// </summary>
        public void OnGetCVAs()
        {
            try
            {
                if (Settings.Default.UseRepository ||
                   DownloadSolutionSrv.CanDownload())
                {
                    var wfViewModel = ViewModelLocator.Locator.WfDownloadSoftpaqsViewModel;
                    // downloadedOnly is false, so every update in the list is a candidate and the
                    // IsDownloaded check below does the filtering.
                    var downloaded = wfViewModel.GetFilteredUpdatesList(downloadedOnly: false).ToDictionary(r => r.Id);
                    var recommendationsList = wfViewModel.RecommendationsList;
                    var recommendations = (recommendationsList != null && recommendationsList.Count > 0) ? recommendationsList[0].Recommendations.Clone() : null;
                    if (recommendations != null)
                    {
                        // first merge all the list so that dependents are found
                        for (int i = 1; i < recommendationsList.Count; i++)
                        {
                            recommendations.Merge(recommendationsList[i].Recommendations);
                        }
                        foreach (Recommendation r in recommendations.Items)
                        {
                            // Every item is cleared first, so only updates that pass all four
                            // checks on the next line end up selected.
                            r.IsSelected = false;
                            ExtendedUpdateInfo u;
                            if (!string.IsNullOrEmpty(r.SolutionUriText) &&
                                downloaded.TryGetValue(r.SolutionUriText.ToLower(), out u) &&
                                u.IsDownloaded && Solutions.GetSolution(r) != null)
                            {
                                r.IsSelected = true;
                            }
                        }
                        var downloadFolder = string.IsNullOrEmpty(Properties.Settings.Default.DownloadFolder) ? WfDownloadSoftpaqsViewModel.DefaultDownloadFolder : Properties.Settings.Default.DownloadFolder;
                        // Download CVA files only
                        List<SolutionSoftpaq> successfullyDownloaded = null;
                        List<SolutionSoftpaq> failedToDownload = null;
                        // DownloadOnly together with cvaHtmlOnly true asks the service for the
                        // metadata files only; no BIOS admin password is passed.
                        DownloadSolutionSrv.DownloadSolutions(
                                recommendations,
                                downloadFolder,
                                Solutions.JobOperation.DownloadOnly,
                                ref successfullyDownloaded,
                                ref failedToDownload,
                                cvaHtmlOnly: true,
                                null, true);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Default.HandledException(e, true);
            }
        }
    }
}
