/*
 * Runs a background download of an application message file and parses it against the running app
 * version. SetConnectionInfo copies repository, URL and proxy settings into the base job and
 * should be called before the job starts. DoWork then calls DownloadTextFile, which connects,
 * streams the text into a StringBuilder, reports progress and parses it, but in offline repository
 * mode nothing is downloaded. Errors are caught and stored in LastError rather than thrown. When
 * the worker finishes, the base completion runs before the optional OnCompleted callback.
 */
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    internal class CheckForUpdates : WebDownloadJob
    {
        private StringBuilder _CustomAppMsgXml;

        public CheckForUpdates(string appVersion, WebRequestParam requestParam)
            : base(null)
        {
            AppVersion = appVersion;
            RequestParam = requestParam;
        }

        public delegate void DownloadCompletedDelegate(object sender, EventArgs e);

        public string AppVersion { get; private set; }

        public Dictionary<string, DownloadJobHttp.Info> Items { get; private set; }

        public DownloadCompletedDelegate OnCompleted { get; set; }

        public void SetConnectionInfo(Properties.Settings settings)
        {
            _useRepository = settings.UseRepository;
            OfflineRepositoryPath = settings.OfflineRepositoryPath;
            OfflineCDSRelativePath = settings.OfflineCDSRelativePath;
            OfflineReferenceRelativePath = settings.OfflineReferenceRelativePath;
            OfflineKBRelativePath = settings.OfflineKBRelativePath;
            OfflineProductCatalogRelativePath = settings.OfflinePlatformListRelativePath;

            // serverHandle is empty, so the URL passed on is HTTPURL2 unchanged.
            string serverHandle = string.Empty;
            base.SetConnectionInfo(settings.OfflineRepositoryPath, settings.HTTPURL2 + serverHandle, true);
            // The proxy password is kept encrypted in settings and is decrypted only when handed
            // to SetProxyInfo.
            SetProxyInfo(settings.ProxyURL, settings.ProxyPort, settings.ProxyUser, ProtectedString.Decrypt(settings.ProxyPassword), settings.ProxyDomain);
        }

        /// <summary>
        /// Returns false on any exception, but logs the exception only when ErrorCode is
        /// file-not-found.
        /// </summary>
        private bool Connect(string filename)
        {
            bool result = false;
            try
            {
                GetAndSetWebResponse(filename);
                result = true;
            }
            catch (Exception ex)
            {
                if (ErrorCode == ErrorEnum.ERROR_FILE_NOT_FOUND)
                {
                    Logger.Default.HandledException(ex);
                }
            }

            return result;
        }

        private void DownloadTextFile(string filename, out StringBuilder outText, object sender, bool hpSign = false)
        {
            outText = new StringBuilder();
            try
            {
                string localCustomAppmsgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HPIAMsg.xml");
                // When the Debug and UseLocalRef settings are both on and HPIAMsg.xml exists
                // beside the executable, that file replaces the network download, so no progress
                // or cancellation checks happen.
                if (Properties.Settings.Default.Debug && Properties.Settings.Default.UseLocalRef && File.Exists(localCustomAppmsgPath))
                {
                    outText.Append(File.ReadAllText(localCustomAppmsgPath));
                }
                else
                {

                    // Progress is reported as 10 before connecting and 20 once a response exists.
                    // DownloadText then advances currentStep by reference, and 100 is reported at
                    // the end.
                    int currentStep = 10;
                    Logger.Default.WriteLine("Connecting to IXVEVO.com...");
                    ReportProgress(currentStep, Strings.CONNECTING);

                    //connect
                    Connect(filename);
                    // The return value of Connect is not used; success is judged by whether Job
                    // now holds a response.
                    if (!Job.HasWebResponse())
                    {
                        Logger.Default.WriteLine("Update file not found on IXVEVO.com");
                        LastError = Strings.APP_MSG_HPDOTCOM_UPDATEFILE_NOTFOUND;
                        return;
                    }

                    // Setting Cancel relies on DoWork having stored its event args in
                    // WorkEventArgs first.
                    if (CancellationPending)
                    {
                        Logger.Default.WriteLine("Cancelling IXVEVO.com download");
                        WorkEventArgs.Cancel = true;
                        return;
                    }

                    currentStep += 10;
                    ReportProgress(currentStep);

                    //download text response from server
                    using (Stream stream = Job.GetResponseStream())
                    {
                        DownloadText(stream, outText, ref currentStep, hpSign: hpSign);
                        Logger.Default.WriteLine("Download completed");
                        ReportProgress(100, Strings.COMPLETED);
                    }
                }

                //parse xml
                if (outText.Length > 0)
                {
                    // Parsing runs on both local and downloaded text. When it yields no
                    // HttpUrlDownloads, the method returns without logging completion.
                    CustomAppMsg.Parse(outText.ToString(), AppVersion);
                    if (CustomAppMsg.HttpUrlDownloads.IsNull())
                    {
                        return;
                    }

                    Logger.Default.WriteLine("XML parsing completed.");
                }
            }
            catch (Exception ex)
            {
                // Failures don't propagate, and outText keeps whatever was appended before the
                // error.
                Logger.Default.HandledException(ex);
                LastError = ex.Message;
            }
        }

        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            // Stored first because DownloadTextFile sets Cancel through it.
            WorkEventArgs = e;

            // In offline mode _CustomAppMsgXml is never assigned, so CustomAppMsgXml stays null.
            if (Properties.Settings.Default.UseRepository)
            {
                Logger.Default.WriteLine("Application update check skipped, running in offline mode.");
                return;
            }

            //Download HPIAMsg file
            DownloadTextFile("HPIAMsg.cab", out _CustomAppMsgXml, sender, hpSign: true);
        }

        protected override void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger.Default.Verbose($"CheckForUpdates RunWorkerCompleted start Thread={Thread.CurrentThread.ManagedThreadId}");

            // Base completion handling runs before the OnCompleted callback, which gets the same
            // sender and args and may be unset.
            base.RunWorkerCompleted(sender, e);

            OnCompleted?.Invoke(sender, e);
        }

        public StringBuilder CustomAppMsgXml { get { return _CustomAppMsgXml; } }
    }
}
