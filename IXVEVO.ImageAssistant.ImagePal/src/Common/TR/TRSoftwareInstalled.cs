/*
 * Compares the classic installed software and the UWP apps of a target configuration with a
 * reference configuration, matching entries by name within each section. Compare loads both
 * sections from both files and runs CompareSection on each, adding to the shared results table DT.
 * AddRow classifies each pair and attaches the reference's solutions. GetSummary then reads DT, so
 * it only reflects a Compare already run. It counts missing, out-of-date and critical rows through
 * GetCount and writes them to the summary and to ResultsHtml.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Compares the installed software (/ImagePal/SystemInfo/SoftwareInstalled) and UWP apps
    /// (/ImagePal/SystemInfo/UWPApps) of the target with the reference's, by name. Software older
    /// than the reference's is out of date; software the reference has with a solution and the
    /// target lacks is missing. Both are recommended with the reference's solutions.
    /// </summary>
    public class TRSoftwareInstalled : TRBase
    {
        #region Constants

        private const string XPATH_SOFTWARE = "/ImagePal/SystemInfo/SoftwareInstalled";
        private const string XPATH_UWP = "/ImagePal/SystemInfo/UWPApps";
        private const string TABLE_SOFTWARE = "Software";
        private const string TABLE_UWP = "UWPApp";
        private const string COL_UWP_VENDOR = "PublisherDisplayName";
        private const string DEFAULT_DATA_SORT = "Name ASC";

        public const string COL_NAME = "Name";
        public const string COL_VERSION = "Version";
        public const string COL_VENDOR = "Vendor";
        public const string COL_VERSION_TARGET = "VersionTarget";
        public const string COL_VERSION_BASE = "VersionBase";
        public const string COL_VENDOR_TARGET = "VendorTarget";
        public const string COL_VENDOR_BASE = "VendorBase";
        public const string COL_IS_UWP = "IsUwp";

        #endregion Constants

        public struct SummaryDisplay
        {
            public string MissingLabel { get; set; }
            public string MissingRecommendationsCount { get; set; }
            public string MissingSoftPaqsCount { get; set; }
            public Brush MissingFontColor { get; set; }
            public Visibility MissingIconVisibility { get; set; }

            public string OutOfDateLabel { get; set; }
            public string OutOfDateRecommendationsCount { get; set; }
            public string OutOfDateSoftPaqsCount { get; set; }
            public Brush OutOfDateFontColor { get; set; }
            public Visibility OutOfDateIconVisibility { get; set; }
            public Visibility OutOfDateCriticalIconVisibility { get; set; }
        }

        public TRSoftwareInstalled() : base(null)
        {
        }

        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param = null, CompareCallbacks callbacks = null)
        {
            Logger.Default.WriteLine("Analyzing installed software");
            // Both XPaths are loaded in one call, so index 0 of each set is the classic software
            // and index 1 the UWP apps. UWP apps keep their vendor in PublisherDisplayName instead
            // of Vendor.
            if (!LoadConfigs(xmlTarget, xmlReference, out DataSet[] dsTarget, out DataSet[] dsBase, out error, out errorInTarget, XPATH_SOFTWARE, XPATH_UWP))
            {
                return false;
            }
            DataView dvTarget = GetDataView(dsTarget[0], TABLE_SOFTWARE, DEFAULT_DATA_SORT, COL_NAME, COL_VERSION, COL_VENDOR);
            DataView dvTargetUwp = GetDataView(dsTarget[1], TABLE_UWP, DEFAULT_DATA_SORT, COL_NAME, COL_VERSION, COL_UWP_VENDOR);
            DataView dvBase = GetDataView(dsBase[0], TABLE_SOFTWARE, DEFAULT_DATA_SORT, COL_NAME, COL_VERSION, COL_VENDOR);
            DataView dvBaseUwp = GetDataView(dsBase[1], TABLE_UWP, DEFAULT_DATA_SORT, COL_NAME, COL_VERSION, COL_UWP_VENDOR);
            NotifyGetDataView(callbacks, dvTarget, dvBase);

            // Without a table, or with merging off, the overall result restarts at Good on a new
            // table. Otherwise both sections add to the rows and result of an earlier comparison.
            if (DT == null || !MergeDT)
            {
                OverallResult = CompareResultOverallType.Good;
                DT = CreateResultsTable();
            }

            // The classic section is compared before the UWP section. Both write to the same
            // table, told apart by IsUwp, and a name only matches within its own section.
            CompareSection(dvTarget, dvBase, COL_VENDOR, false);
            CompareSection(dvTargetUwp, dvBaseUwp, COL_UWP_VENDOR, true);
            return true;
        }

        /// <summary>
        /// Target rows are keyed by trimmed name, ignoring case. When a name repeats in the target,
        /// the later row replaces the earlier, which then gets no result row. Every reference row
        /// gives one result row, paired with the same-named target or with none; target names no
        /// reference row matched are added afterwards.
        /// </summary>
        private void CompareSection(DataView dvTarget, DataView dvBase, string vendorColumn, bool isUwp)
        {
            var targets = new Dictionary<string, DataRowView>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; dvTarget != null && i < dvTarget.Count; i++)
            {
                targets[dvTarget[i][COL_NAME].ToString().Trim()] = dvTarget[i];
            }

            var matched = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; dvBase != null && i < dvBase.Count; i++)
            {
                string name = dvBase[i][COL_NAME].ToString().Trim();
                // A reference "Foo App" and a target "foo app " pair up here. An absent name
                // leaves target null, which AddRow reads as software the target lacks.
                targets.TryGetValue(name, out DataRowView target);
                if (target != null)
                {
                    matched.Add(name);
                }
                AddRow(target, dvBase[i], vendorColumn, isUwp);
            }

            foreach (var target in targets)
            {
                if (!matched.Contains(target.Key))
                {
                    AddRow(target.Value, null, vendorColumn, isUwp);
                }
            }
        }

        /// <summary>
        /// Takes a target row, a reference row or both. The name comes from the reference when
        /// there is one, so the pair above shows as "Foo App". The version and vendor of an absent
        /// side become empty strings.
        /// </summary>
        private void AddRow(DataRowView target, DataRowView reference, string vendorColumn, bool isUwp)
        {
            DataRow row = NewRow(DT);
            row[COL_NAME] = (reference ?? target)[COL_NAME].ToString().Trim();
            row[COL_IS_UWP] = isUwp;
            string versionTarget = target?[COL_VERSION].ToString() ?? string.Empty;
            string versionBase = reference?[COL_VERSION].ToString() ?? string.Empty;
            row[COL_VERSION_TARGET] = versionTarget;
            row[COL_VERSION_BASE] = versionBase;
            // The joined value shows both sides in one column. VersionTarget and VersionBase keep
            // each side separately for the version comparison.
            row[COL_VERSION] = CompareResult.JoinTargetAndReference(versionTarget, versionBase);
            row[COL_VENDOR_TARGET] = target?[vendorColumn].ToString() ?? string.Empty;
            row[COL_VENDOR_BASE] = reference?[vendorColumn].ToString() ?? string.Empty;

            // Only a reference row carries solutions, so critical stays false for software found
            // only in the target.
            bool critical = false;
            if (reference != null)
            {
                Solutions.SetSolutions(row, reference, out critical);
            }

            if (reference == null)
            {
                row[CompareResultTypeKey] = (int)CompareResultType.OnlyInTarget;
            }
            else if (target == null)
            {
                // Missing software is recommended only when the reference has a solution for it.
                if (Solutions.GetSolution(row) != null)
                {
                    row[CompareResultTypeKey] = (int)CompareResultType.Missing;
                    row.RecommendationAdd(critical);
                    OverallResult = OverallResult.Update(critical);
                }
                else
                {
                    // Without a reference solution, the row is only marked OnlyInBase: it gets no
                    // recommendation and leaves the overall result unchanged.
                    row[CompareResultTypeKey] = (int)CompareResultType.OnlyInBase;
                }
            }
            else
            {
                // With both sides present, CompareVersions gets the row, both version strings and
                // the critical flag of the reference's solution to set the result.
                CompareVersions(row, versionTarget, versionBase, critical);
            }
            DT.Rows.Add(row);
        }

        private DataTable CreateResultsTable()
        {
            // IsUwp is the only column that is not a string.
            DataColumn[] columns =
            {
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_VERSION, typeof(string)),
                new DataColumn(COL_VERSION_TARGET, typeof(string)),
                new DataColumn(COL_VERSION_BASE, typeof(string)),
                new DataColumn(COL_VENDOR_TARGET, typeof(string)),
                new DataColumn(COL_VENDOR_BASE, typeof(string)),
                new DataColumn(COL_IS_UWP, typeof(bool))
            };
            return CreateResultsTable(columns, true, true);
        }

        public override void GetRecommendations()
        {
            Logger.Default.WriteLine("Setting up recommendations for Software");
            base.GetRecommendations();
        }

        /// <summary>
        /// The missing and out-of-date software of the last comparison, counted as the
        /// workflow's recommendations show them.
        /// </summary>
        public SummaryDisplay GetSummary(IWorkflowCtrl workFlow)
        {
            // The counts depend on whether the reference is the vendor's reference. With no
            // reference header, fromHP is false.
            bool fromHP = TRSrv.ReferenceGeneralInfo?.FromHP ?? false;
            DataRow[] missing = Rows(CompareResultType.Missing);
            DataRow[] outOfDate = Rows(CompareResultType.OutOfDate);
            // Critical rows are the out-of-date rows whose recommendation column holds
            // UpdateCritical, so they are a subset of outOfDate.
            DataRow[] critical = outOfDate.Where(r => (int)r[Recommendation.COL_RECOMMENDATION] == (int)RecommendationType.UpdateCritical).ToArray();

            // Each count goes through GetCount with the workflow, its parameter and fromHP. The
            // same rows counted with false as a last argument give the SoftPaq counts shown beside
            // them.
            int missingCount = GetCount(missing, workFlow, Parameter.MissingSoftware, fromHP);
            int outOfDateCount = GetCount(outOfDate, workFlow, Parameter.OutOfDateSoftware, fromHP);
            int criticalCount = GetCount(critical, workFlow, Parameter.CriticalOutOfDateSoftware, fromHP);
            // One missing entry turns the missing count ErrorColor. Three out-of-date entries with
            // one critical give ErrorColor and only the critical icon; three with none critical
            // give FairStatusColor and the plain icon; none gives OkColor with both icons
            // collapsed.
            var summary = new SummaryDisplay
            {
                MissingLabel = Strings.MISSING,
                MissingRecommendationsCount = missingCount.ToString(),
                MissingSoftPaqsCount = GetCount(missing, workFlow, Parameter.MissingSoftware, fromHP, false).ToString(),
                MissingFontColor = missingCount > 0 ? ErrorColor : OkColor,
                MissingIconVisibility = missingCount > 0 ? Visibility.Visible : Visibility.Collapsed,

                OutOfDateLabel = Strings.OUT_OF_DATE,
                OutOfDateRecommendationsCount = outOfDateCount.ToString(),
                OutOfDateSoftPaqsCount = GetCount(outOfDate, workFlow, Parameter.OutOfDateSoftware, fromHP, false).ToString(),
                OutOfDateFontColor = outOfDateCount > 0 ? (criticalCount > 0 ? ErrorColor : FairStatusColor) : OkColor,
                OutOfDateIconVisibility = outOfDateCount > 0 && criticalCount == 0 ? Visibility.Visible : Visibility.Collapsed,
                OutOfDateCriticalIconVisibility = criticalCount > 0 ? Visibility.Visible : Visibility.Collapsed
            };

            // ResultsHtml is rebuilt on every call with two rows holding the missing and
            // out-of-date recommendation counts; the SoftPaq counts are left out of it.
            ResultsHtml = new StringBuilder();
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, summary.MissingLabel, ReportHTML.ItemColor(summary.MissingFontColor), summary.MissingRecommendationsCount);
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, summary.OutOfDateLabel, ReportHTML.ItemColor(summary.OutOfDateFontColor), summary.OutOfDateRecommendationsCount);
            return summary;
        }
    }
}
