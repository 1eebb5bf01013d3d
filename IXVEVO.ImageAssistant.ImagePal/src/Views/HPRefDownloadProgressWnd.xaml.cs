/*
 * Shows a progress window for downloading reference XML for one image key or for several. The
 * results are exposed as single or per-key StringBuilders. The multi-key constructor chains to the
 * single-key one with a null key, which skips creating a single job, and then installs the
 * multi-download job itself.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using System.Text;
using System.Windows.Media.Animation;
using TR = IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// Interaction logic for HPRefDownloadProgressWnd.xaml
    /// </summary>
    public partial class HPRefDownloadProgressWnd : ProgressWindow
    {        
        public HPRefDownloadProgressWnd(string title, TR.TRKey imageRefKey, WebRequestParam requestParam)
        {
            InitializeComponent();
            Title = Strings.APP_TITLE + " - " + title;
            // A null key leaves _BGJob unset, and the multi-key constructor depends on this so
            // that it creates the only job.
            if(imageRefKey != null)
            {
                this._BGJob = new HPRefDownloadJob(this, imageRefKey, requestParam);
                ((HPRefDownloadJob)this._BGJob).SetConnectionInfo(Properties.Settings.Default);
            }            
        }

        /// <summary>
        /// Chaining here runs InitializeComponent and sets Title once, and the single-key job is
        /// skipped because the key passed is null.
        /// </summary>
        internal HPRefDownloadProgressWnd(string title, TR.TRKey[] imageRefKeys, WebRequestParam requestParam, HPRefMultiDownloadJob.DownloadCompletedHandler downloadCompletedHandler = null)
            : this(title, (TR.TRKey)null, requestParam)
        {               
            this._BGJob = new HPRefMultiDownloadJob(this, imageRefKeys, requestParam, downloadCompletedHandler);
            ((HPRefMultiDownloadJob)this._BGJob).SetConnectionInfo(Properties.Settings.Default);
            
        }
        protected override void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_BGJob.IsBusy)
            {
                this.Description.Text = Strings.CANCELLING_OPERATION;
            }
            base.Window_Closing(sender, e);
        }

        /// <summary>
        /// Get downloaded XML
        /// </summary>
        public StringBuilder XMLOut
        {
            get
            {
                // XMLOut and XMLOutCDS cast to HPRefDownloadJob, while the list properties cast to
                // HPRefMultiDownloadJob, so which pair to read follows from the constructor used.
                return ((HPRefDownloadJob)this._BGJob).XMLOut;
            }
        }
        public StringBuilder[] XMLOutList
        {
            get
            {
                return ((HPRefMultiDownloadJob)this._BGJob).XMLOutList;
            }
        }

        public StringBuilder XMLOutCDS
        {
            get
            {
                return ((HPRefDownloadJob)this._BGJob).XMLOutCDS;
            }
        }
        public StringBuilder[] XMLOutCDSList
        {
            get
            {
                return ((HPRefMultiDownloadJob)this._BGJob).XMLOutCDSList;
            }
        }     
    }
}
