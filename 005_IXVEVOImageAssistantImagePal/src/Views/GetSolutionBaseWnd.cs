using System.Windows;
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
    }
}
