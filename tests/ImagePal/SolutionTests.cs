/*
 * Tests what Softpaq does with a downloaded package that a SolutionSoftpaq points at: writing
 * install.cmd into the unpack folder and checking it later, and extracting the package alongside
 * its CVA file. Downloaded writes a short .exe into a fresh folder and returns a SolutionSoftpaq
 * whose DownloadedPath points at it. Each test then gives the solution to a Softpaq built on the
 * same path.
 */
using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// What the download job does with a downloaded SoftPaq: its extraction and its install script.
    /// </summary>
    [Collection("ImagePal settings")]
    public class SolutionTests
    {
        public SolutionTests()
        {
            Logger.InitializeDefault(string.Empty, out _);
        }

        private static SolutionSoftpaq Downloaded(string folder, string id, string name)
        {
            string package = Path.Combine(folder, id + ".exe");
            // These four bytes do not make a program that runs, and the failing extract below
            // depends on that.
            File.WriteAllBytes(package, new byte[] { 0x4D, 0x5A, 0, 0 });
            return new SolutionSoftpaq(id, name, "1.0.0") { DownloadedPath = package };
        }

        [Fact]
        public void InstallScriptRunsTheSilentInstallCommandAndIsRewrittenWhenChanged()
        {
            string folder = CvaSamples.NewFolder();
            var sol = Downloaded(folder, "sp12345", "Audio Driver");
            sol.UnpackFolderPath = Path.Combine(folder, "sp12345");
            Directory.CreateDirectory(sol.UnpackFolderPath);
            // As the download job sets the command: the CVA's, with the install-script parameters.
            string command = "\"setup.exe\" /s";
            // The command is passed by ref and may be rewritten. Here it comes back as given,
            // since the script's fourth line is expected to hold it unchanged.
            sol.OnInstallScriptParams(ref command, sol.UnpackFolderPath);

            var softpaq = new Softpaq(sol.DownloadedPath);
            // No script exists yet, so the check fails until CreateInstallCmd writes one.
            Assert.False(softpaq.InstallCmdExistsAndUnmodified(sol));
            softpaq.CreateInstallCmd(sol);

            string installCmd = Path.Combine(sol.UnpackFolderPath, "install.cmd");
            string[] lines = File.ReadAllLines(installCmd);
            Assert.Equal("pushd \"%~dp0\"", lines[2]);
            Assert.Equal("\"setup.exe\" /s", lines[3]);
            Assert.Equal("exit /b %EXITCODE%", lines[lines.Length - 1]);
            Assert.True(softpaq.InstallCmdExistsAndUnmodified(sol));

            // Any edit after creation, here an appended line, makes the check fail, so a changed
            // script is noticed.
            File.AppendAllText(installCmd, "del /q *.*\r\n");
            Assert.False(softpaq.InstallCmdExistsAndUnmodified(sol));
        }

        [Fact]
        public void ExtractMovesTheCvaAndFailsOnAPackageThatDoesNotRun()
        {
            string folder = CvaSamples.NewFolder();
            var sol = Downloaded(folder, "sp23456", "Network Driver");
            File.WriteAllText(Path.Combine(folder, "sp23456.cva"), "[Softpaq]\r\nSoftpaqNumber=sp23456\r\n");
            string unpack = Path.Combine(folder, "unpack", "sp23456");
            var softpaq = new Softpaq(sol.DownloadedPath);

            // With the flags true, true, true, extraction succeeds. The CVA beside the package is
            // moved into the unpack folder, not copied.
            Assert.True(softpaq.Extract(sol, unpack, true, true, true));
            Assert.True(File.Exists(Path.Combine(unpack, "sp23456.cva")));
            Assert.False(File.Exists(Path.Combine(folder, "sp23456.cva")));

            // With the second flag false, the call fails on this package and resets the solution,
            // leaving SoftpaqExtracted false and UnpackFolderPath null.
            Assert.False(softpaq.Extract(sol, unpack, true, false, true));
            Assert.False(sol.SoftpaqExtracted);
            Assert.Null(sol.UnpackFolderPath);
        }
    }
}
