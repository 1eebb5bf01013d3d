/*
 * Runs one workflow of the main window through a fixed path. StartAnalysis clears the previous
 * results and sets the workflow on the static TRBase.WorkFlow. ReadConfigurationFile,
 * GetReferences and ReferenceKey turn the target and reference configurations into rewindable
 * in-memory readers. CompareConfigurations passes them through each TR reader of the view models
 * that the derived class supplies. CompleteAnalysis then shows the results on the tabs, binds the
 * tab grids and filter panels, and enables Export to CSV. The tab visibilities kept in
 * _tabVisibility let OnSelected show the same tabs again, and the last target and reference XML
 * can be saved to a zip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using CommunityToolkit.Mvvm.Input;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Controls;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.Views;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Drives one workflow of the main window: its analysis (the configurations compared by the TR
    /// readers of the workflow's view models), the tabs that show the results and what is saved
    /// of them. The derived classes name the workflow's view models and make its analysis.
    /// </summary>
    public abstract class WorkFlowCtrl : IWorkflowCtrl
    {
        /// <summary>
        /// Names of the two entries in the zip that SaveMyImageAndGoldenImageToZip writes: the
        /// target goes to the first and the reference to the second.
        /// </summary>
        private const string MY_IMAGE_ENTRY = "MyImage.xml";
        private const string GOLDEN_IMAGE_ENTRY = "GoldenImage.xml";

        /// <summary>
        /// Looked up again in MainWindow every time ExpanderCtrl is read, so it must match the
        /// x:Name of an Expander in that window.
        /// </summary>
        private readonly string _expanderName;
        /// <summary>
        /// Keyed by the tab view models of AllTabs. SetDisplayData(true) fills it with each tab's
        /// visibility after its data is shown, and SetDisplayData(false) empties it. OnSelected
        /// replays it when the workflow is selected again.
        /// </summary>
        private readonly Dictionary<object, Visibility> _tabVisibility = new Dictionary<object, Visibility>();

        /// <summary>
        /// expanderName is the name of the workflow's results expander in the main window.
        /// </summary>
        protected WorkFlowCtrl(Window mainWindow, WorkFlowType workFlow, string expanderName)
        {
            MainWindow = mainWindow;
            WorkFlow = workFlow;
            _expanderName = expanderName;
            RequestParam = new WebRequestParam(workFlow);
            // All four compare categories start on. YellowBang and OutOfDate start off, so
            // RowFilter adds no extra IN clause until the summary asks for one.
            CmpFilter = new WorkFlowCompareFilter { InTarget = true, InBase = true, BothDiff = true, BothSame = true };

            // These calls run the derived class's overrides of the abstract view model properties
            // before the derived constructor body has run. Those properties must therefore return
            // their view models without depending on it.
            WorkflowViewModel.WorkflowControl = this;
            SummaryViewModel.SetWorkFlowCtrl(this);
            DriversViewModel.DevicesInfo.SetWorkflowCtrl(this);
        }

        protected static ViewModelLocator Locator => ViewModelLocator.Locator;

        protected Window MainWindow { get; }

        #region IWorkflowCtrl

        public WorkFlowType WorkFlow { get; }

        public bool AnalysisCompleted { get; protected set; }

        public bool UsingGenericOs { get; protected set; }

        public abstract WfBaseViewModel WorkflowViewModel { get; }
        public abstract SummaryBaseViewModel SummaryViewModel { get; }
        public abstract RecommendationsBaseViewModel RecommendationsViewModel { get; }
        public abstract AdvisoriesBaseViewModel AdvisoriesBaseViewModel { get; }
        public abstract DriversViewModel DriversViewModel { get; }
        public abstract SecurityViewModel SecurityViewModel { get; }
        public abstract FirmwareViewModel FirmwareViewModel { get; }
        public abstract BiosSettingsViewModel BiosSettingsViewModel { get; }
        public abstract QfeViewModel QfeViewModel { get; }
        public abstract SoftwareViewModel SoftwareViewModel { get; }

        /// <summary>
        /// Null when there is no main window or no Expander of that name; each caller checks for
        /// null before using it.
        /// </summary>
        public Expander ExpanderCtrl => MainWindow?.FindName(_expanderName) as Expander;

        public WorkFlowCompareFilter CmpFilter { get; }

        public AnalysisTarget TargetInfo { get; protected set; }

        public string LastXmlTarget { get; protected set; }

        public string LastXmlReference { get; protected set; }

        public DetailFileInformationCollection DetailFileInformation { get; protected set; }

        /// <summary>
        /// How the workflow's downloads identify themselves to the server.
        /// </summary>
        public WebRequestParam RequestParam { get; }

        public abstract void Analyze();

        /// <summary>
        /// The tabs of a workflow with results are shown again when the user comes back to it.
        /// </summary>
        public virtual void OnSelected(bool selected)
        {
            // Leaving the workflow hides every tab but keeps _tabVisibility, so coming back
            // restores the same tabs.
            if (!selected)
            {
                SetTabsVisibility(Visibility.Collapsed);
                return;
            }

            // Without a completed analysis nothing is restored, and the tabs stay collapsed from
            // the last deselection.
            if (AnalysisCompleted)
            {
                foreach (var tab in _tabVisibility)
                {
                    SetUiVisibility(tab.Key, tab.Value);
                }
                EnableExportToCsv();
            }
        }

        /// <summary>
        /// Shows the results of the last analysis on the workflow's tabs (or clears them). The
        /// recommendations come first: the summaries count them.
        /// </summary>
        public virtual void SetDisplayData(bool showData)
        {
            RecommendationsViewModel.SetDisplayData(showData);
            foreach (var tab in ResultTabs())
            {
                // A tab that ShowsTab rejects is cleared even when data is shown; for example, the
                // BIOS settings tab while SkipBIOSSettings is set.
                tab.SetDisplayData(showData && ShowsTab(tab));
            }
            AdvisoriesBaseViewModel.SetDisplayData(showData);
            SummaryViewModel.SetDisplayData(showData);

            // The snapshot is taken after every tab has had SetDisplayData. The visibility each
            // view model chose for itself is what OnSelected later restores.
            _tabVisibility.Clear();
            if (showData)
            {
                foreach (var tab in AllTabs())
                {
                    _tabVisibility[tab] = GetUiVisibility(tab);
                }
            }
        }

        public void SetTabsVisibility(Visibility visibility)
        {
            foreach (var tab in AllTabs())
            {
                SetUiVisibility(tab, visibility);
            }
        }

        public void SetCompareFilterDataContext()
        {
            // A null column makes RowFilter use CompareFilter's default column. The same filter
            // string is then given to all six result tabs.
            string filter = CmpFilter.RowFilter(null);
            foreach (var tab in ResultTabs())
            {
                tab.SetDisplayData(filter);
            }
        }

        public void UpdateCompareFilterViews(UserControl tab)
        {
            // A tab not matched below leaves reader null, so its grid gets a null DataContext and
            // shows no rows.
            TRBase reader = null;
            switch (tab)
            {
                case TabDrivers _:
                    reader = DriversViewModel.DevicesInfo;
                    break;
                case TabFirmware _:
                    reader = FirmwareViewModel.Firmware;
                    break;
                case TabQFE _:
                    reader = QfeViewModel.Qfes;
                    break;
                case TabSoftware _:
                    reader = SoftwareViewModel.SoftwareInstalled;
                    break;
                case TabBIOSSettings _:
                    reader = BiosSettingsViewModel.BiosSettings;
                    break;
                case TabSecurity _:
                    reader = SecurityViewModel.SecurityCenter;
                    break;
                case TabAdvisories _:
                    reader = AdvisoriesBaseViewModel.Advisories;
                    break;
            }
            // The tab's grid shows its DataContext (ItemsSource="{Binding}"): the results table's view.
            if (tab.FindName("dataGrid") is DataGrid grid)
            {
                grid.DataContext = reader?.DT?.DefaultView;
            }
            if (tab.FindName("gridFilter") is FrameworkElement filterPanel)
            {
                filterPanel.DataContext = CmpFilter;
            }
        }

        public virtual string DefaultReportName()
        {
            // Workflow name followed by the local time to the second in the pattern
            // yyyyMMdd_HHmmss. Two reports made in the same second get the same name.
            return $"{WorkFlow}_{DateTime.Now:yyyyMMdd_HHmmss}";
        }

        /// <summary>
        /// Saves the target (my image) and the reference (golden image) of the last analysis in
        /// one zip file.
        /// </summary>
        public void SaveMyImageAndGoldenImageToZip(string filename)
        {
            // Nothing is written before an analysis has stored both XML texts; StartAnalysis sets
            // them back to null.
            if (string.IsNullOrEmpty(filename) || LastXmlTarget == null || LastXmlReference == null)
            {
                return;
            }

            try
            {
                // FileMode.Create replaces an existing file of that name.
                using (var file = new FileStream(filename, FileMode.Create))
                using (var zip = new ZipArchive(file, ZipArchiveMode.Create))
                {
                    WriteEntry(zip, MY_IMAGE_ENTRY, LastXmlTarget);
                    WriteEntry(zip, GOLDEN_IMAGE_ENTRY, LastXmlReference);
                }
                Logger.Default.WriteLine($"Target and reference configurations saved to '{filename}'");
            }
            catch (Exception ex)
            {
                // The failure is logged and shown with the FailedOperation exit code; it is not
                // rethrown to the caller.
                Logger.Default.HandledException(ex);
                PopupMsg.Show(Strings.OPERATION_FAILED + ": " + ex.Message, Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, ExitCodeType.FailedOperation);
            }
        }

        #endregion

        /// <summary>
        /// The target configuration's choice changed: its results no longer belong to it, so
        /// they are cleared as a new analysis clears them, and their tabs hidden.
        /// </summary>
        public virtual void OnTargetConfigurationChanged()
        {
            // Without results there is nothing to clear.
            if (!AnalysisCompleted)
            {
                return;
            }
            // StartAnalysis resets the state. SetDisplayData(false) then clears the tabs and
            // empties _tabVisibility, so OnSelected will not show them again.
            StartAnalysis();
            SetDisplayData(false);
            if (ExpanderCtrl != null)
            {
                ExpanderCtrl.Visibility = Visibility.Collapsed;
            }
            Locator.MainViewModel.IsExportToCsvEnabled = false;
        }

        #region Analysis helpers

        /// <summary>
        /// Clears the results of the previous analysis.
        /// </summary>
        protected void StartAnalysis()
        {
            AnalysisCompleted = false;
            UsingGenericOs = false;
            TargetInfo = null;
            LastXmlTarget = null;
            LastXmlReference = null;
            DetailFileInformation = null;
            // This is static and shared by every TR reader, so it is set here before any reader
            // compares for this workflow.
            TRBase.WorkFlow = WorkFlow;
        }

        /// <summary>
        /// Shows the results of a completed analysis.
        /// </summary>
        protected void CompleteAnalysis()
        {
            AnalysisCompleted = true;
            SetDisplayData(true);
            // TargetInfo is set only when the system information table exists; otherwise it stays
            // null from StartAnalysis.
            if (SummaryViewModel.SystemInfo.DT != null)
            {
                var summary = SummaryViewModel.SystemInfo.GetSummary(WorkFlow, BiosSettingsViewModel.BiosSettings);
                TargetInfo = new AnalysisTarget(summary.ComputerName, summary.ProductName);
            }
            if (ExpanderCtrl != null)
            {
                ExpanderCtrl.Visibility = Visibility.Visible;
            }
            // The compare filter is applied after the data is shown. Each tab control found in the
            // window is then bound to its results table and to CmpFilter.
            SetCompareFilterDataContext();
            foreach (var tab in ResultTabControls())
            {
                UpdateCompareFilterViews(tab);
            }
            // Has no effect unless this controller is the main window's current workflow.
            EnableExportToCsv();
            OperationStatusMessage.Send(SubOperationType.EndAnalyze, LastOperationStatusType.Success, Strings.COMPLETED, this);
        }

        /// <summary>
        /// Reports an analysis that cannot go on (a silent run ends with the exit code).
        /// </summary>
        protected void FailAnalysis(string error, ExitCodeType exitCode)
        {
            Logger.Default.Error($"Analysis failed: {error}");
            OperationStatusMessage.Send(SubOperationType.EndAnalyze, LastOperationStatusType.Failure, error);
            // The exit code is passed with the popup; per the doc comment, a silent run ends with
            // it.
            PopupMsg.Show(error, Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, exitCode);
        }

        /// <summary>
        /// Reads a configuration file (a capture or a reference), without the characters XML does
        /// not allow; null, after telling the user, when it cannot be read.
        /// </summary>
        protected StreamReader ReadConfigurationFile(string path, bool isTarget)
        {
            try
            {
                // The true argument detects the file's encoding from its byte order mark. The text
                // is read whole and re-encoded by ToStreamReader, so the returned reader holds no
                // file open and can be rewound.
                using (var reader = new StreamReader(path, true))
                {
                    return ToStreamReader(reader.ReadToEnd());
                }
            }
            catch (Exception ex)
            {
                // The exit code says which side failed to open: the target or the reference.
                FailAnalysis($"{path}: {ex.Message}", isTarget ? ExitCodeType.TargetFileOpenFailed : ExitCodeType.ReferenceFileOpenFailed);
                return null;
            }
        }

        /// <summary>
        /// The reference configurations (and advisories) of the keys: the offline repository's
        /// with /UseLocalRef, else downloaded. Null when cancelled or none could be had.
        /// </summary>
        protected StreamReader[] GetReferences(TRKey[] keys, out StreamReader[] advisories)
        {
            // Both arrays have one slot per key, in key order. A slot stays null when that key's
            // file is missing or cannot be read.
            advisories = new StreamReader[keys.Length];
            var references = new StreamReader[keys.Length];
            if (Settings.Default.UseLocalRef)
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    keys[i].LocalFilePaths(out string xmlPath, out string cdsPath);
                    // In local mode a missing reference is only logged, and the other keys are
                    // still read. A missing advisories file just leaves its slot null.
                    if (!File.Exists(xmlPath))
                    {
                        Logger.Default.Error($"No local reference file '{xmlPath}'");
                        continue;
                    }
                    references[i] = ReadConfigurationFile(xmlPath, false);
                    advisories[i] = File.Exists(cdsPath) ? ReadConfigurationFile(cdsPath, false) : null;
                }
                // The whole result is null only when no key gave a reference; a partial set is
                // returned as it is.
                return references.Any(r => r != null) ? references : null;
            }

            // In a silent run the progress window gets no owner window.
            using (var downloader = new HPRefDownloadProgressWnd(Strings.RETRIEVING_IMAGE_CONFIG_HP, keys, RequestParam) { Owner = Settings.Default.Silent ? null : MainWindow })
            {
                downloader.ShowDialog();
                if (downloader.Cancelled)
                {
                    return null;
                }
                // A download error is logged, but whatever was retrieved is still used.
                if (!string.IsNullOrEmpty(downloader.LastError))
                {
                    Logger.Default.Error(downloader.LastError);
                }

                StringBuilder[] xmls = downloader.XMLOutList;
                StringBuilder[] cdss = downloader.XMLOutCDSList;
                // Bounded by both lengths; an empty StringBuilder counts as missing. For example,
                // with 3 keys and 2 results, references[2] stays null.
                for (int i = 0; i < keys.Length && i < xmls.Length; i++)
                {
                    references[i] = xmls[i] == null || xmls[i].Length == 0 ? null : ToStreamReader(xmls[i].ToString());
                    advisories[i] = cdss != null && i < cdss.Length && cdss[i] != null && cdss[i].Length > 0 ? ToStreamReader(cdss[i].ToString()) : null;
                }
            }
            return references.Any(r => r != null) ? references : null;
        }

        /// <summary>
        /// Compares the target with the reference in the workflow's TR readers, and the target's
        /// platform with the advisories when there are any. False (after telling the user) when a
        /// reader cannot compare them.
        /// </summary>
        protected bool CompareConfigurations(StreamReader target, StreamReader reference, StreamReader advisories)
        {
            var readers = new List<TRBase>
            {
                SummaryViewModel.SystemInfo,
                SecurityViewModel.SecurityCenter,
                DriversViewModel.DevicesInfo,
                SoftwareViewModel.SoftwareInstalled,
                FirmwareViewModel.Firmware,
                QfeViewModel.Qfes
            };
            // The BIOS settings reader is left out under the same setting that ShowsTab uses to
            // hide its tab.
            if (!Settings.Default.SkipBIOSSettings)
            {
                readers.Add(BiosSettingsViewModel.BiosSettings);
            }

            foreach (var reader in readers)
            {
                // Every reader reads both streams from the start, so both are rewound before each
                // compare.
                Rewind(target);
                Rewind(reference);
                // The first reader that fails stops the comparison; readers that already ran keep
                // their results.
                if (!reader.Compare(target, reference, out string error, out bool errorInTarget))
                {
                    FailAnalysis(error, errorInTarget ? ExitCodeType.TargetFileInvalid : ExitCodeType.ReferenceFileInvalid);
                    return false;
                }
                reader.GetRecommendations();
            }

            // An advisories compare that returns false does not fail the analysis; only its
            // recommendations are skipped.
            if (advisories != null)
            {
                Rewind(target);
                if (AdvisoriesBaseViewModel.Advisories.Compare(target, advisories, out _, out _))
                {
                    AdvisoriesBaseViewModel.Advisories.GetRecommendations();
                }
            }
            return true;
        }

        /// <summary>
        /// The key of a product's reference configuration for an operating system, as a capture
        /// of that product would give it.
        /// </summary>
        internal static TRKey ReferenceKey(string systemId, string productName, OSInfo os)
        {
            // Builds the SystemInfo section a capture would have, so TRKey.Get can read the key
            // from it. A null value becomes an empty element.
            var system = new XElement("System",
                new XElement("SystemID", systemId ?? string.Empty),
                new XElement("ProductName", productName ?? string.Empty),
                new XElement("OSVersion", os?.OSVersion ?? string.Empty),
                new XElement("OSBuildNumber", os?.OsBuildId ?? string.Empty),
                new XElement("OSDescription", os?.OSDescription ?? string.Empty),
                new XElement("OSArchitecture", os?.OSArchitecture ?? string.Empty),
                new XElement("ReleaseId", os?.ReleaseID ?? string.Empty),
                new XElement("DisplayVersion", os?.DisplayVersion ?? string.Empty),
                new XElement("OSBranch", os?.OSBranch ?? string.Empty));
            var xml = new XElement("ImagePal", new XElement("SystemInfo", system));
            // Only the out key is used; the return value of TRKey.Get is not checked.
            TRKey.Get(ToStreamReader(xml.ToString()), out TRKey key, WorkFlowType.Unknown);
            return key;
        }

        protected static StreamReader ToStreamReader(string xml)
        {
            // Invalid XML characters are removed, and the text is stored as UTF-16 bytes in a
            // MemoryStream. The reader uses the same encoding and can seek back to the start.
            return new StreamReader(new MemoryStream(Encoding.Unicode.GetBytes(XmlHelper.RemoveInvalidChars(xml))), Encoding.Unicode);
        }

        protected static void Rewind(StreamReader xml)
        {
            if (xml != null)
            {
                // StreamReader keeps characters it has already buffered. Without
                // DiscardBufferedData, seeking the base stream alone would let old buffered text
                // be read again.
                xml.DiscardBufferedData();
                xml.BaseStream.Seek(0, SeekOrigin.Begin);
            }
        }

        protected static string ReadAll(StreamReader xml)
        {
            // Rewinding before and after lets the caller read the whole text while the stream
            // stays ready for the next reader.
            Rewind(xml);
            string text = xml.ReadToEnd();
            Rewind(xml);
            return text;
        }

        #endregion

        #region Tabs

        /// <summary>
        /// Whether a result tab is part of the workflow's results.
        /// </summary>
        protected virtual bool ShowsTab(TRResultsViewModel tab)
        {
            // Only the BIOS settings tab can be left out, and only when SkipBIOSSettings is set.
            return !(tab is BiosSettingsViewModel && Settings.Default.SkipBIOSSettings);
        }

        private IEnumerable<TRResultsViewModel> ResultTabs()
        {
            // These are the six TR result tabs. Summary, recommendations and advisories are
            // handled separately by the callers.
            return new TRResultsViewModel[] { DriversViewModel, SecurityViewModel, FirmwareViewModel, BiosSettingsViewModel, QfeViewModel, SoftwareViewModel };
        }

        /// <summary>
        /// The main window's result tabs that show this workflow's view models.
        /// </summary>
        private IEnumerable<UserControl> ResultTabControls()
        {
            // The advisories view model is added because its tab is bound like the result tabs in
            // UpdateCompareFilterViews.
            var viewModels = new HashSet<object>(ResultTabs()) { AdvisoriesBaseViewModel };
            var found = new List<UserControl>();
            var pending = new Stack<object>();
            if (MainWindow != null)
            {
                pending.Push(MainWindow);
            }
            // Depth-first walk of the logical tree from the main window. A matching control is
            // still searched further, so controls nested inside it are found too.
            while (pending.Count > 0)
            {
                object node = pending.Pop();
                if (node is UserControl control && viewModels.Contains(control.DataContext))
                {
                    found.Add(control);
                }
                // Children that are not DependencyObjects, such as plain content strings, are
                // leaves.
                if (node is DependencyObject element)
                {
                    foreach (object child in LogicalTreeHelper.GetChildren(element))
                    {
                        pending.Push(child);
                    }
                }
            }
            return found;
        }

        private IEnumerable<object> AllTabs()
        {
            // All nine view models whose UiVisibility is hidden, saved and restored.
            return new object[] { SummaryViewModel, RecommendationsViewModel, AdvisoriesBaseViewModel }.Concat(ResultTabs());
        }

        private static Visibility GetUiVisibility(object tab)
        {
            // Anything that is not a TRBaseViewModel is cast to AdvisoriesBaseViewModel; AllTabs
            // gives no other kind.
            return tab is TRBaseViewModel vm ? vm.UiVisibility : ((AdvisoriesBaseViewModel)tab).UiVisibility;
        }

        private static void SetUiVisibility(object tab, Visibility visibility)
        {
            if (tab is TRBaseViewModel vm)
            {
                vm.UiVisibility = visibility;
            }
            else
            {
                ((AdvisoriesBaseViewModel)tab).UiVisibility = visibility;
            }
        }

        /// <summary>
        /// File > Export to CSV exports the selected tab of this workflow.
        /// </summary>
        private void EnableExportToCsv()
        {
            var main = Locator.MainViewModel;
            // Only the current workflow takes over the command, so it does not replace another
            // workflow's export.
            if (main == null || main.CurrentWorkFlow != this)
            {
                return;
            }
            main.ExportToCsvCommand = new RelayCommand(ExportToCsv);
            main.IsExportToCsvEnabled = true;
        }

        private void ExportToCsv()
        {
            // Takes the first tab in ResultTabs order that is selected and has data; otherwise it
            // falls back to the recommendations, if they can export.
            var tab = ResultTabs().FirstOrDefault(t => t.IsSelected && t.HasData);
            if (tab != null)
            {
                tab.OnExportToCsv();
            }
            else if (RecommendationsViewModel.ExportToCSVMethod != null)
            {
                RecommendationsViewModel.OnExportToCsv();
            }
        }

        private static void WriteEntry(ZipArchive zip, string name, string xml)
        {
            // The entry is written as UTF-16, the encoding ToStreamReader uses. Disposing the
            // writer closes the entry before the next one is created, since a ZipArchive in Create
            // mode allows only one open entry at a time.
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), Encoding.Unicode))
            {
                writer.Write(xml);
            }
        }

        #endregion
    }
}
