using System.IO;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The folders and names that depend on the solutions, the workflow and the command line.
    /// </summary>
    public partial class CfgSettings
    {
        /// <summary>
        /// The folder a solution is downloaded to: downloadFolder (else the configured download
        /// folder), then the product name when DownloadFolderAppendProductName is set, then the
        /// solution's name when the downloads are separated by names. Without a solution the
        /// root of the downloads is returned.
        /// </summary>
        public string DownloadFolder(SolutionSoftpaq sol, string downloadFolder, bool create = false)
        {
            string folder = FirstNotEmpty(downloadFolder, Settings.Default.DownloadFolder, DefaultRootFolder);
            if (Settings.Default.DownloadFolderAppendProductName && !string.IsNullOrEmpty(CurrentProductName))
            {
                folder = Path.Combine(folder, CurrentProductName.ReplaceByEmpty(Utilities.InvalidFileNameCharacters));
            }
            if (sol?.Info != null && (DownloadOption)Settings.Default.DownloadOption == DownloadOption.SeparateFoldersByNames)
            {
                folder = Path.Combine(folder, sol.Info.Name.ReplaceByEmpty(Utilities.InvalidFileNameCharacters).Trim());
            }
            ResolveFolder(ref folder, create);
            return folder;
        }

        /// <summary>
        /// The folder a solution is extracted to: its own folder, named by its Id, under
        /// unpackRoot, else the configured unpack folder, else its download folder.
        /// </summary>
        public string UnpackFolder(SolutionSoftpaq sol, string unpackRoot, bool create, string downloadFolder)
        {
            string root = FirstNotEmpty(unpackRoot, Settings.Default.UnpackFolder) ?? DownloadFolder(sol, downloadFolder);
            string folder = Path.Combine(root, sol.Info.Id);
            ResolveFolder(ref folder, create);
            return folder;
        }

        /// <summary>
        /// The name, without extension, the results of a silent analysis are saved under in the
        /// report folder: /ReportFilePath: when given (a full path, which then replaces the
        /// folder), else the workflow's report name.
        /// </summary>
        public string ReportFilename(IWorkflowCtrl workflow)
        {
            string reportFilePath = Settings.Default.ReportFilePath;
            if (!string.IsNullOrEmpty(reportFilePath))
            {
                reportFilePath = Path.GetFullPath(reportFilePath);
                return Path.Combine(Path.GetDirectoryName(reportFilePath), Path.GetFileNameWithoutExtension(reportFilePath));
            }
            return workflow.DefaultReportName();
        }

        /// <summary>
        /// The download and unpack folders of an /SPList: run: the folders the command line gave,
        /// else the configured ones, else the default folder.
        /// </summary>
        public void SPListFolders(out string downloadFolder, out string unpackFolder)
        {
            downloadFolder = FirstNotEmpty(AppParam.DownloadFolderForSPList, Settings.Default.DownloadFolder, DefaultRootFolder);
            unpackFolder = FirstNotEmpty(AppParam.UnpackFolderForSPList, Settings.Default.UnpackFolder, downloadFolder);
        }
    }
}
