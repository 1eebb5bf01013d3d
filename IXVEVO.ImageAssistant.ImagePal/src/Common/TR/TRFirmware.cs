/*
 * Loads the Firmware section of both configurations into sorted views and pairs each reference
 * entry with at most one unpaired target entry. One results row is added per pair, per unpaired
 * reference entry and per leftover target entry. A pair gets the reference's solutions and a
 * version check that can set an update recommendation and change OverallResult. Unless MergeDT is
 * set and a table already exists, each Compare resets OverallResult and the table. GetSummary then
 * counts the out-of-date rows of that table, picks the colour and icons from the counts, and
 * writes one report row to ResultsHtml.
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
    /// Compares the firmware (/ImagePal/Firmware) of the target with the reference's. A firmware is
    /// matched by its device ID (by type and model when it has none); one older than the
    /// reference's is out of date and its update is recommended with the reference's solutions.
    /// </summary>
    public class TRFirmware : TRBase
    {
        #region Constants

        private const string XPATH = "/ImagePal/Firmware";
        private const string TABLE_FIRMWARE = "Firmware";
        /// <summary>
        /// Both views use this order. Reference entries are visited in it, and each takes the first
        /// unpaired target in the same order, so duplicates pair off in sorted order.
        /// </summary>
        private const string DEFAULT_DATA_SORT = "Type ASC, ModelId ASC, DeviceId ASC";

        public const string COL_NAME = "Name";
        public const string COL_TYPE = "Type";
        public const string COL_MODEL_ID = "ModelId";
        public const string COL_DEVICE_ID = "DeviceId";
        public const string COL_VERSION = "Version";
        public const string COL_VERSION_TARGET = "VersionTarget";
        /// <summary>
        /// VersionTarget and VersionBase hold the raw versions; Version holds the joined text that
        /// is shown.
        /// </summary>
        public const string COL_VERSION_BASE = "VersionBase";

        #endregion Constants

        public struct SummaryDisplay
        {
            public string OutOfDateLabel { get; set; }
            public string OutOfDateRecommendationsCount { get; set; }
            public string OutOfDateSoftPaqsCount { get; set; }
            public Brush OutOfDateFontColor { get; set; }
            public Visibility OutOfDateIconVisibility { get; set; }
            public Visibility OutOfDateCriticalIconVisibility { get; set; }
        }

        public TRFirmware() : base(null)
        {
        }

        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param = null, CompareCallbacks callbacks = null)
        {
            Logger.Default.WriteLine("Analyzing Firmware information");
            // With a single XPath, each array holds one DataSet, which is read as [0].
            if (!LoadConfigs(xmlTarget, xmlReference, out DataSet[] dsTarget, out DataSet[] dsBase, out error, out errorInTarget, XPATH))
            {
                return false;
            }

            // GetDataView adds any of these columns the file lacks, so later lookups by name do
            // not fail. With no Firmware table the view is null, and both loops below then do
            // nothing.
            DataView dvTarget = GetDataView(dsTarget[0], TABLE_FIRMWARE, DEFAULT_DATA_SORT, COL_TYPE, COL_MODEL_ID, COL_DEVICE_ID, COL_VERSION);
            DataView dvBase = GetDataView(dsBase[0], TABLE_FIRMWARE, DEFAULT_DATA_SORT, COL_TYPE, COL_MODEL_ID, COL_DEVICE_ID, COL_VERSION);
            // The callbacks get both views before any result row is built.
            NotifyGetDataView(callbacks, dvTarget, dvBase);

            // With MergeDT and an existing table, rows are appended and OverallResult is not
            // reset, so earlier references' results carry into this one.
            if (DT == null || !MergeDT)
            {
                OverallResult = CompareResultOverallType.Good;
                DT = CreateResultsTable();
            }

            // Indexes into dvTarget that a reference entry has already taken, so no target entry
            // is paired twice.
            var matchedTargets = new HashSet<int>();
            for (int b = 0; dvBase != null && b < dvBase.Count; b++)
            {
                int t = Find(dvTarget, dvBase[b], matchedTargets);
                if (t >= 0)
                {
                    matchedTargets.Add(t);
                }
                // t of -1 passes a null target, which makes the row OnlyInBase.
                AddRow(t >= 0 ? dvTarget[t] : null, dvBase[b]);
            }

            // Target entries that no reference entry took become OnlyInTarget rows.
            for (int t = 0; dvTarget != null && t < dvTarget.Count; t++)
            {
                if (!matchedTargets.Contains(t))
                {
                    AddRow(dvTarget[t], null);
                }
            }

            return true;
        }

        /// <summary>
        /// The index of the target firmware that is the reference firmware, or -1.
        /// </summary>
        private static int Find(DataView dvTarget, DataRowView reference, HashSet<int> matched)
        {
            // A reference with a device ID matches on that ID alone. One without an ID matches
            // only a target that also lacks one and has the same type and model. All values are
            // trimmed and compared case-insensitively, so a reference of "BIOS"/"X" with no ID
            // matches a target of "bios"/"X" with no ID, but never a target that has an ID.
            string deviceId = reference[COL_DEVICE_ID].ToString().Trim();
            for (int t = 0; dvTarget != null && t < dvTarget.Count; t++)
            {
                if (matched.Contains(t))
                {
                    continue;
                }
                DataRowView target = dvTarget[t];
                bool same = deviceId.Length > 0
                    ? string.Equals(target[COL_DEVICE_ID].ToString().Trim(), deviceId, StringComparison.OrdinalIgnoreCase)
                    : target[COL_DEVICE_ID].ToString().Trim().Length == 0 &&
                      string.Equals(target[COL_TYPE].ToString().Trim(), reference[COL_TYPE].ToString().Trim(), StringComparison.OrdinalIgnoreCase) &&
                      string.Equals(target[COL_MODEL_ID].ToString().Trim(), reference[COL_MODEL_ID].ToString().Trim(), StringComparison.OrdinalIgnoreCase);
                if (same)
                {
                    return t;
                }
            }
            return -1;
        }

        private void AddRow(DataRowView target, DataRowView reference)
        {
            // The descriptive columns come from the reference when there is one, else from the
            // target.
            DataRowView firmware = reference ?? target;
            DataRow row = NewRow(DT);
            // Type "BIOS" with an empty ModelId gives the name "BIOS" after the trim.
            row[COL_NAME] = (firmware[COL_TYPE] + " " + firmware[COL_MODEL_ID]).Trim();
            row[COL_TYPE] = firmware[COL_TYPE];
            row[COL_MODEL_ID] = firmware[COL_MODEL_ID];
            row[COL_DEVICE_ID] = firmware[COL_DEVICE_ID];
            // The side that is missing gives an empty version.
            string versionTarget = target?[COL_VERSION].ToString() ?? string.Empty;
            string versionBase = reference?[COL_VERSION].ToString() ?? string.Empty;
            row[COL_VERSION_TARGET] = versionTarget;
            row[COL_VERSION_BASE] = versionBase;
            row[COL_VERSION] = CompareResult.JoinTargetAndReference(versionTarget, versionBase);

            if (reference == null)
            {
                row[CompareResultTypeKey] = (int)CompareResultType.OnlyInTarget;
            }
            else if (target == null)
            {
                // The reference's firmware is for a device the target does not have.
                row[CompareResultTypeKey] = (int)CompareResultType.OnlyInBase;
            }
            else
            {
                // SetSolutions reports whether the reference marks the item critical.
                // CompareVersions uses that flag for the recommendation and for OverallResult when
                // the target is older; otherwise the row becomes BothSame or BothDiff.
                Solutions.SetSolutions(row, reference, out bool critical);
                CompareVersions(row, versionTarget, versionBase, critical);
            }
            DT.Rows.Add(row);
        }

        private DataTable CreateResultsTable()
        {
            DataColumn[] columns =
            {
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_TYPE, typeof(string)),
                new DataColumn(COL_MODEL_ID, typeof(string)),
                new DataColumn(COL_DEVICE_ID, typeof(string)),
                new DataColumn(COL_VERSION, typeof(string)),
                new DataColumn(COL_VERSION_TARGET, typeof(string)),
                new DataColumn(COL_VERSION_BASE, typeof(string))
            };
            // true, true: both the recommendation columns and the solution columns.
            return CreateResultsTable(columns, true, true);
        }

        public override void GetRecommendations()
        {
            Logger.Default.WriteLine("Setting up recommendations for Firmware");
            base.GetRecommendations();
        }

        /// <summary>
        /// The out-of-date firmware of the last comparison, counted as the workflow's
        /// recommendations show them.
        /// </summary>
        public SummaryDisplay GetSummary(IWorkflowCtrl workFlow)
        {
            // Without reference info, fromHP is false, so GetCount counts every out-of-date row.
            bool fromHP = TRSrv.ReferenceGeneralInfo?.FromHP ?? false;
            var outOfDate = Rows(CompareResultType.OutOfDate);
            // NewRow sets every recommendation to None, so the cast does not meet DBNull.
            var critical = outOfDate.Where(r => (int)r[Recommendation.COL_RECOMMENDATION] == (int)RecommendationType.UpdateCritical).ToArray();

            int recommendations = GetCount(outOfDate, workFlow, Parameter.OutOfDateFirmware, fromHP);
            int criticalRecommendations = GetCount(critical, workFlow, Parameter.CriticalOutOfDateFirmware, fromHP);
            // With 3 recommendations, 1 of them critical, the colour is ErrorColor and only the
            // critical icon shows. With 3 and 0 critical, it is FairStatusColor with the plain
            // icon. With 0, it is OkColor and both icons are collapsed.
            var summary = new SummaryDisplay
            {
                OutOfDateLabel = Strings.OUT_OF_DATE,
                OutOfDateRecommendationsCount = recommendations.ToString(),
                OutOfDateSoftPaqsCount = GetCount(outOfDate, workFlow, Parameter.OutOfDateFirmware, fromHP, false).ToString(),
                OutOfDateFontColor = recommendations > 0 ? (criticalRecommendations > 0 ? ErrorColor : FairStatusColor) : OkColor,
                OutOfDateIconVisibility = recommendations > 0 && criticalRecommendations == 0 ? Visibility.Visible : Visibility.Collapsed,
                OutOfDateCriticalIconVisibility = criticalRecommendations > 0 ? Visibility.Visible : Visibility.Collapsed
            };

            // A new builder on each call, so ResultsHtml holds only this summary's single row.
            ResultsHtml = new StringBuilder();
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, summary.OutOfDateLabel, ReportHTML.ItemColor(summary.OutOfDateFontColor), summary.OutOfDateRecommendationsCount);
            return summary;
        }
    }
}
