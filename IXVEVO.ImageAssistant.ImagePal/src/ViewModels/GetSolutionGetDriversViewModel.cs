using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The download dialog of the Create Driver Pack workflow: the drivers are downloaded, and a
    /// driver pack named DriverPackName is built of those that may go into one.
    /// </summary>
    public class GetSolutionGetDriversViewModel : GetSolutionBaseViewModel
    {
        private string _driverPackName;

        public string DriverPackName
        {
            get => _driverPackName;
            set => SetProperty(ref _driverPackName, value);
        }

        /// <summary>
        /// A driver pack can be built only when some of the requested drivers may go into one
        /// (driverPackSolutionCount of them).
        /// </summary>
        public void Initialize(int driverPackSolutionCount)
        {
            Initialize(false, PasswordBIOSAdmin.Usage.None);
            DownloadFolder = string.IsNullOrEmpty(Settings.Default.DownloadFolder) ? DownloadFolderDefault() : Settings.Default.DownloadFolder;
            IsCreateDriverPackEnabled = driverPackSolutionCount > 0;
            IsCreateDriverPack = IsCreateDriverPackEnabled;
            if (!IsCreateDriverPack)
            {
                IsDownloadOnly = true;
            }
        }
    }
}
