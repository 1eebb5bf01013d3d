/*
 * Checks the download, platform-list, SoftPaq, update-message, report and file-analysis steps of
 * the ImagePal library against inputs the tests build themselves, mostly in fresh folders from
 * CvaSamples.NewFolder. Data goes from a written file or XML string into a library call and comes
 * back through its properties, a returned string or a file it writes, which the asserts then read.
 * MakeCab and Unpack build and read one-file cabinets, and CountOf counts markup in the written
 * report. The constructor resets the logger and default settings before each test. The shared
 * "ImagePal settings" collection keeps these tests from running in parallel with the others in it,
 * since several touch static state.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.ImageAssistant.ImagePal;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// The download, platform list, SoftPaq, message and report steps of 005's jobs, on files the
    /// tests make.
    /// </summary>
    [Collection("ImagePal settings")]
    public class JobsTests
    {
        /// <summary>
        /// One platform with two products, of which only the first is DPB compliant, and two OS
        /// entries. The Windows 11 entry limits itself to product 1234 through
        /// SupportedProductNames, while the Windows 10 entry names no products and carries an
        /// OSReleaseIdDisplay beside its OSReleaseId.
        /// SupportedPlatformListIsReadThroughTheDataLibrary depends on exactly this shape for its
        /// row count and its release lookup.
        /// </summary>
        internal const string PLATFORM_LIST = @"<?xml version=""1.0"" encoding=""utf-8""?>
<ImagePal>
  <Platform>
    <SystemID>8B4F</SystemID>
    <SystemFamily>Contoso Laptop</SystemFamily>
    <ProductName Id=""1234"" DPBCompliant=""true"">Contoso Laptop 14 G9</ProductName>
    <ProductName Id=""1235"" DPBCompliant=""false"">Contoso Laptop 16 G9</ProductName>
    <OS Id=""100""><OSVersion>10.0.22621</OSVersion><OSArchitecture>64-bit</OSArchitecture><OSDescription>Windows 11</OSDescription><OSReleaseId>22H2</OSReleaseId>
      <SupportedProductNames><Id>1234</Id></SupportedProductNames></OS>
    <OS Id=""90""><OSVersion>10.0.19045</OSVersion><OSArchitecture>64-bit</OSArchitecture><OSDescription>Windows 10</OSDescription><OSReleaseId>2009</OSReleaseId><OSReleaseIdDisplay>22H2</OSReleaseIdDisplay></OS>
  </Platform>
</ImagePal>";

        /// <summary>
        /// xUnit builds a new instance for each test, so the logger setup and
        /// DefaultSettings.Restore run before every test. This matters because
        /// SoftpaqFilesAreAddressedOnTheDataServer assigns Settings.Default.HTTPURL2 and leaves it
        /// set.
        /// </summary>
        public JobsTests()
        {
            Logger.InitializeDefault(string.Empty, out _);
            DefaultSettings.Restore();
        }

        /// <summary>
        /// A cab holding one file with the given content.
        /// </summary>
        internal static void MakeCab(string cabPath, string fileName, string content)
        {
            // Pack takes everything in the source folder, so the cab holds just this one file as
            // long as the folder from NewFolder starts empty; a new folder for each call keeps two
            // cabs from sharing entries.
            string source = CvaSamples.NewFolder();
            File.WriteAllText(Path.Combine(source, fileName), content);
            // The false leaves out subfolders, and the null means no progress handler.
            new CabInfo(cabPath).Pack(source, false, CompressionLevel.Max, null);
        }

        /// <summary>
        /// Each entry handed to the callback overwrites content, so with several entries the last
        /// one seen is returned, and with none the result is null. The stream must be positioned at
        /// the start of the cabinet.
        /// </summary>
        internal static string Unpack(Stream cab)
        {
            string content = null;
            using (var file = new CabFile(cab))
            {
                // File.WriteAllText in MakeCab writes UTF-8 without a byte-order mark, so decoding
                // the entry as UTF-8 gives back the exact content string; the assert also fails
                // the test if extraction reports failure.
                Assert.True(file.ExtractFiles(entry => content = Encoding.UTF8.GetString(entry.Data.ToArray())));
            }
            return content;
        }

        /// <summary>
        /// The job maps a bare file name under its URL to a folder of the repository: the .xml
        /// reference is written under ref and the cab under cds, and both must be found by name
        /// alone.
        /// </summary>
        [Fact]
        public void OfflineRepositoryJobReadsReferenceAndAdvisoryFilesFromTheirFoldersAndTheCabUnpacks()
        {
            string repository = CvaSamples.NewFolder();
            Directory.CreateDirectory(Path.Combine(repository, "ref"));
            Directory.CreateDirectory(Path.Combine(repository, "cds"));
            File.WriteAllText(Path.Combine(repository, "ref", "8B4F_64_11.0.23H2.xml"), "<ImagePal />");
            MakeCab(Path.Combine(repository, "cds", "8B4F_cds.cab"), "8B4F_cds.xml", "<CDS>advisories</CDS>");

            using (var job = new DownloadJobOfflineRepository(string.Empty, repository, "ref", "cds"))
            {
                job.GetAndSetWebResponse(job.URL + "8B4F_64_11.0.23H2.xml");
                // 12 is the byte length of "<ImagePal />" as written in UTF-8: eight letters, two
                // angle brackets, the space and the slash.
                Assert.Equal(12, job.ContentLength());

                job.GetAndSetWebResponse(job.URL + "8B4F_cds.cab");
                Assert.True(job.HasWebResponse());
                using (var stream = job.GetResponseStream())
                using (var cab = new MemoryStream())
                {
                    stream.CopyTo(cab);
                    // After CopyTo the copy is positioned at its end, so it is rewound before
                    // Unpack reads it; without that, Unpack would see no data.
                    cab.Position = 0;
                    Assert.Equal("<CDS>advisories</CDS>", Unpack(cab));
                }
            }
        }

        /// <summary>
        /// A failed request must not leave the earlier response in place. Here the job's first
        /// argument is the kb folder, and common/latest.cab is found beneath it, while the sysids
        /// path exists nowhere in the repository.
        /// </summary>
        [Fact]
        public void OfflineRepositoryJobHasNoResponseAfterAFileIsNotFound()
        {
            string repository = CvaSamples.NewFolder();
            Directory.CreateDirectory(Path.Combine(repository, "kb", "common"));
            File.WriteAllText(Path.Combine(repository, "kb", "common", "latest.cab"), "kb");

            using (var job = new DownloadJobOfflineRepository(Path.Combine(repository, "kb"), repository, "ref", "cds"))
            {
                job.GetAndSetWebResponse(job.URL + "common/latest.cab");
                Assert.True(job.HasWebResponse());

                // The reference job tries other names while the last one was not found.
                var ex = Assert.Throws<FileNotFoundException>(() => job.GetAndSetWebResponse(job.URL + "sysids/8B4F_64_11.0.cab"));
                Assert.Contains("404", ex.Message);
                // HasWebResponse turns false after the throw, so the common/latest.cab response
                // read before is no longer reported as current.
                Assert.False(job.HasWebResponse());
            }
        }

        [Fact]
        public void SupportedPlatformListIsReadThroughTheDataLibrary()
        {
            // The list is parsed from a StringBuilder holding PLATFORM_LIST. The OSVersion text
            // 10.0.22621 is split into a version and a build, and 64-bit is cut to 64.
            var platforms = new SupportedPlatforms(new StringBuilder(PLATFORM_LIST)).Platforms;

            var platform = Assert.Single(platforms);
            Assert.Equal("8B4F", platform.SystemID);
            Assert.Equal(new[] { "1234", "1235" }, platform.ProductNames.Select(p => p.ID));
            Assert.True(platform.ProductNames[0].DPBCompliant);
            var win11 = platform.OSes[0];
            Assert.Equal("10.0", win11.OSVersion);
            Assert.Equal("22621", win11.OSBuild);
            Assert.Equal("64", win11.OSArchitecture);

            // Windows 10 matches on version 10.0.19045, 64-bit and release 2009. The same OS with
            // release 2004 finds no entry, and the Windows 11 version with 32-bit fails on
            // architecture alone.
            Assert.True(platform.IsSupported("10.0.19045", "64-bit", "2009", "22H2", null));
            Assert.False(platform.IsSupported("10.0.19045", "64-bit", "2004", "20H1", null));
            Assert.False(platform.IsSupported("10.0.22621", "32-bit", null, "22H2", null));

            // Windows 11 is listed for the first product only; Windows 10 for both.
            var table = SupportedPlatforms.CreateTable(platforms);
            // Three rows: one for Windows 11 with product 1234, plus two for Windows 10, one for
            // each product.
            Assert.Equal(3, table.Rows.Count);
            // Release id 2009 maps to 22H2, which comes from the entry's OSReleaseIdDisplay.
            Assert.Equal("22H2", SupportedPlatforms.Win10GetReleaseDisplayFromReleaseId(platforms, "2009"));
            // Product 1235 is found even though its DPBCompliant flag is false, and the match is
            // the same platform object from the list, not a copy.
            Assert.Same(platform, SupportedPlatforms.PlatformInfoFromId(platforms, "1235", true).Single());
        }

        [Fact]
        public void MissingSoftpaqIsNotFoundByItsSignatureCheck()
        {
            // A path that does not exist gives NotFound from the signature check instead of an
            // exception.
            Assert.Equal(Softpaq.IntegrityResults.NotFound, new Softpaq(Path.Combine(CvaSamples.NewFolder(), "sp1.exe")).IsSignedByHPResult);
        }


        [Fact]
        public void SoftpaqFilesAreAddressedOnTheDataServer()
        {
            // The expected URIs keep only the scheme, host, port and /pub/ of this setting. They
            // put the package under softpaq/, in a folder named for its number range.
            Settings.Default.HTTPURL2 = "http://127.0.0.1:8080/pub/caps-softpaq/cmit/imagepal/";

            Assert.Equal("sp71913.exe", Softpaq.Filenames("71913", out string cva, out string html));
            Assert.Equal("sp71913.cva", cva);
            Assert.Equal("sp71913.html", html);
            // Numbers fall into ranges of 500: 71913 lies in 71501-72000, and 72001 starts
            // 72001-72500. The id may come with or without its sp prefix, as the last call shows.
            Assert.Equal("http://127.0.0.1:8080/pub/softpaq/sp71501-72000/sp71913.exe", Softpaq.Uri("71913", out string cvaUri, out _));
            Assert.Equal("http://127.0.0.1:8080/pub/softpaq/sp71501-72000/sp71913.cva", cvaUri);
            Assert.EndsWith("/sp72001-72500/sp72001.exe", Softpaq.Uri("sp72001", out _, out _));
        }

        [Fact]
        public void InstallReturnCodeIsReadFromTheCvaReturnCodes()
        {
            // Each entry reads code:SUCCESS or FAILURE:REBOOT or NOREBOOT=text, and the text after
            // = is what the call returns.
            var codes = new[] { "0:SUCCESS:NOREBOOT=The install completed.", "3010:SUCCESS:REBOOT=Restart to finish.", "1603:FAILURE:NOREBOOT=Fatal error." };

            // 3010 matches the second entry, so the result is that entry's text, with successful
            // and reboot both true.
            Assert.Equal("Restart to finish.", Softpaq.InstallReturnCodeString(3010, codes, out bool successful, out bool reboot));
            Assert.True(successful);
            Assert.True(reboot);
            Assert.Equal("Fatal error.", Softpaq.InstallReturnCodeString(1603, codes, out successful, out reboot));
            Assert.False(successful);
            // A null list finds no code, so the result is an empty string and successful is false.
            Assert.Equal(string.Empty, Softpaq.InstallReturnCodeString(5, null, out successful, out reboot));
            Assert.False(successful);
        }

        /// <summary>
        /// CustomAppMsg keeps its results in static members, so each Parse overwrites the previous
        /// one. A running version of 5.2.1, older than LatestVersion 5.3.0, gets the message, the
        /// download-page flag and the English user guide. A running version equal to 5.3.0 gets no
        /// message, though the latest version is still read.
        /// </summary>
        [Fact]
        public void ApplicationMessageIsShownOnlyToOlderVersions()
        {
            const string message = @"<HPIAMsg><LatestVersion>5.3.0</LatestVersion><DownloadPage LaunchOnOK=""true"">https://vendor.example/hpia</DownloadPage>
                <Message Lang=""en"">{0} {1} is out of date. Version {2} is available.</Message>
                <UserGuides URL=""https://vendor.example/guides/""><UserGuide LangId=""en-US"" Filename=""guide_en.pdf"" /></UserGuides></HPIAMsg>";

            CustomAppMsg.Parse(message, "5.2.1");
            Assert.Equal("{0} {1} is out of date. Version {2} is available.", CustomAppMsg.LocalizedMessage);
            Assert.True(CustomAppMsg.LaunchDownloadPageOnOK);
            Assert.Equal("guide_en.pdf", CustomAppMsg.UserGuides.Single().Filename);
            Assert.NotNull(CustomAppMsg.HttpUrlDownloads);

            CustomAppMsg.Parse(message, "5.3.0");
            Assert.Null(CustomAppMsg.LocalizedMessage);
            Assert.Equal("5.3.0", CustomAppMsg.HPIALastestVersion);
        }

        [Fact]
        public void ResultsReportIsWrittenAsHtml()
        {
            string path = Path.Combine(CvaSamples.NewFolder(), "results.html");
            // The writer is called here in nesting order: BeginHTML first, then each card opened
            // and closed around its content. A table sits inside a card and rows inside the table,
            // and each cell is closed by TableCellEnd, even one opened by TableCellLink. EndHTML
            // comes last. The using blocks dispose the writer before the FileStream, so its output
            // reaches the file before the file is read.
            using (var fs = new FileStream(path, FileMode.Create))
            using (var report = new ResultsHTML(fs))
            {
                report.BeginHTML("LAB-01", true, null, "Reference & target differ");
                report.StartCard("System");
                report.ConfigurationSources("Target", "This computer", "Reference", "IXVEVO <web>");
                report.OverallResults(CompareResultOverallType.Warning, CompareResultOverallType.Error);
                report.EndCard();
                report.StartCard("Advisories", "", true, false);
                report.StartTable(new[] { "Type", "Title" }, false);
                report.TableRowStart();
                report.TableCellStart("Security");
                report.TableCellEnd();
                report.TableCellLink("Bulletin", "https://vendor.example/doc?a=1&b=2");
                report.TableCellEnd();
                report.TableRowEnd();
                report.EndTable();
                report.EndCard();
                report.EndHTML();
            }

            string html = File.ReadAllText(path);
            Assert.StartsWith("<!DOCTYPE html>", html);
            // Text given to the writer comes out HTML-escaped: & becomes &amp;, and < and > become
            // &lt; and &gt;, in both the title and the configuration sources. The link's query
            // string is escaped the same way.
            Assert.Contains("Reference &amp; target differ", html);
            Assert.Contains("IXVEVO &lt;web&gt;", html);
            Assert.Contains("<span class=\"itemWarning\">", html);
            Assert.Contains("<span class=\"itemError\">", html);
            Assert.Contains("<a href=\"https://vendor.example/doc?a=1&amp;b=2\" target=\"_blank\">Bulletin</a>", html);
            // Two cards were opened and closed, giving one cardBody each, and the two </div></div>
            // closings match the two EndCard calls.
            Assert.Equal(2, CountOf(html, "<div class=\"cardBody\">"));
            Assert.Equal(2, CountOf(html, "</div></div>"));
            Assert.EndsWith("</body></html>", html.TrimEnd());
        }

        [Fact]
        public void CapturedFilesAreCheckedAgainstTheReferenceAndAdded()
        {
            string folder = CvaSamples.NewFolder();
            File.WriteAllText(Path.Combine(folder, "audio.sys"), "not a program");
            string reference = $@"<ImagePal><Devices><Device><Solutions>
                <UpdateInfo><Id>sp150001</Id><Category>Driver - Audio</Category><DetailFileInformation>
                  <FileDetail><FileName>audio.sys</FileName><Directory>{folder}</Directory><Version>1.2.3.4</Version><OS>W11_23H2</OS></FileDetail>
                  <FileDetail><FileName>audio10.sys</FileName><Directory>{folder}</Directory><Version>1.0.0.0</Version><OS>WT64_22H2</OS></FileDetail>
                  <FileDetail><FileName>gone.sys</FileName><Directory>{folder}</Directory><Version>1.0.0.0</Version><OS>W11</OS></FileDetail>
                </DetailFileInformation></UpdateInfo></Solutions></Device></Devices></ImagePal>";

            // Target OS W11_23H2 keeps two of the three FileDetail entries: audio.sys for W11_23H2
            // and gone.sys for the general W11. audio10.sys, for WT64_22H2, is dropped.
            var files = DetailFileInformationAnalyzer.LoadFromReferenceFile(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(reference))), "W11_23H2");
            Assert.Equal(2, files.FileCount);

            DetailFileInformationAnalyzer.CheckFilesOnTargetSystem(files);
            // The lookup finds the same files with SP150001 and with sp150001, so case does not
            // matter to it.
            var audio = files.GetBySoftPaqId("SP150001").Single(f => f.FileName == "audio.sys");
            Assert.True(audio.Exists);
            Assert.True(audio.IsOutdated);
            Assert.False(files.GetBySoftPaqId("sp150001").Single(f => f.FileName == "gone.sys").Exists);

            // The target capture is UTF-16, read by a reader set to match. The injected result
            // carries a DetailFileInformation element tagged with the target OS, with attributes
            // for each file.
            var target = new StreamReader(new MemoryStream(Encoding.Unicode.GetBytes("<ImagePal><SystemInfo /></ImagePal>")), Encoding.Unicode);
            string injected = DetailFileInformationAnalyzer.InjectIntoTargetXml(target, files).ReadToEnd();
            Assert.Contains("<DetailFileInformation TargetOS=\"W11_23H2\">", injected);
            Assert.Contains("Name=\"audio.sys\"", injected);
            Assert.Contains("IsOutdated=\"true\"", injected);
        }

        /// <summary>
        /// An ordinal search restarts one character after each hit, so overlapping matches count:
        /// CountOf("aaa", "aa") is 2.
        /// </summary>
        private static int CountOf(string text, string part)
        {
            int count = 0;
            for (int i = text.IndexOf(part, StringComparison.Ordinal); i >= 0; i = text.IndexOf(part, i + 1, StringComparison.Ordinal))
            {
                count++;
            }
            return count;
        }
    }
}
