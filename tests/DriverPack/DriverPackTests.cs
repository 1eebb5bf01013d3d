/*
 * Checks the driver pack analysis and the three writers. AnalyzeResult reads one CVA for a target
 * OS key and sets a Status, and the readme, CSV and manifest writers turn a list of analyzed
 * results into files. Each test writes its packages into its own temp folder, calls Analyze on a
 * result before handing it to a writer, and reads the files back. The last test covers the
 * kilobyte total over a list of paths.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using IXVEVO.Manageability.Core.DriverPack;
using Xunit;

namespace IXVEVO.Tests.DriverPack
{
    public class DriverPackTests
    {
        [Fact]
        public void AnalyzeAcceptsACompliantSoftPaqWithAMatchingHashAndAnUpperCaseExtension()
        {
            string dir = CvaSamples.NewFolder();
            string cva = CvaSamples.WriteSoftPaq(dir, "sp100");
            // Renaming the file to ".CVA" checks that the upper-case extension is still accepted
            // and that the sibling exe is still found.
            File.Move(cva, Path.ChangeExtension(cva, ".CVA"));
            var result = new AnalyzeResult(Path.ChangeExtension(cva, ".CVA"), "WT64_1809");

            result.Analyze();

            Assert.Equal(AnalyzeStatus.Ok, result.Status);
            Assert.Equal("sp100", result.GetId());
            // The OS key WT64_1809 matches both INF path lines of the sample, and both are
            // expected in file order.
            Assert.Equal(new[] { "src\\win10", "src\\common" }, result.InfPaths);
        }

        [Fact]
        public void AnalyzeRejectsAWrongHashAMissingExeANonCompliantPackageAnOsWithoutPathsAndNoPathSection()
        {
            string dir = CvaSamples.NewFolder();
            // The hash "00" can never equal the exe's SHA-256.
            var wrongHash = new AnalyzeResult(CvaSamples.WriteSoftPaq(dir, "sp1", sha256: "00"), "WT64_1809");
            var notCompliant = new AnalyzeResult(CvaSamples.WriteSoftPaq(dir, "sp2", dpbCompliant: false), "WT64_1809");
            // The sample has INF paths only for WT64_1809 and W11, so W10_32 finds none.
            var noPaths = new AnalyzeResult(CvaSamples.WriteSoftPaq(dir, "sp3"), "W10_32");
            string noExePath = CvaSamples.WriteSoftPaq(dir, "sp4");
            // Deleting the exe leaves a CVA that points at a file that is no longer there.
            File.Delete(Path.ChangeExtension(noExePath, ".exe"));
            var noExe = new AnalyzeResult(noExePath, "WT64_1809");
            string noSectionPath = Path.Combine(dir, "driver.cva");
            // This package has no Devices_INFPath section at all, and it is expected to get the
            // same status as an OS with no paths.
            File.WriteAllLines(noSectionPath, new[] { "[Private]", "DPB_Compliant=1" });
            var noSection = new AnalyzeResult(noSectionPath, "WT64_1809");

            foreach (var result in new[] { wrongHash, notCompliant, noPaths, noExe, noSection })
            {
                result.Analyze();
            }

            Assert.Equal(AnalyzeStatus.SoftPaqSha256NotMatch, wrongHash.Status);
            Assert.Equal(AnalyzeStatus.NotApplicable, notCompliant.Status);
            Assert.Equal(AnalyzeStatus.InvalidInfPathSectionError, noPaths.Status);
            Assert.Equal(AnalyzeStatus.SoftPaqExePathNotExist, noExe.Status);
            Assert.Equal(AnalyzeStatus.InvalidInfPathSectionError, noSection.Status);
        }

        [Fact]
        public void AnalyzeAcceptsACompliantPackageThatIsNoSoftPaq()
        {
            string dir = CvaSamples.NewFolder();
            string cva = Path.Combine(dir, "driver.cva");
            // The package has no Softpaq section, and the OS key W11_22H2 is expected to fall back
            // to the W11_INFPath line.
            File.WriteAllLines(cva, new[] { "[Private]", "DPB_Compliant=1", "[General]", "Category=Driver", "[Devices_INFPath]", "W11_INFPath=src" });
            var result = new AnalyzeResult(cva, "W11_22H2");

            result.Analyze();

            Assert.Equal(AnalyzeStatus.Ok, result.Status);
            // Without a SoftpaqNumber, the id is expected to be an empty string, not null.
            Assert.Equal(string.Empty, result.GetId());
        }

        [Fact]
        public void WritersListTheCandidatesAndTheManifestMatchesItsSchema()
        {
            // The comma and space in the folder name test the CSV quoting: the input directory
            // line is expected with the path in double quotes.
            string dir = Directory.CreateDirectory(Path.Combine(CvaSamples.NewFolder(), "Packs, 2024")).FullName;
            var ok = new AnalyzeResult(CvaSamples.WriteSoftPaq(dir, "sp10"), "WT64_1809");
            var rejected = new AnalyzeResult(CvaSamples.WriteSoftPaq(dir, "sp11", dpbCompliant: false), "WT64_1809");
            ok.Analyze();
            rejected.Analyze();
            var results = new List<AnalyzeResult> { ok, rejected };
            string readme = Path.Combine(dir, Constants.ReadMeFileName);
            string csv = Path.Combine(dir, Constants.ContentCsvFileName);
            string manifest = Path.Combine(dir, Constants.ManifestFileName);

            // The final 2 is expected in the readme after the fail-to-copy label, as ":2".
            new DriverPackReadmeTxt(readme).WriteFile("Pack", "WT64_1809", dir, dir, results, 2);
            new DriverPackContentCsv(csv).WriteFile("Pack", "WT64_1809", dir, dir, results);
            new DriverPackManifestXml(manifest).WriteFile("Pack", results);

            string readmeText = File.ReadAllText(readme);
            Assert.Contains("# SoftPaqs rejected: 1", readmeText);
            Assert.Contains(Constants.ReadmeFailToCopyPathLabel + ":2", readmeText);
            // The comma in "Network Driver, Wired" is expected to become a space, which leaves two
            // spaces, in both the readme and the CSV row, so it cannot split a CSV field.
            Assert.Contains("[Success] - [sp10] - [Network Driver  Wired]", readmeText);
            // The CSV shows the SoftPaq number without its "sp" prefix, so sp10 appears as 10.
            Assert.Contains(",,Selected,10,Network Driver  Wired,31.0.101.4502 A,Driver - Network", File.ReadAllLines(csv));
            Assert.Contains($"{Constants.InputDirLabel}:,\"{dir}\"", File.ReadAllLines(csv));

            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            // With ValidationType.Schema and no validation handler, Load throws as soon as the
            // manifest breaks the schema, so loading without an exception is the schema check.
            settings.Schemas.Add(null, XmlReader.Create(new StringReader(Constants.ManifestXsd.Trim())));
            var doc = new XmlDocument();
            using (var reader = XmlReader.Create(manifest, settings))
            {
                doc.Load(reader);
            }

            // Only the accepted sp10 is expected in the manifest, with both of its INF paths as
            // Dir entries; the rejected package adds none.
            Assert.Equal(new[] { "src\\win10", "src\\common" }, doc.SelectNodes("//SoftPaq/IncludedDir/Dir").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("sp10", doc.SelectSingleNode("//SoftPaq/SoftPaqNumber").InnerText);
        }

        [Fact]
        public void WritersListAPackageWithoutATitleAndAResultWithoutACva()
        {
            string dir = CvaSamples.NewFolder();
            string cva = Path.Combine(dir, "driver.cva");
            File.WriteAllLines(cva, new[] { "[Private]", "DPB_Compliant=1", "[General]", "Category=Driver", "VendorVersion=1.0", "[Devices_INFPath]", "W11_INFPath=src" });
            var untitled = new AnalyzeResult(cva, "W11_22H2");
            untitled.Analyze();
            // Status is set directly and Analyze is never called, so the writers receive a result
            // that has no parsed CVA behind it.
            var unparsed = new AnalyzeResult(Path.Combine(dir, "bad.cva"), "W11_22H2") { Status = AnalyzeStatus.CvaParseError };
            var results = new List<AnalyzeResult> { untitled, unparsed };
            string readme = Path.Combine(dir, Constants.ReadMeFileName);
            string csv = Path.Combine(dir, Constants.ContentCsvFileName);

            new DriverPackReadmeTxt(readme).WriteFile("Pack", "W11_22H2", dir, dir, results, 0);
            new DriverPackContentCsv(csv).WriteFile("Pack", "W11_22H2", dir, dir, results);

            // The untitled package is expected to give empty id and title brackets in the readme
            // instead of an error.
            Assert.Contains("[Success] - [] - []  - [1.0] - [Driver] - [Ok] - [src]", File.ReadAllLines(readme));
            Assert.Contains(",,Selected,,,,", File.ReadAllLines(csv));
            // Both results are expected to appear in the CSV, with empty cells where a value is
            // missing.
            Assert.Contains(",,Success,,,1.0,src", File.ReadAllLines(csv));
        }

        [Fact]
        public void TotalSizeCountsWholeKilobytesPerFile()
        {
            string dir = CvaSamples.NewFolder();
            string a = Path.Combine(dir, "a"), b = Path.Combine(dir, "b");
            File.WriteAllBytes(a, new byte[2500]);
            File.WriteAllBytes(b, new byte[999]);

            // Each file is rounded down to whole kilobytes before summing: 2500 bytes gives 2 and
            // 999 gives 0, so the total is 2. Summing the bytes first would give 3499 bytes, which
            // is 3.
            Assert.Equal(2, new[] { a, b }.GetTotalSizeInKb());
        }
    }
}
