/*
 * Holds one HttpWebResponse at a time. GetAndSetWebResponse closes the previous response, requests
 * the uri as given, adds a scheme when it lacks one and appends the job's parameters, then keeps
 * the response that HasWebResponse, GetResponseStream and ContentLength read. The proxy comes from
 * the settings at construction, can be replaced through SetProxyInfo and is carried into clones.
 * Disposing the job closes the response it holds.
 */
using System;
using System.IO;
using System.Net;
using System.Security;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Fetches files from a web server. A base URL without scheme gets https (or http when
    /// useHttps is off); the request parameters of the job go with every request.
    /// </summary>
    public class DownloadJobHttp : DownloadJob
    {
        /// <summary>
        /// The result of one file fetched: its content, or the error that stopped it.
        /// </summary>
        public class Info
        {
            public Info(DownloadItem content, string error)
            {
                Content = content;
                Error = error;
            }

            public DownloadItem Content { get; }

            public string Error { get; }
        }

        private readonly bool _useHttps;
        private readonly WebRequestParam _requestParam;
        private IWebProxy _proxy;
        /// <summary>
        /// The response opened last; null before the first request, after a failed one and after
        /// disposal.
        /// </summary>
        private HttpWebResponse _response;

        public DownloadJobHttp(string url, bool useHttps, WebRequestParam requestParam)
            : base(WithScheme(url, useHttps))
        {
            _useHttps = useHttps;
            _requestParam = requestParam;
            _proxy = GetWebProxy();
        }

        public override void SetProxyInfo(string url, uint port, string username, SecureString password, string domain)
        {
            _proxy = CreateProxy(url, port, username, password, domain);
        }

        public override object GetAndSetWebResponse(string uri)
        {
            CloseResponse();

            var request = WebRequest.CreateHttp(WithScheme(uri, _useHttps) + (_requestParam == null ? string.Empty : (uri.Contains("?") ? "&" : "?") + _requestParam.ToURLParam()));
            request.UserAgent = WebRequestParam.UserAgent;
            request.Timeout = WebDownloadJob.DEFAULT_TIMEOUT;
            if (_proxy != null)
            {
                request.Proxy = _proxy;
            }

            // CloseResponse has already cleared the field, so when GetResponse throws (for example
            // on an error status) HasWebResponse stays false.
            _response = (HttpWebResponse)request.GetResponse();
            return _response;
        }

        public override bool HasWebResponse()
        {
            return _response != null;
        }

        public override Stream GetResponseStream()
        {
            return _response?.GetResponseStream();
        }

        public override long ContentLength()
        {
            // -1 also when the server sends no Content-Length.
            return _response?.ContentLength ?? -1;
        }

        public override DownloadJob Clone()
        {
            // The constructor reads the proxy from the settings; the initializer replaces it with
            // this job's, so a proxy set through SetProxyInfo carries over.
            return new DownloadJobHttp(URL, _useHttps, _requestParam) { _proxy = _proxy };
        }

        private static string WithScheme(string url, bool useHttps)
        {
            if (string.IsNullOrEmpty(url) || url.Contains("://"))
            {
                return url;
            }
            return (useHttps ? Uri.UriSchemeHttps : Uri.UriSchemeHttp) + "://" + url;
        }

        private void CloseResponse()
        {
            _response?.Dispose();
            _response = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseResponse();
            }
            base.Dispose(disposing);
        }
    }
}
