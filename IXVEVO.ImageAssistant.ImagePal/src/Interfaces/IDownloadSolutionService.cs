using System.Collections.Generic;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.Solutions;

namespace IXVEVO.ImageAssistant.ImagePal.Interfaces
{
    /// <summary>
    /// Downloads the selected recommendations' solutions and writes the script that installs them.
    /// </summary>
    public interface IDownloadSolutionService
    {
        /// <summary>
        /// Whether the install-all script is to be written after a download.
        /// </summary>
        bool CreateInstallAllScript { get; set; }

        /// <summary>
        /// False (after telling the user) when there is no connection to download with.
        /// </summary>
        bool CanDownload();

        bool CreateFolder(string downloadFolder);

        /// <summary>
        /// Downloads (and extracts or installs, as jobOperation says) the selected solutions;
        /// false when the user cancelled.
        /// </summary>
        bool DownloadSolutions(Recommendations downloadList, string downloadFilepath, JobOperation jobOperation, ref List<SolutionSoftpaq> successfullyDownloaded,
                               ref List<SolutionSoftpaq> failedToDownload, bool cvaHtmlOnly = false, PasswordBIOSAdmin biosAdminPassword = null,
                               bool moveFiles = true, bool forceCva = false);

        void DoCreateInstallAllScript(SolutionSoftpaq[] sols, JobOperation jobOperation, string downloadFolder);
    }
}
