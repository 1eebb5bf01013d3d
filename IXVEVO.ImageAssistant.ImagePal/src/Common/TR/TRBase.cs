using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml.Serialization;
using IXVEVO.ImageAssistant.ImagePal.Interfaces;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// The base of the TR readers. A reader reads its section of the target configuration and of
    /// the reference, compares them into its results table DT (one row per item, with the compare
    /// result, the recommendation and the solutions of the item), rates the outcome in
    /// OverallResult and writes its part of the HTML report to ResultsHtml.
    /// </summary>
    public abstract class TRBase
    {
        /// <summary>
        /// What a count of results is about (see GetCount).
        /// </summary>
        public enum Parameter
        {
            MissingDrivers,
            OutOfDateDrivers,
            CriticalOutOfDateDrivers,
            MissingSoftware,
            OutOfDateSoftware,
            CriticalOutOfDateSoftware,
            OutOfDateFirmware,
            CriticalOutOfDateFirmware
        }

        /// <summary>
        /// Hooks a caller may give Compare.
        /// </summary>
        public class CompareCallbacks
        {
            /// <summary>
            /// Called with the target's and the reference's view of the section once both are
            /// read (null, null for a reader that has none).
            /// </summary>
            public Action<DataView, DataView> DataViewsRead { get; set; }
        }

        private readonly ITRService _TRSrv;

        protected TRBase() : this(null)
        {
        }

        protected TRBase(ITRService trService)
        {
            _TRSrv = trService;
            OverallResult = CompareResultOverallType.Good;
        }

        #region Properties

        /// <summary>
        /// The comparison helpers: the service given to the constructor, else the default one.
        /// </summary>
        public ITRService TRSrv
        {
            get { return _TRSrv ?? TRService.Default; }
        }

        /// <summary>
        /// The workflow the comparisons run in; the workflow that starts an analysis sets it.
        /// </summary>
        public static WorkFlowType WorkFlow { get; set; }

        /// <summary>
        /// The results table of the last comparison.
        /// </summary>
        [XmlIgnore]
        public DataTable DT { get; protected set; }

        /// <summary>
        /// With MergeDT, a comparison adds its rows to the results of the previous one (several
        /// references against one target) instead of starting a new table.
        /// </summary>
        [XmlIgnore]
        public bool MergeDT { get; set; }

        [XmlIgnore]
        public CompareResultOverallType OverallResult { get; protected set; }

        /// <summary>
        /// The column of DT holding each row's compare result.
        /// </summary>
        public string CompareResultTypeKey
        {
            get { return CompareResult.COL_COMPARE_RESULT_TYPE; }
        }

        /// <summary>
        /// The rows of the HTML report the last summary wrote.
        /// </summary>
        [XmlIgnore]
        public StringBuilder ResultsHtml { get; protected set; }

        /// <summary>
        /// A second part of the report, for a reader whose summary has two sections.
        /// </summary>
        [XmlIgnore]
        public StringBuilder ResultsHtml2 { get; protected set; }

        public string ResultsInHtml
        {
            get { return ResultsHtml?.ToString() ?? string.Empty; }
        }

        public string ResultsInHtml2
        {
            get { return ResultsHtml2?.ToString() ?? string.Empty; }
        }

        #endregion Properties

        #region Colours

        // The brushes are kept in a class of their own, so a reader can be used where the WPF
        // assemblies cannot be loaded (nothing but the summaries touches a brush).
        private static class Palette
        {
            public static Brush Ok;
            public static Brush FairStatus;
            public static Brush Error;
        }

        /// <summary>
        /// The colour of a result that is fine.
        /// </summary>
        public static Brush OkColor
        {
            get { return Palette.Ok; }
        }

        /// <summary>
        /// The colour of a result that should be looked at (a warning).
        /// </summary>
        public static Brush FairStatusColor
        {
            get { return Palette.FairStatus; }
        }

        /// <summary>
        /// The colour of a result that needs action (an error).
        /// </summary>
        public static Brush ErrorColor
        {
            get { return Palette.Error; }
        }

        /// <summary>
        /// Creates the brushes; the application does this once its main window is shown.
        /// </summary>
        public static void InitTRBaseColorBrushes()
        {
            Palette.Ok = Freeze(new SolidColorBrush(Colors.Black));
            Palette.FairStatus = Freeze(new SolidColorBrush(Color.FromRgb(0xE6, 0x7E, 0x00)));
            Palette.Error = Freeze(new SolidColorBrush(Color.FromRgb(0xD0, 0x02, 0x1B)));
        }

        private static Brush Freeze(SolidColorBrush brush)
        {
            brush.Freeze();
            return brush;
        }

        #endregion Colours

        #region Methods

        /// <summary>
        /// Compares the reader's section of the target configuration with the reference's.
        /// </summary>
        /// <param name="xmlTarget">The target configuration</param>
        /// <param name="xmlReference">The reference configuration</param>
        /// <param name="error">The error, when the comparison fails</param>
        /// <param name="errorInTarget">Whether the error is in the target (else in the reference)</param>
        /// <param name="param">Reader-specific</param>
        /// <param name="callbacks">Hooks of the caller</param>
        /// <returns>True when the comparison was made</returns>
        public abstract bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param = null, CompareCallbacks callbacks = null);

        /// <summary>
        /// Gives every row that has no recommendation yet the one its compare result calls for
        /// (out of date and missing items); all other rows get none, so they are not shown as
        /// recommendations. Readers add their own rules after this.
        /// </summary>
        public virtual void GetRecommendations()
        {
            if (DT == null || !DT.Columns.Contains(Recommendation.COL_RECOMMENDATION))
            {
                return;
            }

            foreach (DataRow row in DT.Rows)
            {
                if (row[Recommendation.COL_RECOMMENDATION] is DBNull)
                {
                    var compareResult = row[CompareResultTypeKey] is DBNull ? CompareResultType.None : (CompareResultType)(int)row[CompareResultTypeKey];
                    row[Recommendation.COL_RECOMMENDATION] = (int)((compareResult == CompareResultType.OutOfDate || compareResult == CompareResultType.Missing)
                        ? compareResult.ToRecommendationType()
                        : RecommendationType.None);
                }
                if (row[Recommendation.COL_RECOMMENDATION_COMMENTS] is DBNull)
                {
                    row[Recommendation.COL_RECOMMENDATION_COMMENTS] = string.Empty;
                }
            }
        }

        /// <summary>
        /// A results table with the reader's columns and the compare result column; with
        /// expectValueColumn also the recommendation columns, with expectCompareResultColumn
        /// also the solutions of each compared item.
        /// </summary>
        protected DataTable CreateResultsTable(DataColumn[] columns, bool expectValueColumn = true, bool expectCompareResultColumn = true)
        {
            var table = new DataTable();
            table.Columns.AddRange(columns);
            CompareResult.AddDataColumns(table);
            if (expectValueColumn)
            {
                // The columns Recommendation.AddDataColumns makes, named by its constants: the
                // view model class itself (with its WPF members) is not loaded by a comparison.
                table.Columns.AddRange(new[]
                {
                    new DataColumn(Recommendation.COL_RECOMMENDATION, typeof(int)),
                    new DataColumn(Recommendation.COL_RECOMMENDATION_COMMENTS, typeof(string)),
                    new DataColumn(Recommendation.COL_RECOMMENDATION_TOOLTIP, typeof(string)),
                    new DataColumn(Recommendation.COL_RECOMMENDATION_LINK, typeof(string))
                });
            }
            if (expectCompareResultColumn)
            {
                Solutions.AddDataColumns(table);
            }
            return table;
        }

        /// <summary>
        /// A new row of a results table, not yet compared and without recommendation.
        /// </summary>
        protected DataRow NewRow(DataTable table)
        {
            DataRow row = table.NewRow();
            if (table.Columns.Contains(CompareResultTypeKey))
            {
                row[CompareResultTypeKey] = (int)CompareResultType.NotCompared;
            }
            if (table.Columns.Contains(Recommendation.COL_RECOMMENDATION))
            {
                row[Recommendation.COL_RECOMMENDATION] = (int)RecommendationType.None;
                row[Recommendation.COL_RECOMMENDATION_COMMENTS] = string.Empty;
            }
            return row;
        }

        protected void NotifyGetDataView(CompareCallbacks callbacks, DataView dvTarget, DataView dvBase)
        {
            callbacks?.DataViewsRead?.Invoke(dvTarget, dvBase);
        }

        /// <summary>
        /// Reads the sections at xPaths of the target and then of the reference (one DataSet per
        /// path); on failure gives the error and whether it was the target's.
        /// </summary>
        protected static bool LoadConfigs(StreamReader xmlTarget, StreamReader xmlReference, out DataSet[] dsTarget, out DataSet[] dsBase, out string error, out bool errorInTarget, params string[] xPaths)
        {
            error = string.Empty;
            errorInTarget = true;
            dsTarget = dsBase = null;
            try
            {
                dsTarget = xPaths.Select(xPath => XmlHelper.LoadConfig(xmlTarget, xPath)).ToArray();
                errorInTarget = false;
                dsBase = xPaths.Select(xPath => XmlHelper.LoadConfig(xmlReference, xPath)).ToArray();
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// A sorted view of a table read into a DataSet, with each of the columns (as text) the
        /// file does not hold, or null when there is no such table.
        /// </summary>
        protected static DataView GetDataView(DataSet ds, string tableName, string sort, params string[] columns)
        {
            if (ds == null || !ds.Tables.Contains(tableName))
            {
                return null;
            }

            DataTable table = ds.Tables[tableName];
            foreach (string column in columns)
            {
                if (!table.Columns.Contains(column))
                {
                    table.Columns.Add(column, typeof(string));
                }
            }
            return new DataView(table, string.Empty, sort, DataViewRowState.CurrentRows);
        }

        /// <summary>
        /// Compares the target's version of a row's item with the reference's: an older one is out
        /// of date and its update is recommended (critical or not); else both are the same or differ.
        /// </summary>
        protected void CompareVersions(DataRow row, string versionTarget, string versionBase, bool critical)
        {
            int cmp = TRSrv.CompareVersion(versionTarget, versionBase, false);
            if (cmp < 0)
            {
                row.RecommendationOutOfDate(critical);
                row[CompareResultTypeKey] = (int)CompareResultType.OutOfDate;
                OverallResult = OverallResult.Update(critical);
            }
            else
            {
                row[CompareResultTypeKey] = (int)(cmp == 0 ? CompareResultType.BothSame : CompareResultType.BothDiff);
            }
        }

        /// <summary>
        /// The rows of the last comparison with the compare result.
        /// </summary>
        protected DataRow[] Rows(CompareResultType result)
        {
            return DT?.Select($"{CompareResultTypeKey} = {(int)result}") ?? new DataRow[0];
        }

        /// <summary>
        /// Makes a row that only looks out of date (e.g. its reference is the inbox driver) show
        /// the target's version on both sides, so it is no recommendation.
        /// </summary>
        public static void ReplaceBaseVersionWithTarget(DataRow row, string baseColumn, string targetColumn, string displayColumn)
        {
            string target = row[targetColumn].ToString();
            row[baseColumn] = target;
            row[displayColumn] = CompareResult.JoinTargetAndReference(target, target);
            row[CompareResult.COL_COMPARE_RESULT_TYPE] = (int)CompareResultType.BothSame;
            row.RecommendationClear();
        }

        /// <summary>
        /// The number of different SoftPaqs the rows' solutions name.
        /// </summary>
        protected int GetSoftPaqCount(DataRow[] rows)
        {
            return rows.Select(row => Solutions.GetSolution(row)?.Info?.Id)
                       .Where(id => !string.IsNullOrEmpty(id))
                       .Distinct(StringComparer.OrdinalIgnoreCase)
                       .Count();
        }

        /// <summary>
        /// The rows (or, without countRecommendations, their SoftPaqs) the workflow's
        /// recommendations list shows. Against the vendor's reference that list leaves out what the
        /// knowledge base ignores; against any other reference every row counts.
        /// </summary>
        protected int GetCount(IEnumerable<DataRow> rows, IWorkflowCtrl workFlow, Parameter parameter, bool fromHP, bool countRecommendations = true)
        {
            IEnumerable<DataRow> counted = rows;
            IEnumerable<Recommendation> shown = workFlow?.RecommendationsViewModel?.Recommendations?.Items;
            if (fromHP && shown != null)
            {
                var shownRows = new HashSet<DataRow>(shown.Where(r => !r.IsIgnoreFromKB && r.DataContext != null).Select(r => r.DataContext));
                counted = rows.Where(shownRows.Contains);
            }

            DataRow[] countedRows = counted.ToArray();
            int count = countRecommendations ? countedRows.Length : GetSoftPaqCount(countedRows);
            Logger.Default.Verbose($"{parameter}: {count} {(countRecommendations ? "recommendations" : "SoftPaqs")}");
            return count;
        }

        #endregion Methods
    }
}
