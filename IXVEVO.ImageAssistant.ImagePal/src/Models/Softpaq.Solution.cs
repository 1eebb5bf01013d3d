using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using IXVEVO.Common.Utilities;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    /// <summary>
    /// The extraction and the install script of a downloaded SoftPaq.
    /// </summary>
    public partial class Softpaq
    {
        public const string INSTALL_CMD_FILENAME = "install.cmd";

        /// <summary>
        /// How long the package may take to extract itself.
        /// </summary>
        private const int EXTRACT_TIMEOUT_MS = 30 * 60 * 1000;

        /// <summary>
        /// Puts the package's CVA and release notes (from beside the package) into unpackFolder,
        /// moved or copied, and, unless only those are wanted, extracts the package there with its
        /// own switches ("-s -e -f folder", as the install-all script does) and writes its install
        /// script. Copies already in the folder are replaced only with overwrite. Returns false
        /// when the package was not extracted.
        /// </summary>
        public bool Extract(SolutionSoftpaq sol, string unpackFolder, bool overwrite, bool cvaHtmlOnly, bool moveFiles)
        {
            try
            {
                Directory.CreateDirectory(unpackFolder);

                foreach (var extension in new[] { ".cva", ".html" })
                {
                    string source = System.IO.Path.ChangeExtension(Path, extension);
                    string target = System.IO.Path.Combine(unpackFolder, System.IO.Path.GetFileName(source));
                    if (!File.Exists(source) || (!overwrite && File.Exists(target)) ||
                        string.Equals(System.IO.Path.GetFullPath(source), System.IO.Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    File.Copy(source, target, true);
                    if (moveFiles)
                    {
                        File.Delete(source);
                    }
                }

                if (cvaHtmlOnly)
                {
                    return true;
                }

                Logger.Default.WriteLine($"Extracting '{Path}' to '{unpackFolder}'");
                using (var process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo(Path, $"-s -e -f \"{unpackFolder}\"")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WorkingDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path)),
                    };
                    process.Start();
                    if (!process.WaitForExit(EXTRACT_TIMEOUT_MS))
                    {
                        process.Kill();
                        Logger.Default.Error($"Extracting '{Path}' timed out.");
                        return false;
                    }
                    if (process.ExitCode != 0)
                    {
                        Logger.Default.Error($"Extracting '{Path}' ended with exit code {process.ExitCode}.");
                        return false;
                    }
                }

                sol.UnpackFolderPath = unpackFolder;
                sol.SoftpaqExtracted = true;
                sol.OnExtracted(unpackFolder);
                if (sol.CreateInstallScript)
                {
                    CreateInstallCmd(sol);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Default.Error($"Extracting '{Path}' to '{unpackFolder}' failed: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Writes install.cmd into the folder the package was extracted to: it runs the package's
        /// silent install command there (the command the install-script parameters gave, else the
        /// CVA's) and ends with its exit code. The SHA-256 of the script is kept with the
        /// solution, which installs it only while it is unchanged.
        /// </summary>
        public void CreateInstallCmd(SolutionSoftpaq sol)
        {
            string command = sol.CVASilentInstallOverride ?? sol.CVASilentInstall;
            if (string.IsNullOrEmpty(sol.UnpackFolderPath) || string.IsNullOrWhiteSpace(command))
            {
                Logger.Default.WriteLine($"No install script for {sol.Info.Id}: it is not extracted or has no silent install command.");
                return;
            }

            string installCmd = System.IO.Path.Combine(sol.UnpackFolderPath, INSTALL_CMD_FILENAME);
            var script = new StringBuilder();
            script.AppendLine("@echo off");
            script.AppendLine($"rem {sol.Info.Id} {sol.Info.Name}");
            script.AppendLine("pushd \"%~dp0\"");
            script.AppendLine(command.Trim());
            script.AppendLine("set EXITCODE=%ERRORLEVEL%");
            script.AppendLine("popd");
            script.AppendLine("exit /b %EXITCODE%");
            File.WriteAllText(installCmd, script.ToString(), Encoding.Default);

            sol.InstallCmdSha256 = CryptographyHelper.GetSHA256Hash(installCmd);
            sol.OnInstallScriptCreated(installCmd);
        }

        /// <summary>
        /// True when the solution's install.cmd exists and is the one written for it.
        /// </summary>
        public bool InstallCmdExistsAndUnmodified(SolutionSoftpaq sol)
        {
            if (string.IsNullOrEmpty(sol.UnpackFolderPath) || string.IsNullOrEmpty(sol.InstallCmdSha256))
            {
                return false;
            }
            string installCmd = System.IO.Path.Combine(sol.UnpackFolderPath, INSTALL_CMD_FILENAME);
            return File.Exists(installCmd) && sol.InstallCmdSha256.Equals(CryptographyHelper.GetSHA256Hash(installCmd), StringComparison.OrdinalIgnoreCase);
        }
    }
}
