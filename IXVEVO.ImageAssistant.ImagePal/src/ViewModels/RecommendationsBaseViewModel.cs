/*
 * Shared view-model base for recommendation tabs. It wires the download, select-all,
 * component-change and link commands, and relays selection work to a TabRecommendation and to
 * delegates the view assigns. SaveResults, OnGetSolutions and SetDisplayData(bool) are left to
 * subclasses. HandleSilentOperations prepares check state for an unattended run by clearing every
 * check and then checking requested categories. After downloads, ProcessDownloadedSolutions writes
 * an HTML report in a fixed section order, may build an install-all script, and opens the report
 * unless running silently. TabRecommendation and ExportToCSVMethod must be set before the members
 * that call them run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;

using System.IO;

using CommunityToolkit.Mvvm.Input;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Reports;
using IXVEVO.ImageAssistant.ImagePal.Controls;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using Solutions = IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public abstract class RecommendationsBaseViewModel : TRBaseViewModel
    {
        /// <summary>
        /// Static, so one value is shared by every derived view model. It is initialized from the
        /// global locator and assigned again in the constructor if it is still null.
        /// </summary>
        protected static ViewModelLocator ViewModelLocator = ViewModels.ViewModelLocator.Locator;
        #region Public and Protected Types

        public class SelectComponentItem
        {
            public string Label { get; set; }
            public string Image { get; set; }
        }

        /// <summary>
        /// Signatures of the callbacks held in the Func properties and in ExportToCSVMethod.
        /// </summary>
        public delegate void SelectFirstItemInCategoryDelegate(RecommendationCategory category, List<RecommendationCategory> alternateList = null);
        public delegate void SelectRecommendationDelegate(Recommendation recommendation);
        public delegate void SelectRecommendationIndexDelegate(int index);
        public delegate void SetDisplayDataDelegate(bool showdata);
        public delegate void SetDisplayDataCompareFilterDelegate(CompareFilter filter);
        public delegate void UpdateSelectedComponentsDelegate();
        public delegate void ClearSelectComponentsMultiSelectDelegate();
        public delegate void ExportToCSV();

        #endregion

      
        #region Private Fields

        private string _getSolutionsText = Strings.DOWNLOAD;
        private Visibility _noDataLabelVisibility = Visibility.Collapsed;

        private bool _canGetSolutions = false;
        private ICollectionView _recommendationsCollectionView = null;
        private bool _selectAllEnabled;
        private bool? _selectAllState;

        protected bool IsUpdated = false; //temporary fix for caching of Recommendations

        protected Type SolutionHtmlReportType;
        #endregion

        #region Public Properties

        public TabRecommendation TabRecommendation { get; set; }
        
        public Recommendations Recommendations { get; protected set; }

        public string Notification { get; set; }

        public SelectFirstItemInCategoryDelegate SelectFirstItemInCategoryFunc { get; set; }
        public SelectRecommendationDelegate SelectRecommendationFunc { get; set; }
        public SelectRecommendationIndexDelegate SelectRecommendationIndexFunc { get; set; }
        public SetDisplayDataDelegate SetDisplayDataFunc { get; set; }
        public SetDisplayDataCompareFilterDelegate SetDisplayDataCompareFilterFunc { get; set; }
        public ClearSelectComponentsMultiSelectDelegate ClearSelectComponentMultiSelectionFunc { get; set; }
        public UpdateSelectedComponentsDelegate UpdateSelectedComponentsFunc { get; set; }

        public ICommand GetSolutionsCommand { get; }
        public ICommand SelectUnselectAllCommand { get; }
        public ICommand SelectComponentChangedCommand { get; protected set; }
        public ICommand RecommendationUrlNavigateCommand { get; }

        public IDownloadSolutionService DownloadSolutionSrv { get; }
         
        public ExportToCSV ExportToCSVMethod { get; set; }

        //Controls
        public Visibility NoDataLabelVisibility { get { return _noDataLabelVisibility; } set { SetProperty(ref _noDataLabelVisibility, value, "NoDataLabelVisibility"); } }
        public bool CanGetSolutions { get { return _canGetSolutions; } set { SetProperty(ref _canGetSolutions, value, "CanGetSolutions"); } }
        public string GetSolutionsText { get { return _getSolutionsText; } set { SetProperty(ref _getSolutionsText, value, "GetSolutionsText"); } }

        /// <summary>
        /// Null is the indeterminate state. OnSelectUnselectAll turns it into false before using
        /// it.
        /// </summary>
        public bool? SelectAllState { get { return _selectAllState; } set { SetProperty(ref _selectAllState, value, "SelectAllState"); } }
        public bool SelectAllEnabled { get { return _selectAllEnabled; } set { SetProperty(ref _selectAllEnabled, value, "SelectAllEnabled"); } }
        public ICollectionView RecommendationsSource { get { return _recommendationsCollectionView; } set { SetProperty(ref _recommendationsCollectionView, value, "RecommendationsSource"); } }

        public string SelectComponentPrompt
        {
            get
            {
                return Strings.SELECT_COMPONENTS_TO_DOWNLOAD_APPLY;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// The commands are created once here. Only SelectComponentChangedCommand has a protected
        /// setter that lets a subclass replace it.
        /// </summary>
        protected RecommendationsBaseViewModel(IDownloadSolutionService downloadSolutionService)
                    : base(true)   // set the flag to true so to base class does not try to setup command
        {
            DownloadSolutionSrv = downloadSolutionService;

            GetSolutionsCommand = new RelayCommand(OnGetSolutions);
            SelectUnselectAllCommand = new RelayCommand(OnSelectUnselectAll);
            SelectComponentChangedCommand = new RelayCommand<object>(OnSelectComponentChanged);
            RecommendationUrlNavigateCommand = new RelayCommand<object>(OnRecommendationUrlNavigateCommand);

            if (Extensions.IsNull(ViewModelLocator))
            {
                ViewModelLocator = ViewModels.ViewModelLocator.Locator;
            }
        }
        #endregion

        #region Abstract Methods

        public abstract void SaveResults(ResultsHTML sw);

        public abstract void OnGetSolutions();

        public abstract void SetDisplayData(bool showData = true);

        #endregion

        #region Public Methods

         /// <summary>
         /// Applies SelectAllState to every category tag through TabRecommendation, then calls
         /// UpdateGroupCheckBoxes once after the loop.
         /// </summary>
         public void OnSelectUnselectAll()
        {
            // The indeterminate state is resolved to false first, so from that state the call
            // unchecks every category and the bool cast below gets a value.
            if (!SelectAllState.HasValue)
            {
                SelectAllState = false;
            }

            // Iterates a snapshot copy, so changes made to the list while items are checked cannot
            // invalidate the enumeration.
            foreach (string tag in RecommendationCategoryList.ToArray())
            {
                TabRecommendation.CheckAllCategoryItems(tag, (bool)SelectAllState, false);
            }

            TabRecommendation.UpdateGroupCheckBoxes();
        }

        /// <summary>
        /// Forwards the component selection change to TabRecommendation with null event args;
        /// subclasses may override it.
        /// </summary>
        protected virtual void OnSelectComponentChanged(object sender)
        {
            TabRecommendation.SelectComponentsSelectionChanged(sender, null);
        }

        /// <summary>
        /// Resolves a link from the button's Tag. A CDSPlusDoc supplies its WebLink, and a
        /// non-empty string is used directly. Any other sender or Tag does nothing.
        /// </summary>
        protected virtual void OnRecommendationUrlNavigateCommand(object sender)
        {
            Button senderButton = sender as Button;
            if (senderButton != null)
            {
                CDSPlusDoc webLinkDoc = senderButton.Tag as CDSPlusDoc;
                if (webLinkDoc != null)
                {
                    string uriLink = webLinkDoc.WebLink();
                    if (!string.IsNullOrEmpty(uriLink))
                    {
                        RequestNavigate(sender, new RequestNavigateEventArgs(new Uri(uriLink), null));
                    }
                }
                else
                {
                    string uriLinkStr = senderButton.Tag as string;
                    if (uriLinkStr != null && !(string.IsNullOrEmpty(uriLinkStr)))
                    {
                        if (WebDownloadJob.IsUriRelative(uriLinkStr))
                        {
                            uriLinkStr = "https://" + uriLinkStr;
                        }
                        RequestNavigate(sender, new RequestNavigateEventArgs(new Uri(uriLinkStr), null));
                    }
                }
            }
        }

        /// <summary>
        /// Launches the link with Process.Start after passing it through AddProtocolToURI. A launch
        /// exception is swallowed and shows only as e.Handled being false.
        /// </summary>
        protected void RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            bool launchSuccess= true;
            try
            {
                Process.Start(new ProcessStartInfo(Recommendations.AddProtocolToURI(e.Uri.ToString())));
            }
            catch
            {
                launchSuccess = false;
            }
            e.Handled = launchSuccess;
        }


        //Allow derived classes to create their own HTMLReportWriter
        protected virtual SolutionsHTMLReport HtmlReportWriter(FileStream fs)
        {
            // IsSubclassOf is false for SolutionsHTMLReport itself, so that type and any unrelated
            // type fall back to the plain writer. A subclass needs a public constructor taking a
            // FileStream, or Activator throws.
            if ((SolutionHtmlReportType.IsSubclassOf(typeof(SolutionsHTMLReport))))
            {
                return (SolutionsHTMLReport)Activator.CreateInstance(SolutionHtmlReportType, new object[] { fs });
            }
            return new SolutionsHTMLReport(fs);
        }

        /// <summary>
        /// No-op override of the string-filter overload. Display changes go through the abstract
        /// SetDisplayData(bool).
        /// </summary>
        public override void SetDisplayData(string filters)
        {
            //do nothing here
        }

        /// <summary>
        /// ExportToCSVMethod must have been assigned before export runs; invoking a null delegate
        /// throws.
        /// </summary>
        public override void OnExportToCsv()
        {
            ExportToCSVMethod();
        }

        /// <summary>
        /// Prepares selections for an unattended run and marks this tab selected. With no items it
        /// sends a status message and returns false. Otherwise it clears all checks, rechecks the
        /// categories from AppParam and returns true, even if no category ends up checked.
        /// </summary>
        internal virtual bool HandleSilentOperations(object sender)
        {
            IsSelected = true;

            // Items.Count is read before the null check below, so a null Items logs an empty count
            // and then returns false.
            Logger.Default.Verbose(string.Format("HandleSilentOperations Recommendations {0}", Recommendations.Items?.Count));

            if (Recommendations.Items == null || Recommendations.Items.Count < 1)
            {
                if (ViewModelLocator.MainViewModel.CurrentWorkFlow != null)
                {
                    // The no-recommendations status is sent only while a workflow is current; the
                    // false return happens either way.
                    OperationStatusMessage.Send(SubOperationType.DownloadSoftpaq, LastOperationStatusType.Success, "ERR_NO_RECOMMENDATIONS_SELECTED", ViewModelLocator.MainViewModel.CurrentWorkFlow);
                }
                Logger.Default.Verbose("HandleSilentOperations base return false");
                return false;
            }

            // clear all item from selected
            Recommendations.CheckAll(false);

            // Categories are checked only when the All option was requested and a category list
            // exists. All with Categories {Drivers, Firmware} checks those two and leaves Software
            // cleared. Without All, every item stays unchecked.
            if (AppParam.Selections.Contains(RecommendationsAnalysis.SelectComponentsOption.All) && AppParam.Categories != null)
            {
                foreach (RecommendationCategory category in AppParam.Categories)
                {
                    Logger.Default.Verbose($"\t\t{category.ToString()}");
                    Recommendations.Check(category, true); // "type" a category to autocheck items
                }
            }

            Logger.Default.Verbose("HandleSilentOperations base return true");
            return true;
        }

        /// <summary>
        /// Writes the solutions report, then optionally the install script, then opens the report.
        /// Any exception in these steps is logged and shown in an error popup instead of
        /// propagating.
        /// </summary>
        protected virtual void ProcessDownloadedSolutions(string appTitle, string reportTitle, string downloadFolder,
                           List<SolutionSoftpaq> successfullyDownloaded, List<SolutionSoftpaq> failedToDownload, Solutions.JobOperation jobOperation, string systemInfoSummaryHtml= null, bool useDefaultDownloadFolder = false)
        {
            // Generate Solutions Result HTML
            try
            {
                string fullPath, summaryFileName;
                // Yields the report path and, through summaryFileName, the name passed to
                // BeginHTML.
                fullPath = CfgSettings.Default.ResultFilePath(downloadFolder, out summaryFileName, true, useDefaultDownloadFolder);
                using (FileStream fs = new FileStream(fullPath, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    // OpenOrCreate does not truncate, so without SetLength(0) a shorter new report
                    // would keep the tail of the previous file.
                    fs.SetLength(0);  // truncate file

                    using (SolutionsHTMLReport html = HtmlReportWriter(fs))
                    {
                        html.BeginHTML(reportTitle, true, summaryFileName, Notification);

                        // The platform details card is written only when summary HTML is supplied.
                        if (!string.IsNullOrEmpty(systemInfoSummaryHtml))
                        {
                            html.StartCard(Strings.PLATFORM_DETAILS, "", false, true);
                            html.StartResourcesTableAnalyze();
                            html.WriteLine(systemInfoSummaryHtml);
                            html.EndResourcesTable();
                            html.EndCard();
                        }

                        html.DownloadedCustomSolutions (successfullyDownloaded);

                        // The install-all script is built from the array returned here, so this
                        // call must come before DoCreateInstallAllScript.
                        SolutionSoftpaq[] softpaqsCopyForInstall = html.SuccessfullyDownloadedSolutions(successfullyDownloaded, jobOperation);

                        html.FailedDownloadedSolutions (failedToDownload);
                        // Return codes are listed for every job operation except
                        // DownloadAndInstall.
                        if (jobOperation != Solutions.JobOperation.DownloadAndInstall)
                        {
                            html.DownloadedSolutionsReturnCodes (successfullyDownloaded);
                        }

                        // The advisories card and its table header are always written. Rows are
                        // added only when advisory data exists and the advisories view is Visible;
                        // otherwise the table stays empty.
                        html.StartCard(Strings.ADVISORIES, "", true, false);
                        html.StartTable(
                            new string[]
                            {
                                Strings.LIST_HDR_TYPE,
                                Strings.LAST_UPDATED,
                                Strings.LIST_HDR_TITLE
                            }, false
                            );

                        ViewModelLocator vml = ViewModels.ViewModelLocator.Locator;
                        TR.TRAdvisory advisories = vml.AnalyzeImageAdvisoriesBase.Advisories;
                        if (advisories != null && advisories.DT != null && vml.AnalyzeImageAdvisoriesBase.UiVisibility == Visibility.Visible)
                        {
                            foreach (DataRow r in advisories.DT.Rows)
                            {
                                html.TableRowStart();

                                html.TableCellStart((string)r["Type"]);
                                html.TableCellEnd();

                                html.TableCellStart((string)r["LastUpdatedFormatted"]);
                                html.TableCellEnd();

                                // Each row needs Type, LastUpdatedFormatted, Title and CDSDoc
                                // columns of these types. A missing column or a failed cast throws
                                // and ends in the catch below.
                                string hrefString = ((CDSPlusDoc)r["CDSDoc"]).WebLink();
                                html.TableCellLink((string)r["Title"], hrefString);
                                html.TableCellEnd();

                                html.TableRowEnd();
                            }
                        }
                        html.EndTable();
                        html.EndCard();
                        html.EndHTML();

                        // The script is created only when the download service enables it, and it
                        // uses softpaqsCopyForInstall from the report step.
                        if (DownloadSolutionSrv.CreateInstallAllScript)
                        {
                            DownloadSolutionSrv.DoCreateInstallAllScript(softpaqsCopyForInstall, jobOperation, downloadFolder);
                        }

                        // The report opens in the default viewer only in non-silent runs.
                        if (Properties.Settings.Default.Silent == false)
                        {
                            // show resault in default html viewer
                            Logger.Default.WriteLine("Launching Get Solutions results using default HTML viewer");
                            Process.Start(fullPath);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the exception and reports its message in a popup tagged with
                // FailedOperation.
                Logger.Default.HandledException(e,true);
                PopupMsg.Show(e.Message, Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, TR.ExitCodeType.FailedOperation);
            }
        }
        #endregion
    }
}
