/*
 * Stands in for web responses with files of the offline repository. GetAndSetWebResponse closes
 * the file held before, resolves the uri with FindFile and holds the found file open for reading;
 * GetResponseStream and ContentLength read that file. The static LogOfflineRepositoryFile is
 * overwritten by each job created and each file opened, so it names the last of these across all
 * jobs.
 */
using System;
using System.IO;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Reads the files of a download from the offline repository instead of the web. A name is
    /// looked up below the job's folder (the URL), then in the repository's reference and
    /// advisory folders; a web address is looked up by its file name in the repository itself.
    /// </summary>
    public class DownloadJobOfflineRepository : DownloadJob
    {
        private readonly string _repositoryPath;
        private readonly string _referenceRelativePath;
        private readonly string _cdsRelativePath;
        private FileStream _file;

        /// <summary>
        /// Trailing slashes are cut and one separator added, so "D:\repo\sp//" becomes
        /// "D:\repo\sp\" on Windows and FindFile can strip the folder with its separator; a null or
        /// empty url stays empty.
        /// </summary>
        public DownloadJobOfflineRepository(string url, string repositoryPath, string referenceRelativePath, string cdsRelativePath)
            : base(string.IsNullOrEmpty(url) ? string.Empty : url.TrimEnd('\\', '/') + Path.DirectorySeparatorChar)
        {
            _repositoryPath = repositoryPath ?? string.Empty;
            _referenceRelativePath = referenceRelativePath ?? string.Empty;
            _cdsRelativePath = cdsRelativePath ?? string.Empty;
            LogOfflineRepositoryFile = string.IsNullOrEmpty(URL) ? _repositoryPath : URL;
        }

        public override object GetAndSetWebResponse(string uri)
        {
            CloseFile();

            string path = FindFile(uri);
            // The previous file is already closed, so HasWebResponse is false after this throw.
            if (path == null)
            {
                throw new FileNotFoundException($"The remote server returned an error: (404) Not Found. '{uri}' is not in the offline repository {_repositoryPath}.", uri);
            }

            LogOfflineRepositoryFile = path;
            // FileShare.Read lets GetResponseStream open a second read stream on the file while
            // this one stays open.
            _file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            return _file;
        }

        public override bool HasWebResponse()
        {
            return _file != null;
        }

        public override Stream GetResponseStream()
        {
            // The caller disposes the stream it is given, so it gets a stream of its own.
            return _file == null ? null : new FileStream(_file.Name, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        public override long ContentLength()
        {
            return _file?.Length ?? -1;
        }

        public override DownloadJob Clone()
        {
            return new DownloadJobOfflineRepository(URL, _repositoryPath, _referenceRelativePath, _cdsRelativePath);
        }

        private string FindFile(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return null;
            }

            if (Uri.TryCreate(uri, UriKind.Absolute, out Uri absolute) && !absolute.IsFile)
            {
                string inRepository = Path.Combine(_repositoryPath, Path.GetFileName(absolute.LocalPath));
                return File.Exists(inRepository) ? inRepository : null;
            }

            string name = uri.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (Path.IsPathRooted(name) && File.Exists(name))
            {
                return name;
            }

            // A name starting with the job's folder loses that prefix; the rest is tried below the
            // reference folder, then below the _cdsRelativePath folder, and the first file found
            // wins.
            string relative = !string.IsNullOrEmpty(URL) && name.StartsWith(URL, StringComparison.OrdinalIgnoreCase) ? name.Substring(URL.Length) : name;
            foreach (var folder in new[] { _referenceRelativePath, _cdsRelativePath })
            {
                // Path.Combine skips an empty folder setting, so the repository root itself is
                // tried.
                string candidate = Path.Combine(_repositoryPath, folder, relative);
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        private void CloseFile()
        {
            _file?.Dispose();
            _file = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseFile();
            }
            base.Dispose(disposing);
        }
    }
}
