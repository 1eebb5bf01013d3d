using System.Data;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View model of the QFE (Windows updates) tab: the TRQFEs reader whose results the tab shows. Each workflow
    /// has its own (the classes below), so each keeps its own results.
    /// </summary>
    public class QfeViewModel : TRResultsViewModel
    {
        public QfeViewModel()
        {
            Qfes = new TRQFEs();
        }

        public TRQFEs Qfes { get; }

        /// <summary>
        /// The row the tab is to select when it is asked to (null: show the rows to act on).
        /// </summary>
        public DataRow SelectItemTarget { get; protected set; }

        protected override TRBase Reader => Qfes;
    }

    public class QfeAnalyzeImageViewModel : QfeViewModel
    {
    }

    public class QfeDownloadSoftPaqsViewModel : QfeViewModel
    {
    }

    public class QfeGetDriversViewModel : QfeViewModel
    {
    }
}
