using CommunityToolkit.Mvvm.Input;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.ImageAssistant.ImagePal.Views;

namespace IXVEVO.ImageAssistant.ImagePal.Contracts
{
    /// <summary>
    /// The main window's view model as the locator hands it out: the window, the workflow the
    /// user works in, the start of the workflows and the saving of an analysis.
    /// </summary>
    public interface IMainViewModel
    {
        MainWindow MainWindow { get; set; }

        /// <summary>
        /// The workflow of the screen shown (null until the workflows are created).
        /// </summary>
        IWorkflowCtrl CurrentWorkFlow { get; }

        WorkFlowCtrlAnalyzeImage WrkFlowAnalyzeImage { get; }

        /// <summary>
        /// The File menu's Export to CSV: off until a workflow with results enables it.
        /// </summary>
        bool IsExportToCsvEnabled { get; set; }

        RelayCommand ExportToCsvCommand { get; set; }

        void InitializationFromMainWindowCodeBehind();

        void OnViewModelInitComplete(object recipient, ViewModelInitCompleteMessage obj);

        void SaveRecommendationsHtml(string reportFolder, string filename);

        void SaveRecommendationsXML(string reportFolder, string filename);

        void SaveRecommendationsJSON(string reportFolder, string filename);
    }
}
