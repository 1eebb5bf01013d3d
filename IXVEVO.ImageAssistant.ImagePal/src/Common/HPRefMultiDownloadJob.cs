/*
 * Runs the single-reference download once for each TRKey. Before each run it moves ProgressMax on
 * by an equal share of int.MaxValue, so the bar fills across all keys, and only the last key
 * reports completion. With a handler, each result goes to the UI thread through ReportProgress(0,
 * this), and the worker waits on DownloadCompletedEvent until ProgressChanged has called the
 * handler. Without a handler, each XMLOut and XMLOutCDS is collected into lists that are returned
 * as arrays.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.ComponentModel;
using IXVEVO.ImageAssistant.ImagePal.Views;
using IXVEVO.ImageAssistant.ImagePal.Properties;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    internal class HPRefMultiDownloadJob : HPRefDownloadJob
    {
        TRKey[] ReferenceKeys;

        private readonly DownloadCompletedHandler _downloadCompletedHandler;

        private int _currentIndex;

        List<StringBuilder> OutXMLs = new List<StringBuilder>();

        List<StringBuilder> OutXMLCDSs = new List<StringBuilder>();

        AutoResetEvent DownloadCompletedEvent = new AutoResetEvent(false);

        internal delegate void DownloadCompletedHandler(ref StringBuilder xmlOut, ref StringBuilder xmlOutCDS, int index, bool isLast);
     
        /// <summary>
        /// trKeys must hold at least one key, because the base constructor reads trKeys[0] before
        /// the empty check in DoWork can run.
        /// </summary>
        public HPRefMultiDownloadJob(ProgressWindow progWnd, TRKey[] trKeys, WebRequestParam requestParam, DownloadCompletedHandler downloadCompletedHandler = null)
            : base(progWnd, trKeys[0], requestParam)
        {
            ReferenceKeys = trKeys;
            _downloadCompletedHandler = downloadCompletedHandler;
        }

        protected override void OnDownloadCompleted(int percent)
        {
            if (_currentIndex + 1 >= ReferenceKeys.Length)
            {
                base.OnDownloadCompleted(percent);
            }
        }


        protected override void DoWork(object sender, DoWorkEventArgs e)
        {
            if (ReferenceKeys.Length == 0) return;
            // don't display 100% if it's the last one
            int step = int.MaxValue / ReferenceKeys.Length;

            // With 4 keys, step is 536870911, so the first run's share ends at 25 percent and the
            // last at 2147483644, just under int.MaxValue, which rounds up to 100.
            for (_currentIndex = 0; _currentIndex < ReferenceKeys.Length; _currentIndex++)
            {
                ReferenceKey = ReferenceKeys[_currentIndex];

                // update max to display correct progress bar
                ProgressMax += step;

                base.DoWork(sender, e);

                if (CancellationPending)
                {
                    if (!e.Cancel)
                    {
                        Logger.Default.WriteLine("Cancelling IXVEVO.com download");
                    }
                    e.Cancel = true;
                    return;
                }

                // keep OutXML available to be dispatched/handlered on UI thread
                if (_downloadCompletedHandler != null)
                {
                    ReportProgress(0, this);
                    // Blocks the worker until ProgressChanged has run the handler and set the
                    // event, so the handler sees this key's output before the next run replaces
                    // it.
                    DownloadCompletedEvent.WaitOne();
                }
                else
                {
                    if (Extensions.IsNull(XMLOut))
                    {
                        Logger.Default.WriteLine("Reference XMLOut is null");
                    }
                    // save XML
                    OutXMLs.Add(XMLOut);
                    OutXMLCDSs.Add(XMLOutCDS);
                }
            }
        }

        protected override void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.UserState is HPRefMultiDownloadJob)
            {
                // Passed by ref, so the handler can replace or clear the builders that the base
                // class holds.
                _downloadCompletedHandler(ref OutXML, ref OutXMLCDS, _currentIndex, _currentIndex + 1 >= ReferenceKeys.Length);
                DownloadCompletedEvent.Set();
            }
            else
            {
                base.ProgressChanged(sender, e);
            }
        }

        public StringBuilder[] XMLOutList
        {
            get { return OutXMLs.ToArray(); }
        }

        public StringBuilder[] XMLOutCDSList
        {
            get { return OutXMLCDSs.ToArray(); }
        }


        
    }
}
