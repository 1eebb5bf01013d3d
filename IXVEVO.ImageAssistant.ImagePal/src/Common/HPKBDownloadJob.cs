/*
 * Downloads KB archives into memory. It can first fetch a platform-specific KB whose name comes
 * from the TRKey, and it then fetches a shared common KB at most once per process, because the
 * IsCommonKBDownloaded flag is static. SetConnectionInfo must run first to set the repository
 * path, a server base ending in "kb/" and the proxy. DoWork holds _lock for all its network work
 * and Dispose takes the same lock, so disposal waits for a running download. The platform-specific
 * KB fills the progress bar from 10 to 50 and the common KB from 50 to 100; the final "completed"
 * report is sent even after a failure or cancellation.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Threading;
using IXVEVO.ImageAssistant.ImagePal.Views;
using System.ComponentModel;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using System.Windows;
using System.Windows.Controls;
using System.Web;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// This is a derived class of WebDownloadJob for downloading KB files from the IXVEVO.com
    /// </summary>
    internal class HPKBDownloadJob : WebDownloadJob
    {
        private const int INITIAL_MEMORY_STREAM_SIZE = 1024 * 1024; //1 MB

        private const int MAX_KB_FILENUMBER = 3;

        private const string FILE_EXT = ".zip";

        private const string FILE_EXT_SIGNED = ".cab";

        private const string KB_SUBDIR = "kb";

        private const string FILENAME_COMMON_LATEST = "latest";

        private const double NONINTERACTIVE_STEP = 1.0;

        private TRKey _ImageRefKey;

        /// <summary>
        /// Becomes true if the CommonKB is successfully downloaded
        /// </summary>
        public static bool IsCommonKBDownloaded { get; private set; } = false;

        /// <summary>
        /// The downloaded CommonKB database (binary)
        /// </summary>
        public MemoryStream CommonKB { get; private set; } = null;

        /// <summary>
        /// The downloaded PlatformSpecificKB. 
        /// When the ReferenceID is supplied, we try the exact-match platform ReferenceID first. 
        /// If not successful, try again using the ICE (Image Category Encoding) to see if there is anything under a similar but less
        /// specific category.
        /// </summary>
        public MemoryStream PlatformSpecificKB { get; private set; } = null;

        /// <summary>
        /// Becomes true if the platform specific KB is required to be downloaded
        /// </summary>
        public bool DownloadPlatformSpecificKB { get; private set; } = false;

        /// <summary>
        /// Shared by DoWork and Dispose so the base resources are not disposed while a response is
        /// being read.
        /// </summary>
        private readonly object _lock = new object();

        #region Constructor

        /// <summary>
        /// With downloadPlatformSpecificKB left false only the common KB is attempted; a non-null
        /// progWnd must be an HPKBDownloadProgressWnd or the casts throw InvalidCastException.
        /// </summary>
        public HPKBDownloadJob(ProgressWindow progWnd, TRKey imageRefKey, bool downloadPlatformSpecificKB = false) : base(progWnd)
        {
            DownloadPlatformSpecificKB = downloadPlatformSpecificKB;
            _ImageRefKey = imageRefKey;

            if (progWnd != null)
            {
                _ProgressBar = ((HPKBDownloadProgressWnd)_ProgressWindow)?.progressBar;
                _TextBlockDescription = ((HPKBDownloadProgressWnd)_ProgressWindow)?.Description;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set connection information from the application settings
        /// </summary>
        public void SetConnectionInfo(Settings settings)
        {
            // local setting only for repository
            _useRepository = settings.UseRepository;
            OfflineRepositoryPath = settings.OfflineRepositoryPath;
            OfflineCDSRelativePath = settings.OfflineCDSRelativePath;
            OfflineReferenceRelativePath = settings.OfflineReferenceRelativePath;
            OfflineKBRelativePath = settings.OfflineKBRelativePath;
            OfflineProductCatalogRelativePath = settings.OfflinePlatformListRelativePath;
            string serverPath = string.Empty;
            serverPath += KB_SUBDIR + '/';
            // Offline KB files sit under the repository root joined with the KB relative path; on
            // the server they sit under HTTPURL2 followed by "kb/".
            SetConnectionInfo(Path.Combine(settings.OfflineRepositoryPath, settings.OfflineKBRelativePath), settings.HTTPURL2 + serverPath, useHttps: true);
            SetProxyInfo(settings.ProxyURL, settings.ProxyPort, settings.ProxyUser, ProtectedString.Decrypt(settings.ProxyPassword), settings.ProxyDomain);
        }
        #endregion Public Methods

        #region private methods
        /// <summary>
        /// Returns true when a response was obtained. fileNotFound is true only for
        /// ERROR_FILE_NOT_FOUND, which lets DoWork tell a missing file, worth retrying under
        /// another name, from other failures; LastError records the message of every failure.
        /// </summary>
        private bool Connect(string filename, out bool fileNotFound)
        {
            bool ret = false;
            fileNotFound = false;
            try
            {
                GetAndSetWebResponse(filename);
                ret = true;
            }
            catch (Exception ex)
            {
                if (ErrorCode == ErrorEnum.ERROR_FILE_NOT_FOUND)
                {
                    Logger.Default.HandledException(ex, true);
                    fileNotFound = true;
                }
                LastError = ex.Message;
            }
            return ret;
        }
        #endregion


        #region Overrides

        /// <summary>
        /// Callback for a new thread to execute. The thread is uning the BackgroudLoop(...)
        /// </summary>
        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            WorkEventArgs = e;

            lock (_lock)
            {
                try
                {
                    #region Parameters
                    string filename;
                    // Progress percent shared by both downloads and advanced by DownloadBin
                    // through ref.
                    int percent = 0;
                    bool fileNotFound;
                    #endregion

                    Logger.Default.WriteLine(_useRepository ? "Connecting to Offline Repository... : " + DownloadJob.LogOfflineRepositoryFile :
                        "Connecting to IXVEVO.com...");
                    Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.RETRIEVING_HP_DATA, 
                        NONINTERACTIVE_STEP);

                    #region Try to get KB

                    // try to get IXVEVO platform specific KB, maybe not exist, we must success for common kb.
                    string platformKbFolder = "sysids/";
                    string legacyFilename = null;
                    string cdsFilename = null;
                    // Filenames returns the new-format name and outputs the legacy name, with the
                    // extension following HPSign; with a null _ImageRefKey all three names stay
                    // null.
                    filename = _ImageRefKey?.Filenames(Settings.Default.HPSign ? FILE_EXT_SIGNED : FILE_EXT, out legacyFilename, out cdsFilename);
                    bool connected = false;

                    // When the platform-specific KB is not requested, connected stays false and
                    // PlatformSpecificKB stays null.
                    if (DownloadPlatformSpecificKB)
                    {
                        // Try new-format first
                        connected = Connect(platformKbFolder + filename, out fileNotFound);
                        // Try legacy format
                        if (!connected && fileNotFound && !String.Equals(filename, legacyFilename, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // The legacy name is tried only after a not-found error and only when
                            // it differs, ignoring case, from the new-format name, so the same
                            // file is not requested twice.
                            connected = Connect(platformKbFolder + legacyFilename, out fileNotFound);
                        }
                    }


                    if (connected)
                    {
                        percent += 10;
                        ReportProgress(percent, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_KB);
                        Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_KB,
                            NONINTERACTIVE_STEP);

                        // Created before reading, so after a failure partway through the stream
                        // keeps whatever arrived and is no longer null; the 1 MB capacity only
                        // avoids early regrowth.
                        PlatformSpecificKB = new MemoryStream(INITIAL_MEMORY_STREAM_SIZE);
                        using (Stream receiveStream = Job.GetResponseStream())
                        {
                            // The per-chunk size is the content length split over the progress
                            // points still left before 50, so the platform-specific KB fills the
                            // first half of the bar; with percent at 10 that is ContentLength / 40.
                            DownloadBin(receiveStream, PlatformSpecificKB, (int)(Job.ContentLength() / ((50 - percent))), ref percent,
                                Settings.Default.HPSign);
                        }
                    }
                    #endregion Try to get IXVEVO platform specific KB

                    #region Download common KB (this exists always, unless it is already downloaded once)
                    // Skipped when an earlier job in this process already downloaded the common
                    // KB; that job's CommonKB belongs to it, so this instance's CommonKB stays
                    // null.
                    if (!IsCommonKBDownloaded)
                    {
                        string commonKBFileName = FILENAME_COMMON_LATEST;
                        // The common KB always starts at 50, whatever point the platform-specific
                        // download reached.
                        percent = 50;
                        // Clears any error left by the platform-specific attempts so only
                        // common-KB errors remain.
                        LastError = string.Empty; // reset once again
                        // The not-found flag is discarded; the outcome is read from
                        // Job.HasWebResponse below.
                        Connect("common/" + commonKBFileName + 
                            (Settings.Default.HPSign ? FILE_EXT_SIGNED : FILE_EXT), out _);

                        if (!Job.HasWebResponse())
                        {
                            if (PlatformSpecificKB == null) // only report the last error of common if there's no platform-specific KB found
                            {
                                LastError = Resources.Strings.DB_NOT_FOUND;
                            }
                        }
                        else
                        {
                            if (CancellationPending)
                            {
                                Logger.Default.WriteLine("Cancelling IXVEVO.com download");
                                e.Cancel = true;
                            }
                            else
                            {
                                ReportProgress(percent, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_KB);
                                Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_KB,
                                    NONINTERACTIVE_STEP);

                                CommonKB = new MemoryStream(INITIAL_MEMORY_STREAM_SIZE);
                                using (var receiveStream = Job.GetResponseStream())
                                {
                                    // Bytes per progress point are the content length over the 50
                                    // points left, so a 5,000,000-byte file gives 100,000 bytes
                                    // per point.
                                    DownloadBin(receiveStream, CommonKB, (int)(Job.ContentLength() / ((100 - percent))), ref percent,
                                        Settings.Default.HPSign);
                                }

                                // The static flag is set only for an uncancelled download, so
                                // after a cancelled run the next job fetches the common KB again.
                                if (!CancellationPending)
                                {
                                    IsCommonKBDownloaded = true;
                                }
                                else
                                {
                                    Logger.Default.WriteLine("Cancelling IXVEVO.com download");
                                    e.Cancel = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when an earlier job already fetched the common KB; any error
                        // left by the platform-specific attempt is cleared here.
                        LastError = string.Empty; // no error if download platform-spectific KB is not required
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // Exceptions from connecting or reading either stream land here; a partly
                    // filled stream keeps what it received.
                    Logger.Default.HandledException(ex, true);
                    LastError = ex.Message;
                }
            }

            // Runs after the lock is released and regardless of the outcome, so the bar always
            // ends at 100 and callers must check LastError and the KB streams.
            Logger.Default.WriteLine("Download completed");
            ReportProgress(100, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.COMPLETED);
            Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADED,
                NONINTERACTIVE_STEP);
        }

        /// <summary>
        /// Taking _lock makes disposal wait until any DoWork in progress has left its locked
        /// section.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            lock (_lock)
            {
                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
