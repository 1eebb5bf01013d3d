using System.Data;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View model of the installed software tab: the TRSoftwareInstalled reader whose results the tab shows. Each workflow
    /// has its own (the classes below), so each keeps its own results.
    /// </summary>
    public class SoftwareViewModel : TRResultsViewModel
    {
        public SoftwareViewModel()
        {
            SoftwareInstalled = new TRSoftwareInstalled();
        }

        public TRSoftwareInstalled SoftwareInstalled { get; }

        /// <summary>
        /// The row the tab is to select when it is asked to (null: show the rows to act on).
        /// </summary>
        public DataRow SelectItemTarget { get; protected set; }

        protected override TRBase Reader => SoftwareInstalled;
    }

    public class SoftwareAnalyzeImageViewModel : SoftwareViewModel
    {
    }

    public class SoftwareDownloadSoftPaqsViewModel : SoftwareViewModel
    {
    }

    public class SoftwareGetDriversViewModel : SoftwareViewModel
    {
    }
}
