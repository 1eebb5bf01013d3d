using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for GetSolutionGetDriversWnd.xaml: how to get the drivers chosen on the
    /// Create Driver Pack screen.
    /// </summary>
    internal partial class GetSolutionGetDriversWnd : GetSolutionBaseWnd
    {
        public GetSolutionGetDriversViewModel ViewModel { get; }

        /// <summary>
        /// dpSolQty is the number of chosen drivers that may go into a driver pack; with none the
        /// driver pack option is not offered.
        /// </summary>
        public GetSolutionGetDriversWnd(int dpSolQty)
        {
            InitializeComponent();
            btBrowse.Content = Strings.BROWSE_ELLIPSIS;
            rbDownload.Content = Strings.DOWNLOAD;
            rbDriverPack.Content = Strings.CREATE_DRIVER_PACK;
            btGo.Content = Strings.OK;

            this.DataContext = this.ViewModel = Locator.GetSolutionGetDrivers;

            // The view model comes from the shared locator, so it is initialized again on each use.
            this.ViewModel.Initialize(dpSolQty);
        }
    }
}
