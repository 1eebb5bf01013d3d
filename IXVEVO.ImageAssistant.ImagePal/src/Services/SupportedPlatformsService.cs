/*
 * Loads the supported platforms list into the shared Models.SupportedPlatforms.Items and announces
 * it with a SupportedPlatformListReadyMessage. The interface method runs a given job on the
 * calling thread and waits for it to finish. The public Download shows a modal progress window,
 * and only when no list is loaded yet or a refresh is forced.
 */
namespace IXVEVO.ImageAssistant.ImagePal.Services
{
    using System;
    using System.Threading;
    using System.Windows;
    using CommunityToolkit.Mvvm.ComponentModel;
    using CommunityToolkit.Mvvm.Messaging;
    using Common;
    using IXVEVO.ImageAssistant.ImagePal.Interfaces;
    using IXVEVO.ImageAssistant.ImagePal.Models;
    using IXVEVO.ImageAssistant.ImagePal.Resources;
    using IXVEVO.ImageAssistant.ImagePal.Views;

    internal class SupportedPlatformsService : ObservableRecipient, ISupportedPlatformsService
    {
        /// <summary>
        /// Blocks the caller until the job sets the event. The job must be a
        /// GetSupportedPlatformsJob, or the cast below throws.
        /// </summary>
        void ISupportedPlatformsService.Download(WebDownloadJob job)
        {

            AutoResetEvent ev = new AutoResetEvent(false);
            job.Start(ev, true);
            ev.WaitOne();

            var items = ((GetSupportedPlatformsJob)job).Platforms;

            Models.SupportedPlatforms.Items = items;
            this.Messenger.Send(new Common.SupportedPlatformListReadyMessage(Models.SupportedPlatforms.Items)); // tell everyone we are done downloading

        }

        public void Download(bool force = false)
        {

            // When a list is already loaded and force is false, the method does nothing.
            if (Models.SupportedPlatforms.Items == null | force)
            {
                Logger.Default.WriteLine("Downloading of supported platforms list started");

                string title = Strings.SUPPORTED_PLATFORMS;

                // Clearing the list first means that a cancel or failure leaves it null, so the
                // next call downloads again.
                Models.SupportedPlatforms.Items = null;

                using (new WaitCursor())
                {
                    try
                    {
                        using (var prog = new GetSupportedPlatformsProgressWnd(title))
                        {
                            prog.Owner = Application.Current.MainWindow;
                            prog.ShowDialog();

                            if (!prog.Cancelled)
                            {
                                Models.SupportedPlatforms.Items = prog.Platforms;
                                this.Messenger.Send(new Common.SupportedPlatformListReadyMessage(Models.SupportedPlatforms.Items)); // tell everyone we are done downloading
                            }
                            else
                            {
                                Logger.Default.WriteLine("Downloading of supported platforms list cancelled");
                            }

                            // An error is thrown even after a completed or cancelled run, so it
                            // reaches the catch, which logs it and shows the failure popup.
                            if (!string.IsNullOrEmpty(prog.LastError))
                            {
                                throw new Exception(prog.LastError);
                            }

                            return;
                        }
                    }
                    catch (Exception x)
                    {
                        Logger.Default.HandledException(x, true);
                        PopupMsg.Show(
                            string.Format(Strings.ERR_FAILED_TO_DOWNLOAD_PLATFORMLIST_FMT, x.Message),
                            title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error,
                            Common.TR.ExitCodeType.FailedToDownloadSupportedPlatformList);
                    }
                }
            }
        }
    }
}
