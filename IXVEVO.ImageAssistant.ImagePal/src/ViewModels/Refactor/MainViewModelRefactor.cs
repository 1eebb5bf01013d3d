/*
 * Overrides the base view model's startup so that each step runs in order on the calling thread.
 * The steps are: set up the process-wide web proxy, show a progress window, record the assembly
 * version, check for updates, fetch the supported platform list and fetch the knowledge base.
 * After these return, it builds the three workflow controllers, subscribes to analyze requests and
 * selects the analyze workflow. A failed platform or knowledge base download is logged and startup
 * continues.
 */
using System;
using System.Net;
using System.Reflection;
using System.Windows;
using System.IO;
using System.Threading;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.Miscellaneous;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels.Refactor
{
    public class MainViewModelRefactor : MainViewModel
    {
        public MainViewModelRefactor()
        {
        }

        public override void InitializationFromMainWindowCodeBehind()
        {
            Logger.Default.WriteLine("Application initialization started");
            // Raises the log indent for all startup messages; the matching Indent(false) near the
            // end closes the bracket.
            Logger.Default.Indent(true);
            // The system proxy with the logged-on user's credentials must be in place before any
            // of the download calls below, because they all go out through WebRequest.
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
            Locator.EditMyProductsViewModel.RegisterMessages();
            StartNonInteractionProgressWindow();
            AppVersion = Assembly.GetExecutingAssembly().GetName().Version;
            WebRequestParam.SetAppVersion(AppVersion);

            Logger.Default.Verbose(
                $"Calling CheckForUpdates from InitializationFromMainWindowCodeBehind Thread={Thread.CurrentThread.ManagedThreadId}",
                false);
            CheckForUpdates($"{AppVersion.Major}.{AppVersion.Minor}.{AppVersion.Build}");
            SupportedPlatformDownload();
            KnowledgeBaseDownload();
            Logger.Default.Verbose(
                $"After Call for CheckForUpdates from InitializationFromMainWindowCodeBehind Thread={Thread.CurrentThread.ManagedThreadId}",
                false);

            // Each controller gets the main window and has its compare filter data context set
            // before any workflow is selected.
            WrkFlowAnalyzeImage = new WorkFlowCtrlAnalyzeImage(MainWindow);
            WrkFlowAnalyzeImage.SetCompareFilterDataContext();
            WrkFlowDownloadSoftpaqs = new WorkFlowCtrlDownloadSoftpaqs(MainWindow);
            WrkFlowDownloadSoftpaqs.SetCompareFilterDataContext();
            WrkFlowCreateDriverPack = new WorkFlowCtrlGetDrivers(MainWindow);
            WrkFlowCreateDriverPack.SetCompareFilterDataContext();


            Messenger.Register<AnalyzeTriggeredMessage>(this, Analyze);
            // Current and previous workflow start out as the same analyze controller.
            CurrentWorkFlow = WrkFlowAnalyzeImage;
            PreviousWorkFlow = CurrentWorkFlow;
            WrkFlowAnalyzeImage.OnSelected(true);

            Logger.Default.Indent(false);
            Logger.Default.WriteLine("Application initialization completed");
            Logger.Default.Verbose(
                $"InitializationFromMainWindowCodeBehind end Thread={Thread.CurrentThread.ManagedThreadId}", false);
        }

        protected override void CheckForUpdates(string appVersion)
        {

            Logger.Default.Verbose($"REFACTORED CheckForUpdates start", false);
            
            BackgroundJob.ErrorEnum error;
            // With no connection, returns without creating AppUpdatesInfo, so it keeps whatever
            // value it had before.
            if (!CheckInternetConnection(out error))
                return;

            Logger.Default.WriteLine("Checking for available application update");
            AppUpdatesInfo = new CheckForUpdates(appVersion, new WebRequestParam(WorkFlowType.Unknown, false));
            AppUpdatesInfo.SetConnectionInfo(Settings.Default);
            AppUpdatesInfo.Start(null, false);
            
            Logger.Default.Verbose($"REFACTORED CheckForUpdates end", false);
        }

        protected override void KnowledgeBaseDownload()
        {
            MemoryStream kbStream = null;
            Logger.Default.Verbose(
                $"KnowledgeBaseDownload Start Thread={Thread.CurrentThread.ManagedThreadId}", false);
            // With a local knowledge base configured, nothing is downloaded and Init receives a
            // null stream.
            if (!Settings.Default.UseLocalKB)
            {
                try
                {
                    using (var kbJob = new HPKBDownloadJob(null, null, false))
                    {
                        kbJob.SetConnectionInfo(Settings.Default);
                        kbJob.Start(null, false);
                        var retryCount = 0;
                        // Polls every 250 ms for at most 12 sleeps, about 3 seconds. If the data
                        // never arrives, the final failed check still increments the counter, so
                        // the logged retryCount is 13. When the data arrives early,
                        // short-circuiting leaves the counter at the number of sleeps taken.
                        while (kbJob.CommonKB.IsNull() && retryCount++ < 12)
                            Thread.Sleep(250);

                        kbStream = kbJob.CommonKB;
                        if (kbStream.IsNull())
                        {
                            Logger.Default.WriteLine($"KnowledgeBaseDownload kbStream is null - retryCount {retryCount} ");
                            // The throw lands in the catch below, so the failure is only logged
                            // and Init still runs with a null stream.
                            throw new Exception(
                                "Cannot download the Knowledge base.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Default.Error("Knowledge base cannot be downloaded.", false);
                    Logger.Default.HandledException(ex, false);
                }
            }

            KnowledgeBase.Init(Settings.Default.UseLocalKB, kbStream);

            Logger.Default.Verbose(
                $"KnowledgeBaseDownload End Thread={Thread.CurrentThread.ManagedThreadId}", false);
        }

        protected override void SupportedPlatformDownload()
        {
            Logger.Default.Verbose(
                $"Refactor SupportedPlatformDownload start Thread={Thread.CurrentThread.ManagedThreadId}", false);
            try
            {
                using (var getSupportedProductsInfoJob = new GetSupportedPlatformsJob(null))
                {
                    getSupportedProductsInfoJob.SetConnectionInfo(Settings.Default);
                    getSupportedProductsInfoJob.Start(null, false);
                    // Subscribers to SupportedPlatformListReadyMessage receive the same list that
                    // is stored here. If the job throws, neither the assignment nor the message
                    // happens.
                    SupportedPlatforms.Items = getSupportedProductsInfoJob.Platforms;
                    Messenger.Send(new SupportedPlatformListReadyMessage(SupportedPlatforms.Items));
                }
            }
            catch (Exception ex)
            {
                Logger.Default.Error("Supported platforms cannot be downloaded.", false);
                Logger.Default.HandledException(ex, false);
            }

            Logger.Default.Verbose(
                $"Refactor SupportedPlatformDownload end Thread={Thread.CurrentThread.ManagedThreadId}", false);
        }
    }
}
