/*
 * Shows progress while an ImageCaptureJob runs as the window's background job. After the job
 * finishes, the window exposes the job's XML output and exit code. Closing the window while the
 * job is busy shows a cancelling message before the base close handling runs.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    using System.Text;
    using System.Windows;
    using IXVEVO.ImageAssistant.ImagePal.Common;
    using IXVEVO.ImageAssistant.ImagePal.Resources;

    /// <summary>
    /// Interaction logic for ImageCaptureProgressWnd.xaml
    /// </summary>
    public partial class ImageCaptureProgressWnd : ProgressWindow
    {
        public ImageCaptureProgressWnd(string title, int langId = 0, bool skipBIOSSettings = false, string outputFile = null, bool silentMode = false, bool skipPublisherCheck = false)
        {
            InitializeComponent();
            this.Title = title;
            _BGJob = new ImageCaptureJob(this, langId, skipBIOSSettings, outputFile, silentMode, skipPublisherCheck);
        }

        protected override void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The cancelling text is set before the base handler runs, so the user sees why the
            // window may not close at once.
            if (_BGJob.IsBusy)
            {
                Description.Text = Strings.CANCELLING_OPERATION;
            }

            base.Window_Closing(sender, e);
        }

        /// <summary>
        /// Gets the XML output
        /// </summary>
        public StringBuilder XMLOut
        {
            // The cast holds because the constructor assigns an ImageCaptureJob to _BGJob.
            get { return ((ImageCaptureJob)_BGJob).XMLOut; }
        }

        public int ExitCode
        {
            get { return ((ImageCaptureJob)_BGJob).ExitCode; }
        }
    }
}
