/*
 * For the chosen product and operating system, builds one reference key per platform system ID and
 * fetches those references. Each reference is read as its own target, and its drivers are
 * collected through TRDevices into one entry per readable reference. The loop runs from the last
 * index to the first, and inserts at the front, so the entries end up in system-ID order. The
 * reference handled last, the lowest readable index, leaves its solutions loaded. That reference
 * is then compared against itself, with its advisories, to fill the tabs, and its XML is kept as
 * LastXmlReference.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The Create Driver Pack workflow: lists the drivers of the references of the chosen
    /// product (each of its platforms) for the chosen operating system, to download and build a
    /// driver pack of.
    /// </summary>
    public class WorkFlowCtrlGetDrivers : WorkFlowCtrl
    {
        /// <summary>
        /// The name of the workflow's results expander in the main window.
        /// </summary>
        public const string EXPANDER_NAME = "GetDriversResultsExpander";

        public WorkFlowCtrlGetDrivers(Window mainWindow) : base(mainWindow, WorkFlowType.DriverPack, EXPANDER_NAME)
        {
        }

        public override WfBaseViewModel WorkflowViewModel => Locator.WfGetDriversViewModel;
        public override SummaryBaseViewModel SummaryViewModel => Locator.SummaryGetDrivers;
        public override RecommendationsBaseViewModel RecommendationsViewModel => Locator.RecommendationsGetDrivers;
        public override AdvisoriesBaseViewModel AdvisoriesBaseViewModel => Locator.GetDriversAdvisoriesBase;
        public override DriversViewModel DriversViewModel => Locator.GetDriversDrivers;
        public override SecurityViewModel SecurityViewModel => Locator.GetDriversSecurity;
        public override FirmwareViewModel FirmwareViewModel => Locator.GetDriversFirmware;
        public override BiosSettingsViewModel BiosSettingsViewModel => Locator.GetDriversBiosSettings;
        public override QfeViewModel QfeViewModel => Locator.GetDriversQfes;
        public override SoftwareViewModel SoftwareViewModel => Locator.GetDriversSoftware;

        public override void Analyze()
        {
            StartAnalysis();
            var vm = Locator.WfGetDriversViewModel;
            var product = vm.SelectedProduct;
            var os = vm.SelectedOS;
            // StartAnalysis has already run, but this path only logs and returns, calling neither
            // FailAnalysis nor CompleteAnalysis.
            if (product == null || os == null || product.SystemIdList.Count == 0)
            {
                Logger.Default.WriteLine("Create Driver Pack: no product or operating system chosen");
                return;
            }

            // Keys follow the order of SystemIdList, and the fetched references and advisories are
            // read at the same indices.
            var keys = product.SystemIdList.Select(id => ReferenceKey(id, product.Name, os)).ToArray();
            var references = GetReferences(keys, out StreamReader[] advisories);
            if (references == null)
            {
                FailAnalysis(Strings.APP_MSG_HPDOTCOM_CONFIGNOTFOUND, ExitCodeType.ReferenceFileOpenFailed);
                return;
            }

            // The references are read last to first, so the solutions of the first stay loaded
            // for the tabs, which show it.
            var trService = (TRService)TRService.Default;
            var recommendationsList = new List<ExtendedRecommendations>();
            int shown = -1;
            // Example: with 3 keys and references[0] null, index 2 is handled and then index 1, so
            // shown ends at 1 and the list holds the entries for 1 and then 2.
            for (int i = keys.Length - 1; i >= 0; i--)
            {
                if (references[i] == null)
                {
                    continue;
                }

                // The reference is its own target: its drivers are what the pack is made of.
                Solutions.Clear();
                if (!trService.XmlGeneralInfo(false, TRConfiguration.Source.HPDotCom, references[i], out string error, out _, true))
                {
                    Logger.Default.Error($"The reference for {keys[i]} cannot be read: {error}");
                    continue;
                }
                if (KnowledgeBase.Items != null)
                {
                    Solutions.SoftpaqOverridesFromKB();
                }

                var devices = new TRDevices();
                devices.SetWorkflowCtrl(this);
                Rewind(references[i]);
                // The same reader is passed as both target and reference, so every driver it lists
                // is compared with itself.
                if (!devices.Compare(references[i], references[i], out error, out _))
                {
                    Logger.Default.Error($"The drivers of {keys[i]} cannot be read: {error}");
                    continue;
                }
                devices.GetRecommendations();

                var recommendations = new RecommendationsGetDrivers(true);
                recommendations.SetInfo(null, null, null, null, null, null, devices);
                // Inserting at the front undoes the backward loop, so the list keeps the order of
                // the keys.
                recommendationsList.Insert(0, new ExtendedRecommendations
                {
                    ProductName = product.Name,
                    SystemID = keys[i].SystemID,
                    OSName = os.Name,
                    Recommendations = recommendations,
                    TRKey = keys[i],
                    TRDevices = devices
                });
                // After the loop, shown is the lowest index whose reference and drivers were both
                // read without error.
                shown = i;
            }

            if (shown < 0)
            {
                FailAnalysis(Strings.APP_MSG_HPDOTCOM_CONFIGNOTFOUND, ExitCodeType.ReferenceFileInvalid);
                return;
            }
            // Only the reference at index shown fills the tabs. The entries for the other
            // platforms carry only their own TRDevices.
            if (!CompareConfigurations(references[shown], references[shown], advisories[shown]))
            {
                return;
            }

            vm.SetResults(recommendationsList);
            LastXmlReference = ReadAll(references[shown]);
            CompleteAnalysis();
        }

        /// <summary>
        /// Only the drivers of the reference are shown besides the recommendations.
        /// </summary>
        protected override bool ShowsTab(TRResultsViewModel tab)
        {
            // Only DriversViewModel tabs pass this check, and every other tab is hidden.
            return tab is DriversViewModel;
        }

        public override string DefaultReportName()
        {
            var product = Locator.WfGetDriversViewModel.SelectedProduct;
            // The product name has Utilities.InvalidFileNameCharacters removed through
            // ReplaceByEmpty, and the current time is appended as yyyyMMdd_HHmmss. Without a
            // selected product, the base name is used.
            return product == null ? base.DefaultReportName() : $"{product.Name.ReplaceByEmpty(Utilities.InvalidFileNameCharacters)}_{System.DateTime.Now:yyyyMMdd_HHmmss}";
        }
    }
}
