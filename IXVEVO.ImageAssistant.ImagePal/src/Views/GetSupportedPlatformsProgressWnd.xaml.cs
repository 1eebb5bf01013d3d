/*
 * Shows a progress window while a background job retrieves the list of supported platforms, then
 * exposes that list. The job is created in the constructor with the saved connection settings.
 * Closing during a run sets a cancelling message before the base closing logic runs.
 */
using System.Windows;
using System.Windows.Media.Animation;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    public partial class GetSupportedPlatformsProgressWnd : ProgressWindow
    {
        public GetSupportedPlatformsProgressWnd (string title)
        {
            InitializeComponent();
            Title = Strings.APP_TITLE + " - " + title;
            this._BGJob = new GetSupportedPlatformsJob(this);
            ((GetSupportedPlatformsJob)this._BGJob).SetConnectionInfo(IXVEVO.ImageAssistant.ImagePal.Properties.Settings.Default);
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
        public SupportedPlatforms.Platform[] Platforms
        {
            get
            {
                // Unlike similar result properties, this one does not check _BGJob for null. The
                // constructor always sets it.
                return ((GetSupportedPlatformsJob)_BGJob).Platforms;
            }
        }
    }
}
