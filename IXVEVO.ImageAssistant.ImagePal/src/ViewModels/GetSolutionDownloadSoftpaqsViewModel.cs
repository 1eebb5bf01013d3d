using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The download dialog of the Download SoftPaqs workflow: the SoftPaqs are for other
    /// products, so they are only downloaded (and extracted), never installed here.
    /// </summary>
    public class GetSolutionDownloadSoftpaqsViewModel : GetSolutionBaseViewModel
    {
        public void Initialize(string downloadPath)
        {
            Initialize(false, PasswordBIOSAdmin.Usage.None);
            DownloadFolder = string.IsNullOrEmpty(downloadPath) ? DownloadFolderDefault() : downloadPath;
            if (!IsDownloadOnly && !IsDownloadAndExtract && !IsUpdateCva)
            {
                IsDownloadOnly = true;
            }
        }
    }
}
