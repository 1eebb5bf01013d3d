using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Contracts;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.Services;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Views;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;


namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public partial class MainViewModel : ObservableRecipient, IMainViewModel
    {
        /// <summary>
        /// Step value handed to Utilities.SendNoninteractiveProgressMessage by every silent job in
        /// this class when it reports its start; the completion message sends 0 instead.
        /// </summary>
        protected const double NONINTERACTIVE_STEP = 1.0;
        /// <summary>
        /// Milliseconds the silent softpaq download sleeps after posting its error to the
        /// noninteractive progress window, so the message stays on screen before the job returns.
        /// </summary>
        protected const int SHOW_MESSAGE_TIMEOUT = 5000;
        /// <summary>
        /// Address opened by OnOpenClientManagementCommand through the shell.
        /// </summary>
        private const string CLIENT_MANAGEMENT_URL = "https://www.vendor.example/go/clientmanagement";
        protected Visibility _analyzeImageVisibility;
        private string _appTitle;
        /// <summary>
        /// Created by NotifyUserOfAppUpdate while the update check is still busy; its one-second
        /// Tick calls NotifyUserOfAppUpdate again until the check finishes. It is stopped and
        /// cleared there and in OnClosed.
        /// </summary>
        protected DispatcherTimer CheckForUpdatesTimer;
        /// <summary>
        /// Connection result written by CheckForUpdates and read later by NotifyUserOfAppUpdate to
        /// decide which connection error to report. It is shared state between the two methods, not
        /// a local result.
        /// </summary>
        private BackgroundJob.ErrorEnum _backgroundJobErrorEnum;
        protected WfBaseViewModel _currentViewModel;
        protected Visibility _downloadSoftpaqsVisibility;

        protected Visibility _getDriversVisibility;

        private bool _isExportToCsvEnabled;
        private bool _isOpenConfigFileEnabled;
        private bool _isSaveConfigFileEnabled;
        private bool _isSaveResultsEnabled;
        /// <summary>
        /// Re-entry flag for SelectLanguage: while it is true, any nested call into SelectLanguage
        /// returns at once, so updating IsSelected or showing the restart prompt cannot start a
        /// second language change.
        /// </summary>
        private bool IsMenuLanguageChecked;
        protected Visibility _migrateOsVisibility;

        /// <summary>
        /// Shared locator captured once per instance; several methods also read
        /// ViewModelLocator.Locator directly, and both name the same static instance.
        /// </summary>
        protected readonly ViewModelLocator Locator = ViewModelLocator.Locator;
        protected RelayCommand _onCaptureAndSaveImageCommand;
        protected RelayCommand _onExitAppCommand;
        protected RelayCommand _onExportToCsvCommand;
        protected RelayCommand<string> _onNavigateCommand;
        protected RelayCommand _onOpenClientManagementCommand;
        protected RelayCommand _onSaveResultsCommand;
        /// <summary>
        /// Created and shown on the separate STA thread started by
        /// StartNonInteractionProgressWindow. It belongs to that thread's dispatcher, so under
        /// WPF's threading rules only that thread may touch it directly.
        /// </summary>
        protected NoninteractiveProgressWindow noninteractiveProgressWindow;

        /// <summary>
        /// Builds the title, shows the analyze-image view with the other three workflow areas
        /// collapsed, enables the config file menu items and fills the language menu. Workflow
        /// controllers do not exist yet; they are created later in
        /// InitializationFromMainWindowCodeBehind once MainWindow is set.
        /// </summary>
        public MainViewModel()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var appTitle = Strings.APP_TITLE;
            appTitle = appTitle + " " + version.Major + "." + version.Minor + "." + version.Build;
            // The two spaces before the bracket are what UpdateAppTitle relies on: it cuts the
            // title at the first '[' and appends a new bracketed name, keeping those spaces.
            if (CfgSettings.Default.IsCustomConfigFile && !string.IsNullOrEmpty(CfgSettings.Default.ConfigFile)) appTitle += string.Format("  [{0}]", CfgSettings.Default.ConfigFile);
            AppTitle = appTitle;
            CurrentViewModel = Locator.WfAnalyzeImageViewModel;
            AnalyzeImageVisibility = Visibility.Visible;
            MigrateOsVisibility = Visibility.Collapsed;
            DownloadSoftpaqsVisibility = Visibility.Collapsed;
            GetDriversVisibility = Visibility.Collapsed;
            IsOpenConfigFileEnabled = true;
            IsSaveConfigFileEnabled = true;
            // SaveMyImageAndGoldenImage is static, so every constructed instance adds one more
            // Ctrl+Shift+S gesture to the same shared routed command.
            SaveMyImageAndGoldenImage.InputGestures.Add(new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift));
            // Must run after nothing else here depends on LanguagesCollection, since this call is
            // what creates it; CheckCurrentLanguageMenu iterates the collection and would fail on
            // null if called first.
            InitializeLanguagesMenu();
        }

        public object ChangeWorkFlowToken { get; } = new();

        public object AnalysisEndToken { get; } = new object();

        /// <summary>
        /// Lists eleven language menu entries, each unselected, using the localized menu text as
        /// the key; SelectLanguage and DownloadUserGuide later turn that text back into a culture
        /// name through UILanguages.
        /// </summary>
        private void InitializeLanguagesMenu()
        {
            var languages = new List<LanguageViewModel> {
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_GERMAN_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_ENGLISH_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_SPANISH_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_FRENCH_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_ITALIAN_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_JAPANESE_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_KOREAN_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_PORTUGUESE_BRAZIL_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_RUSSIAN_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_CHINESE_SIMPLIFIED_MENU,
                    IsSelected = false
                },
                new LanguageViewModel
                {
                    Language = Strings.LANGUAGE_CHINESE_TRADITIONAL_MENU,
                    IsSelected = false
                }
            };
            // The collection is replaced rather than filled, so any binding taken before this
            // point still sees the old value; then the entry matching the current thread culture
            // is marked selected.
            LanguagesCollection = new ObservableCollection<LanguageViewModel>(languages);
            CheckCurrentLanguageMenu();
        }

        /// <summary>
        /// The running update check; set in CheckForUpdates, disposed and cleared in
        /// NotifyUserOfAppUpdate once the check is no longer busy, and again in OnClosed.
        /// NotifyUserOfAppUpdate treats null as "no check in progress".
        /// </summary>
        internal CheckForUpdates AppUpdatesInfo { get; set; }

        /// <summary>
        ///     to be shown as the title, including version
        /// </summary>
        public string AppTitle
        {
            get => _appTitle;
            set => SetProperty(ref _appTitle, value);
        }

        /// <summary>
        /// These expression-bodied command properties build a new RelayCommand on every read,
        /// unlike the ??= properties below, which create their command once and keep it in a
        /// backing field.
        /// </summary>
        public RelayCommand CaptureAndSaveImageInfoCommand => new RelayCommand(CaptureAndSaveImageInfo);
        public RelayCommand<System.EventArgs> ContentRenderedCommand => new RelayCommand<System.EventArgs>(OnContentRendered);
        public RelayCommand<string> DownloadUserGuideCommand => new RelayCommand<string>(DownloadUserGuide);
        public RelayCommand ExitAppCommand => new RelayCommand(ExitApp);

        /// <summary>
        /// Settable and nullable: NavigationCommand sets it to null on every workflow switch.
        /// </summary>
        public RelayCommand? ExportToCsvCommand
        {
            get => _onExportToCsvCommand;
            set => SetProperty(ref _onExportToCsvCommand, value);
        }

        public RelayCommand FileMenuOpeningCommand => new RelayCommand(FileMenuOpening);
        public RelayCommand<System.EventArgs> LoadedCommand => new RelayCommand<System.EventArgs>(OnLoaded);
        public RelayCommand<System.EventArgs> OnClosedCommand => new RelayCommand<System.EventArgs>(OnClosed);

        /// <summary>
        /// Built once and cached in its backing field. Any exception from launching the address,
        /// such as having no program to open it, is swallowed, so the menu item silently does
        /// nothing.
        /// </summary>
        public virtual RelayCommand OnOpenClientManagementCommand => _onOpenClientManagementCommand ??= new RelayCommand(() =>
                                                                    {
                                                                        try
                                                                        {
                                                                            Process.Start(new ProcessStartInfo(CLIENT_MANAGEMENT_URL));
                                                                        }
                                                                        catch
                                                                        {
                                                                            // ignored
                                                                        }
                                                                    });

        public RelayCommand OpenConfigFileCommand => new RelayCommand(OpenConfigFile);
        public RelayCommand SaveConfigFileCommand => new RelayCommand(SaveConfigFile);
        public RelayCommand SaveMyImageAndGoldenImageToZipCommand => new RelayCommand(SaveMyImageAndGoldenImageToZip);
        public RelayCommand<string> SelectLanguageCommand => new RelayCommand<string>(SelectLanguage);
        public RelayCommand ShowAboutInfoCommand => new RelayCommand(ShowAboutInfo);
        public RelayCommand ShowConfigurationOptionsCommand => new RelayCommand(ShowConfigurationOptions);
        public RelayCommand ShowSupportedPlatformsCommand => new RelayCommand(ShowSupportedPlatforms);
        public RelayCommand VisitForumCommand => new RelayCommand(VisitForum);

        public virtual bool IsSaveResultsEnabled
        {
            get => _isSaveResultsEnabled;
            set => SetProperty(ref _isSaveResultsEnabled, value);
        }

        public bool IsInDesignMode { get; }

        /// <summary>
        /// Null until InitializationFromMainWindowCodeBehind runs; NotifyUserOfAppUpdate and the
        /// update check build their "major.minor.build" strings from it.
        /// </summary>
        public Version? AppVersion { get; set; }

        /// <summary>
        /// Must be assigned before OnContentRendered runs: the workflow controllers, the capture
        /// and download dialogs and the About and settings windows all use it as owner or
        /// constructor argument.
        /// </summary>
        public MainWindow MainWindow { get; set; }

        public ObservableCollection<LanguageViewModel> LanguagesCollection { get; set; }
        /// <summary>
        /// The three workflow controllers are created together in
        /// InitializationFromMainWindowCodeBehind and stay for the life of the view model;
        /// switching only changes which one CurrentWorkFlow points to.
        /// </summary>
        public WorkFlowCtrlAnalyzeImage WrkFlowAnalyzeImage { get; protected set; }

        public WorkFlowCtrlDownloadSoftpaqs WrkFlowDownloadSoftpaqs { get; protected set; }

        public WorkFlowCtrlGetDrivers WrkFlowCreateDriverPack { get; protected set; }

        /// <summary>
        /// WorkflowSelectionChanged moves the old CurrentWorkFlow into PreviousWorkFlow before
        /// assigning the new one. At start-up both point to the analyze-image controller.
        /// </summary>
        public IWorkflowCtrl CurrentWorkFlow { get; protected set; }
        public IWorkflowCtrl PreviousWorkFlow { get; protected set; }
        public virtual bool IsExportToCsvEnabled
        {
            get => _isExportToCsvEnabled;
            set => SetProperty(ref _isExportToCsvEnabled, value);
        }

        public virtual WfBaseViewModel CurrentViewModel
        {
            get => _currentViewModel;
            set => SetProperty(ref _currentViewModel, value);
        }

        public virtual Visibility AnalyzeImageVisibility
        {
            get => _analyzeImageVisibility;
            set => SetProperty(ref _analyzeImageVisibility, value);
        }

        public virtual Visibility MigrateOsVisibility
        {
            get => _migrateOsVisibility;
            set => SetProperty(ref _migrateOsVisibility, value);
        }

        public virtual Visibility DownloadSoftpaqsVisibility
        {
            get => _downloadSoftpaqsVisibility;
            set => SetProperty(ref _downloadSoftpaqsVisibility, value);
        }

        public virtual Visibility GetDriversVisibility
        {
            get => _getDriversVisibility;
            set => SetProperty(ref _getDriversVisibility, value);
        }

        /// <summary>
        /// Built once and cached. The parameter is a navigation key: "DownloadSoftpaqs" and
        /// "GetDrivers" select those workflows, and any other value, null included, selects analyze
        /// image.
        /// </summary>
        public virtual RelayCommand<string> NavigationCommand => _onNavigateCommand ??= new RelayCommand<string>(
                                                                    t =>
                                                                    {
                                                                        // Every navigation first clears CSV export and
                                                                        // collapses all four workflow areas, so exactly one
                                                                        // area is visible after the switch below.
                                                                        IsExportToCsvEnabled = false;
                                                                        ExportToCsvCommand = null;
                                                                        AnalyzeImageVisibility = Visibility.Collapsed;
                                                                        MigrateOsVisibility = Visibility.Collapsed;
                                                                        DownloadSoftpaqsVisibility = Visibility.Collapsed;
                                                                        GetDriversVisibility = Visibility.Collapsed;

                                                                        var locator = ViewModelLocator.Locator;
                                                                        var workFlowType = WorkFlowType.Unknown;

                                                                        switch (t)
                                                                        {
                                                                            case "DownloadSoftpaqs":
                                                                                CurrentViewModel = locator.WfDownloadSoftpaqsViewModel;
                                                                                DownloadSoftpaqsVisibility = Visibility.Visible;
                                                                                workFlowType = WorkFlowType.DownloadSoftpaqs;
                                                                                break;
                                                                            case "GetDrivers":
                                                                                CurrentViewModel = locator.WfGetDriversViewModel;
                                                                                GetDriversVisibility = Visibility.Visible;
                                                                                workFlowType = WorkFlowType.DriverPack;
                                                                                break;
                                                                            // Also reached for the "MigrateOs" area's key or any
                                                                            // unknown text; MigrateOsVisibility is only ever
                                                                            // collapsed here.
                                                                            default:
                                                                                CurrentViewModel = locator.WfAnalyzeImageViewModel;
                                                                                AnalyzeImageVisibility = Visibility.Visible;
                                                                                workFlowType = WorkFlowType.AnalyzeImage;
                                                                                break;
                                                                        }

                                                                        //tell viewmodels that WF changed
                                                                        var changeWorkFlowMessage = new SwitchedActiveWorkFlowMessage(this);
                                                                        // Sent before WorkflowSelectionChanged, so
                                                                        // recipients see the new CurrentViewModel while
                                                                        // CurrentWorkFlow still points to the previous
                                                                        // controller.
                                                                        Messenger.Send(changeWorkFlowMessage);

                                                                        //switch the active workflow control
                                                                        WorkflowSelectionChanged(workFlowType);
                                                                    });

        public virtual bool IsOpenConfigFileEnabled
        {
            get => _isOpenConfigFileEnabled;
            set => SetProperty(ref _isOpenConfigFileEnabled, value);
        }

        public virtual bool IsSaveConfigFileEnabled
        {
            get => _isSaveConfigFileEnabled;
            set => SetProperty(ref _isSaveConfigFileEnabled, value);
        }

        /// <summary>
        /// Runs once from OnContentRendered. Order matters: the proxy is set before any web call,
        /// the app version is passed to WebRequestParam before the update check sends requests, and
        /// MainWindow must already be set because each workflow controller is built with it.
        /// </summary>
        public virtual void InitializationFromMainWindowCodeBehind()
        {
            Logger.Default.WriteLine("Application initialization started");
            Logger.Default.Indent();

            // Every later WebRequest uses the system proxy with the signed-in user's network
            // credentials.
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            // Only does anything in noninteractive silent runs; it starts a separate UI thread so
            // progress can be shown while this thread is busy.
            StartNonInteractionProgressWindow();

            AppVersion = Assembly.GetExecutingAssembly().GetName().Version;
            WebRequestParam.SetAppVersion(AppVersion);
            // Registered first: with NoVersionCheck, CheckForUpdates sends the platform list
            // message synchronously.
            Locator.EditMyProductsViewModel.RegisterMessages();
            Logger.Default.Verbose($"Calling CheckForUpdates from InitializationFromMainWindowCodeBehind Thread={Thread.CurrentThread.ManagedThreadId}");
            // May shut the application down in silent mode with no connection; otherwise it either
            // downloads reference data at once or starts a background update check whose
            // completion calls NotifyUserOfAppUpdate.
            CheckForUpdates($"{AppVersion.Major}.{AppVersion.Minor}.{AppVersion.Build}");
            Logger.Default.Verbose($"After Call for CheckForUpdates from InitializationFromMainWindowCodeBehind Thread={Thread.CurrentThread.ManagedThreadId}");

            // Each controller gets MainWindow and wires its compare filter data context; they are
            // created after the update check has been started, so NotifyUserOfAppUpdate runs
            // before they exist only if the check finishes synchronously.
            WrkFlowAnalyzeImage = new WorkFlowCtrlAnalyzeImage(MainWindow);
            WrkFlowAnalyzeImage.SetCompareFilterDataContext();

            WrkFlowDownloadSoftpaqs = new WorkFlowCtrlDownloadSoftpaqs(MainWindow);
            WrkFlowDownloadSoftpaqs.SetCompareFilterDataContext();

            WrkFlowCreateDriverPack = new WorkFlowCtrlGetDrivers(MainWindow);
            WrkFlowCreateDriverPack.SetCompareFilterDataContext();

            // AnalyzeTriggeredMessage from any sender runs the two-argument Analyze with that
            // sender and message.
            Messenger.Register<object, AnalyzeTriggeredMessage>(this, (_, m) => Analyze(_, m));

            // Starting state: analyze image is both current and previous, and it is told it is
            // selected without going through WorkflowSelectionChanged, which would do nothing
            // since current already equals new.
            CurrentWorkFlow = WrkFlowAnalyzeImage;
            PreviousWorkFlow = CurrentWorkFlow;
            WrkFlowAnalyzeImage.OnSelected(true);

            Logger.Default.Indent(false);
            Logger.Default.WriteLine("Application initialization completed");
            Logger.Default.Verbose($"InitializationFromMainWindowCodeBehind end Thread={Thread.CurrentThread.ManagedThreadId}");
        }

        /// <summary>
        /// WorkFlowType.Unknown, or any type other than the three handled, leaves newWf null and
        /// changes nothing; selecting the already current workflow also changes nothing.
        /// </summary>
        public virtual void WorkflowSelectionChanged(WorkFlowType workFlow)
        {
            WorkFlowCtrl newWf = null;
            if (workFlow == WorkFlowType.AnalyzeImage)
            {
                newWf = WrkFlowAnalyzeImage;
            }
            else if (workFlow == WorkFlowType.DownloadSoftpaqs)
            {
                newWf = WrkFlowDownloadSoftpaqs;
            }
            else if (workFlow == WorkFlowType.DriverPack)
            {
                newWf = WrkFlowCreateDriverPack;
            }
            // Order inside: previous and current are swapped first, the old result expander is
            // hidden, the new one is shown only if its analysis has completed, then
            // OnSelected(false) goes to the old controller before OnSelected(true) goes to the new
            // one.
            if (newWf != null && CurrentWorkFlow != newWf)
            {
                Logger.Default.WriteLine("Switching workflow from {0} to {1}", CurrentWorkFlow, newWf);
                Logger.Default.Indent();

                PreviousWorkFlow = CurrentWorkFlow;
                CurrentWorkFlow = newWf;

                if (PreviousWorkFlow.ExpanderCtrl != null) PreviousWorkFlow.ExpanderCtrl.Visibility = Visibility.Hidden;
                // A workflow without a completed analysis keeps whatever expander visibility it
                // had, rather than being forced visible or hidden.
                if (CurrentWorkFlow.ExpanderCtrl != null && CurrentWorkFlow.AnalysisCompleted) CurrentWorkFlow.ExpanderCtrl.Visibility = Visibility.Visible;

                PreviousWorkFlow.OnSelected(false);
                CurrentWorkFlow.OnSelected(true);

                Logger.Default.Indent(false);
                Logger.Default.WriteLine("Workflow switched completed");
            }
        }

        /// <summary>
        ///     Token created and sent when a locator has been notified that all viewmodels
        ///     have been initialized (i.e. the under associated bindins with all controls OWC in the UI is now complete)
        /// </summary>
        /// <param name="recipient">datamodel which raised the init complete</param>
        /// <param name="obj">message</param>
        public virtual void OnViewModelInitComplete(object recipient, ViewModelInitCompleteMessage obj)
        {

        }

        /// <summary>
        ///     Handle silent mode operations
        /// </summary>
        public virtual void HandleSilentOperations()
        {

        }

        #region Saving/Exporting Results

        /// <summary>
        ///     Saves results to a file
        /// </summary>
        public virtual void SaveRecommendationsHtml(string reportFolder, string filename)
        {
            // Does nothing unless the current workflow has completed an analysis; reportFolder
            // plus filename plus ".html" becomes the output path.
            if (CurrentWorkFlow == null || !CurrentWorkFlow.AnalysisCompleted) return;

            Logger.Default.WriteLine("Saving recommendations as HTML started");

            reportFolder = Path.Combine(reportFolder, $"{filename}.html");
            var title = Strings.SAVING_RESULTS;

            try
            {
                // OpenOrCreate keeps an existing file, so SetLength(0) empties it first; without
                // that, a shorter new report would leave old bytes at the end.
                using (var fs = new FileStream(reportFolder, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    fs.SetLength(0);
                    using (var resultsHtml = new ResultsHTML(fs))
                    {
                        // The capture texts always come from the analyze-image workflow's view
                        // model, whichever workflow is current; the summary and recommendations
                        // come from the current workflow.
                        var viewModel = (WfAnalyzeImageViewModel)WrkFlowAnalyzeImage.WorkflowViewModel;
                        CurrentWorkFlow.SummaryViewModel.SaveResults(resultsHtml,
                            viewModel.TargetText,
                            viewModel.GetReferenceText(),
                            viewModel.WorkflowControl?.RecommendationsViewModel?.Notification);
                        // The recommendations section is written only when the reference
                        // information's FromHP flag is set.
                        if (TRService.Default.ReferenceGeneralInfo.FromHP)
                            CurrentWorkFlow.RecommendationsViewModel.SaveResults(resultsHtml);

                        // Advisories
                        resultsHtml.StartCard(Strings.ADVISORIES, "", true, false);
                        resultsHtml.StartTable(new[] {Strings.LIST_HDR_TYPE, Strings.LAST_UPDATED, Strings.LIST_HDR_TITLE }, false);

                        var advisories = CurrentWorkFlow.AdvisoriesBaseViewModel.Advisories;
                        // The advisories table is always opened and closed; with no advisories or
                        // no data table it is written with headers and no rows.
                        if (advisories != null && advisories.DT != null)
                            foreach (DataRow dr in advisories.DT.Rows)
                            {
                                resultsHtml.TableRowStart();

                                // Type
                                resultsHtml.TableCellStart((string)dr["Type"]);
                                resultsHtml.TableCellEnd();

                                // Last Updated
                                resultsHtml.TableCellStart((string)dr["LastUpdatedFormatted"]);
                                resultsHtml.TableCellEnd();

                                // Title
                                var url = ((CDSPlusDoc)dr["CDSDoc"]).WebLink();
                                resultsHtml.TableCellLink((string)dr["Title"], url);
                                resultsHtml.TableCellEnd();
                                resultsHtml.TableRowEnd();
                            }

                        resultsHtml.EndTable();
                        resultsHtml.EndCard();
                        resultsHtml.EndHTML();
                    }
                }

                // In interactive runs the saved file is passed to Process.Start to open it; silent
                // runs only write it.
                if (!Settings.Default.Silent)
                {

                    Logger.Default.WriteLine("Launching saved recommendations using default HTML viewer");
                    Process.Start(reportFolder);
                }

                Logger.Default.WriteLine("Saving recommendations as HTML completed");
            }
            catch (Exception ex)
            {
                // Any failure, from file access to a bad advisory row, is logged and shown to the
                // user with ExitCodeType.FailedOperation.
                Logger.Default.HandledException(ex);
                PopupMsg.Show(Strings.OPERATION_FAILED + ": " + ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error, ExitCodeType.FailedOperation);
            }
        }

        public virtual void SaveRecommendationsXML(string reportFolder, string filename)
        {
            // Same guard as the HTML report: nothing is written unless the current workflow has a
            // completed analysis.
            if (CurrentWorkFlow.IsNull() || !CurrentWorkFlow.AnalysisCompleted) return;

            Logger.Default.WriteLine("Saving recommendations as XML started");

            reportFolder = Path.Combine(reportFolder, $"{filename}.xml");
            var title = Strings.SAVING_RESULTS;

            try
            {
                var report = new ResultsXML();
                var analyzeVM = (WfAnalyzeImageViewModel)WrkFlowAnalyzeImage.WorkflowViewModel;
                var summaryViewModel = ViewModelLocator.Locator.SummaryAnalyzeImage;

                report.AddCaptureInfo(analyzeVM.TargetText, analyzeVM.GetReferenceText());
                // The overall quality and security results are added only for the analyze-image
                // workflow; the other sections come from the current workflow's view models.
                if (CurrentWorkFlow.WorkFlow == WorkFlowType.AnalyzeImage && CurrentWorkFlow.AnalysisCompleted)
                {
                    // don't include overall if WF is not analyzeImage or if current work the overall calc was based on has changed...
                    report.AddOverallResults(summaryViewModel.OverallQuality, summaryViewModel.OverallSecurity);
                }
                report.AddSystemInfo(CurrentWorkFlow.SummaryViewModel.SystemInfo.GetSummary(CurrentWorkFlow.WorkFlow, CurrentWorkFlow.BiosSettingsViewModel.BiosSettings));
                var securityCenterImageViewModel = ViewModelLocator.Locator.AnalyzeImageSecurity;
                securityCenterImageViewModel.SecurityCenter.GetSummary(CurrentWorkFlow.WorkFlow);
                report.AddBIOSSettingsSummary(CurrentWorkFlow.BiosSettingsViewModel.BiosSettings.GetSummary(CurrentWorkFlow.WorkFlow));
                report.AddDriverSummary(CurrentWorkFlow.DriversViewModel.DevicesInfo.GetSummary(CurrentWorkFlow));
                report.AddSoftwareSummary(CurrentWorkFlow.SoftwareViewModel.SoftwareInstalled.GetSummary(CurrentWorkFlow));
                report.AddFirmwareSummary(CurrentWorkFlow.FirmwareViewModel.Firmware.GetSummary(CurrentWorkFlow));
                report.AddRecommendations(CurrentWorkFlow.RecommendationsViewModel.Recommendations);
                // The ResultsXML object builds its content in memory and writes the file only
                // here, so a failure in any earlier section leaves no file behind.
                report.WriteAsXml(reportFolder);

                if (!Settings.Default.Silent)
                {

                    Logger.Default.WriteLine("Launching saved recommendations using default XML viewer");
                    Process.Start(reportFolder);
                }
                Logger.Default.WriteLine("Saving recommendations as XML completed");
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
                PopupMsg.Show(Strings.OPERATION_FAILED + ": " + ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error, ExitCodeType.FailedOperation);
            }
        }

        public virtual void SaveRecommendationsJSON(string reportFolder, string filename)
        {
            // JSON reports exist only for the analyze-image workflow; for any other workflow, or
            // before an analysis completes, the method returns without writing.
            if (CurrentWorkFlow.IsNull() || !CurrentWorkFlow.AnalysisCompleted || CurrentWorkFlow is not WorkFlowCtrlAnalyzeImage) return;

            Logger.Default.WriteLine("Saving recommendations as JSON started");

            reportFolder = Path.Combine(reportFolder, $"{filename}.json");
            var title = Strings.SAVING_RESULTS;

            try
            {
                // AddMetadata runs first so the metadata section comes before capture info in the
                // built report.
                var report = new ResultsJSON();
                report.AddMetadata();
                var analyzeVM = (WfAnalyzeImageViewModel)WrkFlowAnalyzeImage.WorkflowViewModel;

                report.AddCaptureInfo(analyzeVM.TargetText, analyzeVM.GetReferenceText());

                var summaryViewModel = ViewModelLocator.Locator.SummaryAnalyzeImage;
                if (CurrentWorkFlow.WorkFlow == WorkFlowType.AnalyzeImage && CurrentWorkFlow.AnalysisCompleted)
                {
                    // don't include overall if WF is not analyzeImage or if current work the overall calc was based on has changed...
                    report.AddOverallResults(summaryViewModel.OverallQuality, summaryViewModel.OverallSecurity);
                }
                report.AddSystemInfo(CurrentWorkFlow.SummaryViewModel.SystemInfo.GetSummary(CurrentWorkFlow.WorkFlow, CurrentWorkFlow.BiosSettingsViewModel.BiosSettings));
                // Unlike the XML report, the security summary is added to the JSON report as its
                // own section.
                report.AddSecuritySummary(ViewModelLocator.Locator.AnalyzeImageSecurity.SecurityCenter.GetSummary(CurrentWorkFlow.WorkFlow));
                report.AddBIOSSettingsSummary(CurrentWorkFlow.BiosSettingsViewModel.BiosSettings.GetSummary(CurrentWorkFlow.WorkFlow));
                report.AddDriverSummary(CurrentWorkFlow.DriversViewModel.DevicesInfo.GetSummary(CurrentWorkFlow));
                report.AddSoftwareSummary(CurrentWorkFlow.SoftwareViewModel.SoftwareInstalled.GetSummary(CurrentWorkFlow));
                report.AddFirmwareSummary(CurrentWorkFlow.FirmwareViewModel.Firmware.GetSummary(CurrentWorkFlow));
                report.AddRecommendations(CurrentWorkFlow.RecommendationsViewModel.Recommendations);
                report.Save(reportFolder);

                if (!Settings.Default.Silent)
                {

                    Logger.Default.WriteLine("Launching saved recommendations using default JSON viewer");
                    Process.Start(reportFolder);
                }
                Logger.Default.WriteLine("Saving recommendations as JSON completed");
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
                PopupMsg.Show(Strings.OPERATION_FAILED + ": " + ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error, ExitCodeType.FailedOperation);
            }
        }

        /// <summary>
        /// Asks for a target file, runs the capture dialog, optionally enriches the captured XML
        /// with detailed file information taken from the chosen reference, and writes the result.
        /// On cancel or any failure the target file is deleted, so a partly written capture is not
        /// left on disk.
        /// </summary>
        public void CaptureAndSaveImageInfo()
        {
            // Returns null, meaning "save the capture as is", when there is no analyze view model,
            // no reference, a "this computer" reference, a missing reference file, a failed
            // download or any exception. It disposes the reference reader it opened but never the
            // capture reader passed in.
            DetailFileInformationCollection LoadDetailFileInformationForCapture(StreamReader capturedTargetXml)
            {
                var analyzeVM = Locator.WfAnalyzeImageViewModel;
                if (analyzeVM is null) return null;

                // The reference text is either one of the two localized source labels or a file
                // path; it is trimmed and compared case-insensitively, so " This Computer "
                // matches the label.
                var referenceSource = analyzeVM.GetReferenceText();
                if (referenceSource.IsNullOrEmpty()) return null;

                referenceSource = referenceSource.Trim();
                if (string.Equals(referenceSource, Strings.CONFIGURATION_SOURCE_THIS_COMPUTER, StringComparison.OrdinalIgnoreCase)) return null;

                StreamReader referenceXml = null;

                try
                {
                    string referenceFileSource;
                    if (string.Equals(referenceSource, Strings.CONFIGURATION_SOURCE_FROM_HP, StringComparison.OrdinalIgnoreCase))
                    {
                        // The capture stream may already have been read, so it is rewound before
                        // TRKey.Get parses it to find the key for the matching reference.
                        ResetStream(capturedTargetXml);
                        TRKey.Get(capturedTargetXml, out var captureTRKey, WorkFlowType.AnalyzeImage);
                        if (captureTRKey is null || !captureTRKey.IsValid) return null;
                        referenceXml = GetReferenceXmlFromHp(captureTRKey);
                    }
                    else
                    {
                        // Any other reference text is treated as a file path; the file is read
                        // whole, invalid XML characters are removed, and the text is re-encoded as
                        // UTF-16 in memory with a reader that decodes it the same way.
                        if (!File.Exists(referenceSource)) return null;
                        using var sourceReader = new StreamReader(referenceSource);
                        referenceFileSource = XmlHelper.RemoveInvalidChars(sourceReader.ReadToEnd());
                        referenceXml = new StreamReader(new MemoryStream(System.Text.Encoding.Unicode.GetBytes(referenceFileSource)), System.Text.Encoding.Unicode);
                    }

                    if (referenceXml is null) return null;

                    // The reference is filtered by the OS tag of this computer, not of the
                    // captured target.
                    var referenceOsInfo = DetailFileInformationAnalyzer.BuildTargetOSTag(TRKey.ThisComputer);
                    return DetailFileInformationAnalyzer.LoadFromReferenceFile(referenceXml, referenceOsInfo);
                }
                catch (Exception ex)
                {
                    // Errors here never stop the capture: they are logged and the plain capture is
                    // saved instead.
                    Logger.Default.WriteLine("CaptureAndSaveImageInfo: continuing without DetailFileInformation. Reason: {0}", ex.Message);
                    return null;
                }
                finally
                {
                    referenceXml?.Dispose();
                }
            }

            // With UseLocalRef the reference is read from the key's local path, or null if that
            // file is missing. Otherwise a modal download window fetches it; cancel or empty
            // output gives null, and a download error is thrown so the caller's catch logs it and
            // continues.
            StreamReader GetReferenceXmlFromHp(TRKey imageRefKey)
            {
                if (Settings.Default.UseLocalRef)
                {
                    imageRefKey.LocalFilePaths(out var refXMLLocalPath, out _);
                    if (!File.Exists(refXMLLocalPath)) return null;
                    return new StreamReader(refXMLLocalPath);
                }

                // The analyze workflow's request parameters are reused when the controller exists,
                // so the download carries the same connection settings as analysis.
                var httpReqInfo = WrkFlowAnalyzeImage is not null ? WrkFlowAnalyzeImage.RequestParam : new WebRequestParam(WorkFlowType.AnalyzeImage);

                using var downloader = new HPRefDownloadProgressWnd(Strings.RETRIEVING_IMAGE_CONFIG_HP, imageRefKey, httpReqInfo)
                {
                    Owner = MainWindow
                };
                downloader.ShowDialog();

                if (downloader.Cancelled) return null;
                if (downloader.LastError.IsNotNullOrEmpty()) throw new Exception(downloader.LastError);

                var referenceXML = downloader.XMLOut;
                if (referenceXML is null || referenceXML.Length == 0) return null;

                return Utilities.ToStreamReader(ref referenceXML);
            }

            // Copies the underlying bytes rather than the decoded text, so the file keeps the
            // stream's original encoding; FileMode.Create replaces any existing file.
            void SaveStreamReaderToFile(StreamReader xml, string filePath)
            {
                if (xml is null) return;
                ResetStream(xml);

                using var output = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None);
                xml.BaseStream.CopyTo(output);
            }

            // Clears the reader's buffer before seeking: seeking only the base stream would leave
            // already-buffered characters to be returned first by the next read.
            void ResetStream(StreamReader xml)
            {
                if (xml is null) return;
                xml.DiscardBufferedData();
                xml.BaseStream.Seek(0, SeekOrigin.Begin);
            }

            // The dialog proposes the capture default file name; an empty result means the user
            // cancelled, and nothing else happens.
            var captureFilePath = FileDialog.GetSaveFilename(Strings.FILEDIALOG_CONFIG_FILTER, Strings.CONFIG_FILE_HPIA, TRSystemInfo.CaptureDefaultFilename);
            var langId = UILanguages.GetCurrentLangId();
            if (captureFilePath.IsNullOrEmpty()) return;

            Logger.Default.WriteLine("Capturing/Saving of 'This Computer' configuration started");
            Logger.Default.WriteLine("Saving captured information to '{0}'", captureFilePath);

            var title = Strings.SAVING_IMAGE_CONFIG;
            StreamReader capturedTargetXml = null;
            StreamReader exportedXml = null;

            try
            {
                // The capture dialog is modal, so the code below runs only after it closes; its
                // language and the skip-BIOS, silent and publisher-check options come from
                // settings.
                using (var imgCaptureProgressClient = new ImageCaptureProgressWnd(title,
                                                                                 langId,
                                                                                 Settings.Default.SkipBIOSSettings,
                                                                                 silentMode: Settings.Default.Silent,
                                                                                 skipPublisherCheck: Settings.Default.SkipPublisherCheck))
                {
                    imgCaptureProgressClient.Owner = MainWindow;
                    imgCaptureProgressClient.ShowDialog();

                    // A cancelled capture deletes any existing file at the chosen path and returns
                    // without a message.
                    if (imgCaptureProgressClient.Cancelled)
                    {
                        Logger.Default.WriteLine("Capturing/Saving of 'This Computer' cancelled");
                        Logger.Default.WriteLine("Deleteing '{0}'", captureFilePath);
                        if (File.Exists(captureFilePath))
                        {
                            File.Delete(captureFilePath);
                        }
                        return;
                    }
                    else if (imgCaptureProgressClient.LastError.IsNotNullOrEmpty())
                    {
                        // A capture error deletes the target file and is rethrown so the catch
                        // below shows it with the right exit code type.
                        if (File.Exists(captureFilePath))
                        {
                            File.Delete(captureFilePath);
                        }
                        throw new Exception(imgCaptureProgressClient.LastError);
                    }

                    // Null or empty output counts as a failure rather than saving an empty file.
                    var targetSystemXml = imgCaptureProgressClient.XMLOut;
                    if (targetSystemXml is null || targetSystemXml.Length == 0)
                        throw new Exception("ImageCapture did not return target XML.");

                    capturedTargetXml = Utilities.ToStreamReader(ref targetSystemXml);
                    if (capturedTargetXml is null)
                        throw new Exception("Failed to read captured target XML.");
                }

                // Runs after the capture dialog is disposed; a null or empty collection leaves
                // exportedXml null and the raw capture is saved.
                var detailFileInformationCollection = LoadDetailFileInformationForCapture(capturedTargetXml);
                if (detailFileInformationCollection is not null && detailFileInformationCollection.FileCount > 0)
                {
                    DetailFileInformationAnalyzer.CheckFilesOnTargetSystem(detailFileInformationCollection);
                    // CheckFilesOnTargetSystem does not touch the capture stream, but
                    // InjectIntoTargetXml must read it from the start, hence the rewind.
                    ResetStream(capturedTargetXml);
                    exportedXml = DetailFileInformationAnalyzer.InjectIntoTargetXml(capturedTargetXml, detailFileInformationCollection);
                }

                // The enriched XML is saved when one was produced, otherwise the raw capture.
                SaveStreamReaderToFile(exportedXml ?? capturedTargetXml, captureFilePath);

                Logger.Default.WriteLine("Capturing/Saving of 'This Computer' configuration completed");
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
                if (File.Exists(captureFilePath))
                {
                    File.Delete(captureFilePath);
                }
                // A message containing the unsupported-platform text is shown as a warning with
                // its own exit code type; every other failure is an error with FailedOperation.
                if (ex.Message.Contains(Strings.APP_MSG_UNSUPPORTED_PLATFORM))
                {
                    PopupMsg.Show(ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Warning, ExitCodeType.UnsupportedPlatform);
                }
                else
                {
                    PopupMsg.Show(Strings.OPERATION_FAILED + ": " + ex.Message, title, MessageBoxButton.OK, MessageBoxImage.Error, ExitCodeType.FailedOperation);
                }
            }
            finally
            {
                // Both readers are disposed here on every path, but if injection returned the same
                // reader object it is disposed only once.
                if (exportedXml is not null && !ReferenceEquals(exportedXml, capturedTargetXml))
                {
                    exportedXml.Dispose();
                }

                capturedTargetXml?.Dispose();
            }
        }

        #endregion



        /// <summary>
        /// Marks the menu entry matching the current thread culture, after mapping regional
        /// variants onto the culture names the menu supports.
        /// </summary>
        public void CheckCurrentLanguageMenu()
        {
            string cultureName = Thread.CurrentThread.CurrentCulture.Name;
            Logger.Default.WriteLine("OS language default or language selected by user: " + cultureName);

            // For example "zh-SG" becomes "zh-HANS", "zh-TW" becomes "zh-HANT", "pt-PT" becomes
            // "pt-BR", and "de-DE" stays as it is.
            CheckCurrentLanguageSupportedVariation(ref cultureName);
            Logger.Default.WriteLine("Language supported by HPIA: " + cultureName);

            foreach (var language in LanguagesCollection)
            {
                // Every entry is set, so a previous selection is cleared; if no entry matches,
                // none stays selected.
                language.IsSelected = UILanguages.IsCurrentLanguage(language.Language.ToString(), cultureName);
            }
        }

        /// <summary>
        /// The lookups are exact, case-sensitive string matches, so only the listed spellings are
        /// remapped. The Chinese checks return early; the Portuguese check is last.
        /// </summary>
        private void CheckCurrentLanguageSupportedVariation(ref string cultureName)
        {
            string[] chineseSimplifiedNames = { "zh-CN", "zh-SG", "zh" };
            string[] chineseTraditionalNames = { "zh-HK", "zh-MO", "zh-TW" };
            string[] portugueseVariationNames = { "pt", "pt-AO", "pt-CV", "pt-GQ", "pt-GW", "pt-LU", "pt-MO", "pt-MZ", "pt-PT", "pt-ST", "pt-CH", "pt-TL" };

            if (chineseSimplifiedNames.Contains(cultureName))
            {
                cultureName = "zh-HANS";
                return;
            }

            if (chineseTraditionalNames.Contains(cultureName))
            {
                cultureName = "zh-HANT";
                return;
            }
            
            // "pt-BR" itself is not in the list and stays unchanged.
            if (portugueseVariationNames.Contains(cultureName))
            {
                cultureName="pt-BR";
            }
        }

        /// <summary>
        /// header is the language menu text; it is turned into a culture name and matched,
        /// case-insensitively, against each guide's LangId, taking the first match. Nothing opens
        /// when the guide URL or list is missing or no guide matches.
        /// </summary>
        public void DownloadUserGuide(string header)
        {
            Logger.Default.WriteLine("Downloading user guide");

            try
            {
                if (CustomAppMsg.UserGuideURL.IsNotNullOrEmpty() && CustomAppMsg.UserGuides.IsNotNull())
                {
                    var cultureName = UILanguages.ToCulture(header);
                    string filename = null;

                    foreach (var item in CustomAppMsg.UserGuides)
                    {
                        if (item.LangId.Equals(cultureName, StringComparison.OrdinalIgnoreCase))
                        {
                            filename = item.Filename;
                            break;
                        }
                    }

                    if (filename.IsNotNullOrEmpty())
                    {
                        // The file name is appended directly to the configured URL with no
                        // separator added, so the URL must already end where the name belongs.
                        Process.Start(new ProcessStartInfo(CustomAppMsg.UserGuideURL + filename));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Default.WriteLine("Exception Downloading user guide: " + ex.Message);
            }

        }

        /// <summary>
        /// Only logs and closes the window; shutdown and OnClosed clean-up follow from the window's
        /// own close handling.
        /// </summary>
        public void ExitApp()
        {
            Logger.Default.WriteLine("Closing application.  Exit code: {0}", Environment.ExitCode);
            MainWindow.Close();
        }

        /// <summary>
        /// Recomputes whether Save Results is enabled each time the File menu opens.
        /// </summary>
        private void FileMenuOpening()
        {
            // The base rule is a current workflow with a completed analysis.
            IsSaveResultsEnabled = ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow is not null && ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.AnalysisCompleted;
            // For the softpaq download workflow the base rule is replaced: saving is enabled
            // whenever the updates list has items, whether or not an analysis flag is set.
            if (ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow is WorkFlowCtrlDownloadSoftpaqs)
            {
                var updatesList = ViewModelLocator.Locator.WfDownloadSoftpaqsViewModel.UpdatesList;
                IsSaveResultsEnabled = updatesList.IsNotNull() && updatesList.Count > 0;
            }
            else if (ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow is WorkFlowCtrlGetDrivers)
            {
                // For the driver workflow both must hold: a completed analysis and recommendations
                // with data.
                IsSaveResultsEnabled &= ViewModelLocator.Locator.RecommendationsGetDrivers.HasData;
            }
        }

       
        /// <summary>
        ///     Called from the OnInitialized handling of the main application window and
        ///     is used to bind the OWC controls to the underlying viewmodel.
        /// </summary>
        /// <param name="sender">instantiating MainWindow</param>
        public void InitializeViewModels(object sender)
        {
            // The three Initialize calls run first so that recipients of the message below see
            // fully initialized view models.
            ViewModelLocator.Locator.EditMyProductsViewModel.Initialize();
            ViewModelLocator.Locator.WfDownloadSoftpaqsViewModel.Initialize();
            ViewModelLocator.Locator.WfGetDriversViewModel.Initialize();

            // The message carries the window that triggered initialization; OnContentRendered
            // registers the handler for it before this method runs.
            var msg = new ViewModelInitCompleteMessage();
            msg.sender = sender;
            Messenger.Send(msg);
        }

        /// <summary>
        ///     handling language selection
        /// </summary>
        private void SelectLanguage(string selectedLanguage)
        {
            // Marks the chosen entry, then, if it names a culture different from the current one,
            // asks to restart in that language. A "No" answer restores the check mark from the
            // current culture; a "Yes" relaunches the application.
            if (IsMenuLanguageChecked)
            {
                return;
            }

            string cultureName = null;
            string language = null;

            // The match uses the exact menu text; an unknown text returns without changing
            // anything.
            var curLanguage = LanguagesCollection.FirstOrDefault(i => i.Language.Equals(selectedLanguage));

            if (curLanguage.IsNull()) return;
            curLanguage.IsSelected = true;
            IsMenuLanguageChecked = true;

            language = curLanguage.Language;
            cultureName = UILanguages.ToCulture(language);
            // Choosing the language already in use only leaves the entry checked, with no prompt.
            if (cultureName.IsNotNullOrEmpty() && !UILanguages.IsCurrentLanguage(language, Thread.CurrentThread.CurrentCulture.Name))
            {
                var msg = Strings.MSG_APP_RESTART_LANGUAGE_CHANGED;
                try
                {
                    var cultureInfo = new CultureInfo(cultureName);
                    // The restart prompt is shown in the current language and, when the chosen
                    // language's text differs, again in that language below a blank line. Any
                    // failure building the second text leaves just the first.
                    var msg2 = Strings.ResourceManager.GetString(nameof(Strings.MSG_APP_RESTART_LANGUAGE_CHANGED), cultureInfo);
                    if (!msg.Equals(msg2, StringComparison.OrdinalIgnoreCase)) msg += "\n\n" + msg2;
                }
                catch { }

                if (PopupMsg.Show(msg,
                                  Strings.APP_TITLE,
                                  MessageBoxButton.YesNo,
                                  MessageBoxImage.Question,
                                  ExitCodeType.Continue) == MessageBoxResult.Yes)
                    App.Relaunch(cultureName, null, ExitCodeType.NoError);

                else CheckCurrentLanguageMenu();
            }

            // Cleared on every path that got past the lookup, so later selections are handled
            // again.
            IsMenuLanguageChecked = false;
        }

        #region Open\Save Config Files

        /// <summary>
        /// The chosen configuration file takes effect only by relaunching with it; declining the
        /// prompt changes nothing, and errors are only logged.
        /// </summary>
        public void OpenConfigFile()
        {
            if (IsOpenConfigFileEnabled)
            {
                var filePath = FileDialog.GetOpenFilename(Strings.FILEDIALOG_CONFIG_CONFIG_FILTER,
                    Strings.CONFIG_FILE_HPIA,
                    CfgSettings.Default.DefaultConfigFile);
                // A cancelled dialog or a path that no longer exists does nothing.
                if (!string.IsNullOrEmpty(filePath))
                    if (File.Exists(filePath))
                        try
                        {
                            if (PopupMsg.Show(
                                    string.Format(Strings.MSG_APP_RESTART_CONFIG_CHANGED,
                                        filePath),
                                    Strings.APP_TITLE,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Question,
                                    ExitCodeType.Continue) == MessageBoxResult.Yes)
                                App.Relaunch(null, filePath, ExitCodeType.NoError);
                        }
                        catch (Exception ex)
                        {
                            Logger.Default.WriteLine("OpenConfigFile threw an exception {0}", ex.Message);
                        }

            }
        }

        /// <summary>
        /// Proposes the current default configuration file's name and saves the current settings to
        /// the chosen path.
        /// </summary>
        public void SaveConfigFile()
        {
            if (IsSaveConfigFileEnabled)
            {
                var prefilledName = Path.GetFileNameWithoutExtension(CfgSettings.Default.DefaultConfigFile);

                var filePath = FileDialog.GetSaveFilename(Strings.FILEDIALOG_CONFIG_CONFIG_FILTER,
                    Strings.CONFIG_FILE_HPIA,
                    prefilledName);
                if (!string.IsNullOrEmpty(filePath))
                    try
                    {
                        // The extension test ignores case, so "tool.EXE" becomes "tool.EXE.config"
                        // and the name keeps the form of an application's own .config file.
                        if (Path.GetExtension(filePath).Equals(".exe", StringComparison.CurrentCultureIgnoreCase) ||
                            Path.GetExtension(filePath).Equals(".dll", StringComparison.CurrentCultureIgnoreCase))
                            filePath += ".config";
                        CfgSettings.Default.SaveToUserNamedFile(filePath);
                    }
                    catch (Exception ex)
                    {
                        Logger.Default.WriteLine("SaveConfigFile threw an exception {0}", ex.Message);
                    }
            }
        }

        #endregion

        #region Save MyImage and GoldenImage to Zip File

        /// <summary>
        /// Shared routed command; the constructor attaches the Ctrl+Shift+S gesture to it.
        /// </summary>
        public static RoutedCommand SaveMyImageAndGoldenImage = new RoutedCommand();

        /// <summary>
        /// Works only for the analyze-image workflow and only once it holds both the last target
        /// XML and the last reference XML; otherwise the command does nothing.
        /// </summary>
        private void SaveMyImageAndGoldenImageToZip()
        {
            if (
                ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow !=
                ViewModelLocator.Locator.MainViewModel.WrkFlowAnalyzeImage ||
                    ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.LastXmlTarget.IsNull() ||
                    ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.LastXmlReference.IsNull())
                return;

            // The proposed zip name is built from the target's product name.
            var filename = FileDialog.GetSaveConfigurationFilesZip(null,
                ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.TargetInfo.ProductName);

            ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.SaveMyImageAndGoldenImageToZip(filename);
        }

        #endregion

        #region Save All Results To Zip File

        /// <summary>
        /// Built once and cached. It asks for a report path and dispatches on its extension; the
        /// chosen format's save method re-adds the extension to the folder and base name.
        /// </summary>
        public virtual RelayCommand SaveResultsCommand => _onSaveResultsCommand ??= new RelayCommand(() =>

            {
                // Nothing happens before the current workflow has completed an analysis.
                if (ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.IsNull() ||
                    !ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.AnalysisCompleted)
                    return;

                var filename = ViewModelLocator.Locator.MainViewModel.CurrentWorkFlow.DefaultReportName();
                var reportFilePath = FileDialog.GetSaveFilename(Strings.FILEDIALOG_RESULTS_FILTER, null, filename);

                if (!reportFilePath.IsNullOrEmpty()) 
                {
                    // For "C:\r\report.html" the folder passed on is "C:\r" and the name "report",
                    // so the HTML method writes "C:\r\report.html" again.
                    var fileDetail = new FileInfo(reportFilePath);
                    // The extension checks are exact and case-sensitive: a path ending in ".HTML"
                    // or any other extension matches none of the three branches and nothing is
                    // written.
                    if (Path.GetExtension(reportFilePath) == ".html")
                    {
                        ViewModelLocator.Locator.MainViewModel.SaveRecommendationsHtml(fileDetail.Directory.FullName, Path.GetFileNameWithoutExtension(fileDetail.Name));
                    }
                    else if (Path.GetExtension(reportFilePath) == ".xml")
                    {
                        ViewModelLocator.Locator.MainViewModel.SaveRecommendationsXML(fileDetail.Directory.FullName, Path.GetFileNameWithoutExtension(fileDetail.Name));
                    }
                    else if (Path.GetExtension(reportFilePath) == ".json")
                    {
                        ViewModelLocator.Locator.MainViewModel.SaveRecommendationsJSON(fileDetail.Directory.FullName, Path.GetFileNameWithoutExtension(fileDetail.Name));
                    }
                }
            });
        
        #endregion


        public void ShowAboutInfo()
        {
            Logger.Default.WriteLine("Showing About Dialog");
            try
            {
                var aboutInfoWindow = new AboutDlg
                {
                    Owner = MainWindow
                };
                aboutInfoWindow.ShowDialog();
            }
            catch (Exception ex) { Logger.Default.HandledException(ex); }
        }

        /// <summary>
        /// Opens the settings window modally over the main window.
        /// </summary>
        private void ShowConfigurationOptions()
        {
            var cfgDialog = new CfgSettingsMainWindow
            {
                Owner = MainWindow
            };
            cfgDialog.ShowDialog();
        }


        private void ShowSupportedPlatforms()
        {
            Logger.Default.WriteLine("Showing Supported Platforms");
            try
            {
                // Any failure showing the list is logged without a message to the user.
                ViewModelLocator.Locator.SupportedPlatforms.Show();
            }
            catch (Exception ex) { Logger.Default.HandledException(ex); }
        }


        /// <summary>
        /// Changes the title only when a custom configuration file is in use; otherwise the title
        /// is left as it is.
        /// </summary>
        public void UpdateAppTitle()
        {
            var currentTitle = AppTitle;
            if (CfgSettings.Default.IsCustomConfigFile && !string.IsNullOrEmpty(CfgSettings.Default.ConfigFile))
            {
                // For "App 5.1.2  [a.config]" the cut at '[' keeps "App 5.1.2  ", and the new name
                // then gives "App 5.1.2  [b.config]". With no '[' two spaces are appended first,
                // matching the constructor's format.
                var start = currentTitle.IndexOf('[');

                if (start == -1)
                    currentTitle = AppTitle + "  ";
                else if (start > -1 && start < currentTitle.Length)
                    currentTitle = AppTitle.Substring(0, start);

                AppTitle = currentTitle + string.Format("[{0}]", CfgSettings.Default.ConfigFile);
            }
        }

        /// <summary>
        /// Opens the configured forum address if there is one; errors are logged only.
        /// </summary>
        private void VisitForum()
        {
            Logger.Default.WriteLine("Launching Visit Forum website");

            try
            {
                if (CustomAppMsg.ViewForumURL.IsNotNullOrEmpty()) { Process.Start(CustomAppMsg.ViewForumURL); }
            }
            catch (Exception ex) { Logger.Default.HandledException(ex); }
        }

        /// <summary>
        /// Window behaviour
        /// </summary>
        /// <param name="e"></param>
        public void OnContentRendered(EventArgs e)
        {
            //tell app to send message indicating all viewModels are initialized & setup for binding
            ViewModelLocator.Locator.MainViewModel.InitializationFromMainWindowCodeBehind();

            // Runs after initialization so that the language menu check uses the culture in effect
            // once start-up has finished.
            CheckCurrentLanguageMenu();

            //Load Help window data contexts
            if (MainWindow.IsNotNull())
            {
                // PopupMsg and TRServiceEx get the main window here, before any view model
                // initialization can raise a popup.
                PopupMsg.Set(MainWindow);
                TRServiceEx.Set(MainWindow);
            }
            // The analyze workflow controller was created by
            // InitializationFromMainWindowCodeBehind above, so it exists at this point.
            ViewModelLocator.Locator.MainViewModel.WrkFlowAnalyzeImage.ContentRendered();

            //Register for view Models
            Messenger.Register<object, ViewModelInitCompleteMessage>(this, (_, m) => ViewModelLocator.Locator.MainViewModel.OnViewModelInitComplete(_, m));
            // The handler for ViewModelInitCompleteMessage is registered just above this call
            // because InitializeViewModels sends that message; registered later, it would be
            // missed.
            InitializeViewModels(this);
            // With the version check off there is no update-check completion to start silent work,
            // so it starts here; in every other case NotifyUserOfAppUpdate calls
            // HandleSilentOperations.
            if (Settings.Default.NoVersionCheck && Settings.Default.Silent)
            {
                HandleSilentOperations(null);
            }
        }

        public void OnLoaded(EventArgs e)
        {
        }

        /// <summary>
        /// The main window closed: the check for updates stops.
        /// </summary>
        public void OnClosed(EventArgs e)
        {
            // Stopping the timer ends the one-second calls to NotifyUserOfAppUpdate; the update
            // check is disposed and both references cleared.
            CheckForUpdatesTimer?.Stop();
            CheckForUpdatesTimer = null;
            AppUpdatesInfo?.Dispose();
            AppUpdatesInfo = null;
            Logger.Default.WriteLine("Main window closed");
        }

        #region Analyze Logic

        /// <summary>
        /// Passes wf on as the sender with no message; the two-argument method below reads neither
        /// argument.
        /// </summary>
        protected virtual void Analyze(WfBaseViewModel wf)
        {
            Analyze(wf, null);
        }

        /// <summary>
        /// Handles AnalyzeTriggeredMessage and silent analysis. After the connection checks it
        /// hides the tabs of both previous and current workflows, clears their displayed data and
        /// runs the current workflow's analysis under a wait cursor.
        /// </summary>
        protected virtual void Analyze(object sender, AnalyzeTriggeredMessage message)
        {
            // CSV export is turned off before every analysis, including one that then stops for
            // lack of a connection.
            IsExportToCsvEnabled = false;

            // A run with no connection returns before any analysis: an interactive one after a
            // message, a silent one after shutting the application down with a distinct exit code.
            if (!CurrentWorkFlow.WorkflowViewModel.SkipInternetCheck())
            {
                // With a connection, or when the workflow skips the check, analysis goes ahead;
                // the platform list and knowledge base are fetched first only if they are still
                // missing.
                if (!CheckInternetConnection(out var errorEnum) && !Settings.Default.UseRepository)
                {
                    if (!Settings.Default.Silent)
                    {
                        if (errorEnum == BackgroundJob.ErrorEnum.ERROR_SECURE_CHANNEL)
                        {
                            PopupMsg.Show(Strings.ERR_SECURE_CHANNEL_FAILURE, Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, ExitCodeType.Continue);
                        }
                        else
                        {
                            PopupMsg.Show(string.Format(Strings.ERR_NEED_INTERNET_CONNECTION, Strings.ANALYZE), Strings.APP_TITLE, MessageBoxButton.OK, MessageBoxImage.Error, ExitCodeType.Continue);
                        }
                        return;
                    }
                    else
                    {
                        if (errorEnum == BackgroundJob.ErrorEnum.ERROR_SECURE_CHANNEL)
                        {
                            Logger.Default.WriteLine("Exiting with exit code: {0}", ExitCodeType.SecureChannelError);
                            PopupMsg.TheApp.Shutdown((int)ExitCodeType.SecureChannelError);
                        }
                        else
                        {
                            Logger.Default.WriteLine("Exiting with exit code: {0}", ExitCodeType.NoInternetConnection);
                            PopupMsg.TheApp.Shutdown((int)ExitCodeType.NoInternetConnection);
                        }
                        return;
                    }
                }
                else
                {
                    // Downloads here cover a start-up whose earlier download failed or never ran;
                    // they block this thread until they return.
                    if (SupportedPlatforms.Items.IsNullOrEmpty())
                    {
                        SupportedPlatformDownload();
                    }

                    if (KnowledgeBase.Items.IsNull())
                    {
                        KnowledgeBaseDownload();
                    }
                }
            }

            // Analysis runs on this thread, so the interface stays busy until
            // CurrentWorkFlow.Analyze returns.
            PreviousWorkFlow?.SetTabsVisibility(Visibility.Collapsed);
            CurrentWorkFlow.SetTabsVisibility(Visibility.Collapsed);
            CurrentWorkFlow.SetDisplayData(false);

            using (new WaitCursor())
            {
                Logger.Default.WriteLine("Analysis started");
                Logger.Default.Indent();
                CurrentWorkFlow.Analyze();
                Logger.Default.Indent(false);
                Logger.Default.WriteLine("Analysis completed");
            }
        }

        /// <summary>
        ///     Checks for any available updates to the application.
        /// </summary>
        protected virtual void CheckForUpdates(string appVersion)
        {
            // With the version check off, the supported-platform list and knowledge base are
            // downloaded at once on this thread instead of after an update check.
            if (Settings.Default.NoVersionCheck)
            {
                Logger.Default.WriteLine("New version check disabled by policy or commandline");
                SupportedPlatformDownload();
                KnowledgeBaseDownload();
            }
            else
            {
                // Only a silent run without a repository shuts down on a failed connection; an
                // interactive run falls through and starts the update check anyway, and
                // NotifyUserOfAppUpdate reports the stored error later.
                if (!CheckInternetConnection(out _backgroundJobErrorEnum) && Settings.Default.Silent && !Settings.Default.UseRepository)
                {
                    switch (_backgroundJobErrorEnum)
                    {
                        case BackgroundJob.ErrorEnum.ERROR_SECURE_CHANNEL:
                            Logger.Default.WriteLine("Exiting with exit code: {0}", ExitCodeType.SecureChannelError);
                            PopupMsg.TheApp.Shutdown((int)ExitCodeType.SecureChannelError);
                            break;
                        case BackgroundJob.ErrorEnum.ERROR_NO_INTERNET:
                            Logger.Default.WriteLine("Exiting with exit code: {0}", ExitCodeType.NoInternetConnection);
                            PopupMsg.TheApp.Shutdown((int)ExitCodeType.NoInternetConnection);
                            break;
                        case BackgroundJob.ErrorEnum.ERROR_SEND_FAILURE:
                            Logger.Default.WriteLine("Exiting with exit code: {0}", ExitCodeType.SendFailError);
                            PopupMsg.TheApp.Shutdown((int)ExitCodeType.SendFailError);
                            break;
                        // Any other error value shuts nothing down and starts no update check, so
                        // no downloads or silent operations follow from this method.
                        default:
                            break;
                    }
                }
                else
                {


                    Logger.Default.WriteLine("Checking for available application update");

                    // The check uses a request with WorkFlowType.Unknown and the connection
                    // settings from Settings.Default.
                    AppUpdatesInfo = new CheckForUpdates(appVersion, new WebRequestParam(WorkFlowType.Unknown));
                    AppUpdatesInfo.SetConnectionInfo(Settings.Default);
                    // NotifyUserOfAppUpdate is subscribed before Start, so a completion raised
                    // during Start is not missed.
                    AppUpdatesInfo.OnCompleted += NotifyUserOfAppUpdate;
                    AppUpdatesInfo.Start();


                }
            }
        }

        /// <summary>
        /// Returns true for a repository without testing the network; otherwise the web job decides
        /// and fills in the error.
        /// </summary>
        protected bool CheckInternetConnection(out BackgroundJob.ErrorEnum errorEnum)
        {
            // Set first so the out value is defined when UseRepository short-circuits the call
            // below.
            errorEnum = BackgroundJob.ErrorEnum.ERROR_NO_ERROR;
            return Settings.Default.UseRepository || WebDownloadJob.HasInternetConnection(out errorEnum);
        }

        /// <summary>
        ///     Perform automated operations in silent mode
        ///     -targetTemplate (xml file name or IXVEVO URL only)
        ///     -referenceTemplate (xml file name or IXVEVO URL only)
        ///     -reportFolder
        ///     -reportFormats
        /// </summary>
        protected virtual void DoSilentAnalyzeImage(object sender, string reportFolder)
        {
            Logger.Default.WriteLine("DoSilentAnalyzeImage start");

            // Reports "initializing" to the noninteractive progress window before analysis starts.
            Utilities.SendNoninteractiveProgressMessage(Strings.INITIALIZING, NONINTERACTIVE_STEP, Strings.PLEASE_WAIT_WHILE_WORKING);

            // Silent analysis uses the same path as the interactive one, including its connection
            // checks, which in silent mode can shut the application down.
            Analyze(sender, null);

            if (CurrentWorkFlow.AnalysisCompleted)
            {
                if (CurrentWorkFlow.RecommendationsViewModel is RecommendationsAnalyzeImageViewModel recommendationsVM)
                {
                    // A false result from the recommendations view model's silent handling means
                    // the recommendations are turned into an exit code here; a true result leads
                    // to saving the report files.
                    if (!recommendationsVM.HandleSilentOperations(sender))
                    {
                        // A BIOS password error already set as exit code ends the run at once,
                        // before the recommendation-based exit code could overwrite it.
                        if (Environment.ExitCode == (int)ExitCodeType.BiosPasswordCannotBeRemoved)
                        {
                            Logger.Default.WriteLine("DoSilentAnalyzeImage: exiting immediately with exit code: {0}", Environment.ExitCode);
                            Application.Current.Shutdown(Environment.ExitCode);
                            return;
                        }

                        Logger.Default.Verbose($"Num recommendation {recommendationsVM.Recommendations.Items?.Count}");
                        Logger.Default.Verbose($"Num selected recommendations {recommendationsVM.Recommendations.Items?.Count(i => i.IsSelected)}");

                        // Only Add or Update recommendations of Critical or Recommended type
                        // count. For example three recommendations with one UpdateCritical give
                        // true here, numActionable 1 and exit code WithSelectedRecommendations;
                        // none of those types gives WithRecommendations.
                        var isActionableToOutput = recommendationsVM?.Recommendations?.Items?.Any(i =>
                                                                                                       i.RecommendationType is RecommendationType.AddCritical
                                                                                                           or RecommendationType.AddRecommended
                                                                                                           or RecommendationType.UpdateCritical
                                                                                                           or RecommendationType.UpdateRecommended) ?? false;

                        var numActionable = isActionableToOutput ? recommendationsVM.Recommendations.Items.Count(i =>
                            i.RecommendationType is RecommendationType.AddCritical
                            or RecommendationType.AddRecommended
                            or RecommendationType.UpdateCritical
                            or RecommendationType.UpdateRecommended) : 0;

                        Logger.Default.Verbose($"Num actionable recommendations {numActionable}");

                        Environment.ExitCode = isActionableToOutput ? (int)ExitCodeType.WithSelectedRecommendations : (int)ExitCodeType.WithRecommendations;
                    }
                    else if (AppParam.Action != Solutions.JobOperation.None || Settings.Default.Action != AppParam.STR_ACTION_AUTOREPORT)
                    {
                        // Reports are written under the configured report name as both HTML and
                        // XML; JSON is not written on this path.
                        var rptFileName = CfgSettings.Default.ReportFilename(CurrentWorkFlow);
                        // Save the files for recommendation
                        SaveRecommendationsHtml(reportFolder, rptFileName);
                        SaveRecommendationsXML(reportFolder, rptFileName);
                    }
                    // Applied last, so a generic OS result replaces any exit code set above unless
                    // the setting to ignore it is on.
                    if (!Settings.Default.IgnoreGenericOsError && CurrentWorkFlow.UsingGenericOs) Environment.ExitCode = (int)ExitCodeType.GenericOs;
                }
            }
        }

        /// <summary>
        /// Hides the workflow tabs and data like an interactive analysis, then chooses the job: a
        /// softpaq list file given on the command line takes precedence over the saved product
        /// configuration.
        /// </summary>
        protected virtual void DoSilentDownloadSoftpaqs(object sender, string reportFolder)
        {
            Logger.Default.WriteLine("DoSilentDownloadSoftPaqs start");

            PreviousWorkFlow?.SetTabsVisibility(Visibility.Collapsed);
            CurrentWorkFlow.SetTabsVisibility(Visibility.Collapsed);
            CurrentWorkFlow.SetDisplayData(false);

            // The SP list path needs no analysis and no product selection; it downloads exactly
            // the listed entries.
            if (AppParam.SPListFile.IsNotNullOrEmpty())
            {
                DoSilentDownloadSoftpaqsBasedOnSPList();
            }
            else
            {
                DoSilentDownloadSoftpaqsBasedOnConfig(reportFolder);
            }

            Logger.Default.WriteLine("DoSilentDownloadSoftPaqs end");
        }

        /// <summary>
        ///     Handle Silent Download SoftPaqs operation based on command line
        /// </summary>
        protected virtual void DoSilentDownloadSoftpaqsBasedOnConfig(string reportFolder)
        {
            using (new WaitCursor())
            {
                Logger.Default.WriteLine("DownloadSoftpaqs analysis started");
                Logger.Default.Indent();

                // At least one saved product must be selected; otherwise the run ends with
                // NotValidParam and, in noninteractive mode, an error shown for
                // SHOW_MESSAGE_TIMEOUT milliseconds.
                if (Locator.WfDownloadSoftpaqsViewModel.SelectedOnlyUserSavedProductList.Count > 0)
                {
                    //download SoftPaqs to local cache
                    Utilities.SendNoninteractiveProgressMessage(Strings.INITIALIZING, NONINTERACTIVE_STEP, Strings.PLEASE_WAIT_WHILE_DOWNLOADING);
                }
                else
                {
                    if (Settings.Default.Noninteractive)
                    {
                        Utilities.SendNoninteractiveProgressMessage(Strings.NONINTERACTIVE_DOWNLOAD_SOFTPAQ_ERROR, NONINTERACTIVE_STEP, Strings.ERROR);
                        // Blocks this thread for five seconds so the error stays readable in the
                        // progress window before the application shuts down.
                        Thread.Sleep(SHOW_MESSAGE_TIMEOUT);
                    }
                    Environment.ExitCode = (int)ExitCodeType.NotValidParam;

                    return;
                }

                // The analysis fills the updates list that the selection and download steps below
                // work on.
                Locator.WfDownloadSoftpaqsViewModel.ExecuteOnAnalyzeCommand();

                // A CVA update shows all updates and fetches their CVA files instead of selecting
                // and downloading softpaqs.
                if (AppParam.Action == Solutions.JobOperation.UpdateCVA)
                {
                    Locator.WfDownloadSoftpaqsViewModel.RadioButtonUpdateFilterCommand.Execute("All");
                    Locator.RecommendationsDownloadSoftpaqs.OnGetCVAs();
                }
                else
                {
                    Locator.WfDownloadSoftpaqsViewModel.SelectRecommendationsBasedOnCommandLine();
                    if (CfgSettings.Default.IsCategoryFromCmdLine)
                    {
                        foreach (var update in Locator.WfDownloadSoftpaqsViewModel.UpdatesList)
                        {
                            // An update is deselected when its category matches none of the
                            // command-line categories. For categories {Driver, BIOS} and an update
                            // mapping to Firmware, both comparisons report "other", All returns
                            // true and the update is cleared; with an empty category list All
                            // returns true for every update.
                            if (AppParam.Categories.All(c =>
                            {

                                var isOtherCategory = !(c == update.Category.CvaCategoryToRecommendationCategory());
                                return isOtherCategory;
                            }))
                            {
                                update.IsSelected = false;
                            }
                        }
                    }

                    // The UWP choice is applied only when the command line gave one.
                    if (AppParam.Uwp.HasValue)
                        Locator.WfDownloadSoftpaqsViewModel.CheckUwp(AppParam.Uwp.Value);

                    // With no action only the HTML report is written, under the workflow's default
                    // report name; any action downloads the selected softpaqs instead.
                    if (AppParam.Action == Solutions.JobOperation.None)
                        SaveRecommendationsHtml(reportFolder, CurrentWorkFlow.DefaultReportName());
                    else
                    {
                        //Download and/or Download extract the SoftPaqs.
                        if (AppParam.Action == Solutions.JobOperation.DownloadAndExtract)
                        {
                            // The install-all script flag must be set before OnGetSolutions starts
                            // the downloads.
                            Locator.RecommendationsDownloadSoftpaqs.DownloadSolutionSrv.CreateInstallAllScript = true;
                        }
                        Locator.RecommendationsDownloadSoftpaqs.OnGetSolutions();
                    }
                }

                Logger.Default.Indent(false);
                Logger.Default.WriteLine("DownloadSoftpaqs analysis completed");


            }
        }

        /// <summary>
        /// Downloads the softpaqs named in the list file into the configured folders, setting the
        /// install-all script flag first for download-and-extract.
        /// </summary>
        protected virtual void DoSilentDownloadSoftpaqsBasedOnSPList()
        {
            //download SoftPaqs to local cache
            using (new WaitCursor())
            {
                if (AppParam.Action == Solutions.JobOperation.DownloadAndExtract)
                {
                    Locator.RecommendationsDownloadSoftpaqs.DownloadSolutionSrv.CreateInstallAllScript = true;
                }
                Logger.Default.WriteLine("DownloadSoftpaqs SPList started");
                Logger.Default.Indent();

                CfgSettings.Default.SPListFolders(out var downloadFolder, out var unpackFolder);
                // The last argument asks for CVA files only when the action is DownloadCVA.
                Locator.RecommendationsDownloadSoftpaqs.DownloadSPList(downloadFolder, unpackFolder, AppParam.Action == Solutions.JobOperation.DownloadCVA);

                Logger.Default.Indent(false);
                Logger.Default.WriteLine("DownloadSoftpaqs SPList completed");
            }
        }

        protected virtual void DoSilentForceInstall(object sender, string reportFolder)
        {
            Logger.Default.WriteLine("DoSilentForceInstall start");
            Utilities.SendNoninteractiveProgressMessage(Strings.INITIALIZING, NONINTERACTIVE_STEP, Strings.PLEASE_WAIT_WHILE_WORKING);

            // Each forced install gets a new view model, which does the work for the given report
            // folder.
            var forceInstallViewModel = new ForceInstallViewModel();
            forceInstallViewModel.ForceInstall(sender, reportFolder);

            Logger.Default.WriteLine("DoSilentForceInstall end");
        }

        /// <summary>
        ///     This automates to the point of saving results - driverpack node is a bit different in that the configuration
        ///     file update occurs at this point - just you call getsoftpaqlist
        /// </summary>
        protected virtual void HandleSilentOperations(object sender)
        {
            Logger.Default.WriteLine("HandleSilentOperations start");
            // Outside silent mode nothing happens; in silent mode the application always shuts
            // down at the end, even when no report folder could be set up.
            if (Settings.Default.Silent)
            {

                // With no usable report folder no job runs, and the run goes straight to the
                // completion message and shutdown.
                if (CfgSettings.Default.GetReportFolder(out var reportFolder, true, true))
                {
                    // Forced install takes precedence over the operation named on the command
                    // line.
                    if (Settings.Default.ForceInstall)
                    {
                        DoSilentForceInstall(sender, reportFolder);
                    }
                    else
                    {
                        if (AppParam.Operation == WorkFlowType.AnalyzeImage)
                        {
                            // CurrentWorkFlow is assigned directly rather than through
                            // WorkflowSelectionChanged, so PreviousWorkFlow and the OnSelected
                            // notifications are not updated.
                            CurrentWorkFlow = WrkFlowAnalyzeImage;
                            DoSilentAnalyzeImage(sender, reportFolder);
                        }

                        if (AppParam.Operation == WorkFlowType.DownloadSoftpaqs)
                        {
                            CurrentWorkFlow = WrkFlowDownloadSoftpaqs;
                            DoSilentDownloadSoftpaqs(sender, reportFolder);
                        }
                    }
                }
                // The progress window is told the run completed before the application shuts down
                // with the exit code already set.
                Utilities.SendNoninteractiveProgressMessage(Strings.COMPLETED, 0, null);
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Unless the local knowledge base is used, starts a download job and waits for its stream;
        /// KnowledgeBase.Init then receives the downloaded stream, or null when the local one is
        /// used or the download failed.
        /// </summary>
        protected virtual void KnowledgeBaseDownload()
        {
            MemoryStream kbStream = null;
            Logger.Default.Verbose($"KnowledgeBaseDownload Start Thread={Thread.CurrentThread.ManagedThreadId}");
            // With UseLocalKB no download is attempted and Init gets a null stream.
            if (Settings.Default.UseLocalKB == false)
            {
                try
                {
                    using (var downloadKB = new HPKBDownloadJob(null, null))
                    {
                        downloadKB.SetConnectionInfo(Settings.Default);
                        downloadKB.Start();

                        // retry checking 3 seconds
                        int retryCount = 0;

                        // Polls at most twelve times, 250 ms apart, about three seconds. The
                        // postfix counter runs only while the stream is missing, so a stream ready
                        // at once skips the sleep, and a full timeout logs retryCount 13.
                        while (downloadKB.CommonKB.IsNull() && retryCount++ < 12) { Thread.Sleep(250); }

                        kbStream = downloadKB.CommonKB;
                        // A missing stream after the wait is turned into an exception so it is
                        // logged like any other download failure; the run continues with a null
                        // stream.
                        if (kbStream.IsNull())
                        {
                            Logger.Default.WriteLine($"KnowledgeBaseDownload kbStream is null - retryCount {retryCount} ");
                            throw new Exception("Cannot download the Knowledge base.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Default.Error("Knowledge base cannot be downloaded.");
                    Logger.Default.HandledException(ex, false);
                }
            }
            KnowledgeBase.Init(Settings.Default.UseLocalKB, kbStream);
            Logger.Default.Verbose($"KnowledgeBaseDownload End Thread={Thread.CurrentThread.ManagedThreadId}");
        }

        /// <summary>
        /// Runs on the thread started by StartNonInteractionProgressWindow: the window is created
        /// on this thread and Dispatcher.Run keeps the thread processing its messages until that
        /// dispatcher shuts down.
        /// </summary>
        protected virtual void NonInteractiveThreadStartingPoint()
        {
            noninteractiveProgressWindow = new NoninteractiveProgressWindow();
            noninteractiveProgressWindow.Show();
            Dispatcher.Run();
        }

        /// <summary>
        ///     Notifies the user of an application update if one.  NOTE: Notification only - app does not auto-update.
        /// </summary>
        protected virtual void NotifyUserOfAppUpdate(object sender, EventArgs e)
        {
            Logger.Default.Verbose($"NotifyUserOfAppUpdate Start Thread={Thread.CurrentThread.ManagedThreadId}");

            // Without an update check in progress, or with a repository, there is nothing to
            // report: the reference data is downloaded and silent work starts straight away.
            if (AppUpdatesInfo.IsNull() || Settings.Default.UseRepository)
            {
                SupportedPlatformDownload();
                KnowledgeBaseDownload();
                HandleSilentOperations(null);
                Logger.Default.Verbose($"NotifyUserOfAppUpdate End AppUpdatesInfo.IsNull Thread={Thread.CurrentThread.ManagedThreadId}");
                return;
            }
            // Called both by the update check's completion and by the timer's Tick. While the
            // check is busy, bSetTimer stays true so a one-second timer is started to call back
            // later.
            var bSetTimer = true;

            // Once the check has finished, the timer is stopped and the notification is shown only
            // in this pass; the check is then disposed, so later calls take the early return
            // above.
            if (!AppUpdatesInfo.IsBusy)
            {
                {
                    bSetTimer = false;

                    if (CheckForUpdatesTimer.IsNotNull())
                    {
                        CheckForUpdatesTimer.Stop();
                        CheckForUpdatesTimer = null;
                    }

                    var bAppLatestVersion = false;
                    var bLaunchDownloadPage = CustomAppMsg.LaunchDownloadPageOnOK;
                    var appVersion = AppVersion.Major + "." + AppVersion.Minor + "." + AppVersion.Build;

                    // An empty latest-version value is turned into null, which skips both
                    // notification branches below.
                    var checkAppLatestVersion = CustomAppMsg.HPIALastestVersion.IsNullOrEmpty() ? null : CustomAppMsg.HPIALastestVersion;

                    // Without a download page, accepting a message cannot open one.
                    if (CustomAppMsg.HPIADownloadPage.IsNullOrEmpty()) { bLaunchDownloadPage = false; }

                    try
                    {
                        // A custom localized message is shown whenever one and a latest version
                        // both exist, without comparing versions; its placeholders receive the
                        // title, the running version and the latest version in that order.
                        if (CustomAppMsg.LocalizedMessage.IsNotNull() && checkAppLatestVersion.IsNotNull())
                        {

                            // Only in this branch can OK set bAppLatestVersion and so open the
                            // download page.
                            if (bLaunchDownloadPage)
                            {
                                bAppLatestVersion = PopupMsg.ShowAlwaysOnTop(string.Format(CustomAppMsg.LocalizedMessage, Strings.APP_TITLE, appVersion, checkAppLatestVersion),
                                                                            Strings.APP_TITLE,
                                                                            System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                                            System.Windows.Forms.MessageBoxIcon.Information,
                                                                            ExitCodeType.Continue) == System.Windows.Forms.DialogResult.OK;
                            }
                            // else if no download page specified, just show the message
                            else
                            {
                                PopupMsg.ShowAlwaysOnTop(string.Format(CustomAppMsg.LocalizedMessage, Strings.APP_TITLE, appVersion, checkAppLatestVersion),
                                                         Strings.APP_TITLE,
                                                         System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                         System.Windows.Forms.MessageBoxIcon.Information,
                                                         ExitCodeType.Continue);
                            }
                        }// if value found for remote version is greater than current exe version
                        else if (checkAppLatestVersion is not null &&
                                    TRService.Default.CompareVersion(checkAppLatestVersion, appVersion, false) > 0 &&
                                    PopupMsg.ShowAlwaysOnTop(string.Format(Strings.APP_MSG_UPDATEAVAILABLE_FMT, Strings.APP_TITLE, checkAppLatestVersion),
                                                        Strings.APP_TITLE,
                                                        System.Windows.Forms.MessageBoxButtons.OKCancel,
                                                        System.Windows.Forms.MessageBoxIcon.Information, ExitCodeType.Continue) ==
                                    System.Windows.Forms.DialogResult.OK) { bAppLatestVersion = true; }

                        // The download page is opened with a protocol added when its address lacks
                        // one.
                        if (bAppLatestVersion) { Process.Start(new ProcessStartInfo(Recommendations.AddProtocolToURI(CustomAppMsg.HPIADownloadPage))); }
                    }
                    catch (Exception ex) { Logger.Default.HandledException(ex, false); }


                    // Disposed and cleared here, so later timer ticks or completion calls take the
                    // early return at the top.
                    AppUpdatesInfo.Dispose();
                    AppUpdatesInfo = null;
                }

            }

            /* print out errors */
            switch (_backgroundJobErrorEnum)
            {
                // In interactive runs a connection error stored by CheckForUpdates is shown and
                // the method returns before the timer, the reference downloads and the silent
                // operations; silent runs fall through.
                case BackgroundJob.ErrorEnum.ERROR_SECURE_CHANNEL:
                    if (!Settings.Default.Silent)
                    {
                        PopupMsg.ShowAlwaysOnTop(Strings.ERR_SECURE_CHANNEL_FAILURE, Strings.APP_TITLE, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, ExitCodeType.Continue);
                        Logger.Default.Error("There is an error using the secure channel protocol.  The application only works with TLS 1.2 and higher.");
                        return;
                    }
                    break;
                case BackgroundJob.ErrorEnum.ERROR_NO_INTERNET:
                case BackgroundJob.ErrorEnum.ERROR_SEND_FAILURE:
                    if (!Settings.Default.Silent)
                    {
                        PopupMsg.ShowAlwaysOnTop(Strings.ERR_INTERNET_CONNECTION_REQUIRED, Strings.APP_TITLE, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error, ExitCodeType.Continue);
                        Logger.Default.Error(string.Format("There is an error trying to connect to the internet: {0}.", _backgroundJobErrorEnum));
                        return;
                    }
                    break;
            }

            // Started only while the check is busy and no timer exists yet, so repeated busy
            // passes do not create a second timer.
            if (bSetTimer && CheckForUpdatesTimer.IsNull())
            {
                CheckForUpdatesTimer = new DispatcherTimer();
                CheckForUpdatesTimer.Tick += NotifyUserOfAppUpdate;

                CheckForUpdatesTimer.Interval = new TimeSpan(0, 0, 1);
                CheckForUpdatesTimer.Start();
            }

            // Every pass that reaches this point, busy or not, runs the reference downloads and
            // then HandleSilentOperations, which does nothing outside silent mode.
            SupportedPlatformDownload();
            KnowledgeBaseDownload();
            HandleSilentOperations(null);
            Logger.Default.Verbose($"NotifyUserOfAppUpdate End Thread={Thread.CurrentThread.ManagedThreadId}");
        }

        /// <summary>
        /// Starts the progress window thread only when both Noninteractive and Silent are set.
        /// </summary>
        protected virtual void StartNonInteractionProgressWindow()
        {
            if (Settings.Default.Noninteractive && Settings.Default.Silent)
            {
                {
                    var noninteractiveThread = new Thread(NonInteractiveThreadStartingPoint);
                    // WPF windows need a single-threaded apartment thread; as a background thread
                    // it does not keep the process alive after the application shuts down.
                    noninteractiveThread.SetApartmentState(ApartmentState.STA);
                    noninteractiveThread.IsBackground = true;
                    noninteractiveThread.Start();
                }
            }
        }
       
        /// <summary>
        /// Downloads the supported-platform list and publishes it; failures are logged and leave
        /// SupportedPlatforms.Items as it was.
        /// </summary>
        protected virtual void SupportedPlatformDownload()
        {
            Logger.Default.Verbose($"Application supported platform download Thread={Thread.CurrentThread.ManagedThreadId}");

            try
            {
                using (var supportedPlatformsJob = new GetSupportedPlatformsJob(null))
                {
                    supportedPlatformsJob.SetConnectionInfo(Settings.Default);
                    supportedPlatformsJob.Start();
                    // The list is read right after Start and sent to registered recipients;
                    // EditMyProductsViewModel registers for it during initialization, before this
                    // can run at start-up.
                    SupportedPlatforms.Items = supportedPlatformsJob.Platforms;
                    Messenger.Send(new SupportedPlatformListReadyMessage(SupportedPlatforms.Items));
                   
                }
            }
            catch (Exception ex)
            {
                Logger.Default.Error("Supported platforms cannot be downloaded.");
                Logger.Default.HandledException(ex, false);
            }
        }

        #endregion

        /// <summary>
        /// Holds a softpaq's short name, address and download path as three public fields, filled
        /// by its constructor.
        /// </summary>
        protected struct SPDownloadInfo
        {
            public string sDownloadPath;
            public string sShortName;
            public string sURL;

            public SPDownloadInfo(string shortName, string url, string downloadPath)
            {
                sShortName = shortName;
                sURL = url;
                sDownloadPath = downloadPath;
            }
        }
    }
}
