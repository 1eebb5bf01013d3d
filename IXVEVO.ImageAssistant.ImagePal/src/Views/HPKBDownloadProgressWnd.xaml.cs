/*
 * Shows a progress window for a job that downloads a common knowledge base and, on request, a
 * platform-specific one. Both are exposed afterwards as memory streams. The constructor records
 * the platform-specific flag and builds the job with it. ShowDialog uses that flag and the job's
 * static IsCommonKBDownloaded state to decide whether the window appears at all.
 */
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for HPKBDownloadProgressWnd.xaml
    /// </summary>
    public partial class HPKBDownloadProgressWnd : ProgressWindow
    {
        public bool DownloadPlatformSpecificKB { get; private set; }

        public HPKBDownloadProgressWnd(string title, TR.TRKey imageRefKey, bool downloadPlatformSpecificKB = false)
        {
            InitializeComponent();
            Title = Strings.APP_TITLE + " - " + title;
            DownloadPlatformSpecificKB = downloadPlatformSpecificKB;
            _BGJob = new HPKBDownloadJob(this, imageRefKey, downloadPlatformSpecificKB);
            ((HPKBDownloadJob)_BGJob).SetConnectionInfo(Properties.Settings.Default);
        }

        protected override void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_BGJob.IsBusy)
            {
                Description.Text = Strings.CANCELLING_OPERATION;
            }
            base.Window_Closing(sender, e);
        }

        /// <summary>
        /// This is declared with new, so it applies only when called through this type. Example:
        /// with the flag false and IsCommonKBDownloaded true, the window is never shown. With the
        /// flag true, it is always shown.
        /// </summary>
        public new void ShowDialog()
        {
            // Don't retrieve common knowledge base if already done it earlier
            if (DownloadPlatformSpecificKB || !HPKBDownloadJob.IsCommonKBDownloaded) base.ShowDialog();
        }

        public MemoryStream CommonKB { get { return ((HPKBDownloadJob)_BGJob).CommonKB; } }
        public MemoryStream PlatformSpecificKB { get { return ((HPKBDownloadJob)_BGJob).PlatformSpecificKB; } }
    }
}
