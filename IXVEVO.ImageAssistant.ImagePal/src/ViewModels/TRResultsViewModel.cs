using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// Base of the view models of the tabs that show one TR reader's results table (drivers,
    /// security, firmware, BIOS settings, QFEs, software).
    /// </summary>
    public abstract class TRResultsViewModel : TRBaseViewModel
    {
        internal const string CSV_FILTER = "CSV (*.csv)|*.csv";

        protected TRResultsViewModel() : base(false)
        {
        }

        /// <summary>
        /// The reader whose results the tab shows.
        /// </summary>
        protected abstract TRBase Reader { get; }

        /// <summary>
        /// Shows (or hides) the tab with the results of the last comparison.
        /// </summary>
        public virtual void SetDisplayData(bool showData = true)
        {
            bool hasResults = showData && Reader.DT != null;
            HasData = hasResults && Reader.DT.Rows.Count > 0;
            UiVisibility = hasResults ? Visibility.Visible : Visibility.Collapsed;
            ContentVisibility = UiVisibility;
        }

        /// <summary>
        /// The grid shows the results table's default view, so filtering it filters the grid.
        /// </summary>
        public override void SetDisplayData(string filters)
        {
            if (Reader.DT != null)
            {
                Reader.DT.DefaultView.RowFilter = filters;
            }
        }

        /// <summary>
        /// Saves the rows the tab shows, with their text columns, to a CSV file the user names.
        /// </summary>
        public override void OnExportToCsv()
        {
            if (Reader.DT == null)
            {
                return;
            }

            string path = FileDialog.GetSaveFilename(CSV_FILTER, null, GetType().Name.Replace("ViewModel", string.Empty) + ".csv");
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                WriteCsv(Reader.DT.DefaultView, path);
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
            }
        }

        /// <summary>
        /// The rows of a view as CSV: a header line of the column names, then one line per row.
        /// Columns that hold no text or number (such as a row's solutions) are left out.
        /// </summary>
        private static void WriteCsv(DataView view, string path)
        {
            var columns = view.Table.Columns.Cast<DataColumn>().Where(c => c.DataType.IsPrimitive || c.DataType == typeof(string)).ToArray();
            using (var csv = new ReportCSV(path))
            {
                csv.WriteLine(string.Join(",", columns.Select(c => ReportCSV.Sanitize(c.ColumnName))));
                foreach (DataRowView row in view)
                {
                    csv.WriteLine(string.Join(",", columns.Select(c => ReportCSV.Sanitize(row[c.ColumnName].ToString()))));
                }
            }
        }
    }
}
