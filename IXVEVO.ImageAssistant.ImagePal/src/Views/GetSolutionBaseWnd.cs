using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Base of the dialogs that ask how to get the chosen solutions (download folder, download,
    /// extract, install or driver pack, BIOS password); each takes its view model from Locator.
    /// </summary>
    public class GetSolutionBaseWnd : Window
    {
        protected ViewModelLocator Locator => ViewModelLocator.Locator;

        public GetSolutionBaseWnd()
        {
            // Nobody answers the dialog of a silent run: once shown it confirms the choices its
            // view model holds (those of the command line) and closes.
            Loaded += (s, e) =>
            {
                if (Settings.Default.Silent && DataContext is GetSolutionBaseViewModel viewModel)
                {
                    viewModel.OkCommand.Execute(this);
                }
            };
        }
    }
}
