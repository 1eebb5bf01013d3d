/*
 * Builds one request for each operating system and each platform system ID of every selected saved
 * product, fetches a reference and advisories for each request, and reads each reference as its
 * own target to collect its SoftPaq updates, both current and superseded, along with an entry for
 * each request. Requests whose reference is missing or unreadable are logged and skipped, and the
 * run fails only when none are left. Afterwards Solutions is cleared and refilled from every
 * fetched reference at once. CompleteAnalysis runs before the collected entries and updates are
 * handed to the view model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The Download SoftPaqs workflow: lists the SoftPaqs of the references of the user's saved
    /// products (each selected operating system of each platform of a product), to download.
    /// </summary>
    public class WorkFlowCtrlDownloadSoftpaqs : WorkFlowCtrl
    {
        /// <summary>
        /// The name of the workflow's results expander in the main window.
        /// </summary>
        public const string EXPANDER_NAME = "DownloadSoftpaqsResultsExpander";

        public WorkFlowCtrlDownloadSoftpaqs(Window mainWindow) : base(mainWindow, WorkFlowType.DownloadSoftpaqs, EXPANDER_NAME)
        {
        }

        public override WfBaseViewModel WorkflowViewModel => Locator.WfDownloadSoftpaqsViewModel;
        public override SummaryBaseViewModel SummaryViewModel => Locator.SummaryDownloadSoftPaqs;
        public override RecommendationsBaseViewModel RecommendationsViewModel => Locator.RecommendationsDownloadSoftpaqs;
        public override AdvisoriesBaseViewModel AdvisoriesBaseViewModel => Locator.DownloadSoftPaqsAdvisoriesBase;
        public override DriversViewModel DriversViewModel => Locator.DownloadSoftPaqsDrivers;
        public override SecurityViewModel SecurityViewModel => Locator.DownloadSoftPaqsSecurity;
        public override FirmwareViewModel FirmwareViewModel => Locator.DownloadSoftPaqsFirmware;
        public override BiosSettingsViewModel BiosSettingsViewModel => Locator.DownloadSoftPaqsBiosSettings;
        public override QfeViewModel QfeViewModel => Locator.DownloadSoftPaqsQfes;
        public override SoftwareViewModel SoftwareViewModel => Locator.DownloadSoftPaqsSoftware;

        public override void Analyze()
        {
            StartAnalysis();
            var vm = Locator.WfDownloadSoftpaqsViewModel;

            // This is a cross product: a product with 2 operating systems and 3 system IDs adds 6
            // requests, and a product with an empty list of either adds none.
            var requests = new List<(ProductInfo Product, OSInfo OS, string SystemId)>();
            foreach (var product in vm.SelectedOnlyUserSavedProductList)
            {
                foreach (var os in product.OSList)
                {
                    foreach (var systemId in product.SystemIdList)
                    {
                        requests.Add((product, os, systemId));
                    }
                }
            }
            // This happens when no saved product is selected, or when each selected product lacks
            // either operating systems or system IDs.
            if (requests.Count == 0)
            {
                FailAnalysis(Strings.NONINTERACTIVE_DOWNLOAD_SOFTPAQ_ERROR, ExitCodeType.EmptyMyProductList);
                return;
            }

            // The keys stay in the same order as the requests, so keys, references and advisories
            // can all be read with the same index i in the loop below.
            var keys = requests.Select(r => ReferenceKey(r.SystemId, r.Product.Name, r.OS)).ToArray();
            var references = GetReferences(keys, out StreamReader[] advisories);
            // A null array fails the whole run. Single null entries inside the array are skipped
            // one by one in the loop.
            if (references == null)
            {
                FailAnalysis(Strings.APP_MSG_HPDOTCOM_CONFIGNOTFOUND, ExitCodeType.ReferenceFileOpenFailed);
                return;
            }

            var trService = (TRService)TRService.Default;
            var recommendationsList = new List<ExtendedRecommendations>();
            var updates = new List<SoftpaqUpdate>();
            // MergeDT starts false and is set true only after the first reference that has
            // advisories is compared, so the first compare runs with it off and every later one
            // runs with it on.
            AdvisoriesBaseViewModel.Advisories.MergeDT = false;
            for (int i = 0; i < requests.Count; i++)
            {
                if (references[i] == null)
                {
                    Logger.Default.Error($"No reference for {keys[i]}");
                    continue;
                }

                // The reference is its own target: the SoftPaqs it lists are what is offered.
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

                var recommendations = new RecommendationsSoftpaqs(true);
                recommendations.SetInfo(null, null, null, null, null, null, null);
                // Each update is tagged with its product, system ID and operating system.
                // Superseded solutions go into the same list, with the flag set to true.
                SoftpaqUpdate.AddSolutions(updates, Solutions.Items, false, requests[i].Product.Name, requests[i].SystemId, requests[i].OS);
                SoftpaqUpdate.AddSolutions(updates, Solutions.ItemsSuperseded, true, requests[i].Product.Name, requests[i].SystemId, requests[i].OS);

                if (advisories[i] != null)
                {
                    // XmlGeneralInfo has already read this reader, so it must be rewound before
                    // Compare reads it again.
                    Rewind(references[i]);
                    AdvisoriesBaseViewModel.Advisories.Compare(references[i], advisories[i], out _, out _);
                    AdvisoriesBaseViewModel.Advisories.MergeDT = true;
                }

                // TRAdvisory is given the one shared Advisories object each time, so every entry
                // points to the same advisories, which are accumulated across compares.
                recommendationsList.Add(new ExtendedRecommendations
                {
                    ProductName = requests[i].Product.Name,
                    SystemID = requests[i].SystemId,
                    OSName = requests[i].OS.Name,
                    Recommendations = recommendations,
                    TRKey = keys[i],
                    TRAdvisory = AdvisoriesBaseViewModel.Advisories
                });
            }

            // This is reached when every fetched reference was null or could not be read.
            if (recommendationsList.Count == 0)
            {
                FailAnalysis(Strings.APP_MSG_HPDOTCOM_CONFIGNOTFOUND, ExitCodeType.ReferenceFileInvalid);
                return;
            }

            // The list shows the SoftPaqs of all the products together.
            Solutions.Clear();
            // Each non-null reference is rewound and read again, including any that failed in the
            // loop above, and the result is ignored. Solutions then holds the SoftPaqs of all the
            // references together.
            foreach (var reference in references.Where(r => r != null))
            {
                Rewind(reference);
                trService.XmlGeneralInfo(false, TRConfiguration.Source.HPDotCom, reference, out _, out _, true);
            }
            if (KnowledgeBase.Items != null)
            {
                Solutions.SoftpaqOverridesFromKB();
            }

            CompleteAnalysis();
            vm.SetResults(recommendationsList, updates);
        }

        /// <summary>
        /// The workflow compares no image: only its SoftPaqs, summary and advisories are shown.
        /// </summary>
        protected override bool ShowsTab(TRResultsViewModel tab)
        {
            // This returns false for every tab passed to it, whatever its type.
            return false;
        }
    }
}
