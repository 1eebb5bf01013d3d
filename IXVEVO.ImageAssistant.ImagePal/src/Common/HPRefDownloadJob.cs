/*
 * Downloads the reference XML for one TRKey, then its companion CDS XML, as text into OutXML and
 * OutXMLCDS. SetConnectionInfo must run first to set the repository paths, the server base and the
 * proxy. DoWork calls Connect in a loop: a not-found error on the new-format name retries under
 * the legacy name and may then bump the key's service pack, while any other error stops the loop
 * at once. The CDS file is optional and a failure to get it is hidden. ProgressPercent,
 * ProgressMax, ReferenceKey and the virtual OnDownloadCompleted let a subclass run several keys on
 * one progress bar.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Threading;
using System.ComponentModel;
using IXVEVO.ImageAssistant.ImagePal.Views;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// This is a derived class of WebDownloadJob for downloading platform/image reference files from the IXVEVO.com
    /// </summary>
    internal class HPRefDownloadJob : WebDownloadJob
    {

        /// <summary>
        /// Cap for the service-pack retry in DoWork; at 0, an unset or non-negative service pack
        /// ends the retries at once.
        /// </summary>
        private const int MAX_SERVICE_PACK_NUMBER = 0;

        private const double NONINTERACTIVE_STEP = 1.0;

        /// <summary>
        /// Public so a subclass can pass it by ref to a completion handler; replaced with a new
        /// builder on each successful main download.
        /// </summary>
        public StringBuilder OutXML;

        /// <summary>
        /// Replaced only after the CDS response is obtained, so a failed CDS download leaves the
        /// previous value in place.
        /// </summary>
        public StringBuilder OutXMLCDS;

        /// <summary>
        /// Read by Connect on each attempt; DoWork may change its service pack and a subclass may
        /// swap the key between runs.
        /// </summary>
        protected TRKey ReferenceKey;

        /// <summary>
        /// Current bar position, advanced by DownloadText through ref and never reset by DoWork, so
        /// repeated runs continue from where the last one stopped.
        /// </summary>
        protected int ProgressPercent;

        /// <summary>
        /// Upper bound of this run's share of the bar, in units where int.MaxValue is 100 percent.
        /// </summary>
        protected int ProgressMax;
        
        #region Constructor
        public HPRefDownloadJob(ProgressWindow progWnd, TRKey trKey, WebRequestParam requestParam) : base(progWnd)
        {
            ReferenceKey = trKey;
            RequestParam = requestParam;
            // A non-null progWnd must be an HPRefDownloadProgressWnd or the casts throw
            // InvalidCastException.
            if (progWnd != null)
            {
                _ProgressBar = ((HPRefDownloadProgressWnd)_ProgressWindow).progressBar;
                _TextBlockDescription = ((HPRefDownloadProgressWnd)_ProgressWindow).Description;
            }

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Set connection information using the application setting info
        /// </summary>
        public void SetConnectionInfo(Settings settings)
        {
            // offline repository info
            _useRepository = settings.UseRepository;
            OfflineRepositoryPath = settings.OfflineRepositoryPath;
            OfflineReferenceRelativePath = settings.OfflineReferenceRelativePath;
            OfflineCDSRelativePath = settings.OfflineCDSRelativePath;

            string serverPath = string.Empty;
            serverPath += "ref" + '/';
            // No offline file path is passed; the server base is HTTPURL2 with "ref/" appended.
            SetConnectionInfo(string.Empty, settings.HTTPURL2 + serverPath, useHttps: true);

            SetProxyInfo(settings.ProxyURL, settings.ProxyPort, settings.ProxyUser, ProtectedString.Decrypt(settings.ProxyPassword), settings.ProxyDomain);
        }

        #endregion Public Methods

        #region Overrides
        /// <summary>
        /// Internal method for establishing connection from the local 
        /// repository or IXVEVO.com
        /// </summary>
        /// <param name="tryOtherFilename">a referencing bool argument that will become true if alternate filename should by used to connect to IXVEVO.com webserver</param>
        /// <returns></returns>
        private bool Connect(out bool tryOtherFilename, ref string legacyFilename,  out string fileCDS)
        {
            string keyLegacyFilename = string.Empty;
            string filename = string.Empty;
            bool ret = false;
            tryOtherFilename = false;
            // Cleared on every attempt so only the latest failure is reported.
            LastError = string.Empty;
            fileCDS = null;
            
            try
            {
                // An empty legacyFilename means a fresh attempt: names are derived from
                // ReferenceKey, with the extension following HPSign, and the CDS name is output. A
                // supplied legacy name is used as is and fileCDS stays null.
                if (String.IsNullOrEmpty(legacyFilename))
                {
                    filename = ReferenceKey.Filenames(Settings.Default.HPSign ? ".cab" : ".xml", out keyLegacyFilename, out fileCDS);
                }
                else
                {
                    filename = legacyFilename;
                }
                GetAndSetWebResponse(filename);
                ret = true;
            }
            catch (Exception ex)
            {
                if (ErrorCode == ErrorEnum.ERROR_FILE_NOT_FOUND)
                {
                    Logger.Default.HandledException(ex, true);
                    tryOtherFilename = true;
                    // After a failed new-format name, legacyFilename becomes the key's legacy name
                    // for the next attempt. After a failed legacy name, keyLegacyFilename is still
                    // empty, so legacyFilename is reset to empty and the next loop pass goes to
                    // the service-pack step.
                    if (!String.Equals(filename, keyLegacyFilename, StringComparison.CurrentCultureIgnoreCase))
                    {
                        legacyFilename = keyLegacyFilename;
                    }
                }
                LastError = ex.Message;
            }
            return ret;
        }

        /// <summary>
        /// Reports the completion of the download
        /// </summary>
        protected virtual void OnDownloadCompleted(int percent)
        {
            ReportProgress(percent, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.COMPLETED);
        }

        /// <summary>
        /// Callback for a new thread to execute. The thread is uning the BackgroudLoop(...)
        /// </summary>
        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            WorkEventArgs = e;
            try
            {
                #region Parameter Setting
                string fileCDS = null;
                string legacyFilename = null;
                bool tryOtherFilename = false;
                int servicePack = 0;

                // 0 means no share was assigned, so the whole bar is used.
                if (ProgressMax == 0) ProgressMax = int.MaxValue;
                #endregion
                Logger.Default.WriteLine(_useRepository ? "Connecting to Offline Repository... : " + DownloadJob.LogOfflineRepositoryFile : "Connecting to IXVEVO.com...");
                ReportProgress(ProgressPercent, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.RETRIEVING_HP_DATA);
                Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.RETRIEVING_HP_DATA,
                    NONINTERACTIVE_STEP);


                // try repeatedly with SoftPaqs until the Service Pack has a successful download
                string fileToTry = null;
                // Connect sets tryOtherFilename only on a not-found error and may swap in the root filename,
                // so the loop runs once more under the alternate name and ends when no alternate
                // is left.
                while (!Connect(out tryOtherFilename, ref legacyFilename, out fileCDS))
                {

                    // Legacy attempts output a null CDS name, so the name from the last fresh
                    // attempt is kept here.
                    if (Extensions.IsNotNull(fileCDS)) fileToTry = fileCDS;

                    // Any failure other than not-found ends the loop with no further attempts.
                    if (!tryOtherFilename) // meaning connection was successful but some other problem
                        break;
                    if (String.IsNullOrEmpty(legacyFilename)) // switch to legacy-name dl attempt
                    {
                        // The service-pack step stops when ServicePack is set but not numeric, or
                        // when the parsed value already reaches MAX_SERVICE_PACK_NUMBER; an unset
                        // ServicePack leaves servicePack at 0.
                        if ((!String.IsNullOrEmpty(ReferenceKey.ServicePack) && (!int.TryParse(ReferenceKey.ServicePack, out servicePack))) || (servicePack >= MAX_SERVICE_PACK_NUMBER))
                            break;//we don't have service pack itself, don't try to downloading it, just like reference437892 doesn't exist
                        ReferenceKey.SetServicePack(servicePack + 1);
                    }
                    // maybe multiple files are available, just try all of X
                }
                // Falls back to the remembered CDS name when the final attempt used the legacy
                // name.
                fileCDS = Extensions.IsNull(fileCDS) ? fileToTry : fileCDS;
                if (!Job.HasWebResponse())
                {
                    if (ErrorCode == ErrorEnum.ERROR_FILE_NOT_FOUND)
                    {
                        Logger.Default.WriteLine("No matching configuration found on IXVEVO.com");
                        LastError = Resources.Strings.APP_MSG_HPDOTCOM_CONFIGNOTFOUND;
                    }
                    else
                    {
                        Logger.Default.WriteLine("Failed to download a reference file on IXVEVO.com");
                        Logger.Default.WriteLine(string.Format("Last Error: {0} ErrorCode = {1}", LastError, ErrorCode));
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
                        /// try downloading reference file form IXVEVO.com
                        OutXML = new StringBuilder();
                        ReportProgress(ProgressPercent, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_CONFIG_INFO);
                        Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_CONFIG_INFO,
                            NONINTERACTIVE_STEP);

                      
                        // Ceiling of this run's share as a percent: the default int.MaxValue gives
                        // 100, and a quarter share of 536870911 gives 24.99999... rounded up to
                        // 25.
                        int newIntPercent = (int)Math.Ceiling(ProgressMax*100.0 / int.MaxValue);
                        using (Stream receiveStream = Job.GetResponseStream())
                        {
                            // The main XML fills the first half of the remaining range: going from
                            // 0 towards 25, it stops at (25 - 0) / 2 + 0 = 12.
                            DownloadText(receiveStream, OutXML, ref ProgressPercent, Settings.Default.HPSign, (newIntPercent - ProgressPercent)/2 + ProgressPercent);  
                          
                        }
                        // The CDS file is optional: any failure fetching or reading it is
                        // swallowed and LastError is cleared, so the main XML still counts as a
                        // success.
                        try
                        {
                            GetAndSetWebResponse(fileCDS);
                            OutXMLCDS = new StringBuilder();

                            ReportProgress(ProgressPercent, global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_CONFIG_INFO);
                            Utilities.SendNoninteractiveProgressMessage(global::IXVEVO.ImageAssistant.ImagePal.Resources.Strings.DOWNLOADING_CONFIG_INFO,
                                NONINTERACTIVE_STEP);


                            using (Stream receiveStream = Job.GetResponseStream())
                            {
                                DownloadText(receiveStream, OutXMLCDS, ref ProgressPercent, 
                                    Settings.Default.HPSign, newIntPercent);
                            }
                        }
                        catch
                        {
                            LastError = string.Empty;
                        }
                        // Virtual, so a subclass can hold back the completed report until its last
                        // key.
                        OnDownloadCompleted(newIntPercent);
                        Logger.Default.WriteLine("Download completed");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from reading the main XML end here; OutXML keeps whatever text had
                // arrived.
                Logger.Default.HandledException(ex, true);
                LastError = ex.Message;
            }
        }
        #endregion

        public StringBuilder XMLOut
        {
            get { return OutXML; }
        }
        public StringBuilder XMLOutCDS
        {
            get { return OutXMLCDS; }
        }
    }
}
