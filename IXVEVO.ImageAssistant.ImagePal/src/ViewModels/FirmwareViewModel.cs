using System.Data;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View model of the firmware tab: the TRFirmware reader whose results the tab shows. Each workflow
    /// has its own (the classes below), so each keeps its own results.
    /// </summary>
    public class FirmwareViewModel : TRResultsViewModel
    {
        public FirmwareViewModel()
        {
            Firmware = new TRFirmware();
        }

        public TRFirmware Firmware { get; }

        /// <summary>
        /// The row the tab is to select when it is asked to (null: show the rows to act on).
        /// </summary>
        public DataRow SelectItemTarget { get; protected set; }

        protected override TRBase Reader => Firmware;
    }

    public class FirmwareAnalyzeImageViewModel : FirmwareViewModel
    {
    }

    public class FirmwareDownloadSoftPaqsViewModel : FirmwareViewModel
    {
    }

    public class FirmwareGetDriversViewModel : FirmwareViewModel
    {
    }
}
