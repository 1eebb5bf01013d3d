using System;
using System.ComponentModel;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Common;

namespace IXVEVO.ImageAssistant.ImagePal.Views
{
    /// <summary>
    /// The window a background job shows its progress in. The job starts once the window is
    /// shown and closes the window when it ends; closing the window while the job runs cancels
    /// the job, and the window stays open until the job has stopped.
    /// </summary>
    public class ProgressWindow : Window, IDisposable
    {
        public ProgressWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.Height;
            Width = 480;
            ShowInTaskbar = false;
            ContentRendered += (s, e) => _BGJob?.Start();
            Closing += Window_Closing;
        }

        /// <summary>
        /// The job this window shows; the derived window creates it.
        /// </summary>
        protected BackgroundJob _BGJob { get; set; }

        /// <summary>
        /// True when the job was cancelled, by closing the window or by the job itself.
        /// </summary>
        public bool Cancelled { get; internal set; }

        public string LastError => _BGJob?.LastError;

        protected virtual void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_BGJob != null && _BGJob.IsBusy)
            {
                Cancelled = true;
                _BGJob.Cancel();
                e.Cancel = true;
            }
        }

        public void Dispose()
        {
            _BGJob?.Dispose();
            _BGJob = null;
        }
    }
}
