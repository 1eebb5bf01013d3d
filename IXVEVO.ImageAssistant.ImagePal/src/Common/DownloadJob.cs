using System;
using System.IO;
using System.Net;
using System.Security;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Fetches files below a base URL: from a web server (DownloadJobHttp) or from a folder of the
    /// offline repository (DownloadJobOfflineRepository). GetAndSetWebResponse opens one file; its
    /// content is then read from GetResponseStream.
    /// </summary>
    public abstract class DownloadJob : IDisposable
    {
        protected bool _Disposed;

        protected DownloadJob(string url)
        {
            URL = url ?? string.Empty;
        }

        /// <summary>
        /// The base the file names are joined to.
        /// </summary>
        public string URL { get; protected set; }

        /// <summary>
        /// The offline repository file or folder read last, for the log.
        /// </summary>
        public static string LogOfflineRepositoryFile { get; protected set; } = string.Empty;

        /// <summary>
        /// Opens the file at uri, in place of the one opened before. Throws when it cannot be
        /// opened; HasWebResponse is then false.
        /// </summary>
        public abstract object GetAndSetWebResponse(string uri);

        public abstract bool HasWebResponse();

        /// <summary>
        /// The content of the opened file.
        /// </summary>
        public abstract Stream GetResponseStream();

        /// <summary>
        /// The size of the opened file in bytes; -1 when it is not known.
        /// </summary>
        public abstract long ContentLength();

        /// <summary>
        /// A job with the same base and connection settings, for a download of its own.
        /// </summary>
        public abstract DownloadJob Clone();

        public virtual void SetProxyInfo(string url, uint port, string username, SecureString password, string domain)
        {
        }

        /// <summary>
        /// The proxy of the settings, or null when none is set.
        /// </summary>
        public static IWebProxy GetWebProxy()
        {
            var settings = Settings.Default;
            return CreateProxy(settings.ProxyURL, settings.ProxyPort, settings.ProxyUser, ProtectedString.Decrypt(settings.ProxyPassword), settings.ProxyDomain);
        }

        protected static IWebProxy CreateProxy(string url, uint port, string username, SecureString password, string domain)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            var builder = new UriBuilder(url.Contains("://") ? url : Uri.UriSchemeHttp + "://" + url);
            if (port != 0)
            {
                builder.Port = (int)port;
            }
            var proxy = new WebProxy(builder.Uri) { BypassProxyOnLocal = true };
            if (string.IsNullOrEmpty(username))
            {
                proxy.UseDefaultCredentials = true;
            }
            else
            {
                proxy.Credentials = new NetworkCredential(username, password, domain);
            }
            return proxy;
        }

        protected virtual void Dispose(bool disposing)
        {
            _Disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
