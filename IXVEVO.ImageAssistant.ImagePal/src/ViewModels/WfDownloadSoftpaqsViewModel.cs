using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The Download SoftPaqs panel: the user's saved products (My Products) whose selected
    /// operating systems are analysed, and the list of the SoftPaqs of their references, of which
    /// the selected ones are downloaded.
    /// </summary>
    public class WfDownloadSoftpaqsViewModel : WfBaseViewModel
    {
        private const string FILTER_ALL = "All";
        private const string FILTER_DOWNLOADED = "Downloaded";

        private bool _isMyProductListEditMode;
        private string _updateFilter = FILTER_ALL;
        private ObservableCollection<SoftpaqUpdate> _updatesList = new ObservableCollection<SoftpaqUpdate>();
        private ICollectionView _updatesView;
        private readonly DataGridReport _report = new DataGridReport();

        public WfDownloadSoftpaqsViewModel()
        {
            UserSavedProductList = new ProductInfoCollection();
            RadioButtonUpdateFilterCommand = new RelayCommand<string>(OnUpdateFilter);
            EditMyProductsListCommand = new RelayCommand(() => Messenger.Send(new DownloadSoftPaqsEditMyProductsListButtonPressedMessage(Constants.EditMyProductsListButtonPressed)));
            UpdatesView = CollectionViewSource.GetDefaultView(_updatesList);
            Messenger.Register<UserSavedProductListChangedMessage>(this, (r, m) => LoadUserSavedProductList());
        }

        /// <summary>
        /// The folder SoftPaqs are downloaded to when no download folder is configured.
        /// </summary>
        public static string DefaultDownloadFolder => Path.Combine(FileDialog.ShellDownloadFolder, "SoftPaqs");

        /// <summary>
        /// While the My Products list is edited the panel cannot analyse.
        /// </summary>
        public bool IsMyProductListEditMode
        {
            get => _isMyProductListEditMode;
            set
            {
                SetProperty(ref _isMyProductListEditMode, value);
                UpdateCanAnalyze();
            }
        }

        /// <summary>
        /// The user's saved products (MyProductList.xml).
        /// </summary>
        public ProductInfoCollection UserSavedProductList { get; }

        /// <summary>
        /// Copies of the saved products that have selected operating systems, with only those.
        /// </summary>
        public List<ProductInfo> SelectedOnlyUserSavedProductList
        {
            get
            {
                var products = new List<ProductInfo>();
                foreach (var product in UserSavedProductList.Where(p => p.OSList.Any(os => os.IsSelected)))
                {
                    var copy = product.Clone();
                    foreach (var os in copy.OSList.Where(os => !os.IsSelected).ToList())
                    {
                        copy.RemoveOS(os);
                    }
                    products.Add(copy);
                }
                return products;
            }
        }

        /// <summary>
        /// The recommendations of each analysed product and operating system.
        /// </summary>
        public List<ExtendedRecommendations> RecommendationsList { get; private set; } = new List<ExtendedRecommendations>();

        /// <summary>
        /// The SoftPaqs of the analysed products.
        /// </summary>
        public ObservableCollection<SoftpaqUpdate> UpdatesList
        {
            get => _updatesList;
            private set => SetProperty(ref _updatesList, value);
        }

        /// <summary>
        /// UpdatesList as the list shows it (filtered by the radio buttons).
        /// </summary>
        public ICollectionView UpdatesView
        {
            get => _updatesView;
            private set => SetProperty(ref _updatesView, value);
        }

        /// <summary>
        /// The SoftPaqs selected for download.
        /// </summary>
        public List<ExtendedUpdateInfo> DownloadRequestList => UpdatesList.Where(u => u.IsSelected).Cast<ExtendedUpdateInfo>().ToList();

        /// <summary>
        /// The list's filter: All, Downloaded, or a release type (Critical, Recommended, Routine).
        /// </summary>
        public RelayCommand<string> RadioButtonUpdateFilterCommand { get; }

        public ICommand EditMyProductsListCommand { get; }

        public void Initialize()
        {
            LoadUserSavedProductList();
        }

        /// <summary>
        /// Analyses the selected products, as the Analyze button does (also in a silent run).
        /// </summary>
        public void ExecuteOnAnalyzeCommand()
        {
            Messenger.Send(new AnalyzeTriggeredMessage(WorkFlowType.DownloadSoftpaqs));
        }

        protected override void OnAnalyze()
        {
            ExecuteOnAnalyzeCommand();
        }

        /// <summary>
        /// The SoftPaqs the list shows, or only those downloaded.
        /// </summary>
        public IEnumerable<ExtendedUpdateInfo> GetFilteredUpdatesList(bool downloadedOnly)
        {
            return UpdatesList.Where(u => PassesFilter(u) && (!downloadedOnly || u.IsDownloaded));
        }

        /// <summary>
        /// Selects what the command line's /Selection asks for.
        /// </summary>
        public void SelectRecommendationsBasedOnCommandLine()
        {
            SoftpaqUpdate.Select(UpdatesList, AppParam.Selections);
        }

        /// <summary>
        /// Adds the UWP applications to the selection (or takes them out).
        /// </summary>
        public void CheckUwp(bool uwp)
        {
            foreach (var update in UpdatesList.Where(u => u.IsUwp && !u.IsSuperseded))
            {
                update.IsSelected = uwp;
            }
        }

        /// <summary>
        /// The products and operating systems analysed, as rows of the report's product table.
        /// </summary>
        public string GetSelectedProductsHTML()
        {
            var html = new StringBuilder();
            foreach (var product in SelectedOnlyUserSavedProductList)
            {
                html.AppendFormat("<tr><td>{0}</td><td>{1}</td></tr>\n", HttpUtility.HtmlEncode(product.Name),
                                  string.Join(ReportHTML.NEW_LINE, product.OSList.Select(os => HttpUtility.HtmlEncode(os.Name))));
            }
            return html.ToString();
        }

        public string[] GetReportHeadersArray(DataGrid grid, out List<DataGridColumn> columns, out DataGridColumn componentColumn, bool includeAdditionalColumns, bool includeComponentColumn)
        {
            return _report.GetReportHeadersArray(grid, out columns, out componentColumn, includeAdditionalColumns, includeComponentColumn);
        }

        public string ResultsInHtml(List<DataGridColumn> columns, DataGridColumn componentColumn)
        {
            return _report.ResultsInHtml(columns, componentColumn);
        }

        /// <summary>
        /// The analysis's result: the products' recommendations and the SoftPaqs of them.
        /// </summary>
        internal void SetResults(List<ExtendedRecommendations> recommendationsList, List<SoftpaqUpdate> updates)
        {
            RecommendationsList = recommendationsList;
            // A SoftPaq is selected by selecting it in the recommendations list the screen shows.
            var shown = Locator.RecommendationsDownloadSoftpaqs.Recommendations.Items;
            foreach (var update in updates)
            {
                var items = shown.Where(r => string.Equals(r.SolutionUriText, update.Id, StringComparison.OrdinalIgnoreCase)).ToList();
                if (items.Count > 0)
                {
                    update.Bind(() => items.Any(r => r.IsSelected), selected => items.ForEach(r => r.IsSelected = selected));
                }
            }
            UpdatesList = new ObservableCollection<SoftpaqUpdate>(updates);
            UpdatesView = CollectionViewSource.GetDefaultView(UpdatesList);
            UpdatesView.Filter = u => PassesFilter((SoftpaqUpdate)u);
            IsAnalysisCompleted = true;
        }

        private void LoadUserSavedProductList()
        {
            UserSavedProductList.DeserializeItems(null, true);
            UpdateCanAnalyze();
        }

        private void UpdateCanAnalyze()
        {
            CanAnalyze = !IsMyProductListEditMode && UserSavedProductList.Any(p => p.OSList.Any(os => os.IsSelected));
        }

        private void OnUpdateFilter(string filter)
        {
            _updateFilter = string.IsNullOrEmpty(filter) ? FILTER_ALL : filter;
            UpdatesView?.Refresh();
        }

        private bool PassesFilter(SoftpaqUpdate update)
        {
            if (string.Equals(_updateFilter, FILTER_ALL, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (string.Equals(_updateFilter, FILTER_DOWNLOADED, StringComparison.OrdinalIgnoreCase))
            {
                return update.IsDownloaded;
            }
            return string.Equals(update.ReleaseType, _updateFilter, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
