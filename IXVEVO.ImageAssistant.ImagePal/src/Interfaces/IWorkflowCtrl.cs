using System.Windows;
using System.Windows.Controls;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Interfaces
{
    /// <summary>
    /// One workflow of the main window (Analyze Image, Download SoftPaqs, Create Driver Pack): its
    /// panel and result tabs, the analysis that fills them and what is saved of it.
    /// </summary>
    public interface IWorkflowCtrl
    {
        WorkFlowType WorkFlow { get; }

        /// <summary>
        /// Whether the last analysis of this workflow completed (its results are shown).
        /// </summary>
        bool AnalysisCompleted { get; }

        /// <summary>
        /// Whether the last analysis compared against a generic OS reference (the platform has
        /// none for the target's OS release).
        /// </summary>
        bool UsingGenericOs { get; }

        WfBaseViewModel WorkflowViewModel { get; }
        SummaryBaseViewModel SummaryViewModel { get; }
        RecommendationsBaseViewModel RecommendationsViewModel { get; }
        AdvisoriesBaseViewModel AdvisoriesBaseViewModel { get; }
        DriversViewModel DriversViewModel { get; }
        SecurityViewModel SecurityViewModel { get; }
        FirmwareViewModel FirmwareViewModel { get; }
        BiosSettingsViewModel BiosSettingsViewModel { get; }
        QfeViewModel QfeViewModel { get; }
        SoftwareViewModel SoftwareViewModel { get; }

        /// <summary>
        /// The results expander of the workflow in the main window (null without a window).
        /// </summary>
        Expander ExpanderCtrl { get; }

        /// <summary>
        /// Which compare results the result tabs show.
        /// </summary>
        WorkFlowCompareFilter CmpFilter { get; }

        /// <summary>
        /// The target of the last analysis (null before one).
        /// </summary>
        AnalysisTarget TargetInfo { get; }

        /// <summary>
        /// The target and reference configurations of the last analysis (null before one).
        /// </summary>
        string LastXmlTarget { get; }
        string LastXmlReference { get; }

        /// <summary>
        /// The files the reference expects on the target, with what was found of them.
        /// </summary>
        DetailFileInformationCollection DetailFileInformation { get; }

        void Analyze();

        void OnSelected(bool selected);

        void SetDisplayData(bool showData);

        void SetTabsVisibility(Visibility visibility);

        /// <summary>
        /// Applies CmpFilter to the results of the workflow.
        /// </summary>
        void SetCompareFilterDataContext();

        /// <summary>
        /// Shows a result tab its filtered results, with CmpFilter on its filter panel.
        /// </summary>
        void UpdateCompareFilterViews(UserControl tab);

        string DefaultReportName();

        void SaveMyImageAndGoldenImageToZip(string filename);
    }
}
