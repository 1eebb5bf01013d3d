/*
 * Shows a progress window while a background job fetches a set of HTTP URLs, then exposes the
 * results keyed by string. The constructor builds the job from this window and the URL array and
 * gives it the saved connection settings. Closing during a run changes the status text before
 * deferring to the base closing logic.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    public partial class GetHttpFilesProgressWnd : ProgressWindow
    {
        public GetHttpFilesProgressWnd(string title, string[] urls)
        {
            InitializeComponent();
            Title = Strings.APP_TITLE + " - " + title;
            this._BGJob = new GetHttpFilesJob(this, urls);
            ((GetHttpFilesJob)this._BGJob).SetConnectionInfo(Properties.Settings.Default);
        }

        protected override void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only the text changes here; the base handler runs whether or not the job is busy.
            if (_BGJob.IsBusy)
            {
                this.Description.Text = Strings.CANCELLING_OPERATION;
            }
            base.Window_Closing(sender, e);
        }

        /// <summary>
        /// Download results
        /// </summary>
        public Dictionary<string, DownloadJobHttp.Info> Downloads
        {
            get
            {
                if (_BGJob != null)
                {
                    // The cast holds because the constructor stores only a GetHttpFilesJob in
                    // _BGJob.
                    return ((GetHttpFilesJob)_BGJob).Items;
                }
                return null;
            }
        }
    }
}
