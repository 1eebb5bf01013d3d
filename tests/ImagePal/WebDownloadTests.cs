/*
 * Runs DownloadJobHttp against an HttpListener that each test instance starts on a free loopback
 * port, serving files from a fresh folder. The constructor restores the default settings, starts
 * the listener and its serving thread, then points HTTPURL2 at the server. Serve maps each request
 * path onto a file under _root and answers 404 when the file is absent. Dispose stops the
 * listener, which ends the serving loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// The web download job against a web server on 127.0.0.1 that the test starts, serving files
    /// it makes; the data server setting (HTTPURL2) points at it.
    /// </summary>
    [Collection("ImagePal settings")]
    public class WebDownloadTests : IDisposable
    {
        private readonly HttpListener _server = new HttpListener();
        private readonly string _root = CvaSamples.NewFolder();
        private readonly Thread _serving;

        public WebDownloadTests()
        {
            Logger.InitializeDefault(string.Empty, out _);
            DefaultSettings.Restore();

            // Binding to port 0 makes the system pick a free port; the probe is stopped so the
            // listener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end in a slash.
            _server.Prefixes.Add($"http://127.0.0.1:{port}/");
            _server.Start();
            // A background thread does not keep the process alive while it is still blocked in
            // GetContext.
            _serving = new Thread(Serve) { IsBackground = true };
            _serving.Start();
            Settings.Default.HTTPURL2 = $"http://127.0.0.1:{port}/pub/imagepal/";
        }

        private void Serve()
        {
            while (_server.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _server.GetContext();
                }
                catch (HttpListenerException)
                {
                    // Stopping or closing the listener makes the blocked GetContext throw, and
                    // returning here ends the thread.
                    return;
                }
                // For example /pub/imagepal/ref/platformList.cab maps to
                // _root/pub/imagepal/ref/platformList.cab.
                string path = Path.Combine(_root, context.Request.Url.AbsolutePath.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(path))
                {
                    byte[] content = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = content.Length;
                    context.Response.OutputStream.Write(content, 0, content.Length);
                }
                else
                {
                    // A 404 with no body, which the client sees as a WebException.
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _server.Stop();
            _server.Close();
        }

        [Fact]
        public void PlatformListCabIsDownloadedFromTheDataServerAndUnpacked()
        {
            // Mirrors HTTPURL2 + "ref/" on disk.
            string refFolder = Path.Combine(_root, "pub", "imagepal", "ref");
            Directory.CreateDirectory(refFolder);
            JobsTests.MakeCab(Path.Combine(refFolder, "platformList.cab"), "platformList.xml", JobsTests.PLATFORM_LIST);

            // As the supported platforms job sets it up: the data server's ref folder.
            using (var job = new DownloadJobHttp(Settings.Default.HTTPURL2 + "ref/", true, new WebRequestParam(WorkFlowType.AnalyzeImage)))
            {
                job.GetAndSetWebResponse(job.URL + "platformList.cab");
                Assert.Equal(new FileInfo(Path.Combine(refFolder, "platformList.cab")).Length, job.ContentLength());
                using (var stream = job.GetResponseStream())
                using (var cab = new MemoryStream())
                {
                    stream.CopyTo(cab);
                    // The copy leaves the position at the end, so it is rewound before unpacking.
                    cab.Position = 0;
                    var platforms = new SupportedPlatforms(new StringBuilder(JobsTests.Unpack(cab))).Platforms;
                    Assert.Equal("8B4F", Assert.Single(platforms).SystemID);
                }
            }
        }

        [Fact]
        public void MissingFileOnTheServerLeavesNoResponse()
        {
            string kbFolder = Path.Combine(_root, "pub", "imagepal", "kb", "common");
            Directory.CreateDirectory(kbFolder);
            File.WriteAllText(Path.Combine(kbFolder, "latest.cab"), "kb");

            using (var job = new DownloadJobHttp(Settings.Default.HTTPURL2 + "kb/", true, null))
            {
                job.GetAndSetWebResponse(job.URL + "common/latest.cab");
                Assert.True(job.HasWebResponse());

                // The knowledge base job then tries the next name; not found is told by the 404.
                var ex = Assert.Throws<WebException>(() => job.GetAndSetWebResponse(job.URL + "sysids/8B4F_64_11.0.cab"));
                Assert.Contains("404", ex.Message);
                // Even the response from the earlier successful request is gone after the failure.
                Assert.False(job.HasWebResponse());
            }
        }
    }
}
