/*
 * Runs the CVA parser over sample input and checks what each section of the result reports. Each
 * test builds its input as an array of lines or through CvaSamples, passes it to CvaParser.Parse,
 * and queries the sections of the returned CvaEntity through their own methods. The tests share no
 * state, and the one that reads from disk uses its own fresh temp folder.
 */
using System.IO;
using System.Linq;
using IXVEVO.Manageability.Core.Cva;
using IXVEVO.Manageability.Core.Cva.DAL;
using IXVEVO.Manageability.Core.Cva.Sections;
using Xunit;

namespace IXVEVO.Tests.Cva
{
    public class CvaParserTests
    {
        [Fact]
        public void ParseReadsEverySectionOfAPackage()
        {
            // The full sample covers every section. The assertions expect the comma in the title
            // to survive, the two description lines to be joined with "\n", the quotes around
            // SilentInstall to be removed, the "0x" prefix to be dropped from the system id, and "
            // model two " to match "Model Two" despite the spaces and the case.
            CvaEntity cva = CvaParser.Parse(CvaSamples.SoftPaq("sp12345", "ABC"));

            Assert.Equal("sp12345", cva.Softpaq.SoftpaqNumber);
            Assert.Equal("Network Driver, Wired", (string)cva.SoftwareTitle);
            Assert.Equal("Installs the wired network driver.\nSecond line.", (string)cva.SoftwareDescription);
            Assert.Equal("Driver - Network", cva.General.Category);
            Assert.True(cva.Private.IsDpbCompliant());
            Assert.Equal("setup.exe -s", cva.InstallExecution.GetSanitizedSilentInstall());
            Assert.True(cva.SystemInformation.SupportsSystemId("8A05"));
            Assert.True(cva.SystemInformation.SupportsModel(" model two "));
            Assert.True(cva.OperatingSystems.Supports("WT64_1809"));
            // The sample has WT64_1809_INFPath twice, and both values are expected back in file
            // order instead of the second replacing the first.
            Assert.Equal(new[] { "src\\win10", "src\\common" }, cva.DevicesInfPath.GetInfPathList("WT64_1809"));
        }

        [Fact]
        public void ARepeatedSystemIdKeepsItsFirstModelsAndTheRestStillLoad()
        {
            // Id 0x8A05 appears twice. The test expects the first entry's model to be kept and the
            // second's to be ignored, and the third id, 8B10, must still load, so a duplicate
            // cannot stop the parse.
            CvaEntity cva = CvaParser.Parse(new[] { "[System Information]", "SysId1=0x8A05", "SysName1=Model One", "SysId2=0x8A05", "SysName2=Model Two", "SysId3=0x8B10", "SysName3=Model Three" });

            Assert.True(cva.SystemInformation.SupportsSystemId("8B10"));
            Assert.True(cva.SystemInformation.SupportsModel("Model One"));
            Assert.False(cva.SystemInformation.SupportsModel("Model Two"));
        }

        [Fact]
        public void FileAndStreamLoadTheSameCva()
        {
            string dir = CvaSamples.NewFolder();
            string path = CvaSamples.WriteSoftPaq(dir, "sp1");

            // The same file is read once through a FileInfo and once through an open stream, and
            // both must produce the same hash.
            CvaEntity fromFile = CvaParser.Parse(new FileInfoCva(new FileInfo(path)));
            CvaEntity fromStream;
            using (var stream = File.OpenRead(path))
            {
                fromStream = CvaParser.Parse(new FileStreamCva(stream));
            }

            Assert.Equal("sp1", fromFile.Softpaq.SoftpaqNumber);
            Assert.Equal(fromFile.Softpaq.SoftPaqSHA256, fromStream.Softpaq.SoftPaqSHA256);
            // A missing file is expected to fail in the FileInfoCva constructor with
            // FileNotFoundException, before any parse happens.
            Assert.Throws<FileNotFoundException>(() => new FileInfoCva(new FileInfo(Path.Combine(dir, "none.cva"))));
        }

        [Fact]
        public void ReturnCodesKeepTheirResultAndRebootAndSkipBadEntries()
        {
            // "x" is not a number and "5:SUCCESS=short" lacks the reboot field, so only two of the
            // four entries are expected to load. Code 5 therefore reports failure, because it was
            // never stored.
            CvaEntity cva = CvaParser.Parse(new[] { "[ReturnCode]", "3010:SUCCESS:REBOOT=Reboot", "1:FAILURE:NOREBOOT=Failed", "x:SUCCESS:REBOOT=bad", "5:SUCCESS=short" });

            Assert.Equal(2, cva.ReturnCode.Count);
            Assert.True(cva.ReturnCode.IsSuccessful(3010, out bool reboot));
            Assert.True(reboot);
            Assert.False(cva.ReturnCode.IsSuccessful(1, out _));
            Assert.False(cva.ReturnCode.IsSuccessful(5, out _));
        }

        [Fact]
        public void InfPathKeysDropTheSuffixInAnyCaseAndFallBackToTheBaseOs()
        {
            // The lower-case key "w10_64_infpath" is expected to lose its suffix anyway and come
            // back upper-cased as "W10_64". The query "W10_64_1809" then falls back to the base
            // key "W10_64", while "W7_64" has no entry and yields null.
            CvaEntity cva = CvaParser.Parse(new[] { "[Devices_INFPath]", "w10_64_infpath=a", "W11_INFPATH=b" });

            Assert.Equal(new[] { "W10_64", "W11" }, cva.DevicesInfPath.GetOsKeys());
            Assert.True(cva.DevicesInfPath.SupportsOs("W10_64_INFPath"));
            Assert.Equal(new[] { "a" }, cva.DevicesInfPath.GetInfPathList("W10_64_1809"));
            Assert.Null(cva.DevicesInfPath.GetInfPathList("W7_64"));
        }

        [Fact]
        public void DetailFileInformationSplitsBiosAndFileEntriesAndExpandsAFolderTokenInAnyCase()
        {
            CvaEntity cva = CvaParser.Parse(new[]
            {
                "[DetailFileInformation]",
                "Q70_011200.bin=ROM,Q70,01,02,20,24",
                "drv.sys=<winsysdir>\\drivers,0x0001,0x0002,0x0003,0x0004,WT64",
                "broken=ROM,Q70",
            });

            Assert.Equal(new[] { "Q70" }, cva.DetailFileInformation.GetBiosFamilies());
            Assert.Equal(new System.DateTime(2024, 1, 2), cva.DetailFileInformation.Bios[0].Date);
            RelativePathInformation file = cva.DetailFileInformation.File.Single();
            Assert.Equal("1.2.3.4", file.FileVersion);
            Assert.Equal("drv.sys", file.FileName);
            Assert.Equal(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\drivers", file.ExpandedPath);
        }
    }
}
