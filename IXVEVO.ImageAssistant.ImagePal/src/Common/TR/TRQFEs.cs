/*
 * Compares the Windows updates of a target configuration with a reference configuration and
 * records one result row per update, matched by ID. Compare loads the QFEs section of both files,
 * builds sorted views and fills the shared results table DT with reference updates first, then
 * target-only ones. Missing updates get a recommendation and an article link, and they raise
 * OverallResult. GetSummary reads the same DT afterwards, so Compare must run first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Compares the installed Windows updates (QFEs, /ImagePal/SystemInfo/QFEs) of the target
    /// with the reference's, by ID. An update the reference has and the target lacks is missing,
    /// and its installation is recommended with a link to the update's article.
    /// </summary>
    public class TRQFEs : TRBase
    {
        #region Constants

        private const string XPATH = "/ImagePal/SystemInfo/QFEs";
        private const string TABLE_QFE = "QFE";
        private const string DEFAULT_DATA_SORT = "ID ASC";
        private const string KB_ARTICLE_URL_FMT = "https://support.microsoft.com/help/{0}";

        public const string COL_ID = "ID";
        public const string COL_DESCRIPTION = "Description";
        public const string COL_FIX_COMMENTS = "FixComments";
        public const string COL_INSTALL_DATE = "InstallDate";

        #endregion Constants

        public struct SummaryDisplay
        {
            public string MissingLabel { get; set; }
            public string MissingCount { get; set; }
            public Brush MissingFontColor { get; set; }
            public Visibility MissingIconVisibility { get; set; }
        }

        public TRQFEs() : base(null)
        {
        }

        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param = null, CompareCallbacks callbacks = null)
        {
            Logger.Default.WriteLine("Analyzing installed updates (QFEs)");
            if (!LoadConfigs(xmlTarget, xmlReference, out DataSet[] dsTarget, out DataSet[] dsBase, out error, out errorInTarget, XPATH))
            {
                return false;
            }
            DataView dvTarget = GetDataView(dsTarget[0], TABLE_QFE, DEFAULT_DATA_SORT, COL_ID, COL_DESCRIPTION, COL_FIX_COMMENTS, COL_INSTALL_DATE);
            DataView dvBase = GetDataView(dsBase[0], TABLE_QFE, DEFAULT_DATA_SORT, COL_ID, COL_DESCRIPTION, COL_FIX_COMMENTS, COL_INSTALL_DATE);
            NotifyGetDataView(callbacks, dvTarget, dvBase);

            // With no table yet, or with merging off, the overall result restarts at Good and a
            // fresh table is made. Otherwise this comparison's rows are appended to the table and
            // result already held.
            if (DT == null || !MergeDT)
            {
                OverallResult = CompareResultOverallType.Good;
                DT = CreateResultsTable();
            }

            // Target IDs are trimmed and matched ignoring case, so "kb5034441 " in the target
            // matches "KB5034441" in the reference. A repeated target ID counts once here, and a
            // null view counts as empty.
            var targetIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; dvTarget != null && i < dvTarget.Count; i++)
            {
                targetIds.Add(dvTarget[i][COL_ID].ToString().Trim());
            }
            var baseIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Each reference row gives one result row, repeated IDs included. It is BothSame when
            // the target has the ID and Missing otherwise.
            for (int i = 0; dvBase != null && i < dvBase.Count; i++)
            {
                string id = dvBase[i][COL_ID].ToString().Trim();
                baseIds.Add(id);
                AddRow(dvBase[i], targetIds.Contains(id) ? CompareResultType.BothSame : CompareResultType.Missing);
            }
            // Each target row whose ID the reference lacks is added as OnlyInTarget. A repeated
            // target-only ID adds one row per occurrence.
            for (int i = 0; dvTarget != null && i < dvTarget.Count; i++)
            {
                if (!baseIds.Contains(dvTarget[i][COL_ID].ToString().Trim()))
                {
                    AddRow(dvTarget[i], CompareResultType.OnlyInTarget);
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the trimmed ID and the other three columns into a new row of DT and stores the
        /// result as an int. Only a Missing row also gets a recommendation, a link and a raised
        /// overall result.
        /// </summary>
        private void AddRow(DataRowView qfe, CompareResultType result)
        {
            DataRow row = NewRow(DT);
            string id = qfe[COL_ID].ToString().Trim();
            row[COL_ID] = id;
            row[COL_DESCRIPTION] = qfe[COL_DESCRIPTION];
            row[COL_FIX_COMMENTS] = qfe[COL_FIX_COMMENTS];
            row[COL_INSTALL_DATE] = qfe[COL_INSTALL_DATE];
            row[CompareResultTypeKey] = (int)result;
            if (result == CompareResultType.Missing)
            {
                // The article of "KB5034441" is number 5034441.
                string article = id.StartsWith("KB", StringComparison.OrdinalIgnoreCase) ? id.Substring(2) : id;
                row.RecommendationAdd(false, Strings.MICROSOFT_UPDATE_RECOMMENDED);
                // The article number goes into the article URL format. An ID without the KB prefix
                // is used whole.
                row[Recommendation.COL_RECOMMENDATION_LINK] = string.Format(KB_ARTICLE_URL_FMT, article);
                OverallResult = OverallResult.Warning();
            }
            DT.Rows.Add(row);
        }

        private DataTable CreateResultsTable()
        {
            // All four columns are strings, so the install date is kept as text rather than as a
            // date.
            DataColumn[] columns =
            {
                new DataColumn(COL_ID, typeof(string)),
                new DataColumn(COL_DESCRIPTION, typeof(string)),
                new DataColumn(COL_FIX_COMMENTS, typeof(string)),
                new DataColumn(COL_INSTALL_DATE, typeof(string))
            };
            return CreateResultsTable(columns, true, true);
        }

        public override void GetRecommendations()
        {
            Logger.Default.WriteLine("Setting up recommendations for QFEs");
            base.GetRecommendations();
        }

        /// <summary>
        /// The number of updates the target lacks.
        /// </summary>
        public SummaryDisplay GetSummary(WorkFlowType workFlow)
        {
            // Counts the rows that Rows gives for Missing from the last comparison. One missing
            // update turns the count FairStatusColor and shows the icon; with none it is OkColor
            // and the icon is collapsed.
            int missing = Rows(CompareResultType.Missing).Length;
            var summary = new SummaryDisplay
            {
                MissingLabel = Strings.MISSING,
                MissingCount = missing.ToString(),
                MissingFontColor = missing > 0 ? FairStatusColor : OkColor,
                MissingIconVisibility = missing > 0 ? Visibility.Visible : Visibility.Collapsed
            };

            // ResultsHtml is replaced on each call and holds one property row with the label,
            // color and missing count.
            ResultsHtml = new StringBuilder();
            ResultsHtml.AppendFormat(ReportHTML.PROPERTY_ROW_FMT, summary.MissingLabel, ReportHTML.ItemColor(summary.MissingFontColor), summary.MissingCount);
            return summary;
        }
    }
}
