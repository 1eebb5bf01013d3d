/*
 * Window that takes a shared view model from the locator, binds it as its data context and starts
 * it with the install permission, BIOS admin password usage and download path.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System.Windows;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for GetSolutionAnalyzeImage.xaml
    /// </summary>
    internal partial class GetSolutionAnalyzeImageWnd : GetSolutionBaseWnd
    {
        public GetSolutionAnalyzeImageViewModel ViewModel { get; }

        public GetSolutionAnalyzeImageWnd(string downloadPath, bool allowInstall, PasswordBIOSAdmin.Usage biosAdminPasswordUsage)
        {
            InitializeComponent();

            // ViewModel and DataContext hold the same instance, so Initialize sets up what the
            // bindings show.
            this.DataContext = this.ViewModel = Locator.GetSolutionAnalyzeImage;

            this.ViewModel.Initialize(allowInstall, biosAdminPasswordUsage, downloadPath);
        }
    }  
}
