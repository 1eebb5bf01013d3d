using System;
using System.Linq;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// While it lives (around the downloads of the Create Driver Pack screen), builds the driver
    /// pack once the solutions are downloaded and extracted: from the driver-pack-compliant
    /// drivers among them, for the product and operating system selected on the screen, named
    /// after the screen's archive name. A failed build is handed to the screen.
    /// </summary>
    internal class GetDrivers : IDisposable
    {
        public GetDrivers()
        {
            ViewModelLocator.Locator.WfGetDriversViewModel.DriverPackBuildException = null;
            Solutions.Downloaded += OnDownloaded;
        }

        private void OnDownloaded(Recommendation[] downloadedRecommendations, string downloadFolder, bool isDownloadAndExtract)
        {
            if (!isDownloadAndExtract)
            {
                return;
            }

            var vm = ViewModelLocator.Locator.WfGetDriversViewModel;
            try
            {
                var drivers = downloadedRecommendations.Select(Solutions.GetSolution)
                                                       .Where(s => s != null && s.IsDriver && s.IsDPBCompliant && s.SoftpaqExtracted)
                                                       .GroupBy(s => s.Info.Id, StringComparer.OrdinalIgnoreCase)
                                                       .Select(g => g.First());
                using (var job = new DPBJob(null, drivers, downloadFolder, vm.ArchiveBaseName, DPBJob.TargetOsCode(vm.SelectedOS)))
                {
                    job.Start(null, true);
                    if (!string.IsNullOrEmpty(job.LastError))
                    {
                        throw new InvalidOperationException(job.LastError);
                    }
                    Logger.Default.WriteLine($"Driver pack built: {job.ArchivePath}");
                }
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
                vm.DriverPackBuildException = ex;
            }
        }

        public void Dispose()
        {
            Solutions.Downloaded -= OnDownloaded;
        }
    }
}
