/*
 * Window that takes a shared view model from the locator, binds it as its data context and
 * initializes it with the download path after InitializeComponent has loaded the markup.
 */
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for GetSolutionDownloadSoftpaqs.xaml
    /// </summary>
    internal partial class GetSolutionDownloadSoftpaqsWnd : GetSolutionBaseWnd
    {
        public GetSolutionDownloadSoftpaqsViewModel ViewModel { get; }

        public GetSolutionDownloadSoftpaqsWnd(string downloadPath)
        {
            InitializeComponent();

            this.DataContext = this.ViewModel = Locator.GetSolutionDownloadSoftpaqs;

            this.ViewModel.Initialize(downloadPath);
        }
    }
}
