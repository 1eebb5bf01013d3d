using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.ImageAssistant.ImagePal.Views;
using IXVEVO.Manageability.Core.DriverPack;
using DPB = IXVEVO.Manageability.Core.DriverPack;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Builds a driver pack from extracted driver SoftPaqs, through the driver pack library: each
    /// SoftPaq's CVA is checked for the target operating system (package beside it, SHA-256,
    /// driver pack compliance, INF folders); the INF folders of those that pass are copied into
    /// the pack (by SoftPaq number), with the readme, the contents list and the manifest, and the
    /// pack is zipped beside it.
    /// </summary>
    internal class DPBJob : BackgroundJob
    {
        private readonly List<SolutionSoftpaq> _solutions;
        private readonly string _outputFolder;
        private readonly string _driverPackName;
        private readonly string _targetOs;

        public DPBJob(ProgressWindow progressWindow, IEnumerable<SolutionSoftpaq> solutions, string outputFolder, string driverPackName, string targetOs)
            : base(progressWindow)
        {
            _solutions = solutions.ToList();
            _outputFolder = outputFolder;
            _driverPackName = driverPackName;
            _targetOs = targetOs;
        }

        /// <summary>
        /// The driver pack archive, once built.
        /// </summary>
        public string ArchivePath { get; private set; }

        public List<AnalyzeResult> Results { get; } = new List<AnalyzeResult>();

        /// <summary>
        /// The code of an operating system in the CVA's INF folder lists, e.g. "W11_23H2".
        /// </summary>
        public static string TargetOsCode(OSInfo os)
        {
            return DetailFileInformationAnalyzer.BuildTargetOSTag(os.DisplayVersion, os.ReleaseID, os.OsBuildId, os.OSArchitecture);
        }

        /// <summary>
        /// Deletes a folder and what is in it; a failure is only logged.
        /// </summary>
        public static void TryDeleteDirectory(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Default.WriteLine($"Cannot delete '{path}': {ex.Message}");
            }
        }

        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            WorkEventArgs = e;
            string packFolder = Path.Combine(_outputFolder, _driverPackName);
            TryDeleteDirectory(packFolder);
            Directory.CreateDirectory(packFolder);

            int failedCopies = 0;
            for (int i = 0; i < _solutions.Count; i++)
            {
                if (CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }

                var sol = _solutions[i];
                ReportProgress(i * 90 / Math.Max(1, _solutions.Count), string.Format(Strings.EXTRACTING_SOFTPAQ, sol.Info.Id));
                var result = Analyze(sol);
                if (result == null)
                {
                    continue;
                }
                Results.Add(result);
                if (result.Status == AnalyzeStatus.Ok && !CopyInfFolders(result, Path.Combine(packFolder, result.GetId())))
                {
                    failedCopies++;
                }
            }

            new DriverPackReadmeTxt(Path.Combine(packFolder, DPB.Constants.ReadMeFileName), Logger.Default).WriteFile(_driverPackName, _targetOs, _outputFolder, packFolder, Results, failedCopies);
            new DriverPackContentCsv(Path.Combine(packFolder, DPB.Constants.ContentCsvFileName), Logger.Default).WriteFile(_driverPackName, _targetOs, _outputFolder, packFolder, Results);
            new DriverPackManifestXml(Path.Combine(packFolder, DPB.Constants.ManifestFileName), Logger.Default).WriteFile(_driverPackName, Results);
            File.WriteAllText(Path.Combine(packFolder, DPB.Constants.ManifestSchemaFileName), DPB.Constants.ManifestXsd);

            ArchivePath = packFolder + ".zip";
            File.Delete(ArchivePath);
            ZipFile.CreateFromDirectory(packFolder, ArchivePath, CompressionLevel.Optimal, false);
            ReportProgress(100, Strings.COMPLETED);
        }

        /// <summary>
        /// Checks the SoftPaq's CVA, which the library reads beside the package: a CVA moved to
        /// the extraction folder is copied back there.
        /// </summary>
        private AnalyzeResult Analyze(SolutionSoftpaq sol)
        {
            if (string.IsNullOrEmpty(sol.DownloadedPath))
            {
                return null;
            }
            string cvaPath = Path.ChangeExtension(sol.DownloadedPath, DPB.Constants.CvaExtension);
            string extractedCva = string.IsNullOrEmpty(sol.UnpackFolderPath) ? null : Path.Combine(sol.UnpackFolderPath, Path.GetFileName(cvaPath));
            if (!File.Exists(cvaPath) && extractedCva != null && File.Exists(extractedCva))
            {
                File.Copy(extractedCva, cvaPath);
            }
            if (!File.Exists(cvaPath))
            {
                return null;
            }

            var result = new AnalyzeResult(cvaPath, _targetOs, Logger.Default) { ContentPath = sol.UnpackFolderPath };
            try
            {
                result.Analyze();
            }
            catch (Exception ex)
            {
                // The library refuses an operating system code without a release.
                Logger.Default.WriteLine($"Driver pack: {sol.Info.Id} cannot be checked for {_targetOs}: {ex.Message}");
                result.Status = AnalyzeStatus.InvalidInfPathSectionError;
            }
            Logger.Default.WriteLine($"Driver pack: {sol.Info.Id} {result.Status} {result.StatusDescription}");
            return result;
        }

        private static bool CopyInfFolders(AnalyzeResult result, string target)
        {
            bool copied = true;
            foreach (var infPath in result.InfPaths)
            {
                string relative = infPath.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar, '.');
                string source = Path.Combine(result.ContentPath ?? string.Empty, relative);
                if (!Directory.Exists(source))
                {
                    Logger.Default.WriteLine($"Driver pack: INF folder '{source}' of {result.GetId()} is missing.");
                    copied = false;
                    continue;
                }
                CopyFolder(source, Path.Combine(target, relative));
            }
            return copied;
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
            }
            foreach (var folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }
    }
}
