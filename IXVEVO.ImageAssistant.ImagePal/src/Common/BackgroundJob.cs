using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls;
using IXVEVO.ImageAssistant.ImagePal.Views;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// A job that runs its DoWork on a BackgroundWorker. Progress goes to the progress bar and
    /// description of its progress window (when it has one); when the work ends the window is
    /// closed. Cancelling asks the work to stop: the work polls CancellationPending.
    /// </summary>
    public abstract class BackgroundJob : IDisposable
    {
        public enum ErrorEnum
        {
            ERROR_NO_ERROR = 0,
            ERROR_UNKNOWN,
            ERROR_FILE_NOT_FOUND,
            ERROR_NO_INTERNET,
            ERROR_SECURE_CHANNEL,
            ERROR_SEND_FAILURE,
        }

        private readonly BackgroundWorker _worker;
        private AutoResetEvent _jobCompleted;
        private bool _runningSynchronously;

        protected bool _Disposed;
        protected ProgressWindow _ProgressWindow { get; private set; }
        protected ProgressBar _ProgressBar { get; set; }
        protected TextBlock _TextBlockDescription { get; set; }

        protected BackgroundJob(ProgressWindow progressWindow)
        {
            _ProgressWindow = progressWindow;
            _worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _worker.DoWork += OnDoWork;
            _worker.ProgressChanged += (s, e) => ProgressChanged(s, e);
            _worker.RunWorkerCompleted += (s, e) => RunWorkerCompleted(s, e);
            ErrorCode = ErrorEnum.ERROR_NO_ERROR;
        }

        #region Properties

        public ErrorEnum ErrorCode { get; protected set; }

        public string LastError { get; protected set; }

        /// <summary>
        /// The arguments of the running DoWork; the work sets Cancel when it stops on a cancel.
        /// </summary>
        protected DoWorkEventArgs WorkEventArgs { get; set; }

        public bool IsBusy => _worker.IsBusy || _runningSynchronously;

        public bool CancellationPending => _worker.CancellationPending;

        #endregion

        #region Methods

        /// <summary>
        /// Starts the work on the worker thread, or on the calling thread when runSynchronously
        /// is set. jobCompleted is set as soon as the work has ended, from the thread that ran it,
        /// so a caller may block on it.
        /// </summary>
        public void Start(AutoResetEvent jobCompleted = null, bool runSynchronously = false)
        {
            _jobCompleted = jobCompleted;
            LastError = string.Empty;
            ErrorCode = ErrorEnum.ERROR_NO_ERROR;

            if (!runSynchronously)
            {
                _worker.RunWorkerAsync();
                return;
            }

            var e = new DoWorkEventArgs(null);
            Exception error = null;
            _runningSynchronously = true;
            try
            {
                OnDoWork(this, e);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                _runningSynchronously = false;
            }
            RunWorkerCompleted(this, new RunWorkerCompletedEventArgs(null, error, e.Cancel));
        }

        /// <summary>
        /// Asks the running work to stop.
        /// </summary>
        public void Cancel()
        {
            if (_worker.IsBusy)
            {
                _worker.CancelAsync();
            }
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                WorkEventArgs = e;
                DoWork(sender, e);
            }
            finally
            {
                _jobCompleted?.Set();
            }
        }

        /// <summary>
        /// Reports progress in percent with a description (or any other state for the
        /// ProgressChanged of the job); without a description the name of the item is shown.
        /// </summary>
        protected void ReportProgress(int percent, object userState = null, string displayName = null)
        {
            userState ??= displayName;
            if (_worker.IsBusy)
            {
                _worker.ReportProgress(percent, userState);
            }
            else
            {
                ProgressChanged(this, new ProgressChangedEventArgs(percent, userState));
            }
        }

        #endregion

        #region Overrides

        protected abstract void DoWork(object sender, DoWorkEventArgs e);

        /// <summary>
        /// Shows the progress on the window; a text state becomes the description.
        /// </summary>
        protected virtual void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_ProgressBar != null)
            {
                _ProgressBar.Value = Math.Max(_ProgressBar.Minimum, Math.Min(_ProgressBar.Maximum, e.ProgressPercentage));
            }
            if (_TextBlockDescription != null && e.UserState is string description && !string.IsNullOrEmpty(description))
            {
                _TextBlockDescription.Text = description;
            }
        }

        /// <summary>
        /// Records an error the work threw and a cancel, then closes the progress window.
        /// </summary>
        protected virtual void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                Logger.Default.HandledException(e.Error);
                LastError = e.Error.Message;
            }

            if (_ProgressWindow != null)
            {
                if (e.Cancelled)
                {
                    _ProgressWindow.Cancelled = true;
                }
                _ProgressWindow.Close();
            }
        }

        #endregion

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (_Disposed) return;

            if (disposing)
            {
                _worker.Dispose();
                _ProgressBar = null;
                _TextBlockDescription = null;
                _ProgressWindow = null;
            }
            _Disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
