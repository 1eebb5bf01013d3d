using CommunityToolkit.Mvvm.ComponentModel;

using IXVEVO.ImageAssistant.ImagePal.Common;
using static IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;

using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;

using static IXVEVO.ImageAssistant.ImagePal.Common.TR.TRBase;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Provides methods for row operations of data table.
    /// </summary>

    public class Recommendation : ObservableObject
    {
        /// <summary>
        /// Names of the row columns that AddDataColumns creates. The constructor and the
        /// RecommendationType property look them up by these names.
        /// </summary>
        internal const string COL_RECOMMENDATION = "Recommendation";
        internal const string COL_RECOMMENDATION_COMMENTS = "RecommendationComments";
        internal const string COL_RECOMMENDATION_LINK = "RecommendationLink";
        internal const string COL_RECOMMENDATION_TOOLTIP = "RecommendationsTooltip";

        /// <summary>
        /// Create the associated driver compliance report for the given machine info/KB items/operating system.
        /// </summary>
        /// <param name="dr">DataContext reference.</param>
        /// <param name="category">Recommendation category</param>
        /// <param name="componentName">Component name</param>
        /// <param name="componentVersion">Component version</param>
        public Recommendation(DataRow dr, RecommendationCategory category, string componentName, string componentVersion, bool isUwp = false) {
            // Solution fields start empty and hidden, so a recommendation without a softpaq shows
            // no links. SoftPaqCategory, CvaCategory, Dependencies, Supersedes and the other
            // softpaq details stay null until SetSoftpaqInfo runs.
            IsUwp = isUwp;
            IsIgnoreFromKB = false;
            InstallSequence = 0;
            CategoryInt = RecommendationCategory.None;
            SolutionText = string.Empty;
            SolutionReleaseDate = string.Empty;
            SolutionUri = string.Empty;
            SolutionUriText = string.Empty;
            SolutionCVAUri = string.Empty;
            SolutionReleaseNotesUri = string.Empty;
            SolutionTooltip = string.Empty;
            SolutionVisibility = Visibility.Collapsed;
            SolutionCVAVisibility = Visibility.Collapsed;
            SolutionReleaseNotesVisibility = Visibility.Collapsed;
            SoftpaqSSMCompliantVisibility = Visibility.Collapsed;
            SoftpaqDPBCompliantVisibility = Visibility.Collapsed;
            TargetVersionCheckmarkVisibility = Visibility.Collapsed;
            TargetVersionCrossmarkVisibility = Visibility.Collapsed;

            DataContext = dr;

            ReferenceVersion = componentVersion;
            Component = componentName;
            // CategoryInt is not derived here; it remains None until SetCategorySortOrder or
            // SetCategory is called.
            Category = RecommendationCategoryMethods.ToLocalizedString(category);
            Comments = string.Empty;

            // The row may come from a table built without the recommendation columns. In that
            // case, or when the cell holds DBNull, the tooltip is empty and stays hidden.
            CommentsTooltip = dr.Table.Columns.Contains(COL_RECOMMENDATION_TOOLTIP) ? dr[COL_RECOMMENDATION_TOOLTIP].ToString() : string.Empty;
            CommentsTooltipVisibility = Visibility.Collapsed;
            if (!string.IsNullOrEmpty(CommentsTooltip)) {
                CommentsTooltipVisibility = Visibility.Visible;
            }
            IsSelected = false;
            // default as auto
            CheckBoxVisibility = CheckBoxVisibilityMode.Auto;
        }

        /// <summary>
        /// Gets the DataRow object which contains the full detail of recommendation
        /// </summary>
        public DataRow DataContext { get; }
        /// <summary>
        /// Whether is configured in _ignore_recommendations.xml
        /// </summary>
        public bool IsIgnoreFromKB { get; private set; }
        /// <summary>
        /// Returns the integral value of the category enumeration, used for sorting
        /// </summary>
        public RecommendationCategory CategoryInt { get; private set; }
        /// <summary>
        /// Returns the localized text representationfor the RecommendationCategory enumeration
        /// </summary>
        public string Category { get; private set; }
        /// <summary>
        /// Gets or sets the category of the SoftPaq.
        /// </summary>
        /// <value>The category of the SoftPaq.</value>
        public string SoftPaqCategory { get; private set; }

        /// <summary>
        /// Gets the category from the cva to relate it to the filter categories.
        /// </summary>
        /// <value>The softpaq cva category.</value>
        public string CvaCategory { get; private set; }
        /// <summary>
        /// Returns the name of the component
        /// </summary>
        public string Component { get; private set; }
        /// <summary>
        /// Whether the recommendation is UWP
        /// </summary>
        public bool IsUwp { get; private set; }

        /// <summary>
        /// Gets or sets the target version.
        /// </summary>
        /// <value>The target version.</value>
        public string TargetVersion { get; set; }
        /// <summary>
        /// Gets or sets the target version URI.
        /// </summary>
        /// <value>The target version URI.</value>
        public Uri TargetVersionUri { get; set; }
        /// <summary>
        /// Gets or sets the target version URI text.
        /// </summary>
        /// <value>The target version URI text.</value>
        public string TargetVersionUriText { get; set; }
        /// <summary>
        /// Gets the target version checkmark visibility.
        /// </summary>
        /// <value>The target version checkmark visibility.</value>
        public Visibility TargetVersionCheckmarkVisibility { get; private set; }
        /// <summary>
        /// Gets the target version crossmark visibility.
        /// </summary>
        /// <value>The target version crossmark visibility.</value>
        public Visibility TargetVersionCrossmarkVisibility { get; private set; }

        /// <summary>
        /// Gets or sets the reference version.
        /// </summary>
        /// <value>The reference version.</value>
        public string ReferenceVersion { get; set; }
        /// <summary>
        /// Gets or sets the reference version URI.
        /// </summary>
        /// <value>The reference version URI.</value>
        public Uri ReferenceVersionUri { get; set; }
        /// <summary>
        /// Gets or sets the reference version URI text.
        /// </summary>
        /// <value>The reference version URI text.</value>
        public string ReferenceVersionUriText { get; set; }
        /// <summary>
        /// Gets or sets the reference version highlight text.
        /// </summary>
        /// <value>The reference version highlight text.</value>
        public string ReferenceVersionHighlightText { get; set; }

        /// <summary>
        /// Returns detail comments for a specific recommendation.
        /// Used as text in the Recommendations column.
        /// </summary>
        public string Comments { get; set; }
        /// <summary>
        /// Returns detail tooltip for a specific recommendation.
        /// Used as tooltip of the Recommendations column.
        /// </summary>
        public string CommentsTooltip { get; }
        /// <summary>
        /// Show or hide the tooltip.
        /// </summary>
        public Visibility CommentsTooltipVisibility { get; }

        /// <summary>
        /// Checkbox control visibility mode
        /// </summary>
        public CheckBoxVisibilityMode CheckBoxVisibility { get; set; }

        /// <summary>
        /// Gets or sets the image id.
        /// </summary>
        /// <value>The image id.</value>
        public CompareResultType ImageId { get; set; }

        /// <summary>
        /// Solution release date
        /// </summary>
        public string SolutionReleaseDate { get; private set; }
        /// <summary>
        /// Gets the solution visibility.
        /// </summary>
        /// <value>The solution visibility.</value>
        public Visibility SolutionVisibility { get; private set; }
        /// <summary>
        /// Solution softpaq text which is a softpaq number
        /// </summary>
        public string SolutionText { get; private set; }
        /// <summary>
        /// Gets the URL for the web link of the solution tooltip.
        /// </summary>
        /// <value>The solution URI.</value>
        public string SolutionUri { get; private set; }
        /// <summary>
        /// Gets the solution URI text which is the display text for the web link in the solution tooltip.
        /// </summary>
        /// <value>The solution URI text.</value>
        public string SolutionUriText { get; private set; }
        /// <summary>
        /// Gets the solution version.
        /// </summary>
        /// <value>The solution version.</value>
        public string SolutionVersion { get; private set; }

        /// <summary>
        /// Gets the softpaq as int.
        /// </summary>
        /// <value>The softpaq as int.</value>
        public int SoftpaqIdAsInt {
            get {
                // Only spaces and the letters s and p are stripped, and only from the ends. For
                // example, "SP12345 " becomes "sp12345 ", then "12345", which parses to 12345. Any
                // text that does not parse gives 0.
                return int.TryParse((string.IsNullOrEmpty(SolutionUriText) ? string.Empty :SolutionUriText.ToLower().Trim(new char[] { ' ', 's', 'p' })), out int softpaqId) ? softpaqId : 0;
            }
        }
        /// <summary>
        /// Gets the solution release notes visibility.
        /// </summary>
        public Visibility SolutionReleaseNotesVisibility { get; private set; }
        /// <summary>
        /// Gets the solution release notes URI.
        /// </summary>
        public string SolutionReleaseNotesUri { get; private set; }
        /// <summary>
        /// Gets the solution tooltip.
        /// </summary>
        /// <value>The solution tooltip.</value>
        public string SolutionTooltip { get; private set; }
        /// <summary>
        /// Solution CVA visibility
        /// </summary>
        public Visibility SolutionCVAVisibility { get; private set; }
        /// <summary>
        /// CVA URI
        /// </summary>
        public string SolutionCVAUri { get; private set; }
        /// <summary>
        /// Indicates whether SSM-compliance status is visible or not
        /// </summary>
        public Visibility SoftpaqSSMCompliantVisibility { get; private set; }
        /// <summary>
        /// Indicates whether DPB-compliance status is visible or not
        /// </summary>
        public Visibility SoftpaqDPBCompliantVisibility { get; private set; }

        /// <summary>
        /// List of softpaq dependencies
        /// </summary>
        public IComponentDependency[] Dependencies { get; private set; }
        /// <summary>
        /// Indicates whether requisite condition for installation has been met or not.
        /// </summary>
        public bool DependenciesNotMet { get; private set; }
        /// <summary>
        /// Advisories for vulnerabilities addressed by such IXVEVO Security Update
        /// </summary>
        public CDSPlusDoc[] Advisories { get; private set; }
        /// <summary>
        /// Gets softpaqs that are replaced by this recommendation
        /// </summary>
        public Recommendation[] Supersedes { get; private set; }

        /// <summary>
        /// Contents of UpdateInfo.
        /// </summary>
        public Solution.UpdateInfoContent Contents { get; private set; }
        /// <summary>
        /// Softpaq name
        /// </summary>
        public string SoftpaqName { get; private set; }

        private static string _uwpUrl;
        public static string UwpUrl {
            get {
                // Only a non-empty result is cached. An empty lookup is repeated on every read.
                if (!string.IsNullOrEmpty(_uwpUrl)) {
                    return _uwpUrl;
                }
                // Get the UWP installation notes Url
                _uwpUrl = IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase.Urls.Get(Common.KnowledgeBase.Urls.UwpInstallNote, Common.KnowledgeBase.Urls.UwpInstallNoteDefault);
                return _uwpUrl;
            }
        }
        /// <summary>
        /// Gets the recommendation type
        /// </summary>
        public RecommendationType RecommendationType {
            get {
                // The column stores an int, which is unboxed straight to the enum. A missing
                // column or a DBNull cell reads as None.
                return (DataContext != null && DataContext.Table.Columns.Contains(COL_RECOMMENDATION)
                    && DataContext[COL_RECOMMENDATION]!=DBNull.Value) ? ((RecommendationType) DataContext[COL_RECOMMENDATION]) : RecommendationType.None;
            }
            set {
                // Without the column the assignment is silently dropped, so a later read returns
                // None.
                if(DataContext!=null && DataContext.Table.Columns.Contains(COL_RECOMMENDATION)) {
                    DataContext[COL_RECOMMENDATION] = (int)value;
                }
            }
        }
        /// <summary>
        /// Add columns related to recommendations to the given table.
        /// </summary>
        /// <param name="table">Table to add columns to.</param>
        public static void AddDataColumns(DataTable table) {
            // Like CompareResult.AddDataColumns, this fails on a table that already has any of
            // these columns.
            DataColumn[] columns = new DataColumn[] {
                // The type of recommendation this row represents.
                new DataColumn(COL_RECOMMENDATION, typeof(int)),
                // The reason HIP has chosen that recommendation.
                new DataColumn(COL_RECOMMENDATION_COMMENTS, typeof(string)),
                // The tooltip of the reason HIP has chosen that recommendation.
                new DataColumn(COL_RECOMMENDATION_TOOLTIP, typeof(string)),
                // The knowledge base link for more information.
                new DataColumn(COL_RECOMMENDATION_LINK, typeof(string))
            };
            table.Columns.AddRange(columns);
        }
        #region SoftpaqInfos
        /// <summary>
        /// Solution is selected or not
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Gets or sets whether the solution is selected
        /// </summary>
        public bool IsSelected {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        /// <summary>
        /// Sequence to install software package
        /// </summary>
        public int InstallSequence;
        /// <summary>
        /// Indicates if this Solution corresponds to this driver recommendation.
        /// </summary>
        /// <param name="sol">Softpaq information.</param>
        /// <returns>True if Solution corresponds to this recommendation, otherwise false.</returns>
        public bool Contains(SolutionSoftpaq sol) {
            if (sol != null) {
                // The match is decided by softpaq Id only. Name and version are not compared.
                SolutionSoftpaq solution = Solutions.GetSolution(DataContext);
                if ((solution != null) && (sol.Info.Id == solution.Info.Id)) {
                    return true;
                }
            }
            return false;
        }
        public void SetToIfFirmwareCategory(SolutionSoftpaq sol) {
            if(sol!=null && sol.IsFirmware) {
                // This changes only the Category text. CategoryInt stays stale until
                // SetCategorySortOrder is called.
                Category = RecommendationCategoryMethods.ToLocalizedString(RecommendationCategory.Firmware);
            }
        }
        public void SetToIfAccessoriesCategory(SolutionSoftpaq sol) {
            if (sol != null && sol.IsAccessories) {
                // Same rule as above: call SetCategorySortOrder afterwards so sorting and KB
                // ignore matching see the new category.
                Category = RecommendationCategoryMethods.ToLocalizedString(RecommendationCategory.Accessories);
            }
        }
        /// <summary>
        /// Add driver dates to driver versions (target and reference)
        /// </summary>
        /// <param name="targetDate">Target version date</param>
        /// <param name="componentDate">component version date</param>
        public void AddDatesToVersions(string targetDate, string componentDate) {
            // Dates are added only when both are present, so the two versions never show dates
            // unevenly.
            if (!string.IsNullOrEmpty(targetDate) && !string.IsNullOrEmpty(componentDate)) {
                try {
                    IFormatProvider enUs = new CultureInfo("en-US", true);
                    // Both dates are parsed as en-US before either version string is changed. A
                    // parse failure is swallowed and leaves both versions untouched. The dates
                    // shown use the current culture's short date format.
                    DateTime? targetD = Convert.ToDateTime(targetDate, enUs);
                    DateTime? componentD = Convert.ToDateTime(componentDate, enUs);

                    ReferenceVersion = ReferenceVersion + " (" + componentD.Value.ToShortDateString() + ")";
                    TargetVersion = TargetVersion + " (" + targetD.Value.ToShortDateString() + ")";
                }
                catch { }
            }
        }
        /// <summary>
        /// Set up the display comments when there is no softpaq in the localSoftpaq list and Type is addorupdate.
        /// </summary>
        /// <param name="recommendationType">recommendation type</param>
        /// <param name="providerReference">Source providerReference id</param>
        public void SetIfCommentsCheckHPDotCom(RecommendationType recommendationType, string providerReference = null) {
            // Both solution fields are empty only when no softpaq was applied by SetSoftpaqInfo.
            // Microsoft-provided items keep their existing comment.
            if (RecommendationTypeMethods.IsAddOrUpdate(recommendationType) && string.IsNullOrEmpty(SolutionUriText) && string.IsNullOrEmpty(SolutionText)) {
                if (providerReference == null || !TRService.Default.IsProviderMicrosoft(providerReference)) {
                    Comments = Resources.Strings.CHECK_HPDOTCOM_FOR_UPDATE;
                }
            }
        }
        /// <summary>
        /// Determine whether to set the recommendationType to None and Reference version to target version
        /// </summary>
        /// <param name="recommendationType">recommendation type</param>
        /// <param name="providerReference">Source providerReference id</param>
        public void SetReferenceVersionToTargetIfNoSoftpaq(ref RecommendationType recommendationType, string providerReference = null) {
            // Same condition as SetIfCommentsCheckHPDotCom. Here the item is turned into a
            // no-change result instead of getting a comment.
            if (RecommendationTypeMethods.IsAddOrUpdate(recommendationType) && string.IsNullOrEmpty(SolutionUriText) && string.IsNullOrEmpty(SolutionText)) {
                if (providerReference == null || !TRService.Default.IsProviderMicrosoft(providerReference)) {
                    ReferenceVersion = TargetVersion;
                    ImageId = CompareResultType.BothSame;
                    Comments = string.Empty;
                    // This writes through to the row and then reads the value back, so the
                    // caller's variable matches the row. Without the column, the caller therefore
                    // receives None.
                    RecommendationType = RecommendationType.None;
                    recommendationType = RecommendationType;
                }
            }
        }
        /// <summary>
        /// Set output softpaq specific information
        /// </summary>
        /// <param name="sol">Update information(SoftPaq)</param>
        /// <param name="processedSpList">List of processed softpaq ids</param>
        public void SetSoftpaqInfo(SolutionSoftpaq sol, List<string> processedSpList = null) {
            // A null softpaq leaves every solution field at its constructor default.
            if (sol == null) {
                return;
            }
            if (sol.IsSSMCompliant) {
                SoftpaqSSMCompliantVisibility = Visibility.Visible;
            }
            // DriverPack rows show the DPB mark even when the softpaq itself is not DPB-compliant.
            if ((sol.IsDPBCompliant && RecommendationCategoryMethods.IsAny(Category, RecommendationCategory.Drivers, RecommendationCategory.DPBDrivers)) ||
                                       RecommendationCategoryMethods.IsEqualTo(Category, RecommendationCategory.DriverPack)) {
                SoftpaqDPBCompliantVisibility = Visibility.Visible;
            }
            if (sol.Type != Solution.SolutionType.MSKB) {
                SolutionTooltip = string.Format(Strings.NAME_FMT, sol.Info.Name);
                if (!string.IsNullOrEmpty(sol.Info.Version)) {
                    SolutionTooltip = SolutionTooltip + "\n" + string.Format(Strings.VERSION_FMT, sol.Info.Version);
                }
                if (!string.IsNullOrEmpty(sol.Info.DateReleased)) {
                    SolutionTooltip = SolutionTooltip + "\n" + string.Format(Strings.RELEASED_DATE_FMT, sol.Info.DateReleased);
                }
            }
            else {
                // MSKB solutions get no tooltip, not an empty one.
                SolutionTooltip = null;
            }
            SolutionVisibility = Visibility.Visible;
            SolutionText = sol.Info.Id.Trim();
            if (sol.Type == Solution.SolutionType.Softpaq || sol.Type == Solution.SolutionType.MSKB) {
                // SoftPaq and MSKB ids are lower-cased; other types keep their case.
                // SoftpaqIdAsInt relies on the lower-case "sp" prefix.
                SolutionText = SolutionText.ToLower();
            }
            SoftpaqName = sol.Info.Name;
            if (!string.IsNullOrEmpty(sol.Info.Url)) {
                // When a URL exists, the id moves from SolutionText to SolutionUriText, so at most
                // one of the two holds it. The empty-check in SetIfCommentsCheckHPDotCom and
                // SetReferenceVersionToTargetIfNoSoftpaq depends on this.
                SolutionUriText = SolutionText;
                SolutionReleaseDate = sol.Info.DateReleased;
                SolutionUri = sol.Info.Url;
                SolutionText = string.Empty;
                SolutionVersion = sol.Info.Version;
                if (!string.IsNullOrEmpty(sol.Info.ReleaseNotesUrl)) {
                    SolutionReleaseNotesUri = sol.Info.ReleaseNotesUrl;
                    SolutionReleaseNotesVisibility = Visibility.Visible;
                }
                if (!string.IsNullOrEmpty(sol.Info.CvaUrl)) {
                    SolutionCVAVisibility = Visibility.Visible;
                    SolutionCVAUri = sol.Info.CvaUrl;
                }
            }
            Contents = sol.Info.Contents;
            Advisories = sol.Info.Advisories;
            // This overwrites the isUwp value given to the constructor.
            SetUwp(sol);
            // Must run after Category, Component and ReferenceVersion are final, because the
            // superseded entries copy them.
            SetSuperseded(sol, processedSpList);
            CvaCategory = sol.Info.Category;
            SoftPaqCategory = RecommendationCategoryMethods.CvaCategoryToRecommendationCategory(sol.Info.Category).ToString();
        }
        /// <summary>
        /// Set the list of softpaqs superseded
        /// </summary>
        /// <param name="sol">softpaq</param>
        /// <param name="processedSpList">List of processed softpaq ids</param>
        private void SetSuperseded(SolutionSoftpaq sol, List<string> processedSpList) {
            // Cleared first, so a softpaq with no supersedes, or one already processed, ends with
            // null rather than an empty array.
            Supersedes = null;
            if (sol.Info.Supersedes != null && sol.Info.Supersedes.Length > 0) {
                // One list is shared through the whole recursion. Any id already visited is
                // skipped, so cycles and diamonds in the supersede chain end instead of looping.
                if (processedSpList == null) {
                    processedSpList = new List<string>();
                }
                if (!processedSpList.Contains(sol.Info.Id)) {
                    processedSpList.Add(sol.Info.Id);
                    var supersedes = new List<Recommendation>();
                    foreach (string spId in sol.Info.Supersedes) {
                        SolutionSoftpaq s = Solutions.GetSolution(spId, true);
                        if (s != null) {
                            // The new row is never added to the table; it only carries the
                            // superseded softpaq's columns.
                            DataRow dataRow = DataContext.Table.NewRow();
                            Solutions.SetSolution(dataRow, s);
                            // The category is recovered from its localized text, so it must be a
                            // string that RecommendationCategoryList can map.
                            Recommendation rec = new Recommendation(dataRow, RecommendationCategoryList.ToEnum(Category), Component, ReferenceVersion);
                            rec.SetSoftpaqInfo(s, processedSpList);
                            supersedes.Add(rec);
                            // The result is flattened: this array holds the whole chain, while
                            // each nested entry also keeps its own sub-chain.
                            if (rec.Supersedes != null) {
                                foreach (Recommendation sr in rec.Supersedes) {
                                    supersedes.Add(sr);
                                }
                            }
                        }
                    }
                    Supersedes = supersedes.ToArray();
                    var items = Items.Softpaqs;
                    foreach (var r in Supersedes) {
                        // The KB ignore list is applied to the superseded entries only after the
                        // flattened list is complete.
                        r.SetIgnoreFromKB(items, TRBase.WorkFlow);
                    }
                }
            }
        }
        /// <summary>
        /// Setup UWP from the solution safely
        /// </summary>
        /// <param name="sol"></param>
        public void SetUwp(SolutionSoftpaq sol) {
            // A null softpaq or null Info gives false.
            IsUwp = sol?.Info?.ContentTypes.HasFlag(Solution.ContentType.Uwp) ?? false;
        }
        /// <summary>
        /// Setup the dependency to the recommendation
        /// </summary>
        /// <param name="kb">KB item</param>
        /// <param name="dependency">Dependency component</param>
        public void SetupDependencies(KBItem kb, IComponentDependency dependency) {
            List<IComponentDependency> dependencies = new List<IComponentDependency>();
            // This edits the dependencies of kb.Recommendation, not this instance. Existing
            // entries are kept and the new one is appended, so calling it twice adds a duplicate.
            if (kb.Recommendation.Dependencies != null) {
                dependencies.AddRange(kb.Recommendation.Dependencies);
            }
            dependencies.Add(dependency);
            kb.Recommendation.Dependencies = dependencies.ToArray();
        }
        /// <summary>
        /// Evaluate dependency to determine if it is satisfied.
        /// </summary>
        /// <param name="recommendations">Target machine recommendations</param>
        public void EvaluateDependencies(Recommendations recommendations) {
            DependenciesNotMet = false;
            if (Dependencies != null) {
                foreach (var dependency in Dependencies) {
                    bool? met = dependency.Evaluate(recommendations);
                    // A null result means the dependency could not be decided, and it does not
                    // count as unmet.
                    if (met != null && met == false) {
                        DependenciesNotMet = true;
                    }
                }
            }
        }
        /// <summary>
        /// Set IgnoreFromKB according to _ignore_recommendations.xml
        /// </summary>
        /// <param name="kbSoftpaqs">List of KBSoftpaq in _ignore_recommendations.xml</param>
        /// <param name="workflow">WorkflowType</param>
        public void SetIgnoreFromKB(KBSoftpaq[] kbSoftpaqs, WorkFlowType workflow) {
            Solution sol = Solutions.GetSolution(this);
            if (sol != null) {
                bool isIgnored = false;
                foreach (var kbSoftpaq in kbSoftpaqs) {
                    if (kbSoftpaq.IgnoreRecommendations != null && kbSoftpaq.IsMatched(sol)) {
                        foreach (var ignoreRecommendation in kbSoftpaq.IgnoreRecommendations) {
                            // A rule with category None or workflow None acts as a wildcard for
                            // that field. CategoryInt is None until SetCategorySortOrder runs, so
                            // before that only rules with category None can match.
                            if (ignoreRecommendation.Category == RecommendationCategory.None ||
                                ignoreRecommendation.Category == CategoryInt) {
                                if (ignoreRecommendation.Workflow == WorkFlowType.None || ignoreRecommendation.Workflow == workflow) {
                                    isIgnored = true;
                                    // This leaves only the inner loop. The outer loop keeps going,
                                    // but isIgnored can never go back to false.
                                    break;
                                }
                            }
                        }
                    }
                }
                // Remove the row from the result list.
                if (isIgnored) {
                    IsIgnoreFromKB = true;
                    // The row is neutralised, not removed. IsIgnoreFromKB is never reset to false
                    // by a later call.
                    DataContext[CompareResult.COL_COMPARE_RESULT_TYPE] = (int)CompareResultType.None;
                    DataContext[Recommendation.COL_RECOMMENDATION] = (int)RecommendationType.None;
                }
            }
        }

        /// <summary>
        /// Clear the recommendation when it is not actionable
        /// </summary>
        public void SetIgnoreNonActionable() {
            Solution sol = Solutions.GetSolution(this);
            // This counts as non-actionable when the comment is one of the two "look elsewhere"
            // texts, when there is no solution, or when the solution has no URL.
            if (Comments.Equals(Strings.MICROSOFT_UPDATE_RECOMMENDED) || Comments.Equals(Strings.CHECK_HPDOTCOM_FOR_UPDATE) ||
                (sol == null) || (sol.Info?.Url == null || string.IsNullOrEmpty(sol.Info?.Url))) {
                DataContext[CompareResult.COL_COMPARE_RESULT_TYPE] = (int)CompareResultType.None;
                DataContext[Recommendation.COL_RECOMMENDATION] = (int)RecommendationType.None;
            }
        }
        /// <summary>
        /// Set if the recommendation is selected or not
        /// </summary>
        /// <param name="recommendationType">recommendationType</param>
        public void SetCheckBox(RecommendationType recommendationType) {
            // Only critical recommendation types start selected; all others are cleared.
            IsSelected = RecommendationTypeMethods.IsCritical(recommendationType);
        }
        /// <summary>
        /// Set the <see cref="CategoryInt"/> value based on the Category string
        /// </summary>
        public void SetCategorySortOrder() {
            CategoryInt = RecommendationCategoryList.ToEnum(Category);
        }
        /// <summary>
        /// Sets the localized string for a given RecommendationCategory.
        /// </summary>
        /// <param name="category">The RecommendationCategory to set the localized string for.</param>
        public void SetCategory(RecommendationCategory category) {
            Category = RecommendationCategoryMethods.ToLocalizedString(category);
            // Keeps CategoryInt in step with the new Category text.
            SetCategorySortOrder();
        }

        /// <summary>
        /// Builds and returns the name of KnownComments from this recommendation.
        /// Example: Converts: CheckMenu.IsChecked = Strings.HP_INSTALL_CRITICAL to "HP_INSTALL_CRITICAL.".
        /// </summary>
        /// <returns>String name of the HIP Solution field values or empty string if not found.</returns>
        public string GetNameofKnownComments() {
            // Maps the localized comment back to its resource key name. Comments that are empty or
            // unknown give an empty string.
            string knownComments = string.Empty;

            if (string.IsNullOrEmpty(Comments))
                return knownComments;

            if (Comments.Equals(Strings.HP_INSTALL_CRITICAL))
                knownComments = @"HP_INSTALL_CRITICAL";
            else if (Comments.Equals(Strings.HP_UPDATE_CRITICAL))
                knownComments = @"HP_UPDATE_CRITICAL";
            else if (Comments.Equals(Strings.HP_INSTALL_RECOMMENDED))
                knownComments = @"HP_INSTALL_RECOMMENDED";
            else if (Comments.Equals(Strings.HP_UPDATE_RECOMMENDED))
                knownComments = @"HP_UPDATE_RECOMMENDED";
            else if (Comments.Equals(Strings.MICROSOFT_UPDATE_RECOMMENDED))
                knownComments = @"MICROSOFT_UPDATE_RECOMMENDED";
            else if (Comments.Equals(Strings.MANUAL_CHECK_REQUIRED))
                knownComments = @"MANUAL_CHECK_REQUIRED";
            else if (Comments.Equals(Strings.INSTALLED))
                knownComments = @"INSTALLED";
            else if (Comments.Equals(Strings.AVAILABLE))
                knownComments = @"AVAILABLE";
            else if (Comments.Equals(Strings.BIOS_SETUP_PASSWORD_NOT_SET_COMMENTS))
                knownComments = @"BIOS_SETUP_PASSWORD_NOT_SET_COMMENTS";
            else if (Comments.Equals(Strings.REMOVAL_CRITICAL))
                knownComments = @"REMOVAL_CRITICAL";
            else if (Comments.Equals(Strings.REMOVAL_RECOMMENDED))
                knownComments = @"REMOVAL_RECOMMENDED";

            return knownComments;
        }
        /// <summary>
        /// Determines whether the specified category matches the category of the SOlution for this recommendation.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <returns><c>true</c> if the specified category is a match; otherwise, <c>false</c>.</returns>
        public bool IsCategoryMatch(RecommendationCategory category) {
            Solution sol = Solutions.GetSolution(this);
            if (sol == null) {
                return false;
            }
            return RecommendationCategoryMethods.CvaCategoryToRecommendationCategory(sol.Info.Category).Equals(category);
        }
        #endregion

        /// <summary>
        /// Checkbox is invisible, automatical or visible
        /// </summary>
        public enum CheckBoxVisibilityMode {
            /// <summary>
            /// Automatic
            /// </summary>
            Auto = 0x0,
            /// <summary>
            /// Visible
            /// </summary>
            Visible = 0x1,
            /// <summary>
            /// Hidden
            /// </summary>
            Hidden = 0x2
        }
    }
    /// <summary>
    /// Provides methods for row operations of data table.
    /// </summary>
    public static class RecommendationRowMethods
    {
        /// <summary>
        /// Marks this row as an out of date recommendation, which is critical if isCritical, else a recommendation, and provided tooltip.
        /// </summary>
        /// <param name="row">The row to mark as a recommendation.</param>
        /// <param name="isCritical">Indicates whether this recommendation is critical (true) or just recommended (false).</param>
        /// <param name="toolTip">Tool tip to provide more information.</param>
        public static void RecommendationOutOfDate(this DataRow row, bool isCritical, string toolTip = null)
        {
            // Out-of-date rows always get the update types. A null or empty toolTip leaves the
            // existing tooltip cell as it was.
            row[CompareResult.COL_COMPARE_RESULT_TYPE] = CompareResultType.RefOld;
            row[Recommendation.COL_RECOMMENDATION] = (isCritical
                ? RecommendationType.UpdateCritical
                : RecommendationType.UpdateRecommended);
            row[Recommendation.COL_RECOMMENDATION_COMMENTS] = (isCritical
                ? Strings.HP_UPDATE_CRITICAL
                : Strings.HP_UPDATE_RECOMMENDED);
            if (!string.IsNullOrEmpty(toolTip))
                row[Recommendation.COL_RECOMMENDATION_TOOLTIP] = toolTip;
        }

        /// <summary>
        /// Adds a recommendation and, if critical, marks it as related with the provided comments.
        /// </summary>
        /// <param name="row">The row to mark as a recommendation.</param>
        /// <param name="isCritical">Indicates whether this recommendation is critical (true) or just recommended (false).</param>
        /// <param name="comments">The comments to set. If null, the comments for this recommendation type will be set.</param>
        public static void RecommendationAdd(this DataRow row, bool isCritical, string comments = null)
        {
            // Recommended is written first and replaced when critical. A non-empty comments
            // argument then overrides either default text.
            row[Recommendation.COL_RECOMMENDATION] = RecommendationType.AddRecommended;
            row[Recommendation.COL_RECOMMENDATION_COMMENTS] = Strings.HP_INSTALL_RECOMMENDED;
            if (isCritical) {
                row[Recommendation.COL_RECOMMENDATION] = RecommendationType.AddCritical;
                row[Recommendation.COL_RECOMMENDATION_COMMENTS] = Strings.HP_INSTALL_CRITICAL;
            }
            if (!string.IsNullOrEmpty(comments))
                row[Recommendation.COL_RECOMMENDATION_COMMENTS] = comments;
        }

        /// <summary>
        /// Clears all recommendations for this row.
        /// </summary>
        /// <param name="row">The row to clear as a recommendation.</param>
        public static void RecommendationClear(this DataRow row) {
            // Only the recommendation columns are reset. The compare result type column is left as
            // it was.
            row[Recommendation.COL_RECOMMENDATION] = RecommendationType.None;
            row[Recommendation.COL_RECOMMENDATION_COMMENTS] = string.Empty;
            row[Recommendation.COL_RECOMMENDATION_TOOLTIP] = string.Empty;
            row[Recommendation.COL_RECOMMENDATION_LINK] = string.Empty;
        }

        /// <summary>
        /// Set recommendation type to be critical update.
        /// </summary>
        /// <param name="row">Data row.</param>
        public static void RecommendationCriticalUpdate(this DataRow row) {
            // Unlike RecommendationOutOfDate, this leaves the compare result type and the tooltip
            // unchanged.
            row[Recommendation.COL_RECOMMENDATION] = RecommendationType.UpdateCritical;
            row[Recommendation.COL_RECOMMENDATION_COMMENTS] = Strings.HP_UPDATE_CRITICAL;
        }
    }
}
