/*
 * Builds the rows of a recommendations list from per-category DataTables (system information, BIOS
 * security settings, firmware, installed software, hotfixes and devices), and then selects or
 * filters those rows. For each row a builder creates a Recommendation, reads the row's
 * RecommendationType, and gives the row an icon (ImageId) chosen from that type. It then hands the
 * row to OnNewRecommendation. SetInfo resets Items and runs the builders in a fixed order, so
 * Software can see the firmware items that Firmware has already produced. IncludeInRecommendations
 * decides which rows count, by their icon, and the Check and Unselect methods change IsSelected
 * only on the rows it accepts. Two subclasses replace SetInfo for the driver-pack and
 * softpaq-download workflows, and the static class at the end sorts RecommendationType values into
 * add, update and remove groups, and into recommended and critical groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using IXVEVO.ImageAssistant.ImagePal.Views;
using IXVEVO.ImageAssistant.ImagePal.Common;
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Represents the recommendations for image analysis.
    /// </summary>
    public class RecommendationsAnalysis : Recommendations
    {
        /// <summary>
        /// Every member has an explicit number, from SelectComponents (-1) through None (5), so any
        /// code that stores or compares the integer value depends on these exact numbers rather
        /// than on the order of the members.
        /// </summary>
        public enum SelectComponentsOption
        {
            SelectComponents = -1,
            All = 0,
            Critical = 1,
            Recommended = 2,
            Routine = 3,
            SSM = 4,
            None = 5
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RecommendationsAnalysis"/> class.
        /// </summary>
        public RecommendationsAnalysis(bool setBIOSAdminPasswordRequiredInSolution = false)
        {
            // Derived constructors run after this one and assign Workflow again, so the value set
            // here stays only for a plain RecommendationsAnalysis.
            Workflow = WorkFlowType.AnalyzeImage;
            // SystemInformation reads this flag only on its "BIOS Date" row, where it decides
            // whether the BIOS solution may be marked as needing BIOS credentials.
            SetBIOSAdminPasswordRequiredInSolution = setBIOSAdminPasswordRequiredInSolution;
        }

        /// <summary>
        /// Sets the sorting on the recommendations.
        /// </summary>
        /// <param name="sortDirection"></param>
        public override void SetSorting(ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            // DeferRefresh holds back re-sorting while the descriptions are replaced, so the view
            // is not sorted again after each single Add.
            using (ItemsView.DeferRefresh())
            {
                // The descriptions are cleared first so that a second call replaces the old sort
                // instead of adding more keys after it.
                ItemsView.SortDescriptions.Clear();
                // The keys are applied in order: category, then component, then ImageId, then
                // softpaq id as an integer. Two rows with the same category and component are
                // therefore ordered by their icon value, and only then by softpaq number.
                ItemsView.SortDescriptions.Add(new SortDescription(PROP_NAME_CATEGORY, sortDirection));
                ItemsView.SortDescriptions.Add(new SortDescription(PROP_NAME_COMPONENT, sortDirection));
                ItemsView.SortDescriptions.Add(new SortDescription(PROP_NAME_IMAGE_ID, sortDirection));
                ItemsView.SortDescriptions.Add(new SortDescription(PROP_NAME_SOFTPAQ_ID_AS_INT, sortDirection));
            }

            ItemsView.Refresh();
        }

        /// <summary>
        /// Sets the info.
        /// </summary>
        /// <returns></returns>
        public override RecommendationComparer SetInfo()
        {
            // A new collection replaces the old one, so every call starts from an empty list and
            // earlier rows are dropped.
            Items = new ObservableCollection<Recommendation>();

            // When the reference is not marked FromHP, no builder runs and the list stays empty,
            // but a comparer is still returned.
            if (TRService.Default.ReferenceGeneralInfo.FromHP)
            {
                // The call order fixes the order in which rows are added. Firmware must run before
                // Software, because Software skips a re-categorized firmware row whose solution
                // Contains already reports as present.
                SystemInformation();
                Security();
                Firmware();
                Software();
                BIOS();
                Devices();
            }

            // The subclasses return a comparer built with these two flags the other way round.
            return new RecommendationComparer(true, false);
        }

        /// <summary>
        /// Excludes items from recommendations.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool IncludeInRecommendations(object item)
        {
            // The cast throws for an object that is not a Recommendation. A null item passes the
            // cast and ends at the final return false.
            Recommendation recommendation = (Recommendation)item;

            if ((recommendation != null) && (recommendation.DataContext != null))
            {
                // The item's icon, which SetInfo sets from its recommendation, decides; an item
                // the knowledge base ignores is not shown.
                CompareResultType compareResultType = recommendation.IsIgnoreFromKB ? CompareResultType.None : recommendation.ImageId;

                // Only YellowBang, RedX and BaseNotFound rows are accepted. For example, a
                // Software row of type AddRecommended gets the NotInstalled icon, so it falls
                // through to false and is left out here.
                switch (compareResultType)
                {
                    case CompareResultType.YellowBang:
                    case CompareResultType.RedX:
                    case CompareResultType.BaseNotFound:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Create reommendation(s) for System Information.
        /// </summary>
        protected void SystemInformation()
        {
            RecommendationType recommendationType;
            // productName starts empty, so a "BIOS Date" row that comes before any "Product Name"
            // row builds its recommendation with an empty component name.
            string productName = string.Empty;
            string targetBiosVersion = string.Empty;
            string settingName = string.Empty;
            string targetVersion;

            // Row order matters: "Product Name" must come before "BIOS Version", and both before
            // "BIOS Date". The recommendation is only built when the "BIOS Date" row is reached,
            // and it uses the productName and targetBiosVersion captured from the earlier rows.
            foreach (DataRow row in InfoSystem.DT.Rows)
            {
                // The match is exact and case-sensitive against the Property column.
                if (row["Property"].ToString() == "Product Name")
                {
                    productName = row["CustomerSystem"].ToString();
                }
                else
                {
                    settingName = row["Property"].ToString();
                    if (settingName.Equals("BIOS Version"))
                    {
                        targetBiosVersion = row["CustomerSystem"].ToString();
                    }
                    else if (settingName == "BIOS Date")
                    {
                        // A DBNull cell gives a null list. A cell that is not null must hold a
                        // List<SolutionSoftpaq>, or the cast throws.
                        List<SolutionSoftpaq> solutions = row["Solutions"].IsDBNull() ? null : (List<SolutionSoftpaq>)row["Solutions"];
                        // Only the first solution is used. An empty or null list, or a first
                        // solution with null Info, gives an empty or null version here.
                        var solutionVersion = solutions != null && solutions.Count > 0 ? solutions[0].Info?.Version : String.Empty;
                        // Example: with no solutions the version falls back to the BaseSystem
                        // column, and with a first solution that has version "1.2" that version is
                        // used.
                        targetVersion = string.IsNullOrEmpty(solutionVersion) ? row["BaseSystem"].ToString() : solutionVersion;
                        // The version chosen above is passed in the constructor position that the
                        // other builders use for the reference version. TargetVersion is then set
                        // below from the earlier "BIOS Version" row.
                        Recommendation r = new Recommendation(row, RecommendationCategory.BIOS, productName, targetVersion, false);
                        // This unboxing cast throws if the Recommendation cell is DBNull or holds
                        // a different type.
                        recommendationType = (RecommendationType)row["Recommendation"];
                        r.Comments = row["RecommendationComments"].ToString();
                        r.TargetVersion = targetBiosVersion;

                        SetupSoftpaqInfo(row, r, true);

                        // Both conditions are needed: the constructor flag must be set and
                        // security information must be present. InfoSecurity is dereferenced
                        // below.
                        if (SetBIOSAdminPasswordRequiredInSolution && InfoSecurity != null)
                        {
                            SolutionSoftpaq solution = Solutions.GetSolution(r);
                            if (solution != null)
                            {
                                // Whether credentials are required is decided only by the
                                // update-credential policy and by whether a BIOS setup password is
                                // set.
                                bool setRequired = BiosCredentialPolicyHelper.ShouldRequireBiosCredentials(
                                    policy: InfoSecurity.BiosUpdateCredentialPolicy,
                                    isBiosSetupPasswordSet: InfoSecurity.IsBIOSSetupPasswordSet
                                );
                                if (setRequired)
                                {
                                    solution.BIOSAdminPasswordRequired = true;
                                    // The BIOS parameters are appended to the existing
                                    // install-script parameters, so earlier parameters are kept.
                                    solution.InstallScriptParams += Solution.SetInstallScriptBIOSParams;
                                }

                                // Comparing with "is true" treats a null IsBeamEnabled as false.
                                // The beam check is only turned on when credentials are also
                                // required.
                                if (InfoSecurity.IsBeamEnabled is true && setRequired)
                                {
                                    solution.BeamCheckRequired = true;
                                }
                            }
                        }

                        // recommendationType is passed by reference, so this call may change it,
                        // and the changed value decides the checkbox and the branch below.
                        r.SetReferenceVersionToTargetIfNoSoftpaq(ref recommendationType);
                        r.SetCheckBox(recommendationType);

                        if (recommendationType.IsUpdate())
                        {
                            // UpdateCritical shows RedX and any other update shows YellowBang.
                            // Only RedX items are reached by CheckCritical.
                            r.ImageId = recommendationType == RecommendationType.UpdateCritical ? CompareResultType.RedX : CompareResultType.YellowBang;
                            // These fixed strings overwrite the RecommendationComments text read
                            // from the row earlier.
                            r.Comments = recommendationType == RecommendationType.UpdateCritical ? Strings.HP_UPDATE_CRITICAL : Strings.HP_UPDATE_RECOMMENDED;
                            OnNewRecommendation(r, recommendationType);
                        }
                        else if (!string.IsNullOrEmpty(r.SolutionText) || !string.IsNullOrEmpty(r.SolutionUriText))
                        {
                            // A row that is not an update but has solution text gets the BothSame
                            // icon. It is still passed on, but IncludeInRecommendations does not
                            // accept it.
                            r.ImageId = CompareResultType.BothSame;
                            OnNewRecommendation(r, recommendationType);
                        }

                        // Reset productName        
                        productName = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Create reommendation(s) for Firmware.
        /// </summary>
        protected void Firmware()
        {
            RecommendationType recommendationType;

            // Unlike Security, this loop does not check InfoFirmware for null before reading its
            // DataTable.
            foreach (DataRow row in InfoFirmware.DT.Rows)
            {
                recommendationType = (RecommendationType)row["Recommendation"];
                string name = row["Name"].ToString();
                string versionBase = row["VersionBase"].ToString();

                // The base version goes in the constructor position, and the row's target version
                // is set next.
                Recommendation r = new Recommendation(row, RecommendationCategory.Firmware, name, versionBase, false);
                r.Comments = row["RecommendationComments"].ToString();
                r.TargetVersion = row["VersionTarget"].ToString();

                SolutionSoftpaq solution;
                // The out solution is the one that SetToIfAccessoriesCategory uses to decide
                // whether the row moves to the Accessories category.
                SetupSoftpaqInfo(row, r, out solution, true);

                r.SetToIfAccessoriesCategory(solution);
                r.SetIfCommentsCheckHPDotCom(recommendationType);
                // This may change recommendationType through ref, and that can move the row
                // between the update branch and the solution-text branch below.
                r.SetReferenceVersionToTargetIfNoSoftpaq(ref recommendationType);

                r.SetCheckBox(recommendationType);

                // Firmware has no add or remove branch. An AddCritical firmware row is kept only
                // when it has solution text, and then with the icon from its own CompareResultType
                // column.
                if (recommendationType.IsUpdate())
                {
                    r.SetCheckBox(recommendationType);
                    r.ImageId = recommendationType == RecommendationType.UpdateCritical ? CompareResultType.RedX : CompareResultType.YellowBang;
                    OnNewRecommendation(r, recommendationType);
                }
                else if (!string.IsNullOrEmpty(r.SolutionText) || !string.IsNullOrEmpty(r.SolutionUriText))
                {
                    // In this branch the icon is copied from the row's CompareResultType column
                    // instead of being derived from the recommendation type.
                    r.ImageId = (CompareResultType)row["CompareResultType"];
                    OnNewRecommendation(r, recommendationType);
                }
            }
        }

        /// <summary>
        /// Create reommendation(s) for Security.
        /// </summary>
        protected void Security()
        {
            // If there is no security information, no BIOS-settings rows are produced and SetInfo
            // goes on to Firmware.
            if (InfoSecurity.IsNull())
            {
                return;
            }

            RecommendationType recommendationType;

            // The rows come from the BIOS security table. Each becomes a BIOSSettings
            // recommendation with the base state as its reference and the current state as its
            // target.
            foreach (DataRow row in InfoSecurity.DTBIOSSecurity.Rows)
            {
                string component = row["Name"].ToString();
                string stateBase = row["StateBase"].ToString();
                Recommendation r = new Recommendation(row, RecommendationCategory.BIOSSettings, component, stateBase, false);

                // to use for success and failure processing
                SetupSoftpaqInfo(row, r, true);

                recommendationType = (RecommendationType)row["Recommendation"];
                r.Comments = row["RecommendationComments"].ToString();
                r.TargetVersion = row["State"].ToString();

                // Any type other than None is kept, including add and remove types. Only
                // UpdateCritical gets RedX, so an AddCritical or RemoveCritical setting shows
                // YellowBang.
                if (recommendationType != RecommendationType.None)
                {
                    r.ImageId = recommendationType == RecommendationType.UpdateCritical ? CompareResultType.RedX : CompareResultType.YellowBang;
                    OnNewRecommendation(r, recommendationType);
                }
            }
        }

        /// <summary>
        /// Create reommendation(s) for Software.
        /// </summary>
        protected void Software()
        {
            RecommendationType recommendationType;

            foreach (DataRow row in InfoInstalledSoftware.DT.Rows)
            {
                string name = row["Name"].ToString();
                string versionBase = row["VersionBase"].ToString();
                // A DBNull IsUwp cell counts as false.
                bool isUwp = row["IsUwp"] != DBNull.Value ? (bool)row["IsUwp"] : false;
                Recommendation r = new Recommendation(row, RecommendationCategory.Software, name, versionBase, isUwp);
                recommendationType = (RecommendationType)row["Recommendation"];
                r.Comments = row["RecommendationComments"].ToString();
                r.TargetVersion = row["VersionTarget"].ToString();

                SolutionSoftpaq solution;
                SetupSoftpaqInfo(row, r, out solution, true);

                // The row may move to the Firmware or Accessories category depending on its
                // solution, and the Firmware check below uses the category set here.
                r.SetToIfFirmwareCategory(solution);
                r.SetToIfAccessoriesCategory(solution);
                // The base vendor is passed as well, which Firmware does not do.
                r.SetIfCommentsCheckHPDotCom(recommendationType, row["VendorBase"].ToString());

                bool addToRecommendations = true;

                // A row re-categorized as Firmware is dropped when Contains reports its solution
                // as already present. Firmware() runs before Software() in SetInfo, so those items
                // already exist at this point.
                if (r.Category.IsEqualTo(RecommendationCategory.Firmware) && this.Contains(solution))
                {
                    addToRecommendations = false;
                }
                else if (recommendationType.IsAdd())
                {
                    // For add types nothing is installed on the target, so its version shows the
                    // "not installed" text.
                    r.TargetVersion = Strings.NOT_INSTALLED;
                    r.SetCheckBox(recommendationType);
                    // AddCritical shows RedX and AddRecommended shows NotInstalled.
                    // IncludeInRecommendations does not accept NotInstalled.
                    r.ImageId = recommendationType == RecommendationType.AddCritical ? CompareResultType.RedX : CompareResultType.NotInstalled;
                }
                else if (recommendationType.IsUpdate())
                {
                    r.SetCheckBox(recommendationType);
                    r.ImageId = recommendationType == RecommendationType.UpdateCritical ? CompareResultType.RedX : CompareResultType.YellowBang;
                }
                else if (recommendationType.IsRemove())
                {
                    // For remove types the reference column shows "not applicable", because the
                    // reference does not need the software.
                    r.ReferenceVersion = Strings.NOT_APPLICABLE;
                    r.ImageId = recommendationType == RecommendationType.RemoveCritical ? CompareResultType.RedX : CompareResultType.Remediable;
                }
                else if (!string.IsNullOrEmpty(r.SolutionText) || !string.IsNullOrEmpty(r.SolutionUriText))
                {
                    // As in Firmware, a row with solution text but no add, update or remove type
                    // takes its icon from the row's CompareResultType column.
                    r.ImageId = (CompareResultType)row["CompareResultType"];
                }

                // Unlike the other builders, a row that matches none of the branches is still
                // passed on, with ImageId left as it was.
                if (addToRecommendations)
                {
                    OnNewRecommendation(r, recommendationType);
                }
            }
        }

        /// <summary>
        /// Create reommendation(s) for Hotfixes (QFEs).
        /// </summary>
        protected void QFEs()
        {
            // With no hotfix information present the method returns and produces no rows.
            if (InfoInstalledQFEs.IsNull())
            {
                return;
            }

            RecommendationType recommendationType;
            string name;
            string comments;
            string recommendationLink;
            string reference;
            string target;

            foreach (DataRow row in InfoInstalledQFEs.DT.Rows)
            {
                comments = row["FixComments"].ToString();
                recommendationLink = row["RecommendationLink"].ToString();
                // The ID is used both as the name and as the link text by default.
                name = reference = row["ID"].ToString();

                if (!string.IsNullOrEmpty(comments))
                {
                    // Example: ID "KB1" with comments "fix" becomes the name "KB1: fix".
                    name = String.Format("{0}: {1}", name, comments);
                }

                target = String.Empty;
                // With no link, the ID moves from the reference side to the target side, and the
                // reference text becomes empty.
                if (string.IsNullOrEmpty(recommendationLink))
                {
                    target = reference;
                    reference = String.Empty;
                }

                // The target, which is empty unless the link is missing, goes in the constructor's
                // version position.
                Recommendation r = new Recommendation(row, RecommendationCategory.QFEs, name, target, false);
                recommendationType = (RecommendationType)row["Recommendation"];
                r.Comments = row["RecommendationComments"].ToString();

                SetupSoftpaqInfo(row, r, true);


                // Only add and remove types produce a row. A hotfix with an update type or with
                // None is not added.
                if (recommendationType.IsAdd())
                {
                    r.TargetVersion = Strings.NOT_INSTALLED;
                    r.ReferenceVersionUri = new Uri(recommendationLink);
                    // The link text is the ID kept in reference, which is non-empty only when a
                    // link was present.
                    r.ReferenceVersionUriText = reference;
                    r.SetCheckBox(recommendationType);
                    r.ImageId = recommendationType == RecommendationType.AddCritical ? CompareResultType.RedX : CompareResultType.Remediable;
                    OnNewRecommendation(r, recommendationType);
                }
                else if (recommendationType.IsRemove())
                {
                    r.TargetVersionUri = new Uri(recommendationLink);
                    r.TargetVersionUriText = reference;
                    r.ReferenceVersion = Strings.NOT_APPLICABLE;
                    // RemoveCritical shows RedX and RemoveRecommended shows Remediable, which
                    // IncludeInRecommendations does not accept.
                    r.ImageId = recommendationType == RecommendationType.RemoveCritical ? CompareResultType.RedX : CompareResultType.Remediable;
                    OnNewRecommendation(r, recommendationType);
                }
            }
        }

        /// <summary>
        /// Create reommendation(s) for BIOS.
        /// </summary>
        protected void BIOS()
        {
        }

        /// <summary>
        /// Create reommendation(s) for Devices.
        /// </summary>
        protected void Devices()
        {
            RecommendationType recommendationType;

            foreach (DataRow row in InfoDevices.DT.Rows)
            {
                string component = row["FriendlyName"].ToString();
                string version = row["DriverVersionBase"].ToString();

                Recommendation r = new Recommendation(row, RecommendationCategory.Drivers, component, version, false);
                recommendationType = (RecommendationType)row["Recommendation"];
                r.Comments = row["RecommendationComments"].ToString();
                r.TargetVersion = row["DriverVersionTarget"].ToString();

                if (TRService.Default.CompareVersion(r.ReferenceVersion, r.TargetVersion, false) == 0)
                {
                    r.AddDatesToVersions(row["DriverDateTarget"].ToString(), row["DriverDateBase"].ToString());
                }

                SolutionSoftpaq solution;
                SetupSoftpaqInfo(row, r, out solution, true);

                r.SetToIfAccessoriesCategory(solution);
                // The base driver provider is passed along with the recommendation type.
                r.SetIfCommentsCheckHPDotCom(recommendationType, row["DriverProviderBase"].ToString());

                if (recommendationType.IsAdd())
                {
                    r.TargetVersion = Strings.NOT_INSTALLED;

                    r.SetCheckBox(recommendationType);
                    // AddCritical shows RedX. AddRecommended shows OnlyInBase, which
                    // IncludeInRecommendations does not accept.
                    r.ImageId = recommendationType == RecommendationType.AddCritical ? CompareResultType.RedX : CompareResultType.OnlyInBase;
                    OnNewRecommendation(r, recommendationType);
                }
                else if (recommendationType.IsUpdate())
                {
                    r.SetCheckBox(recommendationType);
                    r.ImageId = recommendationType == RecommendationType.UpdateCritical ? CompareResultType.RedX : CompareResultType.YellowBang;
                    OnNewRecommendation(r, recommendationType);
                }
                else if (!string.IsNullOrEmpty(r.SolutionText) || !string.IsNullOrEmpty(r.SolutionUriText))
                {
                    // The solution-text branch copies the icon from the row, as Firmware and
                    // Software do.
                    r.ImageId = (CompareResultType)row["CompareResultType"];
                    OnNewRecommendation(r, recommendationType);
                }
            }
        }

        /// <summary>
        /// Checks the critical items.
        /// </summary>
        /// <param name="check"></param>
        public void CheckCritical(bool? check, RecommendationCategory[] categories = null)
        {
            // A true or false check value is applied directly. A null value means "follow the
            // current selection" and is resolved by the scan below.
            bool isChecked = check.HasValue ? check.Value : false;

            if (!check.HasValue)
            {
                // Only RedX (critical) items are touched, so other items keep their own
                // selection state. A null categories array matches every category.
                Items.
                  Where(r => (IncludeInRecommendations(r) && r.ImageId == CompareResultType.RedX && (categories == null || categories.Contains(r.CategoryInt)))).
                  ToList().
                  ForEach(r => { if (r.IsSelected == true) { isChecked = true; } });
            }

            // Example: with three matching critical rows, one of them selected, and a null check,
            // all three become selected. With none selected, all three become unselected.
            Items.
                Where(r => (IncludeInRecommendations(r) && r.ImageId == CompareResultType.RedX && (categories == null || categories.Contains(r.CategoryInt)))).
                ToList().
                ForEach(r => r.IsSelected = isChecked);
        }

        /// <summary>
        /// Checks the SSM compliant items.
        /// </summary>
        /// <param name="check"></param>
        public void CheckSSM(bool? check, RecommendationCategory[] categories = null)
        {
            // The same three-way handling as CheckCritical, but rows are chosen by a visible
            // SSM-compliant marker instead of by the RedX icon.
            bool isChecked = check.HasValue ? check.Value : false;

            if (!check.HasValue)
            {
                // With a null check, any selected matching row makes isChecked true, so every
                // matching row is then selected.
                Items.
                  Where(r => (IncludeInRecommendations(r) && r.SoftpaqSSMCompliantVisibility == Visibility.Visible && (categories == null || categories.Contains(r.CategoryInt)))).
                  ToList().
                  ForEach(r => { if (r.IsSelected == true) { isChecked = true; } });
            }

            // ToList copies the matching rows before ForEach changes IsSelected on each of them.
            Items.
                Where(r => (IncludeInRecommendations(r) && r.SoftpaqSSMCompliantVisibility == Visibility.Visible && (categories == null || categories.Contains(r.CategoryInt)))).
                ToList().
                ForEach(r => r.IsSelected = isChecked);
        }

        /// <summary>
        /// Clears the selection on every accepted row whose SSM-compliant marker is not visible,
        /// and leaves SSM rows as they are.
        /// </summary>
        public void UnselectNonSSM()
        {
            Items.
                Where(r => (IncludeInRecommendations(r) && r.SoftpaqSSMCompliantVisibility != Visibility.Visible)).
                ToList().
                ForEach(r => r.IsSelected = false);

            // GetDefaultView returns the view WPF keeps for Items, and ItemsView is pointed at
            // that view again.
            ItemsView = CollectionViewSource.GetDefaultView(Items);
        }

        /// <summary>
        /// Works like UnselectNonSSM but uses the DPB-compliant marker.
        /// </summary>
        public void UnselectNonInf()
        {
            Items.
                Where(r => (IncludeInRecommendations(r) && r.SoftpaqDPBCompliantVisibility != Visibility.Visible)).
                ToList().
                ForEach(r => r.IsSelected = false);

            ItemsView = CollectionViewSource.GetDefaultView(Items);
        }

        protected override void BuildHtmlResultsNewRow(Recommendation r, string component, string comments, string targetVersion, string referenceVersion, string softpaqLinks, bool ssmCompliant, bool dpbCompliant, string installationType, string installationNotes)
        {
            // With no solution for the row, the release-type cell is empty.
            SolutionSoftpaq solution = Solutions.GetSolution(r);
            string releaseType = solution != null ? solution.Info.ReleaseType : String.Empty;

            // Each row has eight cells, with the softpaq links spanning two columns. The release
            // type goes between the links and the installation type, and every value is inserted
            // as given.
            ResultsHtml.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td colspan=\"2\">{4}</td><td>{5}</td><td>{6}</td><td>{7}</td></tr>\n",
                                                                                                component,        comments,   targetVersion, referenceVersion,          softpaqLinks,
                                                                                                                                                          releaseType,               installationType,               installationNotes);
        }
    }

    /// <summary>
    /// Represents the recommendations for Drivers.
    /// </summary>
    public class RecommendationsGetDrivers : RecommendationsAnalysis
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecommendationsGetDrivers"/> class.
        /// </summary>
        public RecommendationsGetDrivers(bool setBIOSAdminPasswordRequiredInSolution) : base(setBIOSAdminPasswordRequiredInSolution)
        {
            // This runs after the base constructor, so DriverPack replaces AnalyzeImage.
            Workflow = WorkFlowType.DriverPack;
        }

        /// <summary>
        /// Sets the info.
        /// </summary>
        /// <returns></returns>
        public override RecommendationComparer SetInfo()
        {
            // Only Drivers runs, and not behind the FromHP check used by the base SetInfo.
            Items = new ObservableCollection<Recommendation>();
            Drivers();
            return new RecommendationComparer(false, true);
        }

        /// <summary>
        /// Adds general items to recommendations that aren't targetted in the Dependency files.
        /// </summary>
        protected override void AdditionalRecommendations()
        {
            // The base additions run first. Then every solution in Items and in ItemsSuperseded is
            // added with no category and the OnlyInBase icon.
            base.AdditionalRecommendations();

            foreach (var item in Solutions.Items)
            {
                Add(item, RecommendationCategory.None, CompareResultType.OnlyInBase);
            }

            foreach (var item in Solutions.ItemsSuperseded)
            {
                Add(item, RecommendationCategory.None, CompareResultType.OnlyInBase);
            }
        }

        /// <summary>
        /// Create reommendation(s) for Drivers.
        /// </summary>
        protected void Drivers()
        {
            // With no device information there are no driver rows.
            if (InfoDevices.IsNull())
            {
                return;
            }

            RecommendationType recommendationType;

            foreach (DataRow row in InfoDevices.DT.Rows)
            {
                string component = row["FriendlyName"].ToString();
                string version = row["DriverVersionBase"].ToString();

                Recommendation r = new Recommendation(row, RecommendationCategory.Drivers, component, version, false);
                recommendationType = (RecommendationType)row["Recommendation"];
                r.Comments = row["RecommendationComments"].ToString();
                r.TargetVersion = row["DriverVersionTarget"].ToString();

                // Equal driver versions get their dates appended, as in Devices.
                if (TRService.Default.CompareVersion(r.ReferenceVersion, r.TargetVersion, false) == 0)
                {
                    r.AddDatesToVersions(row["DriverDateTarget"].ToString(), row["DriverDateBase"].ToString());
                }

                // Unlike Devices, the solution is not taken here, so driver rows are not moved
                // into the Accessories category.
                SetupSoftpaqInfo(row, r, true);

                r.SetIfCommentsCheckHPDotCom(recommendationType, row["DriverProviderBase"].ToString());

                if (recommendationType.IsAdd())
                {
                    r.TargetVersion = Strings.NOT_INSTALLED;
                    r.SetCheckBox(recommendationType);
                    // AddCritical shows RedX and AddRecommended shows OnlyInBase.
                    r.ImageId = recommendationType == RecommendationType.AddCritical ? CompareResultType.RedX : CompareResultType.OnlyInBase;
                    OnNewRecommendation(r, recommendationType);
                }
                else if (recommendationType.IsUpdate())
                {
                    r.SetCheckBox(recommendationType);
                    r.ImageId = recommendationType == RecommendationType.UpdateCritical ? CompareResultType.RedX : CompareResultType.YellowBang;
                    OnNewRecommendation(r, recommendationType);
                }
                else if (!string.IsNullOrEmpty(r.SolutionText) || !string.IsNullOrEmpty(r.SolutionUriText))
                {
                    r.ImageId = (CompareResultType)row["CompareResultType"];
                    OnNewRecommendation(r, recommendationType);
                }
            }
        }
    }

    /// <summary>
    /// Represents the recommendations for Softpaq downloads.
    /// </summary>
    public class RecommendationsSoftpaqs : RecommendationsAnalysis
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RecommendationsSoftpaqs"/> class.
        /// </summary>
        public RecommendationsSoftpaqs(bool setBIOSAdminPasswordRequiredInSolution) : base(setBIOSAdminPasswordRequiredInSolution)
        {
            // This runs after the base constructor, so DownloadSoftpaqs replaces AnalyzeImage.
            Workflow = WorkFlowType.DownloadSoftpaqs;
        }

        /// <summary>
        /// Sets the info.
        /// </summary>
        /// <returns></returns>
        public override RecommendationComparer SetInfo()
        {
            // No row builder runs, so Items starts empty.
            Items = new ObservableCollection<Recommendation>();
            return new RecommendationComparer(false, true);
        }

        /// <summary>
        /// Adds general items to recommendations that aren't targetted in the Dependency files.
        /// </summary>
        protected override void AdditionalRecommendations()
        {
            // The base additions run first. Then every current and superseded solution is added
            // with no category and the OnlyInBase icon.
            base.AdditionalRecommendations();

            foreach (var item in Solutions.Items)
            {
                Add(item, RecommendationCategory.None, CompareResultType.OnlyInBase);
            }

            foreach (var item in Solutions.ItemsSuperseded)
            {
                Add(item, RecommendationCategory.None, CompareResultType.OnlyInBase);
            }
        }

        /// <summary>
        /// Excludes items from recommendations.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public override bool IncludeInRecommendations(object item)
        {
            Recommendation recommendation = (Recommendation)item;

            // Unlike the analysis filter, any recommendation with a DataContext is accepted,
            // whatever its icon.
            if ((recommendation != null) && (recommendation.DataContext != null))
            {
                return true;
            }

            return false;
        }
    }

	/// <summary>
	/// These extension methods let the builders group recommendation types without listing the
	/// values each time.
	/// </summary>
	public static class RecommendationTypeMethods
    {
        /// <summary>
        /// Remove types are not counted here, so RemoveCritical gives false.
        /// </summary>
        public static bool IsAddOrUpdate(this RecommendationType recommendationType)
        {
            return recommendationType == RecommendationType.UpdateRecommended ||
                   recommendationType == RecommendationType.AddRecommended ||
                   recommendationType == RecommendationType.UpdateCritical ||
                   recommendationType == RecommendationType.AddCritical;
        }

        /// <summary>
        /// Matches the Recommended form of add, update and remove.
        /// </summary>
        public static bool IsRecommended(this RecommendationType recommendationType)
        {
            return recommendationType == RecommendationType.UpdateRecommended ||
                   recommendationType == RecommendationType.AddRecommended ||
                   recommendationType == RecommendationType.RemoveRecommended;
        }

        /// <summary>
        /// Matches the Critical form of add, update and remove.
        /// </summary>
        public static bool IsCritical(this RecommendationType recommendationType)
        {
            return recommendationType == RecommendationType.UpdateCritical ||
                   recommendationType == RecommendationType.AddCritical ||
                   recommendationType == RecommendationType.RemoveCritical;
        }

        /// <summary>
        /// True for the three add, update and remove values in both their Recommended and Critical
        /// forms.
        /// </summary>
        public static bool IsRecommendedOrCritical(this RecommendationType recommendationType)
        {
            return recommendationType == RecommendationType.UpdateRecommended ||
                   recommendationType == RecommendationType.AddRecommended ||
                   recommendationType == RecommendationType.UpdateCritical ||
                   recommendationType == RecommendationType.AddCritical ||
                   recommendationType == RecommendationType.RemoveRecommended ||
                   recommendationType == RecommendationType.RemoveCritical;
        }

        /// <summary>
        /// The builders branch on this. A type that matches none of IsAdd, IsUpdate or IsRemove,
        /// such as None, falls through all of those branches.
        /// </summary>
        public static bool IsUpdate(this RecommendationType recommendationType)
        {
            return recommendationType == RecommendationType.UpdateRecommended ||
                   recommendationType == RecommendationType.UpdateCritical;
        }

        /// <summary>
        /// Only the two add values match, so Software, QFEs, Devices and Drivers send these rows to
        /// their "not installed" branch.
        /// </summary>
        public static bool IsAdd(this RecommendationType recommendationType)
        {
            return recommendationType == RecommendationType.AddRecommended ||
                   recommendationType == RecommendationType.AddCritical;
        }

        /// <summary>
        /// Only the two remove values match. Only Software and QFEs have a branch for them.
        /// </summary>
        public static bool IsRemove(this RecommendationType recommendationType)
        {
            return recommendationType == RecommendationType.RemoveRecommended ||
                   recommendationType == RecommendationType.RemoveCritical;
        }
    }
}
