/*
 * Downloads content for background jobs from either an HTTP source or an offline repository,
 * reports progress, checks whether the internet is reachable and verifies RSA signatures on
 * downloaded data. SetConnectionInfo must run first, because it builds the inner DownloadJob that
 * GetAndSetWebResponse, Download and DownloadText all read from. The DownloadBin overloads stream
 * the response in 2048-byte reads, update per-call and shared progress counters and stop on
 * cancellation. Signed payloads are passed to ProcessHPSignFileCab, which rewrites the output with
 * the verified content. The static fields _hasConnection and _connectionTestUrl are shared by
 * every instance: CheckInternet and CheckInternetConnectionList write them, and
 * HasInternetConnection and SendAnalytics read them. WebRequestParam builds the query string that
 * is appended to request URLs, using static version and target values that must be set beforehand.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;

using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using AccessType = IXVEVO.ImageAssistant.ImagePal.Models.Softpaq.AccessType;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;
using IXVEVO.ImageAssistant.ImagePal.Views;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Background job for downloading
    /// </summary>
    public abstract class WebDownloadJob : BackgroundJob
    {
        /// <summary>
        /// Checks for connection status - should only be set here.
        /// </summary>
        private static bool? _hasConnection;

        /// <summary>
        /// Used to check connection - should only be set in CheckInternetConnectionList(...)
        /// </summary>
        private static string _connectionTestUrl;

        /// <summary>
        /// Suffix of signature files. Zip entries are matched against it case-insensitively, and
        /// VerifyWithHPExternalSignature appends it directly to a file path to find the sibling
        /// signature file.
        /// </summary>
        public const string DOWNLOAD_FILE_HPSIGN_EXT = ".hpsign";

        /// <summary>
        /// The maximum number of concurrent connections when downloading multiple update or SoftPaqs.
        /// </summary>
        public const uint CONNECTION_LIMIT = 5;

        /// <summary>
        /// Maximum of 100 download progress count
        /// </summary>
        public const int DOWNLOAD_PROGRESS_COUNT = 100;

        /// <summary>
        /// Sixty seconds in milliseconds (60 * 1000 = 60000).
        /// </summary>
        public const int DEFAULT_TIMEOUT = 60 * 1000;

        /// <summary>
        /// Number of bytes to read when download to the memory
        /// </summary>
        private const int NUM_BYTES_TO_READ = 2048;

        /// <summary>
        /// Read only inside CreateDownloadJob, so it must be set before SetConnectionInfo for the
        /// repository-or-HTTP choice to take effect.
        /// </summary>
        protected bool _useRepository;

        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        [DllImport("wininet.dll", EntryPoint = "InternetCheckConnection", SetLastError = true)]
        private static extern bool InternetCheckConnection(string url, int flag, int ReservedValue);

        /// <summary>
        /// Set only through SetConnectionInfo, which also rebuilds Job from it.
        /// </summary>
        public string UrlHttp { get; private set; }
        public string UrlOffline { get; private set; }
        /// <summary>
        /// Passed to the offline repository job at creation time, so subclasses must set this
        /// before calling SetConnectionInfo.
        /// </summary>
        public string OfflineRepositoryPath { get; protected set; }
        public string OfflineReferenceRelativePath { get; protected set; }

        public string OfflineProductCatalogRelativePath { get; protected set; }
        public string OfflineKBRelativePath { get; protected set; }
        public string OfflineCDSRelativePath { get; protected set; }
        public bool UseHttps { get; private set; }
        /// <summary>
        /// Null until SetConnectionInfo runs and again after disposal. SetProxyInfo,
        /// GetAndSetWebResponse, DownloadText and GetDownloadJob dereference it without a null
        /// check.
        /// </summary>
        protected DownloadJob Job { get; private set; }
        /// <summary>
        /// Handed to the HTTP job when it is created and used by SendAnalytics to build the usage
        /// URL, so it must be set before either.
        /// </summary>
        public WebRequestParam RequestParam { get; protected set; }

        // For calculate overall downloading progress.
        private volatile int _OverallProgressSoFar;
        /// <summary>
        /// Sum of the progress units of all downloads that share this object; for example, three
        /// downloads of 100 units give 300. The file overload of DownloadBin skips progress reports
        /// while this is zero.
        /// </summary>
        protected int OverallProgressTotal; // Same for all. Set by caller.
        /// <summary>
        /// Every read and write goes through a per-instance lock, so downloads running on several
        /// threads can update one shared counter.
        /// </summary>
        protected int OverallProgressSoFar
        {
            get
            {
                lock (_SyncOverallProgressSoFar)
                    return _OverallProgressSoFar;
            }
            set
            {
                lock (_SyncOverallProgressSoFar)
                    _OverallProgressSoFar = value;
            }
        }
        /// <summary>
        /// Per-instance lock object guarding _OverallProgressSoFar.
        /// </summary>
        private object _SyncOverallProgressSoFar = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="WebDownloadJob" /> class.
        /// </summary>
        /// <param name="progressWindow">The progress window.</param>
        public WebDownloadJob(ProgressWindow progressWindow) : base(progressWindow)
        {
            // Only acts while no connection result is cached yet. In repository mode the cache is
            // seeded with true, so a silent-mode HasInternetConnection returns true without
            // probing; otherwise the cache stays null and the first check probes the network.
            if (_hasConnection == null)
            {
                // Optimistically assume internet.
                if (Properties.Settings.Default.UseRepository)
                {
                    _hasConnection = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // _Disposed comes from the base class; a second Dispose call returns here without
            // touching Job.
            if (_Disposed) return;

            if (disposing)
            {
                // The inner job is disposed only on explicit disposal, not from a finalizer path.
                Job?.Dispose();
                Job = null;
            }

            // call the base class implementation
            base.Dispose(disposing);
        }

        /// <summary>
        /// Rebuilds Job from the current connection properties, disposing any previous job first so
        /// that repeated SetConnectionInfo calls leave one live job.
        /// </summary>
        private void CreateDownloadJob()
        {
            // Clear previous one
            Job?.Dispose();

            // Repository mode uses the offline URL and relative paths; otherwise the HTTP URL, the
            // HTTPS flag and RequestParam are used.
            if (_useRepository)
            {
                Job = new DownloadJobOfflineRepository(UrlOffline, OfflineRepositoryPath, OfflineReferenceRelativePath, OfflineCDSRelativePath);
            }
            else
            {
                Job = new DownloadJobHttp(UrlHttp, UseHttps, RequestParam);
            }
        }

        /// <summary>
        /// Stores the three connection values, then rebuilds Job. Call it again after changing any
        /// of them, because existing jobs keep the values they were built with.
        /// </summary>
        public virtual void SetConnectionInfo(string urlOffline, string urlHttp, bool useHttps = true)
        {
            UrlHttp = urlHttp;
            UseHttps = useHttps;
            UrlOffline = urlOffline;
            CreateDownloadJob();
        }

        public virtual void SetProxyInfo(string url, uint port, string username, SecureString password, string domain)
        {
            // Forwards to the current Job, so it only affects downloads made through this job or
            // through clones taken after this call.
            Job.SetProxyInfo(url, port, username, password, domain);
        }

        /// <summary>
        /// Joins Job.URL and filename with no separator, so filename must carry any needed slash.
        /// Only a WebException is logged and recorded into ErrorCode and LastError, then rethrown
        /// so the caller still sees the failure.
        /// </summary>
        protected void GetAndSetWebResponse(string filename)
        {
            try
            {
                Job.GetAndSetWebResponse(Job.URL + filename);
            }
            catch (WebException e)
            {
                Logger.Default.Error($"GetAndSetWebResponse exception {e.Message}");
                SetErrorCode(e);
                throw;
            }
        }

        /// <summary>
        /// Passes an absolute URI straight to Job and returns its result; unlike
        /// GetAndSetWebResponse, it records no error code.
        /// </summary>
        protected object GetWebResponseFromUri(string uri)
        {
            return Job.GetAndSetWebResponse(uri);
        }

        /// <summary>
        /// Download text from HTTP context
        /// </summary>
        /// <param name="responseStream">HTTP response stream</param>
        /// <param name="outText">Text output from the HTTP response stream</param>
        /// <param name="percent">Current progress percent</param>
        /// <param name="hpSign">Download hp signature file (.hpsign)</param>
        /// <param name="maxPercent">Maximal percent this job can achieve</param>
        protected void DownloadText(Stream responseStream, StringBuilder outText, ref int percent, bool hpSign = false, int maxPercent = DOWNLOAD_PROGRESS_COUNT)
        {
            using (var stream = new DownloadItem(1024 * 1024))
            {
                // Spreads the remaining percentage over the content length. For example, 500000
                // bytes with percent 0 and maxPercent 100 gives 5000 bytes per percent. When
                // percent has already reached maxPercent the value is 0, which turns off
                // increments in DownloadBin.
                var bytesPerPercent = maxPercent > percent ? (int)(Job.ContentLength() / (maxPercent - percent)) : 0;
                DownloadBin(responseStream, stream, bytesPerPercent, ref percent, hpSign);
                // The buffered bytes are written into outText before the DownloadItem is disposed.
                stream.ToString(outText);
            }
        }

        /// <summary>
        /// Parse the memory storage of hp sign zip file
        /// </summary>
        /// <param name="streamSrc">Input hp sign zip file stream</param>
        /// <param name="outStream"></param>
        private void ProcessHPSignFileZip(MemoryStream streamSrc, MemoryStream outStream)
        {
            // Two passes over the archive: first find the signature entry, then verify and copy
            // the first content entry.
            using (var archive = new ZipArchive(streamSrc))
            {
                byte[] hpSignature = null;
                bool isSigned = false;

                // step 1: get the signature file
                foreach (var item in archive.Entries)
                {
                    // The first entry with the signature suffix wins; any later signature entries
                    // are ignored.
                    if (item.FullName.EndsWith(DOWNLOAD_FILE_HPSIGN_EXT, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Default.WriteLine("Extracting IXVEVO signature file '{0}'", item.FullName);
                        using (var stream = item.Open())
                        {
                            using (var mem = new MemoryStream())
                            {
                                stream.CopyTo(mem);
                                hpSignature = mem.ToArray();
                                break;
                            }
                        }
                    }
                }

                // Failure: broken signature file
                if (null == hpSignature)
                    return;

                // step 2: get target file in zip
                foreach (var item in archive.Entries)
                {
                    // Only the first non-signature entry is examined, because both the failure
                    // path and the success path break out of the loop.
                    if (!item.FullName.EndsWith(DOWNLOAD_FILE_HPSIGN_EXT, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Default.WriteLine("Extracting content file '{0}'", item.FullName);

                        // verify signature
                        using (var stream = item.Open())
                        {
                            isSigned = VerifyFileSignedByHP(stream, hpSignature);
                        }

                        if (!isSigned)
                        {
                            break;
                        }

                        // copy memory
                        using (var stream = item.Open())
                        {
                            // Clears the output so that the verified content replaces whatever
                            // bytes the stream held before.
                            outStream.SetLength(0);
                            stream.CopyTo(outStream);
                            break;
                        }                        
                    }
                }

                // With no signature entry the method has already returned, leaving outStream
                // unchanged. A failed check, or an archive with no content entry, ends here with
                // InvalidDataException.
                if (!isSigned)
                {
                    Logger.Default.WriteLine("ERROR: Corrupted/Invalid signature");
                    throw new InvalidDataException();
                }
            }
        }

        /// <summary>
        /// Parse the memory storage of hp sign cab file
        /// </summary>
        /// <param name="streamSrc">Input hp sign cab file stream</param>
        /// <param name="outStream"></param>
        private void ProcessHPSignFileCab(MemoryStream streamSrc, MemoryStream outStream)
        {
            // Files added to a TempFileCollection are deleted when it is disposed, so the
            // temporary cab lives only for this method.
            using (var tmpCab = new TempFileCollection())
            {
                // Generates a temporary path ending in .cab, because the signature check and
                // extraction both work from a file on disk.
                var fileName = tmpCab.AddExtension("cab");
                try
                {
                    // write memory cab to temporary file
                    outStream.SetLength(0);
                    // The caller's copy leaves the source at its end, so the position is rewound
                    // before the bytes are written out.
                    streamSrc.Position = 0;
                    // File.OpenWrite does not truncate; here the path is freshly generated.
                    using (var fs = File.OpenWrite(fileName))
                    {
                        streamSrc.CopyTo(fs);
                    }
                }
                catch (Exception e)
                {
                    // Any failure while writing is reported as InvalidDataException, with
                    // outStream already emptied so no unverified bytes remain.
                    Logger.Default.WriteLine("ERROR: Corrupted/Invalid signature");
                    Logger.Default.WriteLine(e);
                    outStream.SetLength(0);
                    throw new InvalidDataException(e.Message, e);
                }

                Logger.Default.WriteLine("Verifying cab signature/authenticode");

                // verify signed or not
                var file = new Softpaq(fileName);
                // A Softpaq over the temp file must report IsSignedByHP, otherwise the download is
                // rejected before anything is extracted.
                if (!file.IsSignedByHP)
                {
                    Logger.Default.WriteLine("ERROR: Corrupted/Invalid signature");
                    throw new InvalidDataException();
                }

                // copy target cab into memory to continue further process
                try
                {
                    // Every extracted entry is appended to outStream in extraction order; the
                    // stream was emptied earlier, so it ends up holding only cab contents.
                    using (var fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        using (var cab = new CabFile(fileStream))
                        {
                            cab.ExtractFiles(entry =>
                            {
                                Logger.Default.WriteLine("Extracting content file '{0}'", entry.Name);

                                entry.Data.CopyTo(outStream);
                            });
                        }
                    }
                }
                catch(Exception e)
                {
                    // Extraction errors follow the same rule as write errors: empty the output,
                    // then wrap the error as InvalidDataException.
                    Logger.Default.WriteLine("ERROR: Corrupted/Invalid signature");
                    Logger.Default.WriteLine(e);
                    outStream.SetLength(0);
                    throw new InvalidDataException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Download binary from HTTP context
        /// </summary>
        /// <param name="responseStream">HTTP response stream</param>
        /// <param name="outStream">Download storage in the memory</param>
        /// <param name="bytesPerPercent">The total downloaded bytes a single percentage</param>
        /// <param name="currentPercent">Current progress percent</param>
		/// <param name="hpSign">Download hp signature file (.hpsign)</param>
        protected void DownloadBin(Stream responseStream, MemoryStream outStream, int bytesPerPercent, ref int currentPercent, bool hpSign = false)
        {
            // Reads in 2048-byte chunks until Read returns 0. The final zero-length write is
            // harmless.
            var buffer = new byte[NUM_BYTES_TO_READ];
            var downloadedBytes = 0;
            var bytesFetched = 0;
            do
            {
                bytesFetched = responseStream.Read(buffer, 0, NUM_BYTES_TO_READ);
                downloadedBytes += bytesFetched;
                // Carries leftover bytes forward between chunks. With 5000 bytes per percent,
                // three 2048-byte reads reach 6144, which adds 1 percent and keeps 1144 toward the
                // next. The 100 cap is checked only before adding.
                if (bytesPerPercent > 0 && currentPercent < DOWNLOAD_PROGRESS_COUNT && downloadedBytes >= bytesPerPercent)
                {
                    currentPercent += downloadedBytes / bytesPerPercent;
                    downloadedBytes %= bytesPerPercent;
                }
                outStream.Write(buffer, 0, bytesFetched);

                // Reports after every chunk, even when the percent has not changed.
                ReportProgress(currentPercent);

                // On cancellation the job's Cancel flag is set and reading stops, leaving the
                // bytes read so far in outStream.
                if (CancellationPending)
                {
                    WorkEventArgs.Cancel = true;
                    break;
                }
            }
            while (bytesFetched > 0);

            // Handle hp sign file
            if (!hpSign)
                return;

            // Copies the downloaded bytes into a separate stream, because ProcessHPSignFileCab
            // clears and refills outStream with the extracted content. The copy is pre-sized to
            // the current capacity.
            MemoryStream inputStream = new MemoryStream(outStream.Capacity);
            outStream.Position = 0;
            outStream.CopyTo(inputStream);
            // ProcessHPSignFileCab rewinds the copy itself, so its position after CopyTo does not
            // matter here.
            ProcessHPSignFileCab(inputStream, outStream);
        }


        /// <summary>
        /// Download the content from the given URI.
        /// </summary>
        /// <param name="responseStream">Response Stream</param>
        /// <param name="outStream">Output File Stream</param>
        /// <param name="downloadProgressCount">Progress will update this many times</param>
        /// <param name="dwnlJob"></param>
        /// <param name="displayName"></param>
        protected void DownloadBin(Stream responseStream, FileStream outStream, int downloadProgressCount, DownloadJob dwnlJob = null, string displayName = null)
        {
            var buffer = new byte[NUM_BYTES_TO_READ];
            var bytesFetched = 0;

            // Uses the content length of the job that actually made the request when one is given;
            // otherwise Job is used.
            long totalDownloadSize = dwnlJob == null ? Job.ContentLength() : dwnlJob.ContentLength();
            // For example, 1000000 bytes over 100 counts gives 10000 bytes per unit. A total below
            // the count gives 0, which suppresses per-chunk progress. downloadProgressCount must
            // be nonzero or this division throws.
            long bytesPerProgress = totalDownloadSize / downloadProgressCount;
            long bytesSoFar = 0;
            string totalDownloadSizeStr = SizeToString(totalDownloadSize);
            int lastProgress = 0, currentProgress = 0;
            try
            {

                do
                {
                    bytesFetched = responseStream.Read(buffer, 0, NUM_BYTES_TO_READ);
                    outStream.Write(buffer, 0, bytesFetched);

                    bytesSoFar += bytesFetched;

                    if (bytesPerProgress > 0 && OverallProgressTotal > 0)
                    {
                        // With 10000 bytes per unit, 25000 bytes so far gives 2 units. Only the
                        // difference from lastProgress is added to the shared counter, so no unit
                        // is counted twice.
                        currentProgress = (int)(bytesSoFar / bytesPerProgress);
                        if (currentProgress > lastProgress)
                        {
                            OverallProgressSoFar += currentProgress - lastProgress;
                            lastProgress = currentProgress;
                        }

                        // Converts shared units to a percentage; for example, 150 of 300 gives 50.
                        // A formatted message with both sizes is sent only when a display name is
                        // given.
                        ReportProgress(
                            OverallProgressSoFar * DOWNLOAD_PROGRESS_COUNT / OverallProgressTotal,
                            string.IsNullOrEmpty(displayName) ? null : String.Format(Resources.Strings.DOWNLOADING_SOLUTION_WITH_SIZE_FMT,
                                displayName.Trim(),
                                SizeToString(bytesSoFar),
                                totalDownloadSizeStr),
                            displayName
                        );
                    }

                    if (CancellationPending)
                    {
                        WorkEventArgs.Cancel = true;
                        break;
                    }
                }
                while (bytesFetched > 0);
            }
            catch
            {
                // If reading or writing throws, the units this call has added are taken back out,
                // so the shared counter reflects only finished downloads. The exception is then
                // rethrown.
                OverallProgressSoFar -= lastProgress;
                throw;
            }
            // Tops up to exactly downloadProgressCount units per call, so the overall total is
            // reached even when the length rounds down, is too small for per-chunk progress, or
            // the download was cancelled.
            if (lastProgress < downloadProgressCount)
            {
                OverallProgressSoFar += downloadProgressCount - lastProgress;
            }
        }

        /// <summary>
        /// Returns false for a null or empty uri. Every exception during the request or the copy is
        /// caught: it is logged unless in repository mode, recorded through SetErrorCode, and
        /// turned into false. outStream may then hold partial data.
        /// </summary>
        public bool Download(string uri, FileStream outStream, int downloadProgressCount = DOWNLOAD_PROGRESS_COUNT, string uriDisplayName = null)
        {
            if (string.IsNullOrEmpty(uri))
                return false;

            // GetDownloadJob may rewrite uri into an absolute address. The download then runs on
            // the object returned by Clone, which is disposed when the call ends.
            DownloadJob dwnlJob = GetDownloadJob(ref uri).Clone();

            using (dwnlJob)
            {
                bool result = true;
                try
                {
                    dwnlJob.GetAndSetWebResponse(uri);
                    using (var stream = dwnlJob.GetResponseStream())
                    {
                        DownloadBin(stream, outStream, downloadProgressCount, dwnlJob, uriDisplayName);
                        // Flushes while the response stream is still open, so buffered bytes reach
                        // the file before the method returns.
                        outStream.Flush();
                    }
                }
                catch (Exception ex)
                {
                    if (!Properties.Settings.Default.UseRepository)
                    {
                        Logger.Default.Error(uri);
                        Logger.Default.HandledException(ex);
                    }

                    SetErrorCode(ex);
                    result = false;
                }

                return result;
            }
        }

        /// <summary>
        /// A relative uri is prefixed with Job.URL with no separator added. Subclasses can override
        /// this to pick a different job per uri.
        /// </summary>
        protected virtual DownloadJob GetDownloadJob(ref string uri)
        {
            if (IsUriRelative(uri))
            {
                uri = Job.URL + uri;
            }
            return Job;
        }

        /// <summary>
        /// When the exception carries an "error" entry in Data, only the string "403" counts.
        /// Otherwise the message is searched for 404, 550 (the FTP file-unavailable reply) or 403;
        /// for example, a message containing "(404) Not Found" returns true.
        /// </summary>
        public static bool IsNotFound(Exception ex)
        {
            Logger.Default.Verbose($"WebDownloadJob.IsNotFound {ex.Message}");
            if (ex.Data.Contains("error"))
            {
                if (!Properties.Settings.Default.UseRepository)
                {
                    Logger.Default.Verbose($"WebDownloadJob -- ex.Data.Contains error {ex.Data["error"]}");
                }

                return (ex?.Data["error"] as string) == "403";
            }

            return ex.Message.Contains("404") || ex.Message.Contains("550") || ex.Message.Contains("403");
        }

        /// <summary>
        /// Every recorded error starts as ERROR_UNKNOWN and is narrowed to ERROR_FILE_NOT_FOUND
        /// only when IsNotFound matches. The message is kept in LastError.
        /// </summary>
        protected void SetErrorCode(Exception ex)
        {
            ErrorCode = ErrorEnum.ERROR_UNKNOWN;
            if (IsNotFound(ex))
            {
                ErrorCode = ErrorEnum.ERROR_FILE_NOT_FOUND;
            }
            LastError = ex.Message;
        }

        /// <summary>
        /// Reverses the signature in place, because CryptoAPI signature blobs are little-endian
        /// while VerifyHash expects big-endian; the caller's array is modified. Each key and hash
        /// pair is tried in table order, and the stream is rehashed from position 0 each time, so
        /// it must be seekable. Returns true on the first match.
        /// </summary>
        protected static bool VerifyFileSignedByHP(Stream fileToVerify, byte[] hpSignature)
        {
            Array.Reverse(hpSignature);

            foreach (var key in HPPublicKeys)
            {
                using (var rsaCsp = new RSACryptoServiceProvider())
                {
                    using (var hsh = HashAlgorithm.Create(key.HashAlgorithm))
                    {
                        fileToVerify.Position = 0; // Make sure we are at the start location.
                        var hash = hsh.ComputeHash(fileToVerify);

                        rsaCsp.ExportParameters(false);
                        // Keeps the imported public key out of the persistent key container.
                        rsaCsp.PersistKeyInCsp = false;
                        rsaCsp.ImportCspBlob(key.PublicKey);

                        // VerifyHash needs the OID of the hash algorithm, which MapNameToOID
                        // supplies from the name, for example "SHA256".
                        if (rsaCsp.VerifyHash(hash, CryptoConfig.MapNameToOID(key.HashAlgorithm), hpSignature))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for the signature next to the file, at filePath followed by .hpsign. Returns false
        /// when either file is missing or when any step throws, because the catch swallows every
        /// exception.
        /// </summary>
        public static bool VerifyWithHPExternalSignature(string filePath)
        {
            var hpSignaturePath = $"{filePath}{DOWNLOAD_FILE_HPSIGN_EXT}";

            byte[] hpSignature = null;
            bool isSigned = false;
            if (File.Exists(filePath) && File.Exists(hpSignaturePath))
            {
                try
                {
                    using (var fs = new FileStream(hpSignaturePath, FileMode.Open))
                    {
                        using (var mem = new MemoryStream())
                        {
                            fs.CopyTo(mem);
                            hpSignature = mem.ToArray();
                        }
                    }

                    if (hpSignature != null)
                    {
                        using (var fs = new FileStream(filePath, FileMode.Open))
                        {
                            isSigned = VerifyFileSignedByHP(fs, hpSignature);
                        }
                    }
                }
                catch
                {
                    // Do nothing!!
                }
            }

            return isSigned;
        }

        /// <summary>
        /// Probes reachability with one GET request and succeeds only on status 200. Each outcome
        /// writes _hasConnection. The proxy and URL checks sit outside the try block, so their
        /// exceptions reach the caller instead of producing false.
        /// </summary>
        private static bool CheckInternet(string url, out ErrorEnum errorEnum, bool writeLog = true)
        {
            errorEnum = ErrorEnum.ERROR_NO_ERROR;
            var log = writeLog ? Logger.Default : Logger.NullLogger;

            bool useProxy = !string.IsNullOrEmpty(Properties.Settings.Default.ProxyURL);
            if (useProxy && Properties.Settings.Default.ProxyPort == 0)
            {
                throw new ArgumentNullException("Both the ProxyURL and ProxyPort cannot be null when using proxy.");
            }

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                throw new ArgumentException($"Invalid URL {url}.");
            }

            try
            {
                HttpWebRequest webRequest = WebRequest.CreateHttp(uri);
                // Falls back to the user agent built by WebRequestParam.SetAppVersion, which must
                // have run for this to be non-null.
                webRequest.UserAgent = string.IsNullOrEmpty(webRequest.UserAgent) ? WebRequestParam.UserAgent : webRequest.UserAgent;
                // The three-minute timeout is 3 * 60 * 1000 = 180000 milliseconds.
                webRequest.Timeout = 3 * 60 * 1000;  // 3 minutes since media may be slow

                if (useProxy)
                {
                    // The proxy from DownloadJob.GetWebProxy is applied only when a proxy URL is
                    // configured and the call returns a non-null proxy.
                    var proxy = DownloadJob.GetWebProxy();
                    if (proxy != null)
                    {
                        webRequest.Proxy = proxy;
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                {
                    // Any non-200 status that did not throw, such as 204, is treated as no
                    // internet.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        log.Error($"{nameof(CheckInternet)} HTTP response returned {response.StatusCode} using URL {uri}. Internet not available.");
                        errorEnum = ErrorEnum.ERROR_NO_INTERNET;
                        _hasConnection = false;
                        return false;
                    }
                }
            }
            catch (WebException ex)
            {
                log.HandledException(ex);

                // A secure-channel or SSL failure is kept apart from send failures and other
                // errors, because HasInternetConnection stops its fallback on
                // ERROR_SECURE_CHANNEL.
                if (ex.Status == WebExceptionStatus.SecureChannelFailure || IsSslError(ex))
                {
                    errorEnum = ErrorEnum.ERROR_SECURE_CHANNEL;
                    log.Error($"ServicePointManager {ServicePointManager.SecurityProtocol}");
                    if (writeLog && ex.InnerException != null)
                    {
                        Logger.Default.Error($"InnerException {ex.InnerException.Message}");
                    }

                }
                else if (ex.Status == WebExceptionStatus.SendFailure)
                {
                    errorEnum = ErrorEnum.ERROR_SEND_FAILURE;
                    log.Error($"Send Failure {ex.Message}");
                    if (writeLog && ex.InnerException != null)
                    {
                        Logger.Default.Error($"InnerException {ex.InnerException.Message}");
                    }
                }
                else
                {
                    log.Error($"Internet connection problem. {url}");
                    errorEnum = ErrorEnum.ERROR_NO_INTERNET;
                }

                // When the server did reply, its status description is logged as well.
                if (ex.Response != null)
                {
                    HttpWebResponse response = (HttpWebResponse)ex.Response;
                    log.Error(response.StatusDescription ?? "");
                }

                _hasConnection = false;
                return false;
            }
            catch (Exception ex)
            {
                // For exceptions other than WebException, errorEnum stays ERROR_NO_ERROR, so the
                // caller gets false with no specific code.
                log.Error($"Internet connection problem. {url} ");
                log.HandledException(ex);
                _hasConnection = false;
                return false;
            }

            _hasConnection = true;
            return true;
        }

        /// <summary>
        /// Determine if this exception is an SSL connection error.
        /// </summary>
        private static bool IsSslError(WebException ex)
        {
            // Some runtimes report an SSL failure as UnknownError with this text in the inner
            // exception, so both forms are treated as SSL errors.
            if (ex.Status == WebExceptionStatus.UnknownError &&
                ex.InnerException != null &&
                ex.InnerException.Message.Contains("SSL connection could not be established", StringComparison.OrdinalIgnoreCase)
            )
            {
                return true;
            }

            return ex.Status == WebExceptionStatus.SecureChannelFailure;
        }


        /// <summary>
        /// Has Internet Connection?
        /// </summary>
        /// <returns>true if connected. false if internet is disabled</returns>
        public static bool HasInternetConnection(out ErrorEnum errorEnum)
        {
            // In silent mode a cached result is returned without probing. Otherwise the cached
            // test URL is tried first. If it fails for any reason other than a secure-channel
            // error, the configured list is tried.
            errorEnum = ErrorEnum.ERROR_NO_ERROR;
            if ((_hasConnection != null) && (Properties.Settings.Default.Silent == true))
            {
                // yup assume we still have connection
                return ((bool)_hasConnection);
            }

            Logger.Default.WriteLine("Checking Internet connection...");

            // With no URL cached yet, the configured list both probes and picks the URL to cache.
            if (string.IsNullOrEmpty(_connectionTestUrl))
            {
               return CheckInternetConnectionList(out errorEnum);
            }

            Logger.Default.WriteLine("Using URL " + _connectionTestUrl + "...");
            bool isConnected = CheckInternet(_connectionTestUrl, out errorEnum);

            if (!isConnected && errorEnum != ErrorEnum.ERROR_SECURE_CHANNEL)
            {
                isConnected = CheckInternetConnectionList(out errorEnum);
            }
            return isConnected;
        }

        private static bool CheckInternetConnectionList(out ErrorEnum errorEnum)
        {
            errorEnum = ErrorEnum.ERROR_NO_ERROR;
            foreach(var s in HpiaConfigProvider.GetFinalConfig().ConnectionTestUrls.Where(q => q.IsNotNullOrEmpty()))
            {
                if(!_connectionTestUrl.IsNotNullOrEmpty() || !s.Contains(_connectionTestUrl, StringComparison.OrdinalIgnoreCase))
                {
                    var uri = s;
                    if (IsUriRelative(uri))
                    {
                        uri = $"HTTPS://{s}";
                    }
                    if (CheckInternet(uri, out errorEnum))
                    {
                        Logger.Default.WriteLine("Using URL " + uri + "...");
                        _connectionTestUrl = uri;
                        return true;
                    }
                }
            }
            // When every entry fails, the cache is cleared so the next check scans the list again.
            // errorEnum keeps the code from the last attempt.
            _connectionTestUrl = null;
            return false;
        }

        /// <summary>
        /// Checks if the URL uses the http: or https: scheme.
        /// </summary>
        public static bool IsUriRelative(string uri)
        {
            return !uri.StartsWith($"{Uri.UriSchemeHttp}://", StringComparison.OrdinalIgnoreCase) &&
                   !uri.StartsWith($"{Uri.UriSchemeHttps}://", StringComparison.OrdinalIgnoreCase);        }



        /// <summary>
        /// Converting byte size into friendly string
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string SizeToString(long size)
        {
                // Uses binary units with one decimal place in the current culture; for example,
                // 1572864 bytes gives 1.5MB. Sizes below 1024 come back as a bare number with no
                // unit, such as 512.
                if (size >= 1073741824L)
                {
                    return $"{size / 1073741824d:N1}GB";
                }
                if (size >= 1048576L)
                {
                    return $"{size / 1048576d:N1}MB";
                }
                if (size >= 1024L)
                {
                    return $"{size / 1024d:N1}KB";
                }

                return $"{size}";
        }

        /// <summary>
        /// Send analytics data to usage URL
        /// </summary>
        /// <param name="additionalParams"></param>
        /// <param name="writeLog"></param>
        protected void SendAnalytics(Dictionary<string, string> additionalParams, bool writeLog = true)
        {
            // Sends nothing in repository mode, or when the last check explicitly found no
            // connection; a null cache still allows sending.
            var log = writeLog ? Logger.Default : Logger.NullLogger;
            if (Properties.Settings.Default.UseRepository)
            {
                return;
            }

            // _hasConnection is set elsewhere in the code.
            if (_hasConnection == false)
            {
                log.Verbose("No internet connected.  Unable to send analytics.");
                return;
            }

            // Keys and values are appended unencoded, and RequestParam must be non-null here.
            var builder = new StringBuilder(RequestParam.AddParams(HpiaConfigProvider.GetFinalConfig().UsageUrl));
            foreach (var kv in additionalParams)
            {
                builder.Append($"&{kv.Key}={kv.Value}");
            }

            log.Verbose($"SendAnalytics {builder}");
            var hadConnection = _hasConnection;
            int attempt = 0, maxAttempts = 6;
            // Each attempt is a full CheckInternet request with logging off, and the loop stops at
            // the first success. After six failures attempt is 6. Each failure also sets
            // _hasConnection to false.
            while (attempt < maxAttempts && !CheckInternet(builder.ToString(), out ErrorEnum errorEnum, false))
            {
                attempt++;
            }

            // On giving up, the earlier connection state is restored, so an analytics failure
            // alone does not mark the machine offline.
            if(attempt >= maxAttempts)
            {
                log.Verbose($"Unable to send Analytics for {builder}");
                _hasConnection = hadConnection;
            }
        }

        #region Public Key for IXVEVO's Certificate
        // The public key is used to check that the file/data was signed by IXVEVO and thus trusted.

        private static byte[] _HPPublicKey = Encoding.ASCII.GetBytes("PUBLIC_KEY_BLOB_PLACEHOLDER");

        /// <summary>
        /// Pairs a hash algorithm name with a CSP public key blob for VerifyFileSignedByHP.
        /// </summary>
        private struct PublicKeyInfo
        {
            public string HashAlgorithm;
            public byte[] PublicKey;
        }

        /// <summary>
        /// SHA256 is tried before SHA1, and both entries use the same key blob.
        /// </summary>
        private static PublicKeyInfo[] HPPublicKeys =
        {
            new PublicKeyInfo() { HashAlgorithm="SHA256", PublicKey = _HPPublicKey },
            new PublicKeyInfo() { HashAlgorithm="SHA1", PublicKey = _HPPublicKey },
        };
        #endregion Public Key for IXVEVO's Certificate
    }

    /// <summary>
    /// Builds the request query string. Version and target data are static and shared by all
    /// instances; each instance holds its own workflow and download-solution settings.
    /// </summary>
    public class WebRequestParam
    {
        /// <summary>
        /// Query parameter names that ToURLParam writes.
        /// </summary>
        public static readonly string PARAM_APPVERSION = "hpia";
        public static readonly string PARAM_WORKFLOW = "wf";
        public static readonly string PARAM_TARGETINFO_ENCODED = "te";
        public static readonly string PARAM_TARGET_PRODUCTNAME = "pn";
        public static readonly string PARAM_TARGET_PRODUCTID = "pid";
        public static readonly string PARAM_TARGET_OSVER = "osv";
        public static readonly string PARAM_TARGET_OSARCHITECTURE = "osa";
        public static readonly string PARAM_DOWNLOAD_SOLUTION_OPERATION = "op";
        public static readonly string PARAM_COMMANDLINE_MODE = "m";
        public static readonly string PARAM_ACCESS_TYPE = "at";

        /// <summary>
        /// Set only through SetAppVersion, SetTargetInfo and SetAccessType, so those must run
        /// before URLs are built.
        /// </summary>
        public static string AppVersion { get; private set; }
        public static string UserAgent { get; private set; }
        public static string TargetOSVersion { get; private set; }
        public static string TargetOSArchitecture { get; private set; }
        public static string TargetProductName { get; private set; }
        public static string TargetProductId { get; private set; }
        public static string TargetInfoEncoded { get; private set; }
        public WorkFlowType Workflow { get; }
        public static AccessType CurrentAccessType { get; private set; }

        public static void SetAccessType(AccessType currentAccessType)
        {
            CurrentAccessType = currentAccessType;
        }

        /// <summary>
        /// Uses only Major.Minor.Build, so the revision is dropped. The user agent is the
        /// upper-cased version parameter name, a space, then the encoded version.
        /// </summary>
        public static void SetAppVersion(Version appVersion)
        {
            // Adding a dot halfway thru will "fool" PHP, since it is treating version as an integer.
            // Or rather, we need to encode the version so PHP treats it as valid a string.
            AppVersion = WebUtility.UrlEncode($"{appVersion.Major}.{appVersion.Minor}.{appVersion.Build}");
            UserAgent = $"{PARAM_APPVERSION.ToUpper()} {AppVersion}";
        }

        /// <summary>
        /// Clears every target value first, so an invalid key leaves no parameters from an earlier
        /// target. Each valid value is URL-encoded before it is stored.
        /// </summary>
        public static void SetTargetInfo(TRKey imageRefKey)
        {
            TargetInfoEncoded = null;
            TargetProductName = null;
            TargetProductId = null;
            TargetOSVersion = null;
            TargetOSArchitecture = null;

            if (imageRefKey.IsValid)
            {
                // Convert cap information to URL parameters
                TargetOSVersion = WebUtility.UrlEncode(imageRefKey.OSVersion);
                TargetOSArchitecture = WebUtility.UrlEncode(imageRefKey.OSArchitecture);
                TargetProductName = WebUtility.UrlEncode(imageRefKey.ProductName);
                TargetProductId = WebUtility.UrlEncode(imageRefKey.ProductId);
            }
        }

        public WebRequestParam(WorkFlowType workFlow, bool isDownloadSolution = false)
        {
            Workflow = workFlow;
            IsDownloadSolution = isDownloadSolution;
        }

        /// <summary>
        /// For example, version 5.1.4, workflow 2 and product id ABC in UI mode give
        /// hpia=5.1.4&amp;wf=2&amp;pid=ABC&amp;m=ui&amp;at= followed by the access type. A product
        /// id takes precedence over a product name, so only one of them is ever sent. The hpia, m
        /// and at parameters are always present, so the trailing ampersand always exists to remove.
        /// </summary>
        public string ToURLParam()
        {
            var uriBuilder = new StringBuilder();
            uriBuilder.Append(
                $"{PARAM_APPVERSION}={AppVersion}&");

            if (Workflow != WorkFlowType.None)
            {
                uriBuilder.Append($"{PARAM_WORKFLOW}={(int) Workflow}&");
            }

            if (!string.IsNullOrEmpty(TargetProductId))
            {
                uriBuilder.Append($"{PARAM_TARGET_PRODUCTID}={TargetProductId}&");
            }
            else if (!string.IsNullOrEmpty(TargetProductName))
            {
                uriBuilder.Append($"{PARAM_TARGET_PRODUCTNAME}={TargetProductName}&");
            }

            if (!string.IsNullOrEmpty(TargetOSVersion))
            {
                uriBuilder.Append($"{PARAM_TARGET_OSVER}={TargetOSVersion}&");
            }

            if (!string.IsNullOrEmpty(TargetOSArchitecture))
            {
                uriBuilder.Append($"{PARAM_TARGET_OSARCHITECTURE}={TargetOSArchitecture}&");
            }

            // The operation parameter is sent only for download-solution requests outside OS
            // migration, using the caller-set DownloadOperation field.
            if (IsDownloadSolution && Workflow != WorkFlowType.OSMigration)
            {
                uriBuilder.Append($"{PARAM_DOWNLOAD_SOLUTION_OPERATION}={(int)DownloadOperation}&");
            }

            // cl marks a silent command-line run, and ui marks an interactive one.
            uriBuilder.Append($"{PARAM_COMMANDLINE_MODE}={(Properties.Settings.Default.Silent ? "cl" : "ui")}&");
            uriBuilder.Append($"{PARAM_ACCESS_TYPE}={CurrentAccessType.ToString()}&");

            // Remove trailing '&'
            uriBuilder.Remove(uriBuilder.Length - 1, 1);
            return uriBuilder.ToString();
        }

        /// <summary>
        /// Joins with a question mark, so the given url must not already contain a query string.
        /// </summary>
        public string AddParams(string url)
        {
            return $"{url}?{ToURLParam()}";
        }

        /// <summary>
        /// Read by ToURLParam only when the instance was created with isDownloadSolution set to
        /// true.
        /// </summary>
        public JobOperation DownloadOperation;
        private readonly bool IsDownloadSolution;
    }
}
