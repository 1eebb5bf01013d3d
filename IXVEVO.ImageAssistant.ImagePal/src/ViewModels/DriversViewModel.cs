using System.Data;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View model of the drivers (devices) tab: the TRDevices reader whose results the tab shows. Each workflow
    /// has its own (the classes below), so each keeps its own results.
    /// </summary>
    public class DriversViewModel : TRResultsViewModel
    {
        public DriversViewModel()
        {
            DevicesInfo = new TRDevices();
        }

        public TRDevices DevicesInfo { get; }

        /// <summary>
        /// The row the tab is to select when it is asked to (null: show the rows to act on).
        /// </summary>
        public DataRow SelectItemTarget { get; protected set; }

        protected override TRBase Reader => DevicesInfo;
    }

    public class DriversAnalyzeImageViewModel : DriversViewModel
    {
    }

    public class DriversDownloadSoftPaqsViewModel : DriversViewModel
    {
    }

    public class DriversGetDriversViewModel : DriversViewModel
    {
    }
}
