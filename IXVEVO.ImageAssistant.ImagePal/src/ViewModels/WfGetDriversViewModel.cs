using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The Create Driver Pack panel: the product and operating system a driver pack is made for
    /// (chosen from the supported product list, filtered by OS and search words), the drivers of
    /// its reference the user selects, and what the driver pack build needs.
    /// </summary>
    public class WfGetDriversViewModel : ProductListSearchViewModel
    {
        private ProductInfo _selectedProduct;
        private OSInfo _selectedOS;
        private int _selectedOSIndex = -1;
        private readonly DataGridReport _report = new DataGridReport();

        public ProductInfo SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                SetProperty(ref _selectedProduct, value);
                CanAnalyze = SelectedProduct != null && SelectedOS != null;
            }
        }

        public OSInfo SelectedOS
        {
            get => _selectedOS;
            set
            {
                SetProperty(ref _selectedOS, value);
                CanAnalyze = SelectedProduct != null && SelectedOS != null;
            }
        }

        public int SelectedOSIndex
        {
            get => _selectedOSIndex;
            set => SetProperty(ref _selectedOSIndex, value);
        }

        /// <summary>
        /// The recommendations of the product's references (one per platform of the product).
        /// </summary>
        public List<ExtendedRecommendations> RecommendationsList { get; private set; } = new List<ExtendedRecommendations>();

        /// <summary>
        /// The drivers selected in the recommendations, to download (and build the pack of).
        /// </summary>
        public List<ExtendedUpdateInfo> DownloadRequestList
        {
            get
            {
                var requests = new List<ExtendedUpdateInfo>();
                var recommendations = ViewModelLocator.Locator.RecommendationsGetDrivers.Recommendations;
                foreach (var r in recommendations.Items.Where(i => i.IsSelected && !string.IsNullOrEmpty(i.SolutionUriText) && recommendations.IncludeInRecommendations(i)))
                {
                    string id = r.SolutionUriText.ToLower();
                    if (requests.Any(u => u.Id == id))
                    {
                        continue;
                    }
                    var request = new ExtendedUpdateInfo { Id = id, DPBCompliant = Solutions.GetSolution(r)?.Info.DPBCompliant ?? string.Empty };
                    request.SupportedProducts.Add(SelectedProduct?.Name);
                    request.SupportedSystemIds.AddRange(RecommendationsList.Select(e => e.SystemID));
                    if (SelectedOS != null)
                    {
                        request.SupportedOSList.Add(SelectedOS);
                    }
                    requests.Add(request);
                }
                return requests;
            }
        }

        /// <summary>
        /// The platform and operating system code (e.g. wt64_22H2) of the driver pack being made.
        /// </summary>
        public string ActiveSystemID { get; set; }

        public string ActiveOSBitness { get; set; }

        /// <summary>
        /// The start of the driver pack's file names: its name and operating system code.
        /// </summary>
        public string ArchiveBaseName
        {
            get
            {
                var parts = new[] { ViewModelLocator.Locator.GetSolutionGetDrivers.DriverPackName, ActiveSystemID, ActiveOSBitness }.Where(p => !string.IsNullOrEmpty(p));
                return string.Join("_", parts) + "_";
            }
        }

        /// <summary>
        /// Why the last driver pack could not be built (null when it was).
        /// </summary>
        public Exception DriverPackBuildException { get; set; }

        public new void Initialize()
        {
            base.Initialize();
            SelectedOSIndex = -1;
            RecommendationsList = new List<ExtendedRecommendations>();
        }

        protected override void OnAnalyze()
        {
            Messenger.Send(new AnalyzeTriggeredMessage(WorkFlowType.DriverPack));
        }

        /// <summary>
        /// The product and operating system, as a row of the report's product table.
        /// </summary>
        public string GetSelectedProductInfoHTML()
        {
            return $"<tr><td>{HttpUtility.HtmlEncode(SelectedProduct?.Name)}</td><td>{HttpUtility.HtmlEncode(SelectedOS?.Name)}</td></tr>\n";
        }

        public string[] GetReportHeadersArray(DataGrid grid, out List<DataGridColumn> columns, out DataGridColumn componentColumn, bool includeAdditionalColumns, bool includeComponentColumn)
        {
            return _report.GetReportHeadersArray(grid, out columns, out componentColumn, includeAdditionalColumns, includeComponentColumn);
        }

        public string ResultsInHtml(List<DataGridColumn> columns, DataGridColumn componentColumn)
        {
            return _report.ResultsInHtml(columns, componentColumn);
        }

        internal void SetResults(List<ExtendedRecommendations> recommendationsList)
        {
            RecommendationsList = recommendationsList;
            DriverPackBuildException = null;
            IsAnalysisCompleted = true;
        }
    }
}
