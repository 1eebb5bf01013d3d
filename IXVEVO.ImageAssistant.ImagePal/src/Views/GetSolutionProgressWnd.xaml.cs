/*
 * Runs a solution job inside a progress window, then reports which softpaqs downloaded and which
 * failed. The job is built from recommendations, a download folder, a BIOS admin password, a job
 * operation and request parameters. The constructor creates the job and gives it the saved
 * connection settings, and the optional flags pass straight through to it. Closing during a run
 * changes the status text before deferring to the base closing logic.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    internal partial class GetSolutionProgressWnd : ProgressWindow
    {
        public GetSolutionProgressWnd(string title, Recommendations recommendations, string downloadFolder, PasswordBIOSAdmin biosAdminPassword, ViewModels.Solutions.JobOperation jobOperation, WebRequestParam requestParam, bool cvaHTMLOnly = false, bool moveFiles = true, bool forceCva = false)
        {
            InitializeComponent();
            Title = Strings.APP_TITLE + " - " + title;
            // The argument order must match the job's constructor. When callers omit them,
            // cvaHTMLOnly, moveFiles and forceCva default to false, true and false.
            this._BGJob = new GetSolutionJob(this, recommendations, downloadFolder, biosAdminPassword, jobOperation, requestParam, cvaHTMLOnly, moveFiles, forceCva);
            ((GetSolutionJob)this._BGJob).SetConnectionInfo(Properties.Settings.Default);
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
        /// Download results
        /// </summary>
        public List<SolutionSoftpaq> SuccessfullyDownloaded
        {
            get
            {
                // Both result lists return null only when no job is set; otherwise they return
                // whatever the job currently holds.
                if (_BGJob != null)
                {
                    return ((GetSolutionJob)_BGJob).SuccessfullyDownloaded;
                }
                return null;
            }
        }

        public List<SolutionSoftpaq> FailedToDownload
        {
            get
            {
                if (_BGJob != null)
                {
                    return ((GetSolutionJob)_BGJob).FailedToDownload;
                }
                return null;
            }
        }
    }
}
