/*
 * Base for summary view models. It calls the base constructor with true, gives each instance its
 * own TRSystemInfo, shares the application's ViewModelLocator, and leaves saving, display and CSV
 * export as empty hooks for subclasses.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class SummaryBaseViewModel : TRBaseViewModel
    {
        protected static ViewModelLocator ViewModelLocator = ViewModelLocator.Locator;

        protected IWorkflowCtrl _workflowCtrl;

        public SummaryBaseViewModel() : base(true)
        {
        }

        public TRSystemInfo SystemInfo { get;} = new TRSystemInfo();

        public virtual void SaveResults(ResultsHTML s, string targetConfig, string baseConfig, string notification = null)
        {
        }

        public virtual void SetDisplayData(bool showData = true)
        {
        }

        public override void SetDisplayData(string filters)
        {
        }
    
        public override void OnExportToCsv()
        {
        }

        

        /// <summary>
        /// Stores the workflow controller in _workflowCtrl for subclasses to use.
        /// </summary>
        internal void SetWorkFlowCtrl(IWorkflowCtrl workflowCtrl)
        {
            _workflowCtrl = workflowCtrl;
        }
    }
}
