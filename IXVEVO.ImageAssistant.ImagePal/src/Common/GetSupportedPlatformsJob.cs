/*
 * Fetches the platform list from an offline repository or a web server and turns it into a
 * SupportedPlatforms model. SetConnectionInfo has to run first, since it copies the repository
 * paths, server base address and proxy settings into the inherited WebDownloadJob state that
 * Connect relies on. Start calls DoWork directly on the caller's thread. DoWork connects, streams
 * the response text into _outXml while advancing the progress bar, and then Parse builds the model
 * from that text and sets Valid. Errors are logged and left in LastError instead of being thrown,
 * so callers check Valid or Platforms afterwards.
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
using System.Threading;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// This is a derived class of WebDownloadJob for getting supported platforms (golden xml) file info
    /// from the IXVEVO.com or offline repository
    /// </summary>
    internal class GetSupportedPlatformsJob : WebDownloadJob
    {
        private const string UPDATES_SUBDIR = "ref";

        private const string PLATFORM_LIST_FILE = "platformList.xml";

        /// <summary>
        /// Requested instead of the plain XML whenever Settings.Default.HPSign is set; the same
        /// flag is passed to DownloadText so the two choices stay in step.
        /// </summary>
        private const string PLATFORM_LIST_FILE_SIGNED = "platformList.cab";

        /// <summary>
        /// Step value sent with each noninteractive progress message from this job.
        /// </summary>
        private const double NONINTERACTIVE_STEP = 2.0;

        /// <summary>
        /// Text of the downloaded list; null until DoWork gets a response, and replaced by a new
        /// builder on each successful run.
        /// </summary>
        private StringBuilder _outXml;

        /// <summary>
        /// Built by Parse; stays null when the download or the parse fails, which makes Platforms
        /// return null.
        /// </summary>
        private SupportedPlatforms _SupportedPlatforms;

        #region Constructor

        /// <summary>
        /// True only after Parse built the model without throwing; a connection failure, a
        /// cancellation or a parse exception all leave it false.
        /// </summary>
        public bool Valid { get; private set; }

        public GetSupportedPlatformsJob(ProgressWindow progressWindow) : base(progressWindow)
        {
            Valid = false;
            // A null window means no progress UI; otherwise the window must be a
            // GetSupportedPlatformsProgressWnd or the casts below throw InvalidCastException.
            if (_ProgressWindow != null)
            {
                _ProgressBar = ((GetSupportedPlatformsProgressWnd)_ProgressWindow).progressBar;
                _TextBlockDescription = ((GetSupportedPlatformsProgressWnd)_ProgressWindow).Description;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Set connection setting using current settings
        /// </summary>
        public void SetConnectionInfo(Settings settings)
        {
            _useRepository = settings.UseRepository;
            OfflineRepositoryPath = settings.OfflineRepositoryPath;
            OfflineCDSRelativePath = settings.OfflineCDSRelativePath;
            OfflineReferenceRelativePath = settings.OfflineReferenceRelativePath;
            OfflineKBRelativePath = settings.OfflineKBRelativePath;
            // The product-catalog slot receives the platform-list relative path.
            OfflineProductCatalogRelativePath = settings.OfflinePlatformListRelativePath;
            // The offline file is the repository root joined with the platform-list relative path,
            // so root Repo and relative ref give Repo\ref.
            string filePath = Path.Combine(settings.OfflineRepositoryPath, settings.OfflinePlatformListRelativePath);
            string serverPath = string.Empty;
            // The server base is HTTPURL2 with "ref/" appended by plain concatenation, so HTTPURL2
            // must already end with its own separator.
            serverPath += "ref" + '/';
            SetConnectionInfo(filePath, settings.HTTPURL2 + serverPath, useHttps: true);
            // The stored proxy password is encrypted and is decrypted here before it reaches the
            // base class.
            SetProxyInfo(settings.ProxyURL, settings.ProxyPort, settings.ProxyUser, ProtectedString.Decrypt(settings.ProxyPassword), settings.ProxyDomain);
        }

        /// <summary>
        /// Internal method for establishing connection from the local 
        /// repository or IXVEVO.com
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private bool Connect(string filename)
        {
            // Returns true only when GetAndSetWebResponse did not throw; every exception is
            // swallowed and only a not-found error is logged. DoWork ignores this result and
            // checks Job.HasWebResponse instead.
            bool ret = false;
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
                }
            }

            return ret;
        }

        /// <summary>
        /// This is a method for background thread to start
        /// </summary>
        public void Start()
        {
            DoWork(null, new DoWorkEventArgs(null));
        }

        #endregion Public Methods
        #region Overrides

        /// <summary>
        /// Callback for a new thread to execute.The thread is initiated by call Start(), the "Thread" is uning the BackgroudLoop(...)
        /// </summary>
        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Logger.Default.Verbose($"GetSupportedPlatformsJob.DoWork Thread={Thread.CurrentThread.ManagedThreadId}");
                #region Parameter
                // Progress percent: 10 while connecting, 20 once a response exists, then advanced
                // through DownloadText by ref up to its ceiling of 100.
                int current = 10;
                #endregion
                if (_useRepository)
                {
                    Logger.Default.WriteLine("Connecting to Offline Repository... : " + DownloadJob.LogOfflineRepositoryFile);
                }
                else
                {
                    Logger.Default.WriteLine("Connecting to IXVEVO.com...");
                }
                ReportProgress(current, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.RETRIEVING_HP_DATA);
                Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.RETRIEVING_HP_DATA, 
                    NONINTERACTIVE_STEP);
                // The return value is not needed, because success is read from Job.HasWebResponse
                // just after this call.
                Connect(Settings.Default.HPSign ? PLATFORM_LIST_FILE_SIGNED : PLATFORM_LIST_FILE);

                if (!Job.HasWebResponse())
                {
                    if (ErrorCode == ErrorEnum.ERROR_FILE_NOT_FOUND)
                    {
                        Logger.Default.WriteLine("Supported platforms file not found on IXVEVO.com");
                        // Only a not-found error replaces LastError with the localized message;
                        // other failures keep whatever LastError already held.
                        LastError = Resources.Strings.APP_MSG_HPDOTCOM_PLATFORMLIST_NOTFOUND;
                    }
                    else
                    {
                        Logger.Default.WriteLine("Failed to download supported platforms file on IXVEVO.com");
                    }
                }
                else
                {
                    // In this method cancellation is checked only here, before any data is read.
                    if (CancellationPending)
                    {
                        Logger.Default.WriteLine("Cancelling IXVEVO.com download");
                        e.Cancel = true;
                    }
                    else
                    {
                        current += 10;
                        ReportProgress(current, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_PLATFORMLIST);
                        Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_PLATFORMLIST,
                            NONINTERACTIVE_STEP);

                        using (Stream receiveStream = Job.GetResponseStream())
                        {
                            _outXml = new StringBuilder();
                            DownloadText(receiveStream, _outXml, ref current, Settings.Default.HPSign, 100);
                        }
                        // Parse runs after the response stream is disposed and reads the finished
                        // text through XMLOut.
                        Parse();
                        Logger.Default.WriteLine("Download completed");

                        ReportProgress(100, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.COMPLETED);
                        Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADED,
                            NONINTERACTIVE_STEP);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown by the SupportedPlatforms constructor, is
                // logged here and its message goes into LastError, leaving Valid false.
                Logger.Default.HandledException(ex, true);
                LastError = ex.Message;
            }
            Logger.Default.Verbose($"GetSupportedPlatformsJob.DoWork end Thread={Thread.CurrentThread.ManagedThreadId}");
        }

        private void Parse()
        {
            _SupportedPlatforms = new SupportedPlatforms(XMLOut);
            Valid = true;

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// This is a View only property. It returns the XML string for the whole platform list info
        /// </summary>
        public StringBuilder XMLOut
        {
            get { return _outXml; }
        }

        /// <summary>
        /// The null-conditional access returns null before a successful Parse instead of throwing.
        /// </summary>
        public SupportedPlatforms.Platform[] Platforms { get { return _SupportedPlatforms?.Platforms; } }

        #endregion

    }
}
