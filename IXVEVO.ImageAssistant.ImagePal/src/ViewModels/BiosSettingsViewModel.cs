using CommunityToolkit.Mvvm.Messaging;
using System.Data;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// View model of the BIOS settings tab: the TRBIOSSettings reader whose results the tab shows,
    /// and the selection the summary's counts ask the tab for. Each workflow has its own (the
    /// classes below).
    /// </summary>
    public class BiosSettingsViewModel : TRResultsViewModel
    {
        public BiosSettingsViewModel()
        {
            BiosSettings = new TRBIOSSettings();
        }

        public TRBIOSSettings BiosSettings { get; }

        /// <summary>
        /// The row the tab is to select (null: only filter by the flags below).
        /// </summary>
        public DataRow SelectItemTarget { get; private set; }

        /// <summary>
        /// Show the settings that differ (mismatched).
        /// </summary>
        public bool SelectItemBothDiff { get; private set; }

        /// <summary>
        /// Show the settings only the target has (added).
        /// </summary>
        public bool SelectItemInTarget { get; private set; }

        /// <summary>
        /// Show the settings only the reference has (missing).
        /// </summary>
        public bool SelectItemInBase { get; private set; }

        protected override TRBase Reader => BiosSettings;

        /// <summary>
        /// Asks the BIOS settings tab to show the settings of the given kinds and select the row.
        /// </summary>
        public void SelectItem(DataRow target, bool bothDiff, bool inTarget, bool inBase)
        {
            SelectItemTarget = target;
            SelectItemBothDiff = bothDiff;
            SelectItemInTarget = inTarget;
            SelectItemInBase = inBase;
            Messenger.Send(new ViewModelSelectItemMessage(this));
        }
    }

    public class BiosSettingsAnalyzeImageViewModel : BiosSettingsViewModel
    {
    }

    public class BiosSettingsDownloadSoftPaqsViewModel : BiosSettingsViewModel
    {
    }

    public class BiosSettingsGetDriversViewModel : BiosSettingsViewModel
    {
    }
}
