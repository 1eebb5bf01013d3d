/*
 * Downloads the SoftPaq packages behind a set of selected recommendations, or behind a given list
 * of SoftPaqs to reinstall, then extracts and optionally installs them. DoWork picks one of two
 * parallel paths by which constructor was used. Each path makes up to three passes, starting one
 * background thread per item that is neither downloaded nor pending; MaxDownloadNum throttles the
 * threads and a shared AutoResetEvent wakes the producer. Each thread calls GetSolution, which
 * fetches the package, CVA and release notes through GetSolutionSoftpaq, checks signature and
 * SHA-256, and records the item in SuccessfullyDownloaded or FailedToDownload under _downloadSync;
 * on success SolutionDownloadCompleted extracts it and writes install.cmd. Once all threads are
 * joined, DoInstall runs install.cmd for each item when the job operation is DownloadAndInstall,
 * and analytics and folder ACL resets follow along the way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;
using IXVEVO.ImageAssistant.ImagePal.Views;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.ViewModelLocator;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Class to download selected recommendations
    /// </summary>
    ///
    internal class GetSolutionJob : WebDownloadJob
    {
        #region Private Fields

        /// <summary>
        /// Extension given to a downloaded SoftPaq executable; GetSolutionSoftpaq uses it unless
        /// the package URL ends in .iso.
        /// </summary>
        private const string SOFTPAQ_BIN_FILEEXT = ".exe";
        /// <summary>
        /// CVA files are stored as Id plus this extension in the download root, and for extract
        /// jobs they are also looked for in the unpack folder.
        /// </summary>
        private const string SOFTPAQ_CVA_FILEEXT = ".cva";
        /// <summary>
        /// An .iso URL changes the stored file name, skips the signature and hash check, and skips
        /// extraction and install-script creation in the completion handlers.
        /// </summary>
        private const string SOFTPAQ_ISO_FILEEXT = ".iso";
        /// <summary>
        /// Hash names written into the mismatch log line: SHA256 when a SHA-256 value was compared,
        /// the MD5 text otherwise.
        /// </summary>
        private const string SHA256_TEXT = "SHA256";
        private const string MD5_TEXT = "MD5";
        /// <summary>
        /// A pass counts as the last retry when currentRetry + 1 &gt;= 3; only then does a failed
        /// CVA or release-notes download stop failing the item.
        /// </summary>
        private const int NUM_RETRIES = 3;
        /// <summary>
        /// Progress units added per selected recommendation for installation, on top of the 100
        /// units each one gets for downloading.
        /// </summary>
        private const int INSTALL_PROGRESS_COUNT = 5;
        /// <summary>
        /// Share of noninteractive progress spread over the download items; with 4 items the step
        /// size becomes 40 / 4 = 10.
        /// </summary>
        private const double ESTIMATED_PROGRESS_PERCENTAGE = 40;
        /// <summary>
        /// Pause of 30 seconds before analytics are sent for a network driver.
        /// </summary>
        private const int NETWORK_RESTART_WAIT_MS = 30000;

        /// <summary>
        /// Set only by the GUI constructor; when non-null, DoWork and DoInstall take the
        /// recommendation path.
        /// </summary>
        private readonly Recommendations _recommendations;
        /// <summary>
        /// Set only by the force-reinstall constructor, already sorted into KB install sequence.
        /// </summary>
        private readonly List<SolutionSoftpaq> _solutionSoftpaqs;
        /// <summary>
        /// Guards the pending and downloaded sets and the SuccessfullyDownloaded and
        /// FailedToDownload lists. It is created at the start of each DoWork path, so the helpers
        /// that lock it need DoWork to have started.
        /// </summary>
        private object _downloadSync;
        private readonly JobOperation _jobOperation;
        private DownloadJob _awsDownloadJob;

        /// <summary>
        /// Result codes sent as the first half of the spresult analytics value "result:error": 0
        /// when no install is part of the job, 1 or 2 for install success or failure, 3 when the
        /// package was not extracted, 4 when the download failed.
        /// </summary>
        private const int NOT_INSTALLATION_CODE = 0x00;
        private const int INSTALLATION_SUCCESS_CODE = 0x01;
        private const int INSTALLATION_FAILURE_CODE = 0x02;
        private const int EXTRACTION_FAILURE_CODE = 0x03;
        private const int DOWNLOAD_FAILURE_CODE = 0x04;

        #endregion Private Fields

        #region C-Tor / D-Tor

        /// <summary>
        /// Builds a GUI-bound job for the selected recommendations. The progress window must be a
        /// GetSolutionProgressWnd, since its progress bar and description are read from it, and
        /// requestParam must be non-null because its DownloadOperation is set to jobOperation here.
        /// </summary>
        public GetSolutionJob(ProgressWindow progWnd, Recommendations recommendations, string downloadFolder, PasswordBIOSAdmin biosAdminPassword, JobOperation jobOperation,
                                WebRequestParam requestParam, bool cvaHtmlOnly = false, bool moveFiles = true, bool forceCva = false)
                                : base(progWnd)
        {
            _recommendations = recommendations;
            _solutionSoftpaqs = null;
            DownloadFolder = downloadFolder;
            BiosAdminPassword = biosAdminPassword;
            CvaHtmlOnly = cvaHtmlOnly;
            MoveFiles = moveFiles;
            ForceCva = forceCva;
            RequestParam = requestParam;
            // The same request object is switched to UpdateCVA later by download threads when
            // CvaHtmlOnly is set.
            requestParam.DownloadOperation = jobOperation;
            _jobOperation = jobOperation;

            // The cast means any other window type throws here.
            _ProgressBar = ((GetSolutionProgressWnd)_ProgressWindow).progressBar;
            _TextBlockDescription = ((GetSolutionProgressWnd)_ProgressWindow).Description;
        }

        /// <summary>
        /// Constructor used only when force reinstalling softpaqs.
        /// Items to install are not linked to Recommendations nor GUI.
        /// </summary>
        ///
        public GetSolutionJob(List<SolutionSoftpaq> solutions, string downloadFolder, PasswordBIOSAdmin biosAdminPassword) : base(null)
        {
            // With no recommendations, DoWork takes the ForceInstallDoWork path and DoInstall
            // installs the items in the list order produced below.
            _recommendations = null;
            DownloadFolder = downloadFolder;
            BiosAdminPassword = biosAdminPassword;
            CvaHtmlOnly = false;
            MoveFiles = true;
            ForceCva = false;
            RequestParam = null;
            // Fixed to DownloadAndInstall, so ForceInstallDoWork always ends in DoForceInstall and
            // each item's analytics are sent after installation rather than after download.
            _jobOperation = JobOperation.DownloadAndInstall;

            // No GUI: progress goes only through noninteractive messages, which keep the default
            // step size of 2.0 on this path.
            _ProgressBar = null;
            _TextBlockDescription = null;

            // This sort sets the order DoForceInstall installs in; the downloads themselves start
            // in Category order.
            _solutionSoftpaqs = Common.KnowledgeBase.SortByKbInstallSequence(solutions);
        }

        #endregion C-Tor / D-Tor

        #region Properties

        public string DownloadFolder { get; }

        public PasswordBIOSAdmin BiosAdminPassword { get; private set; }

        /// <summary>
        /// Both lists are created at the start of DoWork and stay null before that. An item counts
        /// as already downloaded when an entry with the same Info.Id is in SuccessfullyDownloaded.
        /// </summary>
        public List<SolutionSoftpaq> SuccessfullyDownloaded { get; private set; }

        public List<SolutionSoftpaq> FailedToDownload { get; private set; }

        /// <summary>
        /// When true, only CVA and HTML files are refreshed: downloads run as UpdateCVA, extraction
        /// runs in CVA/HTML mode, and no installation takes place.
        /// </summary>
        public bool CvaHtmlOnly { get; }

        public bool MoveFiles { get; }

        /// <summary>
        /// Forces the CVA to be fetched again even when a local copy exists, unless the download
        /// root is the local repository.
        /// </summary>
        public bool ForceCva { get; }
        #endregion Properties

        /// <summary>
        /// Step for each noninteractive progress message; DefaultDoWork recomputes it from the item
        /// count, while the force-install path keeps 2.0.
        /// </summary>
        private double _noninteractiveProgressStepSize = 2.0;

        #region Methods

        /// <summary>
        /// Releases the download job and the BIOS admin password only once, because the _Disposed
        /// check guards them; base cleanup runs on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_Disposed)
            {
                if (disposing)
                {
                    _awsDownloadJob?.Dispose();
                    _awsDownloadJob = null;

                    // The password object passed to a constructor is disposed together with the
                    // job, so the caller must not use it afterwards.
                    BiosAdminPassword?.Dispose();
                    BiosAdminPassword = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Set up connection info
        /// </summary>
        ///
        public void SetConnectionInfo(IXVEVO.ImageAssistant.ImagePal.Properties.Settings settings)
        {
            // Copies the offline repository paths. GetSolutionSoftpaq itself reads UseRepository
            // and OfflineRepositoryPath from the application settings to decide whether to skip
            // downloads.
            _useRepository = settings.UseRepository;
            OfflineRepositoryPath = settings.OfflineRepositoryPath;
            OfflineCDSRelativePath = settings.OfflineCDSRelativePath;
            OfflineReferenceRelativePath = settings.OfflineReferenceRelativePath;
            OfflineKBRelativePath = settings.OfflineKBRelativePath;
            OfflineProductCatalogRelativePath = settings.OfflinePlatformListRelativePath;

            // Hands an empty first argument and the HTTPURL2 setting to the base overload.
            SetConnectionInfo(string.Empty, settings.HTTPURL2, true);
            // The stored proxy password is decrypted with ProtectedString before the base class
            // receives it.
            SetProxyInfo(settings.ProxyURL, settings.ProxyPort, settings.ProxyUser, ProtectedString.Decrypt(settings.ProxyPassword), settings.ProxyDomain);

        } // End of SetConnectionInfo function

        protected override DownloadJob GetDownloadJob(ref string uri)
        {
            // Logs each URI before the base class builds the job; uri is passed by reference, so
            // the base may change it for the caller.
            Logger.Default.Verbose("GetSolutionJob: SoftPaq to download " + uri);
            return base.GetDownloadJob(ref uri);
        }

        #endregion Methods

        #region Multi-thread Operations

        /// <summary>
        /// Runs on a download thread after GetSolution succeeded for a recommendation. It reports
        /// progress, marks the recommendation downloaded and refreshes install-script parameters.
        /// Unless this is a plain download, it also borrows files from another recommendation with
        /// the same SoftPaq, extracts the package and creates install.cmd. It then resets the
        /// download folder ACL and sends analytics when no install follows.
        /// </summary>
        private void SolutionDownloadCompleted(Recommendation recommendation, HashSet<Recommendation> downloadedRecommendation, string curMsg)
        {
            Logger.Default.Verbose(string.Format("SolutionDownloadCompleted sp{0} {1}", recommendation.SoftpaqIdAsInt, recommendation.SoftpaqName));
            // Progress is SoFar out of Total, so 250 units of 420 report about 59 percent.
            ReportProgress(OverallProgressSoFar * 100 / OverallProgressTotal, curMsg);
            Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);

            // add the cva install script params into softpaq when necessary, so that it can check if the install script is updated when downloading solution
            lock (_downloadSync)
            {
                // Adding under the lock lets the duplicate check in DefaultDoWork see this
                // recommendation as finished, so later passes skip it.
                downloadedRecommendation.Add(recommendation);
            }
            SolutionSoftpaq sol = Solutions.GetSolution(recommendation);
            if (sol != null)
            {
                string silentInstallCommand = sol.CVASilentInstall;
                // The unpack folder is passed only when the job goes beyond DownloadOnly; a plain
                // download passes null.
                sol.OnInstallScriptParams(ref silentInstallCommand, _jobOperation != JobOperation.DownloadOnly? CfgSettings.Default.UnpackFolder(sol, null, true, DownloadFolder) : null);
            }

            // Extraction and install-script work happen for any job beyond DownloadOnly, and also
            // for CVA/HTML-only refreshes.
            if (_jobOperation != JobOperation.DownloadOnly || CvaHtmlOnly)
            {
                ///in some case, the softpaq downloaded by plug-in application cannot be used for local CDS federation but for ISM/SSM operation
                ///in such case, just copy the downloaded softpaq to recommendation
                if (sol != null && string.IsNullOrEmpty(sol.DownloadedPath) && !string.IsNullOrEmpty(sol.Info.Id) && IsDownloaded(sol))
                {
                    lock (_downloadSync)
                    {
                        SolutionSoftpaq si = Solutions.GetDownloadedSolution(sol.Info.Id, downloadedRecommendation);
                        if (si != null)
                        {
                            sol.CopyDownloaded(si);
                        }
                    }
                }
                if (sol != null && !string.IsNullOrEmpty(sol.DownloadedPath))
                {
                    Softpaq softpaq = new Softpaq(sol.DownloadedPath);
                    // ISO images are neither extracted nor given an install script.
                    if (!sol.DownloadedPath.EndsWith(SOFTPAQ_ISO_FILEEXT, StringComparison.OrdinalIgnoreCase))
                    {
                        // SoftpaqExtracted is cleared for selected items at the start of
                        // DefaultDoWork, so this flag reflects extraction done during the current
                        // run.
                        if (!sol.SoftpaqExtracted)
                        {
                            curMsg = string.Format(Resources.Strings.EXTRACTING_SOFTPAQ, sol.Info.Id);
                            ReportProgress(OverallProgressSoFar * 100 / OverallProgressTotal, curMsg);
                            Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);
                            softpaq.Extract(sol, CfgSettings.Default.UnpackFolder(sol, null, !CvaHtmlOnly, DownloadFolder), true, CvaHtmlOnly, MoveFiles);
                        }
                        // install.cmd is regenerated only when the solution asks for a script and
                        // the existing one is missing or was changed.
                        if (sol.CreateInstallScript && !softpaq.InstallCmdExistsAndUnmodified(sol))
                        {
                            softpaq.CreateInstallCmd(sol);
                        }
                    }
                }
            }

            // The ACL reset runs after each completed SoftPaq that has a downloaded file; a
            // failure is only logged and does not fail the item.
            if (sol != null && !string.IsNullOrEmpty(sol.DownloadedPath) && !ApplyACLToFolder(DownloadFolder))
            {
                Logger.Default.Error("Failed to apply ACL to " + DownloadFolder);
            }

            // For DownloadAndInstall, DoDefaultInstall sends analytics after installation instead,
            // so the record can carry the install result.
            if (_jobOperation != JobOperation.DownloadAndInstall)
            {
                SendSoftPaqAnalytics(sol);
            }
        }

        /// <summary>
        /// Event handler when a SoftPaq is downloaded.
        /// This is the event handler for ISM / SSM task.
        /// </summary>
        ///
        private void SolutionDownloadCompleted(SolutionSoftpaq solution, HashSet<SolutionSoftpaq> downloadedSolution, string curMsg)
        {
            // Force-install counterpart of the recommendation handler: it reports no GUI progress,
            // copies nothing from other items, and extracts for every job operation, including
            // DownloadOnly.
            Logger.Default.Verbose("SolutionDownloadCompleted sp" + solution.Info.Id + " " + solution.Info.Name);

            Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);

            // add the cva install script params into softpaq when necessary, so that it can check if the install script is updated when downloading solution
            lock (_downloadSync)
            {
            	// Marks the item finished for the duplicate check in ForceInstallDoWork.
            	downloadedSolution.Add(solution);
            }
            string silentInstallCommand = solution.CVASilentInstall;
            solution.OnInstallScriptParams(ref silentInstallCommand, _jobOperation != JobOperation.DownloadOnly? CfgSettings.Default.UnpackFolder(solution, null, true, DownloadFolder) : null);

            // Only items with a file on disk are extracted; ISO images are left as they are.
            if (solution != null && !string.IsNullOrEmpty(solution.DownloadedPath))
            {
                Softpaq softpaq = new Softpaq(solution.DownloadedPath);
                if (!solution.DownloadedPath.EndsWith(SOFTPAQ_ISO_FILEEXT, StringComparison.OrdinalIgnoreCase))
                {
                    if (!solution.SoftpaqExtracted)
                    {
                        curMsg = string.Format(Resources.Strings.EXTRACTING_SOFTPAQ, solution.Info.Id);
                        Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);
                        softpaq.Extract(solution, CfgSettings.Default.UnpackFolder(solution, null, !CvaHtmlOnly, DownloadFolder), true, CvaHtmlOnly, MoveFiles);
                    }
                    if (solution.CreateInstallScript && !softpaq.InstallCmdExistsAndUnmodified(solution))
                    {
                        softpaq.CreateInstallCmd(solution);
                    }
                }
            }

            // This handler runs only on the force path, where the operation is DownloadAndInstall,
            // so its analytics come from DoForceInstall.
            if (_jobOperation != JobOperation.DownloadAndInstall)
            {
                SendSoftPaqAnalytics(solution);
            }
        }


        /// <summary>
        /// Sends one analytics record per SoftPaq: "sp" carries the Id and "spresult" carries
        /// "result:error". Without downloadFailed, DownloadOnly gives 0:0, DownloadAndExtract gives
        /// 0:0 or 0 with the extract error code, UpdateCVA depends on CVADownloaded, and
        /// DownloadAndInstall gives 3, 1 or 2 with the install exit code. A failed download gives 0
        /// or 4 with FailedToDownloadSoftpaq.
        /// </summary>
        private void SendSoftPaqAnalytics(SolutionSoftpaq solution, bool downloadFailed = false)
        {
            Dictionary<string, string> analyticsData = new Dictionary<string, string>();
            // SoftPaq Id
            analyticsData.Add("sp", solution.Info.Id);

            // SoftPaq result
            int spResult = _jobOperation != JobOperation.DownloadAndInstall ? NOT_INSTALLATION_CODE : DOWNLOAD_FAILURE_CODE;
            // SoftPaq error code
            int errorCode = (int)ExitCodeType.FailedToDownloadSoftpaq;
            if (!downloadFailed)
            {
                switch (_jobOperation)
                {
                    case JobOperation.UpdateCVA:
                        errorCode = solution.CVADownloaded ? 0 : (int)ExitCodeType.FailedOperation;
                        break;
                    case JobOperation.DownloadOnly:
                        errorCode = 0;
                        break;
                    case JobOperation.DownloadAndExtract:
                        errorCode = solution.SoftpaqExtracted ? 0 : (int)ExitCodeType.FailedToExtractSoftpaq;
                        break;
                    case JobOperation.DownloadAndInstall:
                        // For example, an extracted package with exit code 3010, a CVA return code
                        // entry containing "3010:SUCCESS" and status INSTALL_COMPLETED gives
                        // 1:3010; a package that was not extracted gives 3 with its exit code.
                        spResult = !solution.SoftpaqExtracted ? EXTRACTION_FAILURE_CODE : (IsInstallSuccessful(solution) ? INSTALLATION_SUCCESS_CODE : INSTALLATION_FAILURE_CODE);
                        errorCode = solution.InstallExitCode;
                        break;
                    default:
                        break;
                }
            }

            analyticsData.Add("spresult", String.Format("{0}:{1}", spResult, errorCode));

            // Network drivers get the 30-second wait before sending, and the second SendAnalytics
            // argument differs from the one used for other packages.
            if (IsNetworkDriver(solution))
            {
                // Network driver could cause the subsequent analytics failure. Delay the analytics payload for network driver until device is reconnected.
                // Wait for network adapter restart
                Thread.Sleep(NETWORK_RESTART_WAIT_MS);
                SendAnalytics(analyticsData, false);
            }
            else
            {
                SendAnalytics(analyticsData, true);
            }
        }

        /// <summary>
        /// Case-insensitive substring test on the category: "Driver - Network" passes, while
        /// "Driver - Audio" or a null Info or Category returns false.
        /// </summary>
        private bool IsNetworkDriver(SolutionSoftpaq solution)
        {
            if (solution?.Info?.Category?.Contains("driver", StringComparison.CurrentCultureIgnoreCase) == true)
            {
                return solution?.Info?.Category?.Contains("network", StringComparison.CurrentCultureIgnoreCase) == true;
            }
            return false;
        }

        /// <summary>
        /// Builds "&lt;exit code&gt;:SUCCESS" and looks for any CVA return code entry that contains
        /// it. The install counts as successful only if such an entry exists and the status is
        /// INSTALL_COMPLETED or INSTALL_UNKNOWN.
        /// </summary>
        private bool IsInstallSuccessful(SolutionSoftpaq solution)
        {
            string installExitCode = string.Format("{0}:SUCCESS", solution.InstallExitCode);
            bool installStatus = solution.CVAReturnCodes.FirstOrDefault(s => s.Contains(installExitCode)).IsNotNullOrEmpty();
            return (solution.InstallationStatus == Solution.InstallStatus.INSTALL_COMPLETED ||
                    solution.InstallationStatus == Solution.InstallStatus.INSTALL_UNKNOWN) && installStatus;
        }

        /// <summary>
        /// Returns the distinct Ids of pending SoftPaq-type items that have an Id; the producer
        /// uses the count to throttle and to wait for a pass to drain. Items of another type or
        /// without an Id are not counted, so only the final Join waits for them.
        /// </summary>
        private string[] DownloadingSoftpaqIds(HashSet<Recommendation> pendingDownloadRecommendations)
        {
            lock (_downloadSync)
            {
                var softpaqs = new HashSet<string>();
                foreach (var recommendation in pendingDownloadRecommendations)
                {
                    var sol = Solutions.GetSolution(recommendation);
                    if (sol != null && sol.Type == SolutionAvailability.SolAvailableViaSoftPaq && sol.Info != null &&
                        !string.IsNullOrEmpty(sol.Info.Id))
                    {
                        softpaqs.Add(sol.Info.Id);
                    }
                }

                return softpaqs.ToArray<string>();
            }
        }

        /// <summary>
        /// The same count for the force-install path, where the items are already SolutionSoftpaq
        /// and need no lookup.
        /// </summary>
        private string[] DownloadingSoftpaqIds(HashSet<SolutionSoftpaq> pendingDownloadSolutions)
        {
            lock (_downloadSync)
            {
                var softpaqs = new HashSet<string>();
                foreach (var sol in pendingDownloadSolutions)
                {
                    if (sol.Type == SolutionAvailability.SolAvailableViaSoftPaq && sol.Info != null &&
                        !string.IsNullOrEmpty(sol.Info.Id))
                    {
                        softpaqs.Add(sol.Info.Id);
                    }
                }

                return softpaqs.ToArray<string>();
            }
        }

        #endregion Multi-thread Operations

        #region Background Methods

        /// <summary>
        /// Entry point of the background thread
        /// </summary>
        ///
        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            // Picks the path by which constructor was used: recommendations mean the GUI path,
            // otherwise a non-empty solution list means the force path, and with neither the job
            // does nothing.
            if (_recommendations.IsNotNull())
                DefaultDoWork(e);
            else if (_solutionSoftpaqs.IsNotNullOrEmpty())
                ForceInstallDoWork(e);
        }

        /// <summary>
        /// This method is invoked only when a list of solutions is provided via constructor
        /// </summary>
        ///
        private void ForceInstallDoWork(DoWorkEventArgs doWorkEventArgs)
        {
            // Shared state is created fresh for each run, before any download thread starts.
            WorkEventArgs = doWorkEventArgs;
            _downloadSync = new object();
            SuccessfullyDownloaded = new List<SolutionSoftpaq>();
            FailedToDownload = new List<SolutionSoftpaq>();

            // Clearing the flag makes every item be extracted again in this run.
            _solutionSoftpaqs.ForEach(s => s.SoftpaqExtracted = false);

            List<Thread> threads = new List<Thread>();

            // Number of passes over the list, 1 with a local repository and 3 otherwise. Each pass
            // retries the items that are neither downloaded nor pending, with the pass index as
            // the retry number.
            var threadNum = Properties.Settings.Default.UseRepository ? 1 : 3;
            HashSet<SolutionSoftpaq> downloadedSolutions = new HashSet<SolutionSoftpaq>();
            HashSet<SolutionSoftpaq> pendingDownloadSolutions = new HashSet<SolutionSoftpaq>();

            string[] sps;
            // Each finishing thread sets this event, which wakes the producer while it waits for a
            // free slot or for the pass to drain.
            AutoResetEvent eventDownloadCompleted = new AutoResetEvent(false);
            try
            {
                for (var j = 0; j < threadNum; j++)
                {
                    // Downloads start in Category order; the install order is the KB sequence set
                    // in the constructor.
                    foreach (var sol in _solutionSoftpaqs.OrderBy(i => i.Info.Category))
                    {
                        if (CancellationPending)
                        {
                            WorkEventArgs.Cancel = true;
                            // Pushing j past every possible threadNum (at most 3) ends the outer
                            // loop as well as this pass.
                            j += 3;
                            break;
                        }
                        //Skip adding if still in the list to be downloaded or the download is pending
                        lock (_downloadSync)
                        {
                            // Matching is by Info.Id, so two items with the same Id are queued
                            // only once.
                            if (downloadedSolutions.Any(s => s.Info.Id == sol.Info.Id) ||
                                pendingDownloadSolutions.Any(s => s.Info.Id == sol.Info.Id))
                            {
                                continue;
                            }
                        }

                        // Blocks while the number of SoftPaq downloads in flight is at or above
                        // MaxDownloadNum. For example, with a limit of 4 and 4 pending Ids, the
                        // fifth item waits until a thread signals.
                        sps = DownloadingSoftpaqIds(pendingDownloadSolutions);
                        while (!CancellationPending && sps.Length >= Properties.Settings.Default.MaxDownloadNum)
                        {
                            eventDownloadCompleted.WaitOne();
                            sps = DownloadingSoftpaqIds(pendingDownloadSolutions);
                        }

                        if (!CancellationPending)
                        {
                            // j becomes the retry number; with NUM_RETRIES at 3, pass 2 is the
                            // last retry.
                            CreateDownloadThread(downloadedSolutions, pendingDownloadSolutions, threads, eventDownloadCompleted, j, sol);
                        }
                    }

                    // Waits for the pass to drain before the next pass starts, so the retry pass
                    // sees which items succeeded.
                    sps = DownloadingSoftpaqIds(pendingDownloadSolutions);
                    while (!CancellationPending && sps.Length != 0)
                    {
                        eventDownloadCompleted.WaitOne();
                        sps = DownloadingSoftpaqIds(pendingDownloadSolutions);
                    }
                }

                // Joining also covers threads the drain loop does not count and threads still
                // running after a cancellation.
                foreach (Thread thread in threads)
                    thread.Join();
            }
            finally
            {
                eventDownloadCompleted?.Dispose();
            }

            // Both conditions hold on this path because the constructor sets them, so installation
            // follows once downloads end; DoForceInstall checks cancellation itself.
            if (!this.CvaHtmlOnly && this._jobOperation == JobOperation.DownloadAndInstall)
            {
                DoInstall();
            }
            // The completion message is skipped when the job was cancelled.
            if (!CancellationPending)
            {
                Utilities.SendNoninteractiveProgressMessage(Resources.Strings.COMPLETED, 0);
            }
        }

        /// <summary>
        /// GUI path: the same multi-pass download scheme over the selected recommendations,
        /// followed by KB sequencing, Solutions.OnDownloaded and, for DownloadAndInstall,
        /// installation.
        /// </summary>
        private void DefaultDoWork(DoWorkEventArgs e)
        {
            // Each checked item counts 100 progress units for its download. For example, 4 items
            // give 400, and installing adds 4 * 5 = 20 for a total of 420.
            OverallProgressTotal = _recommendations.TotalItemsChecked * 100;
            OverallProgressSoFar = 0;

            if (_jobOperation == JobOperation.DownloadAndInstall)
            {
                // Add fake progress of INSTALL_PROGRESS_COUNT for each recommendation staged for installation.
                OverallProgressTotal += (_recommendations.TotalItemsChecked * INSTALL_PROGRESS_COUNT);
            }

            // With 4 checked items, each noninteractive step is 40 / 4 = 10.
            _noninteractiveProgressStepSize = ESTIMATED_PROGRESS_PERCENTAGE / _recommendations.TotalItemsChecked;

            WorkEventArgs = e;
            _downloadSync = new object();
            SuccessfullyDownloaded = new List<SolutionSoftpaq>();
            FailedToDownload = new List<SolutionSoftpaq>();

            // Only selected items get their extraction flag cleared.
            foreach (var reco in _recommendations.Items)
            {
                if (reco.IsSelected)
                {
                    var sol = Solutions.GetSolution(reco);
                    if (sol != null)
                    {
                        sol.SoftpaqExtracted = false;
                    }
                }
            }

            HashSet<Recommendation> downloadedRecommendations = new HashSet<Recommendation>();
            HashSet<Recommendation> pendingDownloadRecommendations = new HashSet<Recommendation>();
            List<Thread> threads = new List<Thread>();

            // One pass with a local repository, three otherwise; the pass index doubles as the
            // retry number.
            var threadNum = Properties.Settings.Default.UseRepository ? 1 : 3;
            string[] sps;
            using (AutoResetEvent eventDownloadCompleted = new AutoResetEvent(false))
            {
                for (var j = 0; j < threadNum; j++)
                {
                    // Ordered by CategoryInt; unselected recommendations are passed over.
                    foreach (var recommendation in _recommendations.Items.OrderBy(i => i.CategoryInt))
                    {
                        if (recommendation.IsSelected)
                        {
                            if (CancellationPending)
                            {
                                WorkEventArgs.Cancel = true;
                                // Pushing j past every possible threadNum ends the outer loop as
                                // well.
                                j += 3;
                                break;
                            }

                            //Skip adding if still in the list to be downloaded or the download is pending
                            lock (_downloadSync)
                            {
	                            // Duplicates are matched by SoftpaqIdAsInt, so a second
	                            // recommendation for the same SoftPaq is not queued while the
	                            // first is pending or after it finished.
	                            if (downloadedRecommendations.Any(r => r.SoftpaqIdAsInt == recommendation.SoftpaqIdAsInt) ||
                                    pendingDownloadRecommendations.Any(q => q.SoftpaqIdAsInt == recommendation.SoftpaqIdAsInt))
	                            {
	                                continue;
	                            }
                            }

                            // Throttles on the number of distinct SoftPaq Ids in flight against
                            // MaxDownloadNum.
                            sps = DownloadingSoftpaqIds(pendingDownloadRecommendations);
                            while (!CancellationPending && sps.Length >= Properties.Settings.Default.MaxDownloadNum)
                            {
                                eventDownloadCompleted.WaitOne();
                                sps = DownloadingSoftpaqIds(pendingDownloadRecommendations);
                            }

                            if (!CancellationPending)
                            {
                                CreateDownloadThread(downloadedRecommendations, pendingDownloadRecommendations, threads, eventDownloadCompleted, j, recommendation);
                            }
                        }
                    }

                    // Waits until no SoftPaq download of this pass is pending before the next
                    // retry pass.
                    sps = DownloadingSoftpaqIds(pendingDownloadRecommendations);
                    while (!CancellationPending && sps.Length != 0)
                    {
                        eventDownloadCompleted.WaitOne();
                        sps = DownloadingSoftpaqIds(pendingDownloadRecommendations);
                    }
                }

                // wait for all the solution to download
                foreach (Thread thread in threads)
                {
                    // Every thread is joined before the using block disposes the event, so no
                    // thread sets a disposed event.
                    thread.Join();
                }
            }

            if (!CvaHtmlOnly)
            {
                // The install sequence must be set before DoDefaultInstall, which installs in
                // descending InstallSequence.
                _recommendations.SetupInstallSequencePerKB();
                // Only recommendations whose completion handler ran are passed on; failed ones are
                // left out.
                Solutions.OnDownloaded(downloadedRecommendations.ToArray(), CfgSettings.Default.DownloadFolder(null, DownloadFolder, false), _jobOperation != JobOperation.DownloadOnly);

                if (_jobOperation == JobOperation.DownloadAndInstall)
                {
                    DoInstall();
                }
            }
            // Progress is set to 100 only when the job was not cancelled.
            if (!CancellationPending)
            {
                ReportProgress(100, Resources.Strings.COMPLETED);
                Utilities.SendNoninteractiveProgressMessage(Resources.Strings.COMPLETED, 0);
            }
        }

        /// <summary>
        /// Starts one background thread per recommendation. The item joins the pending set and the
        /// thread list under the lock before Start, so the producer's next count includes it. When
        /// the thread ends, whether the download worked, failed or found no solution, it removes
        /// the item and signals the event under the same lock.
        /// </summary>
        private void CreateDownloadThread(HashSet<Recommendation> downloadedRecommendations, HashSet<Recommendation> pendingDownloadRecommendations,
                                            List<Thread> threads, AutoResetEvent eventDownloadCompleted, int currentRetry, Recommendation recommendation)
        {
            var thread = new Thread(
                                    () =>
                                {
                                    var curMsg = string.Format(Resources.Strings.DOWNLOADING_SOLUTION_FMT,
                                        recommendation.Component);
                                    ReportProgress(OverallProgressSoFar * 100 / OverallProgressTotal, curMsg);
                                    Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);
									var sol = Solutions.GetSolution(recommendation);

                                    if (sol != null)
                                    {
                                        // RequestParam is shared by all threads; each thread sets
                                        // it to UpdateCVA when only CVA/HTML files are wanted.
                                        if (CvaHtmlOnly)
                                            RequestParam.DownloadOperation = JobOperation.UpdateCVA;

                                        if (sol.Info != null && !string.IsNullOrEmpty(sol.Info.Id))
                                        {
                                            var sp = sol.Info.Id;
                                            // Threads that lock the same Id string instance run
                                            // this block one at a time.
                                            lock (sp)
                                            {
                                                // Each item gets 100 progress units, and lastRetry
                                                // is true on pass NUM_RETRIES - 1.
                                                if (GetSolution(recommendation, sol, 100, currentRetry,
                                                        currentRetry + 1 >= NUM_RETRIES, false,
                                                        _jobOperation != JobOperation.DownloadOnly))
                                                {
                                                    SolutionDownloadCompleted(recommendation, downloadedRecommendations, curMsg);
                                                }
                                                else
                                                {
                                                    // Download-failure analytics go out on every pass
                                                    // that fails, not only the last one.
                                                    SendSoftPaqAnalytics(sol, true);
                                                }
                                            }
                                        }
                                        else if (GetSolution(recommendation, sol, 100, currentRetry, currentRetry + 1 >= NUM_RETRIES, false, _jobOperation != JobOperation.DownloadOnly))
                                        {
                                            SolutionDownloadCompleted(recommendation, downloadedRecommendations, curMsg);
                                        }
                                        else
                                        {
                                            SendSoftPaqAnalytics(sol, true);
                                        }
                                    }

                                    // Removing the item from pending and setting the event
                                    // together under the lock keeps the producer's count in step
                                    // with its wake-up.
                                    lock (_downloadSync)
                                    {
                                        pendingDownloadRecommendations.Remove(recommendation);
                                        eventDownloadCompleted.Set();
                                    }
                                });

            lock (_downloadSync)
            {
                pendingDownloadRecommendations.Add(recommendation);
                threads.Add(thread);
            }

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Force-install variant: its progress message uses the extracting text, and it reports no
        /// GUI progress.
        /// </summary>
        private void CreateDownloadThread(HashSet<SolutionSoftpaq> downloadedSolutions, HashSet<SolutionSoftpaq> pendingDownloadSolutions,
                                            List<Thread> threads, AutoResetEvent eventDownloadCompleted, int currentRetry, SolutionSoftpaq sol)
        {
            var thread = new Thread(
                () =>
                {
                	if (sol != null)
	                {
		                var curMsg = string.Format(Resources.Strings.EXTRACTING_SOFTPAQ, sol.Info.Id);
		                // CvaHtmlOnly is false for force-install jobs, so this RequestParam, which
		                // is null on that path, is never touched.
		                if (CvaHtmlOnly)
			                RequestParam.DownloadOperation = JobOperation.UpdateCVA;

		                if (sol.Info != null && !string.IsNullOrEmpty(sol.Info.Id))
		                {
			                var sp = sol.Info.Id;
			                lock (sp)
			                {
				                if (GetSolution(sol, 100, currentRetry,
						                currentRetry + 1 >= NUM_RETRIES, false,
						                _jobOperation != JobOperation.DownloadOnly))
				                {
					                SolutionDownloadCompleted(sol, downloadedSolutions, curMsg);
				                }
				                else
				                {
					                SendSoftPaqAnalytics(sol, true);
				                }
			                }
		                }
		                else if (GetSolution(sol, 100, currentRetry, currentRetry + 1 >= NUM_RETRIES, false, _jobOperation != JobOperation.DownloadOnly))
		                {
			                SolutionDownloadCompleted(sol, downloadedSolutions, curMsg);
		                }
		                else
		                {
			                SendSoftPaqAnalytics(sol, true);
		                }
	                }

	                // Removal and signal happen together, as in the recommendation variant.
	                lock (_downloadSync)
	                {
		                pendingDownloadSolutions.Remove(sol);
		                eventDownloadCompleted.Set();
	                }
                });

            lock (_downloadSync)
            {
                pendingDownloadSolutions.Add(sol);
                threads.Add(thread);
            }

            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Install switch listener
        /// </summary>
        ///
        protected void DoInstall()
        {
            // installedList holds lower-cased Ids, so each SoftPaq is installed at most once even
            // when several items refer to it. The value 15 goes to SolutionSoftpaq.Install as
            // waitInMinutes.
            List<string> installedList = new List<string>();

            if (_recommendations.IsNotNull())
                DoDefaultInstall(installedList, 15);
            else if (_solutionSoftpaqs.IsNotNull())
                DoForceInstall(installedList, 15);
        }

        /// <summary>
        /// Installs the force list in its KB-sorted order. It skips items with no downloaded file,
        /// no unpack folder, or an Id already installed. When PreInstall fails, items whose
        /// IsSSMCompliant is true are skipped silently and the rest are reported as failures. A
        /// missing install.cmd is reported as a failure, and an Install that returns false sends
        /// analytics and leaves the item out of installedList.
        /// </summary>
        private void DoForceInstall(List<string> installedList, int waitInMinutes)
        {
            var isBeamEnabled = Locator.AnalyzeImageSecurity.SecurityCenter.IsBeamEnabled;

            // Permissions are reset before any install script runs; a failure is only logged.
            if (!ApplyACLToFolder(DownloadFolder))
                Logger.Default.Error("Failed to apply ACL to " + DownloadFolder + " before forced installation");

            foreach (var sol in _solutionSoftpaqs)
            {
                if (CancellationPending)
                {
                    WorkEventArgs.Cancel = true;
                    // Cancellation stops before the next item; items already installed stay
                    // installed.
                    return;
                }

                string curMsg = string.Format(Resources.Strings.INSTALLING_SOLUTION_FMT, sol.Info.Name);
                var message = string.Empty;

                if (!string.IsNullOrEmpty(sol.DownloadedPath) && !string.IsNullOrEmpty(sol.UnpackFolderPath) && !installedList.Contains(sol.Info.Id.ToLower()))
                {
                    Logger.Default.Verbose("Installing " + sol.Info.Id + " - " + sol.Info.Name + " - " +
                                           sol.Info.Category);

                    if (!sol.PreInstall(true))
                    {
                        if (sol.IsSSMCompliant)
                            continue;

                        message = "The following SoftPaq cannot be installed via a script: " + sol.Info.Id + " - " + sol.Info.Name + " - " + sol.Info.Category;
                        Logger.Default.WriteLine(message);
                        OperationStatusMessage.Send(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, message, null, sol);
                        continue;
                    }

                    Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);

                    bool success = true;
                    try
                    {
                        // The script is looked for in the same unpack folder the completion
                        // handler extracted into.
                        var installCmd = Path.Combine(CfgSettings.Default.UnpackFolder(sol, null, true, DownloadFolder), "install.cmd");
                        if (!File.Exists(installCmd))
                        {
                            message = "Unable to launch '" + installCmd + "'. The file is missing.";
                            Logger.Default.WriteLine(message);
                            OperationStatusMessage.Send(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, message, null, sol);
                            continue;
                        }

                        // The script path and the SHA-256 stored on the solution both go to
                        // Install.
                        if (!sol.Install(installCmd, sol.InstallCmdSha256, waitInMinutes))
                        {
                            Logger.Default.Verbose(string.Format("SoftPaq did not install {0} - {1} - {2}.  Exit code = {3}", sol.Info.Id, sol.Info.Name, sol.Info.Category, sol.InstallExitCode));
                            SendSoftPaqAnalytics(sol);
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Default.HandledException(e, false);
                        // After an exception, a failure status message is still sent, and the Id
                        // is still added to installedList so it is not tried again.
                        success = false;
                    }
                    // Reached on success and on exception; the message carries InstallExitCode in
                    // both cases.
                    OperationStatusMessage.Send(SubOperationType.InstallSoftpaq, success ? LastOperationStatusType.Success : LastOperationStatusType.Failure,
                                                            string.Format("Installation completed. Exit code = {0}.", sol.InstallExitCode), null, sol);
                    installedList.Add(sol.Info.Id.ToLower());
                    SendSoftPaqAnalytics(sol);
                }

                // Sent for skipped items too, but not after any of the continue statements above.
                Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);
            }
        }

        /// <summary>
        /// Installs the selected recommendations in descending InstallSequence, with the same skip
        /// and PreInstall rules as DoForceInstall. It has no check that install.cmd exists and
        /// sends no status message after Install. Each recommendation that reaches the end of the
        /// loop body adds INSTALL_PROGRESS_COUNT to progress.
        /// </summary>
        private void DoDefaultInstall(List<string> installedList, int waitInMinutes)
        {
            var isBeamEnabled = Locator.AnalyzeImageSecurity.SecurityCenter.IsBeamEnabled;

            if (!ApplyACLToFolder(DownloadFolder))
                Logger.Default.Error("Failed to apply ACL to " + DownloadFolder + " before installation");

            SolutionSoftpaq sol;
            foreach (var r in _recommendations.Items.OrderByDescending(i => i.InstallSequence))
            {
                if (r.IsSelected)
                {
                    if (CancellationPending)
                    {
                        WorkEventArgs.Cancel = true;
                        return;
                    }

                    sol = Solutions.GetSolution(r);
                    var curMsg = string.Format(Resources.Strings.INSTALLING_SOLUTION_FMT,
                        r.Component);

                    // Items without a solution, a downloaded file or an unpack folder go straight
                    // to the progress step.
                    if (sol != null && !string.IsNullOrEmpty(sol.DownloadedPath) && !string.IsNullOrEmpty(sol.UnpackFolderPath) && !installedList.Contains(sol.Info.Id.ToLower()))
                    {
                        Logger.Default.Verbose("Installing " + sol.Info.Id + " - " + r.SoftpaqName);

                        if (!sol.PreInstall(true))
                        {
                            if (sol.IsSSMCompliant)
                                continue;

                            var message = "The following SoftPaq cannot be installed via a script: " + sol.Info.Id + " - " + r.SoftpaqName + " - " + sol.Info.Category;
                            Logger.Default.WriteLine(message);
                            OperationStatusMessage.Send(SubOperationType.InstallSoftpaq, LastOperationStatusType.Failure, message, null, sol);
                            continue;
                        }

                        // Reported only for items that passed PreInstall, just before the script
                        // runs.
                        ReportProgress(OverallProgressSoFar * 100 / OverallProgressTotal, curMsg);
                        Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);
                        try
                        {
                            var installCmd = Path.Combine(CfgSettings.Default.UnpackFolder(sol, null, true, DownloadFolder), "install.cmd");
                            if (!sol.Install(installCmd, sol.InstallCmdSha256, waitInMinutes))
                            {
                                Logger.Default.Verbose(string.Format("SoftPaq did not install {0} - {1} - {2}.  Exit code = {3}", sol.Info.Id, r.SoftpaqName, sol.Info.Category, sol.InstallExitCode));
                                SendSoftPaqAnalytics(sol);
                                continue;
                            }
                        }
                        catch (Exception e)
                        {
                            // The exception is logged, and the Id is still recorded as installed
                            // and reported to analytics.
                            Logger.Default.HandledException(e, false);
                        }

                        installedList.Add(sol.Info.Id.ToLower());
                        SendSoftPaqAnalytics(sol);
                    }

                    // With a total of 420 and 400 units already counted from downloads, each of 4
                    // installs adds 5 and the last one reaches 420, which is 100 percent. A
                    // continue above skips this step for that item.
                    OverallProgressSoFar += INSTALL_PROGRESS_COUNT; //Install_Progress_Count will be added for each SoftPaq that needs to be installed.
                    ReportProgress(OverallProgressSoFar * 100 / OverallProgressTotal, curMsg);
                    Utilities.SendNoninteractiveProgressMessage(curMsg, _noninteractiveProgressStepSize);
                }
            }
        }

        /// <summary>
        /// Linear search by Info.Id in SuccessfullyDownloaded under _downloadSync; the lock is
        /// re-entrant, so callers that already hold it can call this too.
        /// </summary>
        private bool IsDownloaded(SolutionSoftpaq sol)
        {
	        lock (_downloadSync)
	        {
		        var inDownloadedList = false;
		        foreach (var s in SuccessfullyDownloaded)
		        {
			        if (s.Info.Id == sol.Info.Id)
			        {
				        inDownloadedList = true;
				        break;
			        }
		        }

		        return inDownloadedList;
	        }
        }

        /// <summary>
        /// Moves every entry with sol's Id from removeFrom to addTo. After each removal it restarts
        /// the scan through recursion and returns, because a foreach over a list that was just
        /// changed would throw on its next step. Two failed entries with the same Id take two
        /// recursive calls. Callers hold _downloadSync.
        /// </summary>
        private void RemoveFromAndAddTo(SolutionSoftpaq sol, List<SolutionSoftpaq> removeFrom, List<SolutionSoftpaq> addTo)
        {
            foreach (var s in removeFrom)
            {
                if (s.Info.Id == sol.Info.Id)
                {
                    addTo.Add(s);
                    removeFrom.Remove(s);
                    RemoveFromAndAddTo(sol, removeFrom, addTo);
                    return;
                }
            }
        }

        /// <summary>
        /// Fetches a SoftPaq's executable or ISO, its CVA and its release-notes HTML into the
        /// download root and returns whether the item is usable. A local copy with a matching
        /// SHA-256 is reused, and repository mode never downloads. A package that fails the
        /// signature or hash check is deleted and fails the item. On the last retry, a failed CVA
        /// or HTML download only clears its flag.
        /// </summary>
        private bool GetSolutionSoftpaq(Recommendation r, SolutionSoftpaq sol, int totalProgressChunk, bool lastRetry, bool forceRedownload = false, bool isDownloadAndExtract = false)
        {
            var status = true;
            bool downloadCVA = AppParam.Action == JobOperation.DownloadCVA;
            // A chunk of 100 gives 50 for the package, 25 for the CVA and 25 for the HTML; the
            // HTML gets the remainder, so 7 splits into 3, 1 and 3.
            int softpaqProgress = totalProgressChunk / 2;
            int cvaTimeSpent = totalProgressChunk / 4;
            int releaseNotesProgress = totalProgressChunk - softpaqProgress - cvaTimeSpent;

            try
            {
                sol.HPSign = false;
                // FailedURI is set before each fetch so that, on failure, it names the URL being
                // fetched; GetSolution clears it on success.
                sol.FailedURI = Recommendations.AddProtocolToURI(sol.Info.Url);
                // The URL extension decides whether the file is stored as Id.iso or Id.exe.
                bool isIsoFile = sol.FailedURI.EndsWith(SOFTPAQ_ISO_FILEEXT, StringComparison.OrdinalIgnoreCase);
                var downloadRoot = CfgSettings.Default.DownloadFolder(sol, DownloadFolder, true);
                var sourcePath = Path.Combine(downloadRoot, sol.Info.Id + (isIsoFile ? SOFTPAQ_ISO_FILEEXT : SOFTPAQ_BIN_FILEEXT));

                // Repository mode applies only when the resolved download root equals the
                // configured offline repository path after normalisation; files there are used in
                // place and nothing is downloaded.
                var isUsingRepository = Properties.Settings.Default.UseRepository && !string.IsNullOrEmpty(Properties.Settings.Default.OfflineRepositoryPath)
                                            && Utilities.NormalizePath(downloadRoot).Equals(Utilities.NormalizePath(Properties.Settings.Default.OfflineRepositoryPath));

                // From here on, status first means that the package is present on disk.
                status = File.Exists(sourcePath);

                if (status)
                {
                    try
                    {
                        var hash = string.Empty;
                        // A local copy is reused only if its SHA-256 matches; a mismatch or a
                        // hashing error forces a new download, and with no expected hash the copy
                        // is kept.
                        if (!string.IsNullOrEmpty(sol.Info.Sha256))
                        {
                            hash = GetSha256Hash(sourcePath);
                            forceRedownload = forceRedownload || !sol.Info.Sha256.Equals(hash, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                    catch
                    {
                        forceRedownload = true;
                    }
                }

                //When a local repository is used, the SoftPaq is taken from there instead of being downloaded.
                if (!isUsingRepository && (forceRedownload || !status) && !downloadCVA)
                {
                    // Downloads the package when not in repository mode, not on a DownloadCVA
                    // action, and the package is missing or must be refreshed; FileMode.Create
                    // truncates any old copy.
                    using (FileStream stream = new FileStream(sourcePath, FileMode.Create))
                    {
                        status = Download(sol.FailedURI, stream, softpaqProgress, r.Component);
                        stream.Close();
                        // A partial file is removed and the exit code is set to the
                        // download-failure value, which analytics reports.
                        if (!status)
                        {
                            if (File.Exists(sourcePath))
                                File.Delete(sourcePath);

                            sol.InstallExitCode = (int)ExitCodeType.FailedToDownloadSoftpaq;
                        }
                    }
                }
                else
                {
                    // A reused package is credited its share of progress without a download.
                    OverallProgressSoFar += softpaqProgress;
                }
                // CVA/HTML-only jobs skip verification and force new CVA and HTML downloads.
                if (CvaHtmlOnly)
                {
                    forceRedownload = true;
                    sol.CVADownloaded = false;
                    sol.HTMLDownloaded = false;
                }
                else if (downloadCVA)
                {
                    // For the DownloadCVA action the item counts as available even without the
                    // package, and the CVA is always fetched again.
                    forceRedownload = true;
                    sol.CVADownloaded = false;
                    sol.HTMLDownloaded = true;
                    status = true;
                }
                else if (status && !isIsoFile)
                {
                    // Verification applies only to executables that are present; ISO files and
                    // failed downloads skip it.
                    var offlineDownload = false;
                    //Check Sha256 if it is valid
                    var softpaq = new Softpaq(sourcePath);
                    // The package must pass its signature check; an unsigned file fails whatever
                    // its hash. A signed file passes if its SHA-256 matches or if no expected hash
                    // is given.
                    sol.HPSign = softpaq.IsSignedByHP;
                    
                    var verificationPass = false;
                    if (sol.HPSign)
                    {
                        if (!string.IsNullOrEmpty(sol.Info.Sha256))
                        {
                            offlineDownload = true;
                            var hash = GetSha256Hash(sourcePath);
                            verificationPass = sol.Info.Sha256.Equals(hash, StringComparison.InvariantCultureIgnoreCase);
                        }                            
                        else
                        {
                            verificationPass = true;
                        }
                    }

                    if (!sol.HPSign || !verificationPass)
                    {
                        // The log text names SHA256 when a hash was compared and the MD5 text
                        // otherwise, for example for an unsigned file.
                        const string message = "The {0} hash value for {1} does not match the expected hash value specified in the CVA file. The EXE file will be deleted.";
                        status = false;

                        sol.CVADownloaded = false;
                        sol.HTMLDownloaded = false;
                        sol.HPSign = false;
                        // Takes back the share of package progress credited for this file.
                        OverallProgressSoFar -= softpaqProgress;

                        try
                        {
                            var filename = Path.GetFileName(sourcePath);
                            var hashType = offlineDownload ? SHA256_TEXT : MD5_TEXT;
                            Logger.Default.WriteLine(string.Format(message, hashType, filename));
                            // Deletion errors are ignored, since status is already false.
                            File.Delete(sourcePath);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }

                // The CVA and HTML steps run only for a usable package.
                if (status)
                {
                    sol.DownloadedPath = sourcePath;
                    sol.FailedURI = Recommendations.AddProtocolToURI(sol.Info.CvaUrl);
                    bool isCvaIso = sol.FailedURI.EndsWith(SOFTPAQ_ISO_FILEEXT, StringComparison.OrdinalIgnoreCase);
                    // Extract jobs look for existing CVA and HTML files in the unpack folder,
                    // other jobs in the download folder; new files are always written to the
                    // download root.
                    var folder = isDownloadAndExtract ? CfgSettings.Default.UnpackFolder(sol, null, true, DownloadFolder) : CfgSettings.Default.DownloadFolder(sol, DownloadFolder, true);
                    var cvaSourcePath = Path.Combine(downloadRoot, sol.Info.Id + SOFTPAQ_CVA_FILEEXT);
                    var cvaDestPath = Path.Combine(folder, sol.Info.Id + SOFTPAQ_CVA_FILEEXT);
                    // A CVA URL ending in .iso is never downloaded and leaves CVADownloaded false.
                    sol.CVADownloaded = !isCvaIso;
                    //When a local repository is used, the CVA is taken from there instead of being downloaded.
                    if (!isCvaIso &&
                        (forceRedownload || 
                         ForceCva ||
                         (!isDownloadAndExtract && !File.Exists(cvaSourcePath)) ||
                         (isDownloadAndExtract && !File.Exists(cvaDestPath))) &&
                        !isUsingRepository)
                    {
                        // Downloads the CVA when forced, when ForceCva is set, or when it is
                        // missing from the folder checked above, unless in repository mode.
                        using (FileStream stream = new FileStream(cvaSourcePath, FileMode.Create))
                        {
                            status = Download(Recommendations.AddProtocolToURI(sol.FailedURI), stream, cvaTimeSpent);
                            stream.Close();

                            if (!status)
                            {
                                if (File.Exists(cvaSourcePath))
                                    File.Delete(cvaSourcePath);

                                // On the last retry, a missing CVA no longer fails the item; it is
                                // only flagged as not downloaded.
                                if (lastRetry)
                                {
                                    status = true;
                                    sol.CVADownloaded = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A CVA that is skipped or already present is credited its quarter of
                        // progress.
                        OverallProgressSoFar += cvaTimeSpent;
                    }

                    sol.FailedURI = Recommendations.AddProtocolToURI(sol.Info.ReleaseNotesUrl);
                    var htmlSourcePath = Path.Combine(downloadRoot, sol.Info.Id + ".html");
                    var htmlDestPath = Path.Combine(folder, sol.Info.Id + ".html");
                    // Assumed downloaded unless the last-retry fallback below clears it.
                    sol.HTMLDownloaded = true;
                    //When a local repository is used, the release notes are taken from there instead of being downloaded.
                    if ((forceRedownload ||
                         (!isDownloadAndExtract && !File.Exists(htmlSourcePath)) ||
                         (isDownloadAndExtract && !File.Exists(htmlDestPath))) &&
                        !isUsingRepository && !downloadCVA)
                    {
                        // Release notes follow the CVA rules except for ForceCva, and are never
                        // fetched on the DownloadCVA action.
                        using (FileStream stream = new FileStream(htmlSourcePath, FileMode.Create))
                        {
                            status = Download(Recommendations.AddProtocolToURI(sol.FailedURI), stream, releaseNotesProgress);
                            stream.Close();
                            if (!status)
                            {
                                if (File.Exists(htmlSourcePath))
                                    File.Delete(htmlSourcePath);

                                // On the last retry, missing release notes only clear
                                // HTMLDownloaded.
                                if (lastRetry)
                                {
                                    status = true;
                                    sol.HTMLDownloaded = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        OverallProgressSoFar += releaseNotesProgress;
                    }
                }
                // Runs even when status is false; it reads the CVA only if the package file
                // exists.
                GetAdditionalSoftpaqInfoFromCva(sol, isDownloadAndExtract);
            }
            catch (Exception e)
            {
                // Any exception fails the item, and its message becomes LastError, which
                // GetSolution copies into FailedURIErrMessage.
                Logger.Default.HandledException(e, true);
                LastError = e.Message;
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Get a single SoftPaq. This method is only invoked when ISM / SSM asks new SoftPaq(s)
        /// </summary>
        ///
        private bool GetSolutionSoftpaq(SolutionSoftpaq sol, int totalProgressChunk, bool lastRetry, bool forceRedownload = false, bool isDownloadAndExtract = false)
        {
            // Same steps as the recommendation overload; download progress is labelled with the
            // SoftPaq name instead of the recommendation component.
            var status = true;
            bool downloadCVA = AppParam.Action == JobOperation.DownloadCVA;
            int softpaqProgress = totalProgressChunk / 2;
            int cvaTimeSpent = totalProgressChunk / 4;
            int releaseNotesProgress = totalProgressChunk - softpaqProgress - cvaTimeSpent;

            try
            {
                sol.HPSign = false;
                sol.FailedURI = Recommendations.AddProtocolToURI(sol.Info.Url);
                bool isIsoFile = sol.FailedURI.EndsWith(SOFTPAQ_ISO_FILEEXT, StringComparison.OrdinalIgnoreCase);
                var downloadRoot = CfgSettings.Default.DownloadFolder(sol, DownloadFolder, true);
                // The stored name is Id.iso or Id.exe, chosen by the URL extension.
                var sourcePath = Path.Combine(downloadRoot, sol.Info.Id + (isIsoFile ? SOFTPAQ_ISO_FILEEXT : SOFTPAQ_BIN_FILEEXT));

                var isUsingRepository = Properties.Settings.Default.UseRepository && !string.IsNullOrEmpty(Properties.Settings.Default.OfflineRepositoryPath)
                                            && Utilities.NormalizePath(downloadRoot).Equals(Utilities.NormalizePath(Properties.Settings.Default.OfflineRepositoryPath));

                status = File.Exists(sourcePath);

                if (status)
                {
                    try
                    {
                        var hash = string.Empty;
                        if (!string.IsNullOrEmpty(sol.Info.Sha256))
                        {
                            hash = GetSha256Hash(sourcePath);
                            // A local copy is kept only if no expected hash is given or the hashes
                            // match.
                            forceRedownload = forceRedownload || !sol.Info.Sha256.Equals(hash, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                    catch
                    {
                        forceRedownload = true;
                    }
                }

                //When a local repository is used, the SoftPaq is taken from there instead of being downloaded.
                if (!isUsingRepository && (forceRedownload || !status) && !downloadCVA)
                {
                    using (FileStream stream = new FileStream(sourcePath, FileMode.Create))
                    {
                        status = Download(sol.FailedURI, stream, softpaqProgress, sol.Info.Name);
                        stream.Close();
                        if (!status)
                        {
                            if (File.Exists(sourcePath))
                                File.Delete(sourcePath);

                            sol.InstallExitCode = (int)ExitCodeType.FailedToDownloadSoftpaq;
                        }
                    }
                }
                else
                {
                    OverallProgressSoFar += softpaqProgress;
                }
                if (CvaHtmlOnly)
                {
                    forceRedownload = true;
                    sol.CVADownloaded = false;
                    sol.HTMLDownloaded = false;
                }
                else if (downloadCVA)
                {
                    forceRedownload = true;
                    sol.CVADownloaded = false;
                    sol.HTMLDownloaded = true;
                    status = true;
                }
                else if (status && !isIsoFile)
                {
                    var offlineDownload = false;
                    //Check Sha256 if it is valid
                    var softpaq = new Softpaq(sourcePath);
                    // Unsigned packages, or signed ones whose SHA-256 differs from the CVA value,
                    // are deleted below and fail the item.
                    sol.HPSign = softpaq.IsSignedByHP;

                    var verificationPass = false;
                    if (sol.HPSign)
                    {
                        if (!string.IsNullOrEmpty(sol.Info.Sha256))
                        {
                            offlineDownload = true;
                            var hash = GetSha256Hash(sourcePath);
                            verificationPass = sol.Info.Sha256.Equals(hash, StringComparison.InvariantCultureIgnoreCase);
                        }
                        else
                        {
                            verificationPass = true;
                        }
                    }

                    if (!sol.HPSign || !verificationPass)
                    {
                        const string message = "The {0} hash value for {1} does not match the expected hash value specified in the CVA file. The EXE file will be deleted.";
                        status = false;

                        sol.CVADownloaded = false;
                        sol.HTMLDownloaded = false;
                        sol.HPSign = false;
                        OverallProgressSoFar -= softpaqProgress;

                        try
                        {
                            var filename = Path.GetFileName(sourcePath);
                            var hashType = offlineDownload ? SHA256_TEXT : MD5_TEXT;
                            Logger.Default.WriteLine(string.Format(message, hashType, filename));
                            File.Delete(sourcePath);
                        }
                        catch
                        {
                            // ignored
                        }
                    }
                }

                if (status)
                {
                    sol.DownloadedPath = sourcePath;
                    sol.FailedURI = Recommendations.AddProtocolToURI(sol.Info.CvaUrl);
                    bool isCvaIso = sol.FailedURI.EndsWith(SOFTPAQ_ISO_FILEEXT, StringComparison.OrdinalIgnoreCase);
                    var folder = isDownloadAndExtract
                        ? CfgSettings.Default.UnpackFolder(sol, null, true, DownloadFolder)
                        : CfgSettings.Default.DownloadFolder(sol, DownloadFolder, true);
                    var cvaSourcePath = Path.Combine(downloadRoot, sol.Info.Id + SOFTPAQ_CVA_FILEEXT);
                    var cvaDestPath = Path.Combine(folder, sol.Info.Id + SOFTPAQ_CVA_FILEEXT);
                    sol.CVADownloaded = !isCvaIso;
                    //When a local repository is used, the CVA is taken from there instead of being downloaded.
                    if (!isCvaIso &&
                        (forceRedownload ||
                         ForceCva ||
                         (!isDownloadAndExtract && !File.Exists(cvaSourcePath)) ||
                         (isDownloadAndExtract && !File.Exists(cvaDestPath))) &&
                        !isUsingRepository)
                    {
                        using (FileStream stream = new FileStream(cvaSourcePath, FileMode.Create))
                        {
                            status = Download(Recommendations.AddProtocolToURI(sol.FailedURI), stream, cvaTimeSpent);
                            stream.Close();

                            if (!status)
                            {
                                if (File.Exists(cvaSourcePath))
                                    File.Delete(cvaSourcePath);

                                // The last retry accepts the item without its CVA.
                                if (lastRetry)
                                {
                                    status = true;
                                    sol.CVADownloaded = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        OverallProgressSoFar += cvaTimeSpent;
                    }

                    sol.FailedURI = Recommendations.AddProtocolToURI(sol.Info.ReleaseNotesUrl);
                    var htmlSourcePath = Path.Combine(downloadRoot, sol.Info.Id + ".html");
                    var htmlDestPath = Path.Combine(folder, sol.Info.Id + ".html");
                    sol.HTMLDownloaded = true;
                    //When a local repository is used, the release notes are taken from there instead of being downloaded.
                    if ((forceRedownload ||
                         (!isDownloadAndExtract && !File.Exists(htmlSourcePath)) ||
                         (isDownloadAndExtract && !File.Exists(htmlDestPath))) &&
                        !isUsingRepository && !downloadCVA)
                    {
                        using (FileStream stream = new FileStream(htmlSourcePath, FileMode.Create))
                        {
                            status = Download(Recommendations.AddProtocolToURI(sol.FailedURI), stream, releaseNotesProgress);
                            stream.Close();
                            if (!status)
                            {
                                if (File.Exists(htmlSourcePath))
                                    File.Delete(htmlSourcePath);

                                // The last retry accepts the item without its release notes.
                                if (lastRetry)
                                {
                                    status = true;
                                    sol.HTMLDownloaded = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        OverallProgressSoFar += releaseNotesProgress;
                    }
                }
                GetAdditionalSoftpaqInfoFromCva(sol, isDownloadAndExtract);
            }
            catch (Exception e)
            {
                Logger.Default.HandledException(e, true);
                LastError = e.Message;
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Get the Sha256 hash value from a binary
        /// </summary>
        /// <param name="binFilePath"></param>
        /// <returns></returns>
        public static string GetSha256Hash(string binFilePath)
        {
            // Returns the file's SHA-256 as 64 lower-case hex characters, two per byte through
            // "x2"; callers compare it case-insensitively with the CVA value. A missing or locked
            // file makes File.OpenRead throw.
            var hash = string.Empty;
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            using (var fileStream = File.OpenRead(binFilePath))
            {
                var hashValue = sha256.ComputeHash(fileStream);

                var builder = new System.Text.StringBuilder();

                for (var i = 0; i < hashValue.Length; i++)
                {
                    builder.Append(hashValue[i].ToString("x2"));
                }

                hash = builder.ToString();
            }

            return hash;
        }

        /// <summary>
        /// Downloads one item and records the outcome. Items that are not plain SoftPaqs, or that
        /// have their own download delegate, are downloaded once through SolutionSoftpaq.Download
        /// on pass 0; on later passes this returns true at once without touching the lists or
        /// progress. SoftPaqs already in SuccessfullyDownloaded are only credited progress.
        /// </summary>
        private bool GetSolution(Recommendation r, SolutionSoftpaq sol, int totalProgressChunk, int retry, bool lastRetry, bool forceRedownload = false, bool isDownloadAndExtract = false)
        {
            var status = true;
            // Cleared on each call so that the failure fields set below reflect only this attempt.
            LastError = string.Empty;
            ErrorCode = ErrorEnum.ERROR_NO_ERROR;

            if (sol.Type != SolutionAvailability.SolAvailableViaSoftPaq || sol.HasDownloadDelegate)
            {
                if (retry == 0)
                {
                    try
                    {
                        sol.Download(DownloadFolder, BiosAdminPassword, isDownloadAndExtract, this);
                    }
                    catch (Exception e)
                    {
                        Logger.Default.HandledException(e, true);
                        LastError = e.Message;
                        status = false;
                    }
                    finally
                    {
                        // Progress is credited whether or not the delegate download threw.
                        OverallProgressSoFar += totalProgressChunk;
                    }
                }
                else
                    return true;
            }
            else
            {
                if (!IsDownloaded(sol))
                {
                    status = GetSolutionSoftpaq(r, sol, totalProgressChunk, lastRetry, forceRedownload, isDownloadAndExtract);
                    if (status)
                    {
                        // OnDownloaded gets the download folder plus the solution's subfolder when
                        // one is set.
                        string downloadRoot = DownloadFolder;
                        if (sol.DownloadSubFolder != null)
                            downloadRoot = Path.Combine(downloadRoot, sol.DownloadSubFolder);
                        sol.OnDownloaded(downloadRoot, BiosAdminPassword, isDownloadAndExtract);
                    }
                }
                else
                {
                    OverallProgressSoFar += totalProgressChunk;
                }
            }

            if (status)
            {
                sol.FailedURI = string.Empty;
                sol.FailedURIErrMessage = string.Empty;
                sol.FailedURIErrCode = ErrorEnum.ERROR_NO_ERROR;

                lock (_downloadSync)
                {
                    // The item is added first, then any earlier failed entries with the same Id
                    // are moved over as well.
                    SuccessfullyDownloaded.Add(sol);
                    RemoveFromAndAddTo(sol, FailedToDownload, SuccessfullyDownloaded);
                }
            }
            else
            {
                // On failure the error text and code are kept on the solution, and the item is
                // added to FailedToDownload.
                sol.FailedURIErrMessage = LastError;
                sol.FailedURIErrCode = ErrorCode;
                sol.SetDownloadFailed();
                lock (_downloadSync)
                {
                    FailedToDownload.Add(sol);
                }
            }
            return status;
        }

        private bool GetSolution(SolutionSoftpaq sol, int totalProgressChunk, int retry, bool lastRetry, bool forceRedownload = false, bool isDownloadAndExtract = false)
        {
            // Force-install counterpart of the method above, with the same retry, progress and
            // list rules.
            var status = true;
            LastError = string.Empty;
            ErrorCode = ErrorEnum.ERROR_NO_ERROR;

            if (sol.Type != SolutionAvailability.SolAvailableViaSoftPaq || sol.HasDownloadDelegate)
            {
                if (retry == 0)
                {
                    try
                    {
                        sol.Download(DownloadFolder, BiosAdminPassword, isDownloadAndExtract, this);
                    }
                    catch (Exception e)
                    {
                        Logger.Default.HandledException(e, true);
                        LastError = e.Message;
                        status = false;
                    }
                    finally
                    {
                        OverallProgressSoFar += totalProgressChunk;
                    }
                }
                else
                    return true;
            }
            else
            {
                if (!IsDownloaded(sol))
                {
                    status = GetSolutionSoftpaq(sol, totalProgressChunk, lastRetry, forceRedownload, isDownloadAndExtract);
                    if (status)
                    {
                        string downloadRoot = DownloadFolder;
                        if (sol.DownloadSubFolder != null)
                            downloadRoot = Path.Combine(downloadRoot, sol.DownloadSubFolder);
                        sol.OnDownloaded(downloadRoot, BiosAdminPassword, isDownloadAndExtract);
                    }
                }
                else
                {
                    OverallProgressSoFar += totalProgressChunk;
                }
            }

            if (status)
            {
                sol.FailedURI = string.Empty;
                sol.FailedURIErrMessage = string.Empty;
                sol.FailedURIErrCode = ErrorEnum.ERROR_NO_ERROR;

                lock (_downloadSync)
                {
                    SuccessfullyDownloaded.Add(sol);
                    RemoveFromAndAddTo(sol, FailedToDownload, SuccessfullyDownloaded);
                }
            }
            else
            {
                sol.FailedURIErrMessage = LastError;
                sol.FailedURIErrCode = ErrorCode;

                lock (_downloadSync)
                {
                    FailedToDownload.Add(sol);
                }
            }
            return status;
        }

        /// <summary>
        /// Passes SetInfoFromCVA the CVA path next to the downloaded package and, for extract jobs,
        /// the path of the copy in the unpack folder; nothing happens when the package file does
        /// not exist.
        /// </summary>
        private void GetAdditionalSoftpaqInfoFromCva(SolutionSoftpaq sol, bool isDownloadAndExtract = false)
        {
            if (File.Exists(sol.DownloadedPath))
            {
                FileInfo fi = new FileInfo(sol.DownloadedPath);
                string pathCVA = Path.Combine(fi.DirectoryName, sol.Info.Id + SOFTPAQ_CVA_FILEEXT);
                string unpackedPathCVA = isDownloadAndExtract ? Path.Combine(CfgSettings.Default.UnpackFolder(sol, null, false, DownloadFolder), sol.Info.Id + SOFTPAQ_CVA_FILEEXT) : pathCVA;
                sol.SetInfoFromCVA(pathCVA, unpackedPathCVA, isDownloadAndExtract);
            }
        }

        /// <summary>
        /// Apply Full control permission to the Administrators group and LocalSystem account, and Read/Execute permission to AuthenticatedUser, on a specified folderPath
        /// </summary>
        /// <param name="folderPath">The folder to be applied ACLs permission</param>
        private static bool ApplyACLToFolder(string folderPath)
        {
            // Returns false, after logging, when the folder is missing or reading or writing its
            // ACL fails; callers only log that result.
            try
            {
                Logger.Default.Verbose("Applying ACL to: " + folderPath);

                var dirInfo = new DirectoryInfo(folderPath);
                if (!dirInfo.Exists)
                {
                    Logger.Default.Verbose("Directory not found: " + folderPath);
                    return false;
                }
                dirInfo.Refresh();
                var dirSecurity = dirInfo.GetAccessControl();
                // Turns off inheritance from the parent while keeping the inherited entries as
                // explicit ones; the loop below then removes every rule read back, so only the
                // three rules added afterwards remain.
                dirSecurity.SetAccessRuleProtection(true, true);

                //Removing old access rights
                var rules = dirSecurity.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
                foreach (System.Security.AccessControl.AccessRule rule in rules)
                {
                    dirSecurity.RemoveAccessRule((System.Security.AccessControl.FileSystemAccessRule)rule);
                }

                // Well-known SIDs resolve without any account-name lookup, whatever the system
                // language.
                var administratorGroup = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null);
                var localSystem = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.LocalSystemSid, null);
                var authenticatedUsers = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, null);

                //Add new rules: Everything is granted to Administrators and LocalSystem, Read/Execute is granted to AuthenticatedUser (which covers Everyone & users)
                dirSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(administratorGroup, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                // Container and object inheritance make these full-control rules apply to all
                // subfolders and files.
                dirSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(localSystem, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit, System.Security.AccessControl.PropagationFlags.None, System.Security.AccessControl.AccessControlType.Allow));
                // Authenticated users get read, read-attributes, read-permissions, synchronize and
                // execute rights, but no write rights.
                dirSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(authenticatedUsers,
                    System.Security.AccessControl.FileSystemRights.ReadData
                    | System.Security.AccessControl.FileSystemRights.ReadExtendedAttributes
                    | System.Security.AccessControl.FileSystemRights.ExecuteFile
                    | System.Security.AccessControl.FileSystemRights.ReadAttributes
                    | System.Security.AccessControl.FileSystemRights.ReadPermissions
                    | System.Security.AccessControl.FileSystemRights.Synchronize,
                    System.Security.AccessControl.InheritanceFlags.ContainerInherit | System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                    System.Security.AccessControl.PropagationFlags.None,
                    System.Security.AccessControl.AccessControlType.Allow
                ));
                // Nothing changes on disk until this call writes the edited ACL.
                dirInfo.SetAccessControl(dirSecurity);

                Logger.Default.Verbose("Permissions applied successfully to " + folderPath);
                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Default.Error("Access denied for " + folderPath + ": " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                Logger.Default.Error("Failed to apply ACLs on " + folderPath + ": " + ex.Message);
                return false;
            }
        }

        #endregion Background Methods
    }
}
