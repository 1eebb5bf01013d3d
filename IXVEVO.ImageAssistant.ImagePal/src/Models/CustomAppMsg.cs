using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// The application message file (HPIAMsg.xml) the update check downloads: the latest version
    /// and its download page, the message to show when the running version is older, the user
    /// guides and forum, and pages to fetch. For example:
    /// <code>
    /// &lt;HPIAMsg&gt;
    ///   &lt;LatestVersion&gt;5.3.0&lt;/LatestVersion&gt;
    ///   &lt;DownloadPage LaunchOnOK="true"&gt;https://vendor.example/hpia&lt;/DownloadPage&gt;
    ///   &lt;Message Lang="en"&gt;{0} {1} is out of date. Version {2} is available.&lt;/Message&gt;
    ///   &lt;UserGuides URL="https://vendor.example/guides/"&gt;&lt;UserGuide LangId="en-US" Filename="guide_en.pdf" /&gt;&lt;/UserGuides&gt;
    ///   &lt;ViewForumURL&gt;https://vendor.example/forum&lt;/ViewForumURL&gt;
    ///   &lt;HttpUrlDownload&gt;https://vendor.example/winpe.html&lt;/HttpUrlDownload&gt;
    /// &lt;/HPIAMsg&gt;
    /// </code>
    /// </summary>
    public static class CustomAppMsg
    {
        public class UserGuide
        {
            public string LangId { get; set; }
            public string Filename { get; set; }
        }

        public static string HPIALastestVersion { get; private set; }

        public static string HPIADownloadPage { get; private set; }

        public static bool LaunchDownloadPageOnOK { get; private set; }

        /// <summary>
        /// The message for the running version, in the user's language when the file has it:
        /// a format with the application title {0}, the running version {1} and the latest {2}.
        /// Null when the running version is not older than the latest.
        /// </summary>
        public static string LocalizedMessage { get; private set; }

        public static string UserGuideURL { get; private set; }

        public static List<UserGuide> UserGuides { get; private set; }

        public static string ViewForumURL { get; private set; }

        /// <summary>
        /// The pages the file names, with what was fetched of each (null until then). Null until
        /// a file was parsed.
        /// </summary>
        public static Dictionary<string, DownloadItem> HttpUrlDownloads { get; private set; }

        public static void Parse(string xml, string appVersion)
        {
            var root = XElement.Parse(xml);

            HPIALastestVersion = Value(root, "LatestVersion");
            var downloadPage = root.Element("DownloadPage");
            HPIADownloadPage = downloadPage?.Value.Trim();
            LaunchDownloadPageOnOK = (bool?)downloadPage?.Attribute("LaunchOnOK") ?? false;

            LocalizedMessage = null;
            if (Version.TryParse(HPIALastestVersion, out var latest) && Version.TryParse(appVersion, out var running) && running < latest)
            {
                var messages = root.Elements("Message").ToList();
                var culture = CultureInfo.CurrentUICulture;
                var message = messages.FirstOrDefault(m => string.Equals((string)m.Attribute("Lang"), culture.Name, StringComparison.OrdinalIgnoreCase))
                              ?? messages.FirstOrDefault(m => string.Equals((string)m.Attribute("Lang"), culture.TwoLetterISOLanguageName, StringComparison.OrdinalIgnoreCase))
                              ?? messages.FirstOrDefault(m => ((string)m.Attribute("Lang") ?? "en").StartsWith("en", StringComparison.OrdinalIgnoreCase));
                LocalizedMessage = message?.Value.Trim();
            }

            var guides = root.Element("UserGuides");
            UserGuideURL = (string)guides?.Attribute("URL");
            UserGuides = guides?.Elements("UserGuide").Select(g => new UserGuide { LangId = (string)g.Attribute("LangId"), Filename = (string)g.Attribute("Filename") }).ToList();
            ViewForumURL = Value(root, "ViewForumURL");

            HttpUrlDownloads = root.Elements("HttpUrlDownload").Select(e => e.Value.Trim()).Distinct().ToDictionary(url => url, url => (DownloadItem)null);
        }

        private static string Value(XElement root, string name)
        {
            return root.Element(name)?.Value.Trim();
        }
    }
}
