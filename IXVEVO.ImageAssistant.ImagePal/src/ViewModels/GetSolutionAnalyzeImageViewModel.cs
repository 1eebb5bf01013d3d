using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The download dialog of the Analyze Image recommendations: where to and how (download,
    /// extract, or install on this computer) the selected SoftPaqs are fetched.
    /// </summary>
    public class GetSolutionAnalyzeImageViewModel : GetSolutionBaseViewModel
    {
        /// <summary>
        /// Install is offered only when the analysed target is this computer. A silent run takes
        /// the job from the command line (/Action).
        /// </summary>
        public void Initialize(bool allowInstall, PasswordBIOSAdmin.Usage biosAdminPasswordUsage, string downloadPath)
        {
            Initialize(allowInstall, biosAdminPasswordUsage);
            DownloadFolder = string.IsNullOrEmpty(downloadPath) ? DownloadFolderDefault() : downloadPath;
            if (Settings.Default.Silent)
            {
                Initialize(AppParam.Action, IsBiosPasswordNeeded);
            }
            else if (!IsDownloadOnly && !IsDownloadAndExtract && !IsDownloadAndInstall)
            {
                IsDownloadOnly = true;
            }
        }
    }
}
