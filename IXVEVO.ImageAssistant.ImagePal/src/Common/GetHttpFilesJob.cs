/*
 * DoWork goes through the URLs in order. For each, it takes a job from GetDownloadJob and clones
 * it so the file gets a response of its own. It copies the content into a DownloadItem through
 * DownloadBin and records in Items, under the URL as given, either the content or the error
 * message. A failing URL is logged and passed to SetErrorCode, and the next one is still fetched;
 * a cancel stops before the next URL. SetConnectionInfo copies the repository, data server and
 * proxy settings into the job.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.Views;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Fetches a list of web files into memory (Items, by URL), or, through Download, single
    /// files into the streams given.
    /// </summary>
    internal class GetHttpFilesJob : WebDownloadJob
    {
        private const int INITIAL_MEMORY_STREAM_SIZE = 64 * 1024;

        private readonly string[] _urls;

        public GetHttpFilesJob(ProgressWindow progressWindow, string[] urls) : base(progressWindow)
        {
            _urls = urls ?? new string[0];
            Items = new Dictionary<string, DownloadJobHttp.Info>();
            // The window given must be a GetHttpFilesProgressWnd, or the casts throw; without a
            // window the bar and text stay unset.
            if (_ProgressWindow != null)
            {
                _ProgressBar = ((GetHttpFilesProgressWnd)_ProgressWindow).progressBar;
                _TextBlockDescription = ((GetHttpFilesProgressWnd)_ProgressWindow).Description;
            }
        }

        /// <summary>
        /// What each URL gave, once the job has run.
        /// </summary>
        public Dictionary<string, DownloadJobHttp.Info> Items { get; }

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
            OfflineProductCatalogRelativePath = settings.OfflinePlatformListRelativePath;
            SetConnectionInfo(settings.OfflineRepositoryPath, settings.HTTPURL2, true);
            SetProxyInfo(settings.ProxyURL, settings.ProxyPort, settings.ProxyUser, ProtectedString.Decrypt(settings.ProxyPassword), settings.ProxyDomain);
        }

        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            WorkEventArgs = e;
            for (int i = 0; i < _urls.Length && !CancellationPending; i++)
            {
                string uri = _urls[i];
                // Each URL starts at its share of the progress: of 4 URLs, the third (i = 2)
                // starts at half of DOWNLOAD_PROGRESS_COUNT.
                int percent = i * DOWNLOAD_PROGRESS_COUNT / _urls.Length;
                ReportProgress(percent, string.Format(Strings.DOWNLOADING_SOLUTION_FMT, Path.GetFileName(uri)));

                var content = new DownloadItem(INITIAL_MEMORY_STREAM_SIZE);
                try
                {
                    // GetDownloadJob may rewrite uri, and the rewritten one is opened and logged;
                    // disposing the clone closes its response or file.
                    using (var job = GetDownloadJob(ref uri).Clone())
                    {
                        job.GetAndSetWebResponse(uri);
                        using (var stream = job.GetResponseStream())
                        {
                            // The product is taken in long before the cast. It gives the file's
                            // bytes per progress step, since each file spans
                            // DOWNLOAD_PROGRESS_COUNT / URL count steps.
                            int bytesPerPercent = (int)(job.ContentLength() * _urls.Length / DOWNLOAD_PROGRESS_COUNT);
                            DownloadBin(stream, content, bytesPerPercent, ref percent);
                        }
                    }
                    // A URL listed twice keeps only the entry of its last fetch.
                    Items[_urls[i]] = new DownloadJobHttp.Info(content, null);
                }
                catch (Exception ex)
                {
                    Logger.Default.Error(uri);
                    Logger.Default.HandledException(ex);
                    SetErrorCode(ex);
                    // A failed entry holds no content, only the exception message.
                    content.Dispose();
                    Items[_urls[i]] = new DownloadJobHttp.Info(null, ex.Message);
                }
            }

            // URLs after a cancel get no entry in Items.
            if (CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
                ReportProgress(DOWNLOAD_PROGRESS_COUNT, Strings.COMPLETED);
            }
        }
    }
}
