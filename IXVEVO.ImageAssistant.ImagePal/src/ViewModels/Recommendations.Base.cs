using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The recommendations of one analysis: one item per row of the TR readers' results that
    /// needs (or has) a solution, plus the solutions a workflow lists on their own. The derived
    /// classes decide which rows become items (SetInfo) and which items are shown
    /// (IncludeInRecommendations).
    /// </summary>
    public class Recommendations : ObservableObject
    {
        #region Constants

        // The properties of Recommendation the list is sorted by.
        protected const string PROP_NAME_CATEGORY = nameof(Recommendation.CategoryInt);
        protected const string PROP_NAME_COMPONENT = nameof(Recommendation.Component);
        protected const string PROP_NAME_IMAGE_ID = nameof(Recommendation.ImageId);
        protected const string PROP_NAME_SOFTPAQ_ID_AS_INT = nameof(Recommendation.SoftpaqIdAsInt);

        #endregion

        private ObservableCollection<Recommendation> _items = new ObservableCollection<Recommendation>();
        private ICollectionView _itemsView;
        private RecommendationComparer _comparer = new RecommendationComparer(false, true);
        private DataTable _solutionsTable;

        #region Properties

        /// <summary>
        /// The workflow the recommendations are made for (the knowledge base may ignore a
        /// recommendation in one workflow only).
        /// </summary>
        public WorkFlowType Workflow { get; protected set; }

        /// <summary>
        /// Whether the BIOS solution is marked as needing the BIOS administrator password when
        /// the target's BIOS policy asks for it (only where the target is this computer).
        /// </summary>
        public bool SetBIOSAdminPasswordRequiredInSolution { get; protected set; }

        public ObservableCollection<Recommendation> Items
        {
            get => _items;
            protected set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// The items the list shows: those IncludeInRecommendations lets through, sorted.
        /// </summary>
        public ICollectionView ItemsView
        {
            get => _itemsView;
            protected set => SetProperty(ref _itemsView, value);
        }

        public TRSystemInfo InfoSystem { get; private set; }
        public TRSecurityCenter InfoSecurity { get; private set; }
        public TRSoftwareInstalled InfoInstalledSoftware { get; private set; }
        public TRFirmware InfoFirmware { get; private set; }
        public TRQFEs InfoInstalledQFEs { get; private set; }
        public TRDevices InfoDevices { get; private set; }

        /// <summary>
        /// The rows of the recommendations table of the HTML report.
        /// </summary>
        protected StringBuilder ResultsHtml { get; private set; } = new StringBuilder();

        public string ResultsInHtml => ResultsHtml.ToString();

        /// <summary>
        /// The number of items selected for download.
        /// </summary>
        public int TotalItemsChecked => Items.Count(i => i.IsSelected);

        #endregion

        #region Building the list

        /// <summary>
        /// Makes the recommendations of an analysis from the readers' results and returns the view
        /// of the items to show. The BIOS settings give no recommendation.
        /// </summary>
        public ICollectionView SetInfo(TRSystemInfo systemInfo, TRSecurityCenter securityCenter, TRSoftwareInstalled softwareInstalled, TRFirmware firmware,
                                       TRQFEs qfes, TRBIOSSettings biosSettings, TRDevices devices)
        {
            InfoSystem = systemInfo;
            InfoSecurity = securityCenter;
            InfoInstalledSoftware = softwareInstalled;
            InfoFirmware = firmware;
            InfoInstalledQFEs = qfes;
            InfoDevices = devices;
            _solutionsTable = null;

            _comparer = SetInfo();
            AdditionalRecommendations();

            // A component with the same solution (and versions) is listed once.
            Items = new ObservableCollection<Recommendation>(Items.Distinct(_comparer));
            foreach (var r in Items)
            {
                r.EvaluateDependencies(this);
            }
            SetupInstallSequencePerKB();

            ItemsView = CollectionViewSource.GetDefaultView(Items);
            ItemsView.Filter = IncludeInRecommendations;
            SetSorting();
            BuildHtmlResults();
            return ItemsView;
        }

        /// <summary>
        /// Fills Items from the readers' results; returns how items are told apart.
        /// </summary>
        public virtual RecommendationComparer SetInfo()
        {
            Items = new ObservableCollection<Recommendation>();
            return new RecommendationComparer(true, false);
        }

        /// <summary>
        /// Adds the items a workflow lists besides those of the readers' results.
        /// </summary>
        protected virtual void AdditionalRecommendations()
        {
        }

        /// <summary>
        /// Whether an item is shown: every item of a row.
        /// </summary>
        public virtual bool IncludeInRecommendations(object item)
        {
            return item is Recommendation r && r.DataContext != null;
        }

        public virtual void SetSorting(ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            using (ItemsView.DeferRefresh())
            {
                ItemsView.SortDescriptions.Clear();
                ItemsView.SortDescriptions.Add(new SortDescription(PROP_NAME_CATEGORY, sortDirection));
                ItemsView.SortDescriptions.Add(new SortDescription(PROP_NAME_COMPONENT, sortDirection));
            }
        }

        /// <summary>
        /// Adds an item made by SetInfo: its category is set for sorting and the knowledge base
        /// may mark it as ignored (it stays in Items, without a recommendation).
        /// </summary>
        protected void OnNewRecommendation(Recommendation r, RecommendationType recommendationType)
        {
            r.SetCategorySortOrder();
            r.SetIgnoreFromKB(KnowledgeBase.Items?.Softpaqs ?? new KnowledgeBase.KBSoftpaq[0], Workflow);
            Items.Add(r);
        }

        /// <summary>
        /// Shows the row's solution on the item; with attachSolution the solution also knows the
        /// item it is for (the download reports show the item's versions).
        /// </summary>
        protected void SetupSoftpaqInfo(DataRow row, Recommendation r, bool attachSolution)
        {
            SetupSoftpaqInfo(row, r, out _, attachSolution);
        }

        protected void SetupSoftpaqInfo(DataRow row, Recommendation r, out SolutionSoftpaq solution, bool attachSolution)
        {
            solution = Solutions.GetSolution(row);
            r.SetSoftpaqInfo(solution);
            if (attachSolution)
            {
                solution?.AttachTo(r);
            }
        }

        /// <summary>
        /// Lists a solution on its own (no row of the results has it): as a new item of the given
        /// category, or of the solution's own category for None.
        /// </summary>
        public void Add(SolutionSoftpaq sol, RecommendationCategory category, CompareResultType imageId)
        {
            if (sol?.Info == null || Contains(sol))
            {
                return;
            }

            if (_solutionsTable == null)
            {
                _solutionsTable = new DataTable();
                CompareResult.AddDataColumns(_solutionsTable);
                Recommendation.AddDataColumns(_solutionsTable);
                Solutions.AddDataColumns(_solutionsTable);
            }

            var recommendationType = sol.IsReleaseTypeCritical ? RecommendationType.UpdateCritical : RecommendationType.UpdateRecommended;
            DataRow row = _solutionsTable.NewRow();
            row[CompareResult.COL_COMPARE_RESULT_TYPE] = (int)imageId;
            row[Recommendation.COL_RECOMMENDATION] = (int)recommendationType;
            row[Recommendation.COL_RECOMMENDATION_COMMENTS] = string.Empty;
            Solutions.SetSolution(row, sol);
            _solutionsTable.Rows.Add(row);

            if (category == RecommendationCategory.None)
            {
                category = sol.Info.Category.CvaCategoryToRecommendationCategory();
            }
            var r = new Recommendation(row, category, sol.Info.Name, sol.Info.Version)
            {
                TargetVersion = string.Empty,
                ImageId = imageId
            };
            SetupSoftpaqInfo(row, r, true);
            r.SetCheckBox(recommendationType);
            OnNewRecommendation(r, recommendationType);
        }

        /// <summary>
        /// Whether an item has the solution (by SoftPaq ID).
        /// </summary>
        public bool Contains(SolutionSoftpaq sol)
        {
            return sol != null && Items.Any(r => r.Contains(sol));
        }

        /// <summary>
        /// Adds the items of other recommendations this list does not have (several products'
        /// recommendations downloaded together).
        /// </summary>
        public void Merge(Recommendations other)
        {
            foreach (var r in other?.Items ?? Enumerable.Empty<Recommendation>())
            {
                if (!Items.Any(i => _comparer.Equals(i, r)))
                {
                    Items.Add(r);
                }
            }
        }

        /// <summary>
        /// A copy whose items can be selected and merged without changing this list.
        /// </summary>
        public Recommendations Clone()
        {
            var clone = (Recommendations)MemberwiseClone();
            clone.Items = new ObservableCollection<Recommendation>(Items.Select(Copy));
            clone.ItemsView = null;
            return clone;
        }

        private static Recommendation Copy(Recommendation r)
        {
            var copy = new Recommendation(r.DataContext, RecommendationCategoryList.ToEnum(r.Category), r.Component, r.ReferenceVersion, r.IsUwp);
            copy.SetSoftpaqInfo(Solutions.GetSolution(r));
            copy.SetCategorySortOrder();
            copy.TargetVersion = r.TargetVersion;
            copy.TargetVersionUri = r.TargetVersionUri;
            copy.TargetVersionUriText = r.TargetVersionUriText;
            copy.ReferenceVersion = r.ReferenceVersion;
            copy.ReferenceVersionUri = r.ReferenceVersionUri;
            copy.ReferenceVersionUriText = r.ReferenceVersionUriText;
            copy.Comments = r.Comments;
            copy.ImageId = r.ImageId;
            copy.CheckBoxVisibility = r.CheckBoxVisibility;
            copy.InstallSequence = r.InstallSequence;
            copy.IsSelected = r.IsSelected;
            return copy;
        }

        #endregion

        #region Selection

        /// <summary>
        /// Selects (or clears) the shown items of a category.
        /// </summary>
        public void Check(RecommendationCategory category, bool check)
        {
            foreach (var r in Items.Where(i => IncludeInRecommendations(i) && !i.IsIgnoreFromKB && i.CategoryInt == category))
            {
                r.IsSelected = check;
            }
        }

        public void CheckAll(bool check)
        {
            foreach (var r in Items)
            {
                r.IsSelected = check;
            }
        }

        /// <summary>
        /// Whether a selected item's solution needs the BIOS administrator password.
        /// </summary>
        public bool IsBIOSAdminPasswordRequired()
        {
            return Items.Any(r => r.IsSelected && (Solutions.GetSolution(r)?.BIOSAdminPasswordRequired ?? false));
        }

        /// <summary>
        /// Orders the installation: an item whose solution the knowledge base gives an install
        /// sequence is installed before the others (higher sequence first).
        /// </summary>
        public void SetupInstallSequencePerKB()
        {
            var kbs = KnowledgeBase.Items?.Softpaqs ?? new KnowledgeBase.KBSoftpaq[0];
            foreach (var r in Items)
            {
                var sol = Solutions.GetSolution(r);
                r.InstallSequence = sol == null ? 0 : kbs.Where(kb => kb.IsMatched(sol)).Select(kb => kb.InstallSequence).DefaultIfEmpty(0).Max();
            }
        }

        #endregion

        #region Report

        /// <summary>
        /// Rebuilds the rows of the recommendations table from the shown items.
        /// </summary>
        protected void BuildHtmlResults()
        {
            ResultsHtml = new StringBuilder();
            foreach (Recommendation r in ItemsView)
            {
                var sol = Solutions.GetSolution(r);
                string softpaqLinks = string.Empty;
                if (!string.IsNullOrEmpty(r.SolutionUriText))
                {
                    softpaqLinks = $"<a href=\"{HttpUtility.HtmlAttributeEncode(AddProtocolToURI(r.SolutionUri))}\">{HttpUtility.HtmlEncode(r.SolutionUriText)}</a>";
                    if (!string.IsNullOrEmpty(r.SolutionReleaseNotesUri))
                    {
                        softpaqLinks += ReportHTML.NEW_LINE + $"<a href=\"{HttpUtility.HtmlAttributeEncode(AddProtocolToURI(r.SolutionReleaseNotesUri))}\">{HttpUtility.HtmlEncode(Strings.LIST_HDR_INSTALL_NOTES)}</a>";
                    }
                }
                else if (!string.IsNullOrEmpty(r.SolutionText))
                {
                    softpaqLinks = HttpUtility.HtmlEncode(r.SolutionText);
                }

                bool ssmCompliant = r.SoftpaqSSMCompliantVisibility == Visibility.Visible;
                bool dpbCompliant = r.SoftpaqDPBCompliantVisibility == Visibility.Visible;
                string installationType = sol == null ? string.Empty : (ssmCompliant ? Strings.SELECT_COMPONENTS_UNATTENDED : Strings.REQUIRED_INTERACTIVE_INSTALLATION);
                string installationNotes = r.IsUwp ? $"<a href=\"{HttpUtility.HtmlAttributeEncode(Recommendation.UwpUrl)}\">{HttpUtility.HtmlEncode(Strings.INSTALL_NOTES_UWP)}</a>" : string.Empty;

                BuildHtmlResultsNewRow(r, HttpUtility.HtmlEncode(r.Component), HttpUtility.HtmlEncode(r.Comments), HttpUtility.HtmlEncode(r.TargetVersion),
                                       HttpUtility.HtmlEncode(r.ReferenceVersion), softpaqLinks, ssmCompliant, dpbCompliant,
                                       HttpUtility.HtmlEncode(installationType), installationNotes);
            }
        }

        /// <summary>
        /// Writes one row of the recommendations table (the values are HTML already).
        /// </summary>
        protected virtual void BuildHtmlResultsNewRow(Recommendation r, string component, string comments, string targetVersion, string referenceVersion,
                                                      string softpaqLinks, bool ssmCompliant, bool dpbCompliant, string installationType, string installationNotes)
        {
            ResultsHtml.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td colspan=\"2\">{4}</td><td>{5}</td><td>{6}</td></tr>\n",
                                     component, comments, targetVersion, referenceVersion, softpaqLinks, installationType, installationNotes);
        }

        /// <summary>
        /// An address without http:// or https:// (as the reference files give them) gets
        /// https://, so the browser opens it; a local path is left as it is.
        /// </summary>
        public static string AddProtocolToURI(string uri)
        {
            if (string.IsNullOrEmpty(uri) || Uri.TryCreate(uri, UriKind.Absolute, out _))
            {
                return uri;
            }
            return Uri.UriSchemeHttps + "://" + uri.TrimStart('/');
        }

        #endregion
    }
}
